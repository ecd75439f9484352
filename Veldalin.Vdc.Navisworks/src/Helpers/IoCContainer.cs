/*
 * Builds one lazily created Unity container, shared process-wide, that maps the plugin's mediator,
 * logger and helper interfaces to concrete types. Each registration except one is an instance
 * resolved once and held by the container, so every later resolve returns that same object.
 */
using System;
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Utilities.Logging;
using Unity;
using Unity.Lifetime;

namespace Veldalin.Vdc.Navisworks.Helpers
{
    public class IoCContainer : IIoCContainer
    {
        public static IIoCContainer Instance => Lazy.Value;

        private static readonly Lazy<IoCContainer>
            Lazy = new Lazy<IoCContainer>(() => new IoCContainer());

        public IUnityContainer Container { get; set; }

        /// <summary>
        /// The constructor is private, so the container is built only on the first read of
        /// Instance, through Lazy.
        /// </summary>
        private IoCContainer()
        {
            Container = new UnityContainer();
            
            // Unity builds each concrete type here from its constructor. Any interface that a
            // constructor needs must therefore be registered above it.
            Container.RegisterInstance<IAnalyticsMediator>(
                Container.Resolve<AnalyticsMediator>(),
                new ContainerControlledLifetimeManager());
            Container.RegisterInstance<IVeldalinLogger>(
                Container.Resolve<LoggerMediator>(),
                new ContainerControlledLifetimeManager());
            Container.RegisterInstance<IObservationsMediator>(
                Container.Resolve<ObservationsMediator>(),
                new ContainerControlledLifetimeManager()
            );
            Container.RegisterInstance<IPermissionsMediator>(
                Container.Resolve<PermissionsMediator>(),
                new ContainerControlledLifetimeManager()
            );
            // This is registered as a type with no lifetime manager, so each resolve builds a new
            // mediator. It must come before the next step, because the
            // ConfigurableFieldSetsManager constructor takes an IConfigurableFieldSetsMediator.
            Container.RegisterType<IConfigurableFieldSetsMediator, ConfigurableFieldSetsMediator>();
            Container.RegisterInstance<IConfigurableFieldSetsManager>(
                Container.Resolve<ConfigurableFieldSetsManager>(),
                new ContainerControlledLifetimeManager()
            );
            Container.RegisterInstance<ILazyLoader>(
                Container.Resolve<LazyLoader>(),
                new ContainerControlledLifetimeManager()
            );
            Container.RegisterInstance<IBimFileHelper>(
                Container.Resolve<BimFileHelper>(),
                new ContainerControlledLifetimeManager()
            );
            Container.RegisterInstance<IAnalyticsHelper>(
                Container.Resolve<AnalyticsHelper>(),
                new ContainerControlledLifetimeManager());
        }
    }
}
