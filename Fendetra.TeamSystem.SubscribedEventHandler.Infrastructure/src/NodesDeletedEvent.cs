using System.Xml.Serialization;

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=true)]
public partial class NodesDeletedEvent {
    
    private string projectUriField;
    
    private string deletedUserField;
    
    private string deletedTimeField;
    
    private DeletedNode[] nodesDeletedField;
    
    /// <remarks/>
    public string ProjectUri {
        get {
            return this.projectUriField;
        }
        set {
            this.projectUriField = value;
        }
    }
    
    /// <remarks/>
    public string DeletedUser {
        get {
            return this.deletedUserField;
        }
        set {
            this.deletedUserField = value;
        }
    }
    
    /// <remarks/>
    public string DeletedTime {
        get {
            return this.deletedTimeField;
        }
        set {
            this.deletedTimeField = value;
        }
    }
    
    /// <remarks/>
    public DeletedNode[] NodesDeleted {
        get {
            return this.nodesDeletedField;
        }
        set {
            this.nodesDeletedField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public partial class DeletedNode {
    
    private string uriField;
    
    private DeletedNode[] childrenField;
    
    /// <remarks/>
    public string Uri {
        get {
            return this.uriField;
        }
        set {
            this.uriField = value;
        }
    }
    
    /// <remarks/>
    public DeletedNode[] Children {
        get {
            return this.childrenField;
        }
        set {
            this.childrenField = value;
        }
    }
}
