/*
 * Writes log lines to the file named by the LogFilePath setting. Messages arrive through the
 * EventMessage setter, or through handlers that RegisterActionCreator attaches to a producer's
 * Action and ExceptionAction events. Every path ends in LogMessage, which writes nothing when that
 * setting is empty. The resolver checks HasOutputPath before it hooks producers up to this logger.
 */
using System;
using Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces;
using System.IO;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Services
{
    internal class ActionLogService : IActionLoggingService
    {
        #region IActionLoggingService Members

        /// <summary>
        /// Sets the Event message (logs the message to a file)
        /// </summary>
        /// <value>The message.</value>
        public string EventMessage
        {
            set { LogMessage(value); }
        }

        /// <summary>
        /// Hooks up the interest actions of the IActionProducer
        /// </summary>
        /// <param name="eventCreator">The IActionProducer </param>
        public void RegisterActionCreator(IActionProducer eventCreator)
        {
            // Both events are attached because the caching and queue services raise either event
            // only when both have handlers.
            eventCreator.Action += this.eventCreator_LogEvent;
            eventCreator.ExceptionAction += this.eventCreator_LogException;
        }

        #endregion

        #region Private Operations

        private void eventCreator_LogException(object sender, Infrastructure.EventArgObjects.ExceptionActionEventArgs e)
        {
            string aFullMsg = string.Empty;
            string aStackTrace = string.Empty;
            Exception aException = e.Exception;

            // Only the outermost exception's stack trace is kept, and inner exceptions add just
            // their messages.
            if (!string.IsNullOrEmpty(aException.StackTrace))
            {
                aStackTrace = aException.StackTrace; //stack trace of first exception thrown
            }

            //concatenate error messages
            while (aException != null)
            {
                // Messages are joined from the outermost inward with no separator, so "Save
                // failed." wrapping "Timeout." gives "Save failed.Timeout.".
                aFullMsg += aException.Message;

                aException = aException.InnerException;
            }

            LogMessage(string.Format("{0} - ErrorMsg: {1}\r\n{2}", sender.GetType().FullName, aFullMsg, aStackTrace));
        }

        private void eventCreator_LogEvent(object sender, Infrastructure.EventArgObjects.ActionEventArgs e)
        {
            LogMessage(string.Format("{0} - {1}", sender.GetType().FullName, e.EventMessage));
        }

        #endregion

        #region Properties

        public bool HasOutputPath
        {
            get { return !string.IsNullOrEmpty(Properties.Settings.Default.LogFilePath); }
        }

        #endregion

        #region Operations

        /// <summary>
        /// The file is opened in append mode and closed again for every message, and a failure to
        /// open or write is swallowed rather than passed to the caller. Each line starts with a
        /// local timestamp to the millisecond.
        /// </summary>
        private void LogMessage(string message)
        {
            if (HasOutputPath)
            {
                StreamWriter outStream = null;
                try
                {
                    outStream = new StreamWriter(Properties.Settings.Default.LogFilePath, true);
                    outStream.WriteLine(string.Format("{0} - {1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), message));
                }
                catch
                {
                }
                finally
                {
                    if (outStream != null)
                    {
                        outStream.Close();
                    }

                }
            }
        }

        #endregion

    }
}
