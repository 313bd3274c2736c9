using System.Diagnostics;

namespace Fendetra.TeamSystem.Scrum.Common
{
    /// <summary>
    /// Defines the methods required to write to a log file.
    /// </summary>
    public interface ILogWriter
    {
        /// <summary>
        /// Writes a message to the log file.
        /// </summary>
        /// <param name="method">The method that the message comes from.</param>
        /// <param name="message">The message.</param>
        /// <param name="eventLogEntryType">The type of message.</param>
        void WriteMessage(string method, string message, EventLogEntryType eventLogEntryType);
    }
}
