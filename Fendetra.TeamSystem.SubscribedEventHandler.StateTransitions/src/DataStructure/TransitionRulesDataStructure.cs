/*
 * Defines the XML-serializable rule set behind a RULES root element. The collection holds
 * transition rules, and each rule names a source and target work item type, a Transition (field,
 * from, to), the field to update, a replacement value and the eligible target states. Transitions
 * compare with "*" as a wildcard in any part, so one rule can match many field changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Fendetra.TeamSystem.SubscribedEventHandler.StateTransitions.DataStructure
{
    [XmlInclude(typeof(Transition))]
    [XmlInclude(typeof(TransitionRule))]
    [XmlInclude(typeof(ReplacementValue))]
    [XmlRootAttribute(Namespace = "http://www.scrumforteamsystem.com", ElementName = "RULES", IsNullable = false)]
    public class TransitionRulesCollection
    {
        private List<TransitionRule> mTransitionRules;

        public TransitionRulesCollection()
        {
            // Starts with an empty list so a new collection has no rules; deserialization or the
            // setter can replace it.
            this.mTransitionRules = new List<TransitionRule>();
        }
        
        [XmlAttribute(AttributeName = "revision")]
        public DateTime Revision { get; set; }

        [XmlElement(ElementName = "TRANSITIONRULE")]
        public List<TransitionRule> TransitionRules
        {
            get { return mTransitionRules; }
            set { mTransitionRules = value; }
        }
    }

    public class Transition
    {
        public Transition()
        { }

        public Transition(string field, string from, string to)
        {
            this.Field = field;
            this.From = from;
            this.To = to;
        }

        [XmlAttribute(AttributeName = "field")]
        public string Field { get; set; }

        [XmlAttribute(AttributeName = "from")]
        public string From { get; set; }

        [XmlAttribute(AttributeName = "to")]
        public string To { get; set; }

        public override string ToString()
        {
            return String.Format("{0}: {1} -> {2}", Field, From, To);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Transition))
            {
                return false;
            }

            // Delegates to the overloaded operator, so Equals uses the same wildcard matching as
            // ==.
            return this == (Transition)obj;
        }

        public override int GetHashCode()
        {            
            return ToString().GetHashCode();            
        }

        public static bool operator ==(Transition source, Transition target)
        {
            return CheckEquality(source, target);
        }

        public static bool operator !=(Transition source, Transition target)
        {
            return !CheckEquality(source, target);
        }

        private static bool CheckEquality(Transition source, Transition target)
        {
            bool eq = false;
            // The cast to object forces a reference null check; using == here would call the
            // overloaded operator again.
            if ((object)target != null)
            {
                // All three parts must match; for example ("System.State", "*", "Done") equals
                // ("System.State", "Active", "Done") because "*" matches "Active".
                eq = CompareWithWildCard(source.Field, target.Field)
                    && CompareWithWildCard(source.From, target.From)
                    && CompareWithWildCard(source.To, target.To);
            }
            return eq;
        }

        private static bool CompareWithWildCard(string a, string b)
        {
            // A "*" on either side matches any value, so wildcard matching works in both
            // directions.
            return a.Equals(b) || a.Equals("*") || b.Equals("*");
        }
    }
    

    public class TransitionRule
    {
        [XmlAttribute(AttributeName = "allSiblingsMustBeEqual")]
        public bool AllSiblingsMustBeEqual { get; set; }

        [XmlAttribute(AttributeName = "ignoreSiblingState")]
        public string IgnoreSiblingState { get; set; }

        [XmlElement(ElementName = "SOURCEWORKITEMNAME")]
        public string SourceWorkItemName { get; set; }

        [XmlElement(ElementName = "TRANSITION")]
        public Transition Transition { get; set; }

        [XmlElement(ElementName = "TARGETWORKITEMNAME")]
        public string RelatedWorkItemName { get; set; }

        [XmlElement(ElementName = "FIELDTOUPDATE")]
        public string FieldToUpdate { get; set; }

        [XmlElement(ElementName = "REPLACEMENT")]
        public ReplacementValue ReplacementValue { get; set; }

        [XmlArray(ElementName = "ELIGIBLESTATES")]
        public string[] EligibleStates { get; set; }

        /// <summary>
        /// Returns true when the state is listed or "*" is listed; for example "Active" against
        /// ["Done", "*"] gives true.
        /// </summary>
        public bool IsEligibleState(string state)
        {
            return EligibleStates.Contains(state) || EligibleStates.Contains("*");
        }
    }

    public class ReplacementValue
    {
        /// <summary>
        /// When true, the processor copies the source work item's transition field value and
        /// ignores Value; otherwise Value, the element's text, is written as a literal.
        /// </summary>
        [XmlAttribute(AttributeName="useSourceValue")]
        public bool UseSourceValue { get; set; }

        // Do not add a ElementName for XmlText.
        [XmlText()]
        public string Value { get; set; }
    }
}
