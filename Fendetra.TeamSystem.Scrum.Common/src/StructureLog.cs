/*
 * Writes diagnostic messages along two gated paths through one static default instance. The
 * params-style Log methods check the level of a TraceSwitch named "StructureSwitch", write to
 * System.Diagnostics.Trace with a caller prefix, and pass warnings and errors on to the
 * ILogWriter. The method/message overloads ignore the switch and reach the writer only when the
 * TracingEnabled app setting parses as true or force is set. The static constructor builds the
 * default instance with an event log writer and hooks unhandled exceptions so they are logged as
 * errors.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using System.Configuration;

namespace Fendetra.TeamSystem.Scrum.Common
{
    public class StructureLog
    {
        private static StructureLog defaultLog;
        /// <summary>
        /// When true, which the constructor sets, Trace lines carry the calling method's signature
        /// from GetCaller.
        /// </summary>
        private bool callerId;
        /// <summary>
        /// Receives warnings and errors from the switch path and every message from Log; a null
        /// writer simply skips that output.
        /// </summary>
        private ILogWriter messageWriter;

        /// <summary>
        /// Its level comes from the application configuration under the switch name; with no entry
        /// it is Off, so every switch-gated method writes nothing.
        /// </summary>
        private readonly TraceSwitch traceSwitch;

        /// <summary>
        /// Gets the default log.
        /// </summary>
        /// <value>The default log.</value>
        public static StructureLog DefaultLog { get { return defaultLog; } }

        /// <summary>
        /// Gets or sets the trace switch.
        /// </summary>
        /// <value>The trace switch level.</value>
        public TraceLevel TraceSwitchLevel 
        {
            get { return this.traceSwitch.Level; }
            set { this.traceSwitch.Level = value; }
        }

        /// <summary>
        /// Gets or sets the message writer.
        /// </summary>
        /// <value>The message writer.</value>
        public ILogWriter MessageWriter
        {
            get { return messageWriter; }
            set { messageWriter = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [caller id].
        /// </summary>
        /// <value><c>true</c> if [caller id]; otherwise, <c>false</c>.</value>
        public bool CallerId
        {
            get { return callerId; }
            set { callerId = value; }
        }

        static StructureLog()
        {
            // defaultLog is assigned before the writer is built because the EventLogWriter
            // constructor itself calls DefaultLog.LogWarning when the source cannot be set up; at
            // that moment MessageWriter is still null, so such a warning reaches Trace only.
            defaultLog = new StructureLog("StructureSwitch", "ProjectStructure's default trace switcher");

            defaultLog.MessageWriter = new EventLogWriter("Scrum for Team System");

            // Registered once per application domain, since a static constructor runs once.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);
        }

        public StructureLog(string switchName, string switchDescription)
        {
            this.traceSwitch = new TraceSwitch(switchName, switchDescription);
            this.CallerId = true;
        }

        /// <summary>
        /// Logs the information.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <param name="message">The message.</param>
        public void LogInformation(string method, string message)
        {
            Log(method, message, EventLogEntryType.Information, false);
        }

        /// <summary>
        /// Logs the error.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <param name="message">The message.</param>
        public void LogError(string method, string message)
        {
            Log(method, message, EventLogEntryType.Error, false);
        }

        /// <summary>
        /// Logs the error.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <param name="message">The message.</param>
        public void ForceError(string method, string message)
        {
            Log(method, message, EventLogEntryType.Error, true);
        }

        /// <summary>
        /// Logs the message with the given entry type.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <param name="message">The message.</param>
        public void Log(string method, string message, EventLogEntryType eventLogEntryType, bool force)
        {
            bool TracingEnabled = false;
            // The setting is read on every call; a missing or unparsable value leaves
            // TracingEnabled false.
            Boolean.TryParse(ConfigurationManager.AppSettings["TracingEnabled"], out TracingEnabled);

            // force, used by ForceError, bypasses the setting; the trace switch plays no part in
            // this path and nothing is written to Trace.
            if (TracingEnabled || force)
            {
                if (messageWriter != null)
                {
                    messageWriter.WriteMessage(method, message, eventLogEntryType);
                }
            }
        }

        /// <summary>
        /// Overload resolution matters here: a call with exactly two strings binds to
        /// LogError(method, message) and takes the TracingEnabled path, while one, three or more
        /// strings, or an explicit array, come here and are gated by the switch.
        /// </summary>
        public void LogError(params string[] errorMsgArray)
        {
            if (traceSwitch.TraceError)
            {
                string msg = string.Concat(errorMsgArray);
                // Error lines put a space between the caller prefix and the message; warning lines
                // do not.
                Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Error! {0} {1}", GetCaller(), msg));

                if (messageWriter != null)
                {
                    messageWriter.WriteMessage(null, msg, EventLogEntryType.Error);
                }
            }
        }

        public void LogErrorIf(bool isTrue, params string[] errorMsgArray)
        {
            // Logs only when isTrue is false, so the argument is the condition expected to hold;
            // the other If methods follow the same rule.
            if (!isTrue)
            {
                this.LogError(errorMsgArray);
            }
        }

        public Exception LogError(Exception ex, params string[] errorMsgArray)
        {
            // An empty array skips the leading message, so LogError(ex) logs only the exception
            // chain.
            if (errorMsgArray.Length > 0)
            {
                this.LogError(errorMsgArray);
            }
            // Walks the InnerException chain outermost first, logging one error line per
            // exception: its message, " - ", then its stack trace.
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                this.LogError(e.Message, " - ", e.StackTrace);
            }
            // Returning the same exception lets callers write throw LogError(new ...), as the work
            // item wrappers do.
            return ex;
        }

        /// <param name="isTrue"></param>
        /// <param name="ex"></param>
        public void LogErrorIf(bool isTrue, Exception ex)
        {
            if (!isTrue)
            {
                this.LogError(ex);
            }
        }

        public void LogWarning(params string[] warnMsgArray)
        {
            if (this.traceSwitch.TraceWarning)
            {
                string msg = string.Concat(warnMsgArray);
                Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Warning! {0}{1}", GetCaller(), msg));

                if (messageWriter != null)
                {
                    messageWriter.WriteMessage(null, msg, EventLogEntryType.Warning);
                }
            }
        }

        public void LogWarningIf(bool isTrue, params string[] warnMsgArray)
        {
            if (!isTrue)
            {
                this.LogWarning(warnMsgArray);
            }
        }

        public void LogInfo(params string[] infoMsgArray)
        {
            // Info and verbose messages go to Trace only and never reach the message writer.
            if (this.traceSwitch.TraceInfo)
            {
                Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1}", GetCaller(), string.Concat(infoMsgArray)));
            }
        }

        public void LogInfoIf(bool isTrue, params string[] infoMsgArray)
        {
            if (!isTrue)
            {
                this.LogInfo(infoMsgArray);
            }
        }

        public void LogVerbose(params string[] msgArray)
        {
            if (this.traceSwitch.TraceVerbose)
            {
                Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1}", GetCaller(), string.Concat(msgArray)));
            }
        }

        public void LogVerboseIf(bool isTrue, params string[] msgArray)
        {
            if (!isTrue)
            {
                this.LogVerbose(msgArray);
            }
        }

        public void LogVerboseEnter(params string[] msgArray)
        {
            if (this.traceSwitch.TraceVerbose)
            {
                // The Enter, Exit and EnterExit variants differ only in the prefix word; each
                // names the method that called it.
                Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Entered {0}{1}", GetCaller(), string.Concat(msgArray)));
            }
        }
        
        public void LogVerboseExit(params string[] msgArray)
        {
            if (this.traceSwitch.TraceVerbose)
            {
                Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Exiting {0}{1}", GetCaller(), string.Concat(msgArray)));
            }
        }

        public void LogVerboseEnterExit(params string[] msgArray)
        {
            if (this.traceSwitch.TraceVerbose)
            {
                Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Entered/Exiting {0}{1}", GetCaller(), string.Concat(msgArray)));
            }
        }

        private string GetCaller()
        {
            string msg = string.Empty;

            // With CallerId off the prefix is empty and no stack trace is taken, avoiding its cost
            // on every message.
            if (callerId)
            {
                StackTrace stackTrace = new StackTrace();
                // The first frames are GetCaller and the logging method that called it, so the
                // first frame whose declaring type is not StructureLog is the code that called the
                // log.
                for (int depth = 0; depth < stackTrace.FrameCount; depth++)
                {
                    if (stackTrace.GetFrame(depth).GetMethod().DeclaringType != typeof(StructureLog))
                    {
                        StackFrame frame = stackTrace.GetFrame(depth);
                        MethodBase method = frame.GetMethod();

                        StringBuilder argComponent = new StringBuilder();
                        // Only parameter names are listed, not values: a call from SetField(string
                        // fieldName, object value) gives
                        // "Fendetra.TeamSystem.Scrum.Common.CustomWorkItem.SetField(fieldName,value)
                        // : ".
                        foreach (ParameterInfo param in method.GetParameters())
                        {
                            argComponent.Append(msg);
                            argComponent.Append(param.Name);
                            argComponent.Append(",");
                        }
                        string arguments = argComponent.ToString();
                        // Removes the comma left after the last name; a method with no parameters
                        // gives "()".
                        arguments = arguments.TrimEnd(new char[] { ',' });

                        StringBuilder msgComponent = new StringBuilder();
                        msgComponent.Append(method.DeclaringType.FullName);
                        msgComponent.Append(".");
                        msgComponent.Append(method.Name);
                        msgComponent.Append("(");
                        msgComponent.Append(arguments);
                        msgComponent.Append(") : ");

                        msg = msgComponent.ToString();
                        break;
                    }
                }
            }
            // If every frame belongs to StructureLog, the loop finds no caller and the empty
            // string is returned.
            return msg;
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            Exception ex = (Exception)args.ExceptionObject;
            // An explicit array is passed so this binds to the params overload and is gated by the
            // switch; two loose strings would bind to the method/message overload instead.
            StructureLog.DefaultLog.LogError(new string[] { "Uncaught Exception.  App terminating. ", ex.Message });
        }
    }
}
