/*
 * Serves as a base class for SOAP endpoints. It resolves an event queue service on first use and
 * caches it for the rest of this instance's life. It also turns XML strings into typed objects
 * with XmlSerializer. Derived endpoints such as WorkItemChangedEndpoint deserialize each incoming
 * payload with it and then enqueue the result.
 */
using System.Web.Services;
using Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.Services;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

public class EndpointBase : System.Web.Services.WebService
{
    #region TFSEventQueueService Property

    private ITSEventQueueService mEventQueueService;
    protected ITSEventQueueService TFSEventQueueService
    {
        get
        {
            // The ??= pattern calls the resolver only while the field is null, so every later read
            // in the same instance reuses the first result.
            return mEventQueueService ?? (mEventQueueService = DependencyResolver.GetImplementation<ITSEventQueueService>());
        }
    }

    #endregion

    #region Protected Methods

    protected T CreateInstance<T>(string serializedType) where T : new()
    {
        T instance = new T();

        XmlSerializer typeSerializer = new XmlSerializer(typeof(T));

        StringReader textReader = new StringReader(serializedType);
        XmlTextReader xmlReader = new XmlTextReader(textReader);
        // With DTDs prohibited and no resolver, the payload cannot pull in external entities.
        // Input that contains a DTD makes Deserialize throw, and the exception passes on to the
        // caller.
        xmlReader.DtdProcessing = DtdProcessing.Prohibit;
        xmlReader.XmlResolver = null;

        try
        {
            instance = (T)typeSerializer.Deserialize(xmlReader);
        }
        catch
        {
            throw;
        }

        return instance;
    }
    #endregion
}
