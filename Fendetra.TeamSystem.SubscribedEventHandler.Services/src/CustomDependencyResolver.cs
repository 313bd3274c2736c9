/*
 * Builds and hands out one shared instance of each service. The static DependencyResolver lazily
 * creates a CustomDependencyResolver unless another IDependencyResolver is assigned first, and
 * GetImplementation forwards to it. The custom resolver runs SetUp on its first lookup. SetUp
 * constructs every service with its dependencies, stores the services keyed by interface type,
 * connects them to the action logger and loads event processor plugins.
 */
using System;
using System.Collections.Generic;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure;
using Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Services
{
    public static class DependencyResolver
    {
        #region Private Fields

        private static IDependencyResolver mInstance;

        #endregion

        #region Properties

        public static IDependencyResolver Instance
        {
            get
            {
                // The first read creates the default resolver, unless a resolver was assigned
                // earlier through the setter, in which case that one serves every later call.
                return mInstance ?? (mInstance = new CustomDependencyResolver());
            }
            set { mInstance = value; }
        }

        #endregion

        #region Operations

        public static T GetImplementation<T>()
        {
            return Instance.GetImplementationOf<T>();
        }

        #endregion
    }


    internal class CustomDependencyResolver : IDependencyResolver
    {
        #region Private Fields

        private readonly Dictionary<Type, object> mServices;
        /// <summary>
        /// Guards the one-time SetUp, since Dictionary.Add would throw on the duplicate keys of a
        /// second run.
        /// </summary>
        private bool mIsFirstRun;
        #endregion

        #region Constructor

        public CustomDependencyResolver()
        {
            mServices = new Dictionary<Type, object>();
            mIsFirstRun = true;
        }

        #endregion

        #region IDependencyResolver Members

        /// <summary>
        /// Add concrete services to be resolved/injected.
        /// </summary>
        public void SetUp()
        {
            // Construction follows the constructor dependencies: the worker process needs the
            // queue, the repository needs the connection and caching services, and the project and
            // global list services need the repository.
            IActionLoggingService aLoggingService = new ActionLogService();
            ICachingService aCachingService = new CachingService();
            ITSEventQueueService aTsEventQueue = new EventQueueService();
            IWorkerProcess aWorkerProcess = new WorkerProcess(aTsEventQueue);
            IServerConnectionService aConnectionService = new ServerConnectionService();
            IWorkItemStoreRepository aRepository = new WorkItemStoreRepository(aConnectionService, aCachingService);
            IProjectListService aProjectService = new ProjectListService(aRepository);
            IUserAuthentication aUserVerificationService = new UserAuthenticationService();
            IGlobalListService aGlobalListService = new GlobalListService(aRepository);

            mServices.Add(typeof(ICachingService), aCachingService);
            mServices.Add(typeof(ITSEventQueueService), aTsEventQueue);
            mServices.Add(typeof(IWorkerProcess), aWorkerProcess);
            mServices.Add(typeof(IServerConnectionService), aConnectionService);
            mServices.Add(typeof(IWorkItemStoreRepository), aRepository);
            mServices.Add(typeof(IProjectListService), aProjectService);
            mServices.Add(typeof(IGlobalListService), aGlobalListService);
            mServices.Add(typeof(IUserAuthentication), aUserVerificationService);
            mServices.Add(typeof(IActionLoggingService), aLoggingService);


            // Producers are wired to the logger only when a log path is configured. Without one
            // they have no handlers, so the caching service rethrows its read errors instead of
            // reporting them.
            if (aLoggingService.HasOutputPath)
            {
                aLoggingService.RegisterActionCreator(aTsEventQueue);
                aLoggingService.RegisterActionCreator(aWorkerProcess);
                aLoggingService.RegisterActionCreator(aConnectionService);
                aLoggingService.RegisterActionCreator(aRepository);
                aLoggingService.RegisterActionCreator(aUserVerificationService);
                aLoggingService.RegisterActionCreator(aCachingService);
                aLoggingService.RegisterActionCreator(aGlobalListService);
            }

            // Plugins load only after every service is registered and logging is wired, and they
            // receive the worker process and the logger.
            EventProcessorsLoader loader = new EventProcessorsLoader(aWorkerProcess, aLoggingService);

            loader.LoadPluginAssemblies();

            aLoggingService.EventMessage = "Services Setup";
        }

        public T GetImplementationOf<T>()
        {
            // The flag is cleared before SetUp runs, so a lookup made while SetUp is still running
            // does not start it again.
            if (mIsFirstRun)
            {
                mIsFirstRun = false;
                SetUp();
            }
            // Lookup uses the exact requested type, so only the registered interfaces resolve, and
            // asking for a concrete class such as CachingService throws.
            if (!mServices.ContainsKey(typeof(T)))
            {
                throw new Exception(string.Format("No service matches the specfied type '{0}'", typeof(T).Name));
            }

            return (T)mServices[typeof(T)];
        }

        #endregion
    }
}
