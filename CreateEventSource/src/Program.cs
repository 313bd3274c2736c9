/*
 * Registers the event source named by the first command-line argument under the Application log if
 * it is not yet registered, then writes and prints a confirmation; with no argument it prints
 * usage.
 */
using System;
using System.Diagnostics;

namespace CreateEventSource
{
    class Program
    {
        static void Main(string[] args)
        {
            if ((args != null) && (args.Length > 0))
            {
                var elNew = new EventLog("Application");
                string sEventSource = args[0];
                elNew.Source = sEventSource;
                // An already registered source is left as is, so rerunning with the same name
                // prints nothing.
                if (!(EventLog.SourceExists(sEventSource)))
                {
                    EventLog.CreateEventSource(elNew.Source, "Application");
                    // Only the entry write is guarded; a failure in CreateEventSource above is not
                    // caught.
                    try
                    {
                        elNew.WriteEntry("EventSource created: " + sEventSource);
                        Console.Write("EventSource created: " + sEventSource);
                    }
                    catch (Exception exWrite)
                    {
                        Console.Write("WriteEntry failed: " + exWrite.Message);
                    }
                }

                elNew = null;
            }
            else
            {
                DisplayUsage();
            }
        }
        static void DisplayUsage()
        {
            Console.WriteLine("Usage: CreateEventSource [EventSourceName]");
        }
    }
}
