// Stand-in for what IIS does for a WCF call under aspNetCompatibilityEnabled: Mono's WCF runs the
// operation without HttpContext.Current, so this service behaviour sets it from the call's request
// context before the operation and clears it after the reply. Registered in Web.config.
namespace Stubs
{
    using System;
    using System.Reflection;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Configuration;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;
    using System.Web;

    public class HttpContextBehavior : BehaviorExtensionElement, IServiceBehavior, IDispatchMessageInspector
    {
        public override Type BehaviorType => typeof(HttpContextBehavior);

        protected override object CreateBehavior() => new HttpContextBehavior();

        public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host)
        {
            foreach (ChannelDispatcher channel in host.ChannelDispatchers)
                foreach (var endpoint in channel.Endpoints)
                    endpoint.DispatchRuntime.MessageInspectors.Add(this);
        }

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            var requestContext = OperationContext.Current.RequestContext;
            var info = requestContext.GetType().GetField("context", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(requestContext);
            HttpContext.Current = (HttpContext)info.GetType().GetProperty("Source").GetValue(info);
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState) => HttpContext.Current = null;

        public void AddBindingParameters(ServiceDescription description, ServiceHostBase host,
            System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters) { }

        public void Validate(ServiceDescription description, ServiceHostBase host) { }
    }
}
