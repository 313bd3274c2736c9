using System.Xml.Serialization;

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public partial class WorkItemChangedEvent {
    
    private string portfolioProjectField;
    
    private string projectNodeIdField;
    
    private string areaPathField;
    
    private string titleField;
    
    private string workItemTitleField;
    
    private string subscriberField;
    
    private string changerSidField;
    
    private string displayUrlField;
    
    private string timeZoneField;
    
    private string timeZoneOffsetField;
    
    private ChangeTypes changeTypeField;
    
    private CoreFieldsType coreFieldsField;
    
    private TextField[] textFieldsField;
    
    private ChangedFieldsType changedFieldsField;
    
    private string[] addedFilesField;
    
    private string[] deletedFilesField;
    
    private string[] addedResourceLinksField;
    
    private string[] deletedResourceLinksField;
    
    private string[] changedResourceLinksField;
    
    private object[] addedRelationsField;
    
    private object[] deletedRelationsField;
    
    private string[] changedRelationsField;
    
    /// <remarks/>
    public string PortfolioProject {
        get {
            return this.portfolioProjectField;
        }
        set {
            this.portfolioProjectField = value;
        }
    }
    
    /// <remarks/>
    public string ProjectNodeId {
        get {
            return this.projectNodeIdField;
        }
        set {
            this.projectNodeIdField = value;
        }
    }
    
    /// <remarks/>
    public string AreaPath {
        get {
            return this.areaPathField;
        }
        set {
            this.areaPathField = value;
        }
    }
    
    /// <remarks/>
    public string Title {
        get {
            return this.titleField;
        }
        set {
            this.titleField = value;
        }
    }
    
    /// <remarks/>
    public string WorkItemTitle {
        get {
            return this.workItemTitleField;
        }
        set {
            this.workItemTitleField = value;
        }
    }
    
    /// <remarks/>
    public string Subscriber {
        get {
            return this.subscriberField;
        }
        set {
            this.subscriberField = value;
        }
    }
    
    /// <remarks/>
    public string ChangerSid {
        get {
            return this.changerSidField;
        }
        set {
            this.changerSidField = value;
        }
    }
    
    /// <remarks/>
    public string DisplayUrl {
        get {
            return this.displayUrlField;
        }
        set {
            this.displayUrlField = value;
        }
    }
    
    /// <remarks/>
    public string TimeZone {
        get {
            return this.timeZoneField;
        }
        set {
            this.timeZoneField = value;
        }
    }
    
    /// <remarks/>
    public string TimeZoneOffset {
        get {
            return this.timeZoneOffsetField;
        }
        set {
            this.timeZoneOffsetField = value;
        }
    }
    
    /// <remarks/>
    public ChangeTypes ChangeType {
        get {
            return this.changeTypeField;
        }
        set {
            this.changeTypeField = value;
        }
    }
    
    /// <remarks/>
    public CoreFieldsType CoreFields {
        get {
            return this.coreFieldsField;
        }
        set {
            this.coreFieldsField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("Field", IsNullable=false)]
    public TextField[] TextFields {
        get {
            return this.textFieldsField;
        }
        set {
            this.textFieldsField = value;
        }
    }
    
    /// <remarks/>
    public ChangedFieldsType ChangedFields {
        get {
            return this.changedFieldsField;
        }
        set {
            this.changedFieldsField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("Name", IsNullable=false)]
    public string[] AddedFiles {
        get {
            return this.addedFilesField;
        }
        set {
            this.addedFilesField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("FileId", IsNullable=false)]
    public string[] DeletedFiles {
        get {
            return this.deletedFilesField;
        }
        set {
            this.deletedFilesField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("Resource", IsNullable=false)]
    public string[] AddedResourceLinks {
        get {
            return this.addedResourceLinksField;
        }
        set {
            this.addedResourceLinksField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("LinkId", IsNullable=false)]
    public string[] DeletedResourceLinks {
        get {
            return this.deletedResourceLinksField;
        }
        set {
            this.deletedResourceLinksField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("LinkId", IsNullable=false)]
    public string[] ChangedResourceLinks {
        get {
            return this.changedResourceLinksField;
        }
        set {
            this.changedResourceLinksField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute(typeof(ChangedRelation), ElementName="AddedRelation")]
    [System.Xml.Serialization.XmlArrayItemAttribute(typeof(int), ElementName="WorkItemId")]
    [System.Xml.Serialization.XmlArrayAttribute(ElementName="AddedRelations")]
    public object[] AddedRelations {
        get {
            return this.addedRelationsField;
        }
        set {
            this.addedRelationsField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute(typeof(int), ElementName="WorkItemId")]
    [System.Xml.Serialization.XmlArrayItemAttribute(typeof(ChangedRelation), ElementName="DeletedRelation")]
    [System.Xml.Serialization.XmlArrayAttribute(ElementName="DeletedRelations")]
    public object[] DeletedRelations {
        get {
            return this.deletedRelationsField;
        }
        set {
            this.deletedRelationsField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("WorkItemId", IsNullable=false)]
    public string[] ChangedRelations {
        get {
            return this.changedRelationsField;
        }
        set {
            this.changedRelationsField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="")]
public partial class ChangedRelation {
    
    private int workItemIdField;
    
    public int WorkItemId {
        get {
            return this.workItemIdField;
        }
        set {
            this.workItemIdField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="")]
public partial class CoreFieldsType {
    
    private System.Collections.Generic.List<IntegerField> integerFieldsField;
    
    private System.Collections.Generic.List<StringField> stringFieldsField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("Field", IsNullable=false)]
    public System.Collections.Generic.List<IntegerField> IntegerFields {
        get {
            return this.integerFieldsField;
        }
        set {
            this.integerFieldsField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("Field", IsNullable=false)]
    public System.Collections.Generic.List<StringField> StringFields {
        get {
            return this.stringFieldsField;
        }
        set {
            this.stringFieldsField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="")]
public partial class IntegerField {
    
    private string nameField;
    
    private string referenceNameField;
    
    private int oldValueField;
    
    private int newValueField;
    
    /// <remarks/>
    public string Name {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }
    
    /// <remarks/>
    public string ReferenceName {
        get {
            return this.referenceNameField;
        }
        set {
            this.referenceNameField = value;
        }
    }
    
    /// <remarks/>
    public int OldValue {
        get {
            return this.oldValueField;
        }
        set {
            this.oldValueField = value;
        }
    }
    
    /// <remarks/>
    public int NewValue {
        get {
            return this.newValueField;
        }
        set {
            this.newValueField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="")]
public partial class ChangedFieldsType {
    
    private System.Collections.Generic.List<IntegerField> integerFieldsField;
    
    private System.Collections.Generic.List<StringField> stringFieldsField;
    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("Field", IsNullable=false)]
    public System.Collections.Generic.List<IntegerField> IntegerFields {
        get {
            return this.integerFieldsField;
        }
        set {
            this.integerFieldsField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("Field", IsNullable=false)]
    public System.Collections.Generic.List<StringField> StringFields {
        get {
            return this.stringFieldsField;
        }
        set {
            this.stringFieldsField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="")]
public partial class StringField {
    
    private string nameField;
    
    private string referenceNameField;
    
    private string oldValueField;
    
    private string newValueField;
    
    /// <remarks/>
    public string Name {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }
    
    /// <remarks/>
    public string ReferenceName {
        get {
            return this.referenceNameField;
        }
        set {
            this.referenceNameField = value;
        }
    }
    
    /// <remarks/>
    public string OldValue {
        get {
            return this.oldValueField;
        }
        set {
            this.oldValueField = value;
        }
    }
    
    /// <remarks/>
    public string NewValue {
        get {
            return this.newValueField;
        }
        set {
            this.newValueField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="")]
public partial class TextField {
    
    private string nameField;
    
    private string referenceNameField;
    
    private string valueField;
    
    /// <remarks/>
    public string Name {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }
    
    /// <remarks/>
    public string ReferenceName {
        get {
            return this.referenceNameField;
        }
        set {
            this.referenceNameField = value;
        }
    }
    
    /// <remarks/>
    public string Value {
        get {
            return this.valueField;
        }
        set {
            this.valueField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="")]
public enum ChangeTypes {
    
    /// <remarks/>
    New,
    
    /// <remarks/>
    Change,
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
public enum CheckinWorkItemCheckinAction {
    
    /// <remarks/>
    None,
    
    /// <remarks/>
    Resolve,
    
    /// <remarks/>
    Associate,
}
