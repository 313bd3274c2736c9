using System.Linq;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Abstracts;
using Fendetra.TeamSystem.SubscribedEventHandler.StateTransitions.DataStructure;

namespace Fendetra.TeamSystem.SubscribedEventHandler.StateTransitions
{
    /// <summary>
    /// Serializer for handling the translation of Xml documents to/from an instance of TransitionRulesCollection object.
    /// </summary>
    public class Serializer : SerializerBase<TransitionRulesCollection>
    {
        /// <summary>
        /// All work is done by SerializerBase; this type only fixes the generic argument.
        /// </summary>
        public Serializer()
        { }
    }
}
