/*
 * Provides WCF dispatch hooks for a single operation. MyAttribute, an operation behavior, adds a
 * MyParameterInspector carrying MaxLength, and replaces the operation's invoker and formatter with
 * MyOperationInvoker and CompressionMessageFormatter. Both wrappers hold the component they
 * replaced and forward every call to it, so requests and replies pass through unchanged, and
 * repeated application nests one wrapper inside another.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;
using System.ServiceModel.Configuration;
using System.ServiceModel.Web;
using System.ServiceModel.Channels;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace ZenleRix.apibase
{
    public class MyAttribute : Attribute, IOperationBehavior
    {
        public int MaxLength { get; set; }   //最大的string长度
        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }
        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
        }
        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            // Each assignment wraps the invoker or formatter current at this moment, so anything
            // set earlier ends up inside the new wrapper.
            dispatchOperation.Invoker = new MyOperationInvoker(dispatchOperation.Invoker);
            dispatchOperation.ParameterInspectors.Add(new MyParameterInspector(this.MaxLength));
            dispatchOperation.Formatter = new CompressionMessageFormatter(operationDescription.Name, dispatchOperation.Formatter);
        }
        public void Validate(OperationDescription operationDescription)
        {
        }
    }

    /// <summary>
    /// Forwards every member, IsSynchronous included, to Inner, so WCF takes the same sync or async
    /// path as the wrapped invoker.
    /// </summary>
    public class MyOperationInvoker : IOperationInvoker
    {
        private readonly IOperationInvoker Inner;

        public MyOperationInvoker(IOperationInvoker inner)
        {
            Inner = inner;
        }

        public object Invoke(object instance, object[] inputs, out object[] outputs)
        {
            return Inner.Invoke(instance, inputs, out outputs);
        }

        public virtual object[] AllocateInputs()
        {
            return Inner.AllocateInputs();
        }
        public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
        {
            return Inner.InvokeBegin(instance, inputs, callback, state);
        }

        public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
        {
            return Inner.InvokeEnd(instance, out outputs, result);
        }

        public bool IsSynchronous
        {
            get { return Inner.IsSynchronous; }
        }
    }

    public class MyParameterInspector : IParameterInspector
    {
        public int MaxLength { get; set; }
        public MyParameterInspector(int MaxLength)
        {
            this.MaxLength = MaxLength;
        }
        public void AfterCall(string operationName, object[] outputs, object returnValue, object correlationState)
        {
        }
        /// <summary>
        /// Returns null, so AfterCall receives null as correlationState; inputs are neither read
        /// nor changed.
        /// </summary>
        public object BeforeCall(string operationName, object[] inputs)
        {
            return null;
        }
    }

    /// <summary>
    /// 消息格式化(响应的压缩数据已在CompressData中)
    /// </summary>
    public class CompressionMessageFormatter : IDispatchMessageFormatter
    {
        /// <summary>
        /// The operation name is taken from the operation description at construction, while both
        /// serialization directions go straight to Inner.
        /// </summary>
        private readonly string OperationName;
        private readonly IDispatchMessageFormatter Inner;

        public CompressionMessageFormatter(string operationName, IDispatchMessageFormatter inner)
        {
            OperationName = operationName;
            Inner = inner;
        }

        public void DeserializeRequest(Message message, object[] parameters)
        {
            Inner.DeserializeRequest(message, parameters);
        }

        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {
            return Inner.SerializeReply(messageVersion, parameters, result);
        }
    }
}
