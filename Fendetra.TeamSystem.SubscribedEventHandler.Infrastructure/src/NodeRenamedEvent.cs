using System.Xml.Serialization;

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=true)]
public partial class NodeRenamedEvent {
    
    private string projectUriField;
    
    private string nodeUriField;
    
    private string newNameField;
    
    private string oldNameField;
    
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
    public string NodeUri {
        get {
            return this.nodeUriField;
        }
        set {
            this.nodeUriField = value;
        }
    }
    
    /// <remarks/>
    public string NewName {
        get {
            return this.newNameField;
        }
        set {
            this.newNameField = value;
        }
    }
    
    /// <remarks/>
    public string OldName {
        get {
            return this.oldNameField;
        }
        set {
            this.oldNameField = value;
        }
    }
}
