/*
 * Turns a T into an XML string and back with XmlSerializer; subclasses only fix T, which must have
 * a public parameterless constructor. Each call builds its own serializer and reader or writer, so
 * the two methods share no state.
 */
namespace Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Abstracts
{
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;

    /// <summary>
    /// Reads and writes objects of T as XML with the XmlSerializer.
    /// </summary>
    public abstract class SerializerBase<T> : ISerializer<T> where T : new()
    {
        public T Deserialize(string sourceXML)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // A DOCTYPE in the input makes reading fail with an XmlException, and with no resolver
            // no outside resource is loaded while parsing.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(new StringReader(sourceXML), settings))
            {
                return (T)serializer.Deserialize(reader);
            }
        }

        public string Serialize(T sourceObject)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, sourceObject);
                return writer.ToString();
            }
        }
    }
}
