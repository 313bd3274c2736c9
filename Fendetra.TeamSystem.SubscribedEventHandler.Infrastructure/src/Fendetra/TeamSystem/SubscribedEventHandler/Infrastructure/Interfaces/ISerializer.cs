namespace Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces
{
    /// <summary>
    /// Defines methods and properties for classes which can be used to serialize and deserialize Team Foundation Server XML input or output
    /// </summary>
    /// <typeparam name="T">The Type which the generic interface relates to</typeparam>
    public interface ISerializer<T> where T : new()
    {
        /// <summary>
        /// Deserializes the specified XML source.
        /// </summary>
        /// <param name="sourceXML">The XML source.</param>
        /// <returns>A deserialized version of the sourceXML</returns>
        T Deserialize(string sourceXML);
        /// <summary>
        /// Serializes the specified source object.
        /// </summary>
        /// <param name="sourceObject">The source object.</param>
        /// <returns>An XML representation of the sourceObject</returns>
        string Serialize(T sourceObject);
    }
}
