/*
 * Loads the plugin assemblies named in settings and creates an instance of every concrete
 * ITSEventProcessor type in each one. Each instance is registered with the worker process.
 * Instances that also implement IActionProducer are registered with the action logging service as
 * well, but only when that service has an output path. Each configured name is tried first as
 * given, then under the relative search path, then under the base directory. A name found in none
 * of these, or an assembly with no implementer, throws and stops the remaining names; processors
 * already registered stay registered.
 */
using System;
using System.IO;
using System.Reflection;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Services
{
    class EventProcessorsLoader
    {
        private readonly IWorkerProcess mWorkerProcess;
        private readonly IActionLoggingService mActionLoggingService;

        /// <summary>
        /// Producers are handed to the logger only when it exists and reports an output path. A
        /// null logging service is accepted and simply skipped.
        /// </summary>
        private bool HasValidActionLogService
        {
            get { return this.mActionLoggingService != null && this.mActionLoggingService.HasOutputPath; }
        }

        public EventProcessorsLoader(IWorkerProcess workerProcess, IActionLoggingService actionLoggingService)
        {
            this.mWorkerProcess = workerProcess;
            this.mActionLoggingService = actionLoggingService;
        }

        public void LoadPluginAssemblies()
        {
            foreach (string assemblyName in Properties.Settings.Default.EventServiceAssembles)
            {
                string assemblyPath = assemblyName;
                // File.Exists is checked before each attempt. For example, a missing file first
                // becomes RelativeSearchPath\name at attempt 1, then BaseDirectory\name at attempt
                // 2, and the exception is thrown at attempt 3.
                for (int attemptCount = 1; !File.Exists(assemblyPath); attemptCount++)
                {
                    switch (attemptCount)
                    {
                        case 1:
                            assemblyPath = string.Format("{0}\\{1}",AppDomain.CurrentDomain.RelativeSearchPath,assemblyName);
                            break;
                        case 2:
                            assemblyPath = string.Format("{0}\\{1}", AppDomain.CurrentDomain.BaseDirectory, assemblyName);
                            break;
                        default:
                            throw new Exception(string.Format("Unable to locate assembly '{0}'",assemblyName));
                    }
                }

                // LoadFrom loads from whichever of the three paths passed the existence check.
                Assembly assembly = Assembly.LoadFrom(assemblyPath);

                bool hasPluginImplementers = false;
                // Every concrete type assignable to ITSEventProcessor is instantiated; abstract
                // types and interfaces are passed over. Types without a parameterless constructor
                // make CreateInstance throw.
                foreach (Type type in assembly.GetTypes())
                {
                    if (typeof(ITSEventProcessor).IsAssignableFrom(type) && !type.IsAbstract)
                    {
                        ITSEventProcessor eventProcessor = (ITSEventProcessor)Activator.CreateInstance(type);

                        mWorkerProcess.RegisterEventProcessor(eventProcessor);

                        hasPluginImplementers = true;

                        // The same instance that was just registered with the worker is cast and
                        // registered as a producer, so both services share one object per type.
                        if (this.HasValidActionLogService)
                        {
                            if (typeof(IActionProducer).IsAssignableFrom(type))
                            {
                                mActionLoggingService.RegisterActionCreator((IActionProducer)eventProcessor);
                            }
                        }
                    }
                }

                // This is thrown after the type scan, so processors from earlier assemblies in the
                // loop remain registered.
                if (!hasPluginImplementers)
                {
                    throw new Exception(string.Format("Unable to load event handler plugin assembly. The specfied assembly '{0}' does not contain any valid '{1}' interface implementor.",assemblyName,typeof(ITSEventProcessor).Name));
                }

            }
        }
    }
}
