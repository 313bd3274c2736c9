using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces
{
  /// <summary>
  /// Reads and writes named string lists on the server for a project, with session and URL
  /// identifying the connection.
  /// </summary>
  public interface IGlobalListService : IActionProducer
  {
    /// <summary>
    /// Gets the global list names.
    /// </summary>
    /// <returns></returns>
    string[] GlobalListNames { get; }

    /// <summary>
    /// Gets a list of strings from team foundation using a global list name.
    /// </summary>
    /// <param name="sessionId">a sessionId string that identifies the current TRE event.</param>
    /// <param name="tfsUrl">The TFS URL.</param>
    /// <param name="projectName">Name of the project.</param>
    /// <param name="listName">Name of the list.</param>
    /// <returns>A string array</returns>
    string[] GetList(string sessionId, string tfsUrl, string projectName, string listName);
    /// <summary>
    /// Saves the a specified list of strings to the TFS store. The list will be converted to a global list
    /// if it needs to be and to which the required list name matches.
    /// The function must be able to create hierarchical lists and support the special substitute operator. 
    /// </summary>
    /// <param name="sessionId">a sessionId string that identifies the current TRE event.</param>
    /// <param name="tfsUrl">The TFS URL.</param>
    /// <param name="projectName">Name of the project.</param>
    /// <param name="listName">Name of the list.</param>
    /// <param name="list">The list of strings to save.</param>
    void SaveList(string sessionId, string tfsUrl, string projectName, string listName, string[] list);
    /// <summary>
    /// Saves the lists to the TFS store. The lists will be converted to a global list
    /// if they are not and to which the required list name matches.
    /// The function must be able to create hierarchical lists and support the special substitute operator. 
    /// </summary>
    /// <param name="listDataContainers">The list data containers.</param>
    void SaveLists(GlobalListDataContainer[] listDataContainers);
    /// <summary>
    /// Updates the allowed values and changes their term from a global list to a strings collection.
    /// </summary>
    /// <param name="sessionId">a sessionId string that identifies the current TRE event.</param>
    /// <param name="tfsUrl">The TFS URL.</param>
    /// <param name="projectName">Name of the project.</param>
    void UpdateAllowedValues(string sessionId, string tfsUrl, string projectName);
  }
}
