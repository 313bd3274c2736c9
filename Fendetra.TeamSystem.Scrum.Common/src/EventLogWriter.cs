using System;
using System.Diagnostics;
using System.Security;

namespace Fendetra.TeamSystem.Scrum.Common
{
    /// <summary>
    /// Writes log messages to the Windows event log under a source named by logName; if setup
    /// fails, every write is silently skipped.
    /// </summary>
    public class EventLogWriter : ILogWriter
    {
        private string _logName;
        private EventLog _eventLog;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventLogWriter"/> class.
        /// </summary>
        /// <param name="logName">Name of the log.</param>
        public EventLogWriter(string logName)
        {
            _logName = logName;

            try
            {
                // Checking or creating an event source normally needs administrative rights;
                // failure lands in the catch blocks.
                if (!EventLog.SourceExists(_logName))
                    EventLog.CreateEventSource(_logName, "Application");

                _eventLog = new EventLog();
                _eventLog.Source = _logName;
            }
            catch (SecurityException)
            {
                // Logging here goes back through StructureLog, which may call this class's
                // constructor from its own static constructor.
                StructureLog.DefaultLog.LogWarning("Couldn't find the " + _logName + " event category.  Errors will not appear in Windows Event Log");
            }
            catch (Exception ex)
            {
                StructureLog.DefaultLog.LogWarning("Exception initializing event log '" + _logName + "': " + ex);
            }
        }

        #region ILogWriter Members

        /// <summary>
        /// Writes the message.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <param name="message">The message.</param>
        /// <param name="eventLogEntryType">Type of the event log entry.</param>
        public void WriteMessage(string method, string message, EventLogEntryType eventLogEntryType)
        {
            if (_eventLog != null)
            {
                // A non-empty method name goes on its own line ahead of the message.
                _eventLog.WriteEntry(
                    ((!String.IsNullOrEmpty(method)) ? method + Environment.NewLine : "") + message,
                    eventLogEntryType);
            }
        }

        #endregion
    }
}
