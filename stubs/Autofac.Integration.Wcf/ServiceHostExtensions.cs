// Stand-in for Autofac.Integration.Wcf: only the members SoundStudio calls.
using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Autofac.Integration.Wcf
{
    public static class ServiceHostExtensions
    {
        /// <summary>
        /// Makes the host take its service instances from <paramref name="container"/>, resolved by the contract type;
        /// each instance is resolved in its own lifetime scope, ended when WCF releases the instance.
        /// </summary>
        public static void AddDependencyInjectionBehavior<TContract>(this ServiceHostBase serviceHost, ILifetimeScope container)
        {
            AddDependencyInjectionBehavior(serviceHost, typeof(TContract), container);
        }

        /// <summary>
        /// Unlike Autofac's extension, which throws here when the contract type isn't registered in
        /// the container, this stub checks only the host and fails first when WCF asks for an
        /// instance.
        /// </summary>
        public static void AddDependencyInjectionBehavior(this ServiceHostBase serviceHost, Type contractType, ILifetimeScope container)
        {
            if (serviceHost == null)
            {
                throw new ArgumentNullException(nameof(serviceHost));
            }

            serviceHost.Description.Behaviors.Add(new AutofacDependencyInjectionServiceBehavior(container, contractType));
        }
    }

    public class AutofacDependencyInjectionServiceBehavior : IServiceBehavior
    {
        private readonly ILifetimeScope container;
        private readonly Type contractType;

        public AutofacDependencyInjectionServiceBehavior(ILifetimeScope container, Type contractType)
        {
            this.container = container ?? throw new ArgumentNullException(nameof(container));
            this.contractType = contractType ?? throw new ArgumentNullException(nameof(contractType));
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcherBase channelDispatcherBase in serviceHostBase.ChannelDispatchers)
            {
                var channelDispatcher = channelDispatcherBase as ChannelDispatcher;
                if (channelDispatcher == null)
                {
                    continue;
                }

                foreach (var endpoint in channelDispatcher.Endpoints)
                {
                    if (!endpoint.IsSystemEndpoint)
                    {
                        endpoint.DispatchRuntime.InstanceProvider = new AutofacInstanceProvider(container, contractType);
                    }
                }
            }
        }
    }

    public class AutofacInstanceProvider : IInstanceProvider
    {
        private readonly ILifetimeScope container;
        private readonly Type contractType;

        public AutofacInstanceProvider(ILifetimeScope container, Type contractType)
        {
            this.container = container;
            this.contractType = contractType;
        }

        public object GetInstance(InstanceContext instanceContext)
        {
            return GetInstance(instanceContext, null);
        }

        public object GetInstance(InstanceContext instanceContext, Message message)
        {
            var scope = container.BeginLifetimeScope();
            instanceContext.Closed += (sender, e) => scope.Dispose();
            return scope.Resolve(contractType);
        }

        /// <summary>
        /// This stub leaves this empty and ends the lifetime scope when the instance context
        /// closes, unlike Autofac's provider, which ends it here.
        /// </summary>
        public void ReleaseInstance(InstanceContext instanceContext, object instance)
        {
        }
    }
}
