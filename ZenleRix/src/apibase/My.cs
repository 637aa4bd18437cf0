/*
 * As a service behavior, registers ErrorHandler and applies MyAttribute's per-operation wrapping
 * to every operation of every endpoint the host dispatches. MaxLength is handed to each new
 * MyParameterInspector.
 */
using System;
using System.Security;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace ZenleRix.apibase
{
    public class My : Attribute, IServiceBehavior
    {
        public int MaxLength { get; set; }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
            {
                foreach (EndpointDispatcher endpointDispatcher in dispatcher.Endpoints)
                {
                    // Added once per endpoint, so a channel dispatcher with several endpoints
                    // holds several ErrorHandler instances.
                    dispatcher.ErrorHandlers.Add(new ErrorHandler());
                    foreach (DispatchOperation operation in endpointDispatcher.DispatchRuntime.Operations)
                    {
                        // Each operation gets its own inspector, and the invoker and formatter
                        // wrap whatever was set before.
                        operation.ParameterInspectors.Add(new MyParameterInspector (this.MaxLength));
                        operation.Invoker = new MyOperationInvoker(operation.Invoker);
                        operation.Formatter = new CompressionMessageFormatter(operation.Name, operation.Formatter);
                    }

                }
            }
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }
}
