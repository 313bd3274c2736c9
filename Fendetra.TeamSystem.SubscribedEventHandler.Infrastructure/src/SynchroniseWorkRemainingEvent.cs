/// <summary>
/// Represents a request to synchronise the work remaining of a project.
/// </summary>
public class SynchroniseWorkRemainingEvent
{
    /// <summary>
    /// Gets or sets the name of the project.
    /// </summary>
    /// <value>The name of the project.</value>
    public string ProjectName { get; set; }
}
