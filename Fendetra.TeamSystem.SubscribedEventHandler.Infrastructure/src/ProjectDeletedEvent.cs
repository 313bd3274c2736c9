using System.Xml.Serialization;

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=true)]
public partial class ProjectDeletedEvent {
    
    private string uriField;
    
    private string deletedUserField;
    
    private string deletedTimeField;
    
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
}
