// IIS stand-in (stubs/, not part of the product). On Windows the site ZenleRix runs under IIS,
// whose Global.RegisterRoutes adds a WCF ServiceRoute per service; Mono 6.8 has no ServiceRoute and
// Debian's xsp4 does not run on it. This console program does IIS's part and no more: an ASP.NET
// application domain over the site folder (Web.config, bin/), one WebServiceHost per route that
// Global.RegisterRoutes registers, and host-side what IIS/.NET WCF does and Mono's WCF doesn't.
// Usage: mono SiteHost.exe SITE_DIR PORT   (serves http://127.0.0.1:PORT/api/NAME; stop it with kill)
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Xml;

namespace SiteHost
{
    /// <summary>
    /// IIS 替身的入口: 在网站目录上建 ASP.NET 应用程序域, 在其中开各路由的服务
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: mono SiteHost.exe SITE_DIR PORT");
                return 2;
            }
            string siteDir = Path.GetFullPath(args[0]);
            int port = int.Parse(args[1]);

            // ASP.NET loads the host's own type from the site's bin/
            string exe = Assembly.GetExecutingAssembly().Location;
            string copy = Path.Combine(siteDir, "bin", Path.GetFileName(exe));
            if (Path.GetFullPath(exe) != copy)
            {
                File.Copy(exe, copy, true);
            }

            Runner runner = (Runner)ApplicationHost.CreateApplicationHost(typeof(Runner), "/", siteDir);
            runner.Start(port);
            Console.WriteLine("listening on http://127.0.0.1:{0}/api/", port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }

    /// <summary>
    /// 网站应用程序域里的部分: 读 Global.asax 与 Global.RegisterRoutes, 为每条路由开服务
    /// </summary>
    public class Runner : MarshalByRefObject
    {
        private readonly List<ServiceHost> hosts = new List<ServiceHost>();

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void Start(int port)
        {
            // Routes come from reading RegisterRoutes' instructions, not from running it. Only a
            // literal URL string directly followed by a typeof(service) is served, so a route
            // whose URL is built at run time or read from configuration is missing here, whereas
            // under IIS the method itself runs.
            foreach (KeyValuePair<string, Type> route in Routes(GlobalType()))
            {
                RouteHost host = new RouteHost(route.Value, new Uri("http://127.0.0.1:" + port + "/" + route.Key));
                if (host.Description.Endpoints.Count == 0)
                {
                    Console.WriteLine("{0}: {1} has no operation, route skipped", route.Key, route.Value.FullName);
                    continue;
                }
                host.Open();
                hosts.Add(host);
                Console.WriteLine("{0}: {1}", route.Key, route.Value.FullName);
            }
        }

        /// <summary>
        /// Global.asax 的 Inherits 所指的类 (在 bin/ 的程序集里)
        /// </summary>
        private static Type GlobalType()
        {
            string asax = File.ReadAllText(Path.Combine(HttpRuntime.AppDomainAppPath, "Global.asax"));
            string name = Regex.Match(asax, "Inherits\\s*=\\s*\"([^\"]+)\"").Groups[1].Value;
            foreach (string dll in Directory.GetFiles(HttpRuntime.BinDirectory, "*.dll"))
            {
                AssemblyName assemblyName;
                try
                {
                    assemblyName = AssemblyName.GetAssemblyName(dll);
                }
                catch (BadImageFormatException)
                {
                    continue;
                }
                Type type = Assembly.Load(assemblyName).GetType(name);
                if (type != null)
                {
                    return type;
                }
            }
            throw new TypeLoadException("Global.asax: " + name + " is in no assembly of bin/");
        }

        /// <summary>
        /// Global.RegisterRoutes 登记的路由. It can't run here (no ServiceRoute on Mono), so its
        /// instructions are read: each route is a ldstr (the route's URL) followed by a ldtoken
        /// (the service type).
        /// </summary>
        private static List<KeyValuePair<string, Type>> Routes(Type global)
        {
            MethodInfo method = global.GetMethod("RegisterRoutes", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            byte[] il = method.GetMethodBody().GetILAsByteArray();
            Dictionary<short, OpCode> opCodes = new Dictionary<short, OpCode>();
            foreach (FieldInfo field in typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                OpCode code = (OpCode)field.GetValue(null);
                opCodes[code.Value] = code;
            }

            List<KeyValuePair<string, Type>> routes = new List<KeyValuePair<string, Type>>();
            string url = null;
            for (int i = 0; i < il.Length; )
            {
                OpCode op = il[i] == 0xFE ? opCodes[(short)(0xFE00 | il[i + 1])] : opCodes[il[i]];
                i += op.Size;
                if (op == OpCodes.Ldstr)
                {
                    url = method.Module.ResolveString(BitConverter.ToInt32(il, i));
                }
                else if (op == OpCodes.Ldtoken && url != null)
                {
                    routes.Add(new KeyValuePair<string, Type>(url, method.Module.ResolveType(BitConverter.ToInt32(il, i))));
                    url = null;
                }
                switch (op.OperandType)
                {
                    case OperandType.InlineNone: break;
                    case OperandType.ShortInlineBrTarget:
                    case OperandType.ShortInlineI:
                    case OperandType.ShortInlineVar: i += 1; break;
                    case OperandType.InlineVar: i += 2; break;
                    case OperandType.InlineI8:
                    case OperandType.InlineR: i += 8; break;
                    case OperandType.InlineSwitch: i += 4 + 4 * BitConverter.ToInt32(il, i); break;
                    default: i += 4; break;
                }
            }
            return routes;
        }
    }

    /// <summary>
    /// 一条路由的 WebServiceHost, 做 IIS 下 .NET 的 WCF 所做而 Mono 不做的几件事
    /// </summary>
    public class RouteHost : WebServiceHost
    {
        private readonly Type serviceType;
        private readonly Uri address;

        public RouteHost(Type serviceType, Uri address)
        {
            this.serviceType = serviceType;
            this.address = address;
            InitializeDescription(serviceType, new UriSchemeKeyedCollection(address));
        }

        /// <summary>
        /// Mono's own description adds each IOperationBehavior of a class contract twice when the
        /// class implements an interface (WMS), and skips private [OperationContract] methods: the
        /// contracts are read here with ContractDescription.GetContract(contract type).
        /// </summary>
        protected override ServiceDescription CreateDescription(out IDictionary<string, ContractDescription> implementedContracts)
        {
            ServiceDescription description = ServiceDescription.GetService(serviceType);
            implementedContracts = new Dictionary<string, ContractDescription>();
            WebHttpBinding web = new WebHttpBinding();
            web.MaxReceivedMessageSize = int.MaxValue;
            web.MaxBufferSize = int.MaxValue;
            web.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            web.ContentTypeMapper = new ContentTypeMapper();
            web.HostNameComparisonMode = HostNameComparisonMode.Exact;
            BindingElementCollection elements = web.CreateBindingElements();
            elements[0] = new EmptyBodyEncoding((MessageEncodingBindingElement)elements[0]);
            CustomBinding binding = new CustomBinding(elements);

            List<Type> contracts = new List<Type>();
            if (serviceType.IsDefined(typeof(ServiceContractAttribute), false))
            {
                contracts.Add(serviceType);
            }
            foreach (Type type in serviceType.GetInterfaces())
            {
                if (type.IsDefined(typeof(ServiceContractAttribute), false))
                {
                    contracts.Add(type);
                }
            }
            foreach (Type type in contracts)
            {
                ContractDescription contract = ContractDescription.GetContract(type);
                AddPrivateOperations(contract, type);
                if (contract.Operations.Count == 0)
                {
                    continue;
                }
                implementedContracts[contract.ConfigurationName] = contract;
                ServiceEndpoint endpoint = new ServiceEndpoint(contract, binding, new EndpointAddress(address));
                WebHttpBehavior behavior = new WebHttpBehavior();
                behavior.DefaultOutgoingResponseFormat = WebMessageFormat.Json;
                endpoint.Behaviors.Add(behavior);
                endpoint.Behaviors.Add(new HttpContextInitializer());
                description.Endpoints.Add(endpoint);
            }
            return description;
        }

        /// <summary>
        /// 私有的 [OperationContract] 方法 (IIS 下的 WCF 收入契约, Mono 跳过): 照 Mono 自己的样子补上
        /// </summary>
        private static void AddPrivateOperations(ContractDescription contract, Type type)
        {
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!method.IsDefined(typeof(OperationContractAttribute), false) || contract.Operations.Find(method.Name) != null)
                {
                    continue;
                }
                string action = contract.Namespace + contract.Name + "/" + method.Name;
                OperationDescription operation = new OperationDescription(method.Name, contract);
                operation.SyncMethod = method;
                MessageDescription input = new MessageDescription(action, MessageDirection.Input);
                input.Body.WrapperName = method.Name;
                input.Body.WrapperNamespace = contract.Namespace;
                foreach (ParameterInfo parameter in method.GetParameters())
                {
                    MessagePartDescription part = new MessagePartDescription(parameter.Name, contract.Namespace);
                    part.Type = parameter.ParameterType;
                    part.Index = parameter.Position;
                    input.Body.Parts.Add(part);
                }
                MessageDescription output = new MessageDescription(action + "Response", MessageDirection.Output);
                output.Body.WrapperName = method.Name + "Response";
                output.Body.WrapperNamespace = contract.Namespace;
                output.Body.ReturnValue = new MessagePartDescription(method.Name + "Result", contract.Namespace);
                output.Body.ReturnValue.Type = method.ReturnType;
                operation.Messages.Add(input);
                operation.Messages.Add(output);
                foreach (object attribute in method.GetCustomAttributes(false))
                {
                    if (attribute is IOperationBehavior)
                    {
                        operation.Behaviors.Add((IOperationBehavior)attribute);
                    }
                }
                if (operation.Behaviors.Find<OperationBehaviorAttribute>() == null)
                {
                    operation.Behaviors.Add(new OperationBehaviorAttribute());
                }
                contract.Operations.Add(operation);
            }
        }

        /// <summary>
        /// The service class's own IServiceBehavior (it installs the service's ErrorHandler).
        /// </summary>
        protected override void OnOpening()
        {
            if (typeof(IServiceBehavior).IsAssignableFrom(serviceType) && !Description.Behaviors.Contains(serviceType))
            {
                Description.Behaviors.Add((IServiceBehavior)Activator.CreateInstance(serviceType, true));
            }
            base.OnOpening();
        }
    }

    /// <summary>
    /// Bodies sent as text/xml are read as XML (EWS), JSON as JSON, anything else raw.
    /// </summary>
    public class ContentTypeMapper : WebContentTypeMapper
    {
        public override WebContentFormat GetMessageFormatForContentType(string contentType)
        {
            string type = (contentType ?? "").Split(';')[0].Trim().ToLowerInvariant();
            if (type == "text/xml" || type == "application/xml" || type.EndsWith("+xml"))
            {
                return WebContentFormat.Xml;
            }
            return type.Contains("json") ? WebContentFormat.Json : WebContentFormat.Raw;
        }
    }

    /// <summary>
    /// An empty request body: IIS hands the operation a message without body; Mono's encoder
    /// reads it as a JSON/XML document, throws on its listener thread and ends the process.
    /// </summary>
    public class EmptyBodyEncoding : MessageEncodingBindingElement
    {
        private readonly MessageEncodingBindingElement inner;

        public EmptyBodyEncoding(MessageEncodingBindingElement inner)
        {
            this.inner = inner;
        }

        public override MessageVersion MessageVersion
        {
            get { return inner.MessageVersion; }
            set { inner.MessageVersion = value; }
        }

        public override BindingElement Clone()
        {
            return new EmptyBodyEncoding((MessageEncodingBindingElement)inner.Clone());
        }

        public override T GetProperty<T>(BindingContext context)
        {
            return inner.GetProperty<T>(context);
        }

        public override IChannelListener<TChannel> BuildChannelListener<TChannel>(BindingContext context)
        {
            context.BindingParameters.Add(this);
            return context.BuildInnerChannelListener<TChannel>();
        }

        public override MessageEncoderFactory CreateMessageEncoderFactory()
        {
            return new Factory(inner.CreateMessageEncoderFactory().Encoder);
        }

        private class Factory : MessageEncoderFactory
        {
            private readonly MessageEncoder encoder;

            public Factory(MessageEncoder inner)
            {
                encoder = new Encoder(inner);
            }

            public override MessageEncoder Encoder { get { return encoder; } }
            public override MessageVersion MessageVersion { get { return encoder.MessageVersion; } }
        }

        private class Encoder : MessageEncoder
        {
            private readonly MessageEncoder inner;

            public Encoder(MessageEncoder inner)
            {
                this.inner = inner;
            }

            public override string ContentType { get { return inner.ContentType; } }
            public override string MediaType { get { return inner.MediaType; } }
            public override MessageVersion MessageVersion { get { return inner.MessageVersion; } }
            public override bool IsContentTypeSupported(string contentType) { return inner.IsContentTypeSupported(contentType); }
            public override T GetProperty<T>() { return inner.GetProperty<T>(); }

            public override Message ReadMessage(Stream stream, int maxSizeOfHeaders, string contentType)
            {
                MemoryStream body = new MemoryStream();
                stream.CopyTo(body);
                if (body.Length == 0)
                {
                    return Message.CreateMessage(MessageVersion, (string)null);
                }
                body.Position = 0;
                return inner.ReadMessage(body, maxSizeOfHeaders, contentType);
            }

            public override Message ReadMessage(ArraySegment<byte> buffer, BufferManager bufferManager, string contentType)
            {
                if (buffer.Count == 0)
                {
                    return Message.CreateMessage(MessageVersion, (string)null);
                }
                return inner.ReadMessage(buffer, bufferManager, contentType);
            }

            public override void WriteMessage(Message message, Stream stream)
            {
                inner.WriteMessage(message, stream);
            }

            public override ArraySegment<byte> WriteMessage(Message message, int maxMessageSize, BufferManager bufferManager, int messageOffset)
            {
                return inner.WriteMessage(message, maxMessageSize, bufferManager, messageOffset);
            }
        }
    }

    /// <summary>
    /// HttpContext.Current during each call, as ASP.NET compatibility gives it under IIS.
    /// </summary>
    public class HttpContextInitializer : IEndpointBehavior, ICallContextInitializer
    {
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            foreach (DispatchOperation operation in endpointDispatcher.DispatchRuntime.Operations)
            {
                operation.CallContextInitializers.Add(this);
            }
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        public object BeforeInvoke(InstanceContext instanceContext, IClientChannel channel, Message message)
        {
            HttpContext previous = HttpContext.Current;
            HttpRequestMessageProperty http = (HttpRequestMessageProperty)message.Properties[HttpRequestMessageProperty.Name];
            // The HttpContext is built directly for each call, so no HTTP module from Web.config
            // (authentication, session and so on) runs before the operation. Under IIS the ASP.NET
            // pipeline runs those modules first.
            HttpContext.Current = new HttpContext(new WorkerRequest(message.Headers.To, http));
            return previous;
        }

        public void AfterInvoke(object correlationState)
        {
            HttpContext.Current = (HttpContext)correlationState;
        }
    }

    /// <summary>
    /// The request line of a WCF request (URL, query, verb), as HttpContext reads it.
    /// </summary>
    public class WorkerRequest : SimpleWorkerRequest
    {
        private readonly Uri uri;
        private readonly HttpRequestMessageProperty http;

        /// <summary>
        /// Only the path, query, verb, host and port are passed to HttpContext. Request headers,
        /// cookies and body are not, so Request.Headers and Request.Cookies are empty here, unlike
        /// under IIS.
        /// </summary>
        public WorkerRequest(Uri uri, HttpRequestMessageProperty http)
            : base(uri.AbsolutePath.TrimStart('/'), uri.Query.TrimStart('?'), TextWriter.Null)
        {
            this.uri = uri;
            this.http = http;
        }

        public override string GetUriPath() { return uri.AbsolutePath; }
        public override string GetQueryString() { return uri.Query.TrimStart('?'); }
        public override string GetRawUrl() { return uri.PathAndQuery; }
        public override string GetHttpVerbName() { return http.Method; }
        public override string GetServerName() { return uri.Host; }
        public override int GetLocalPort() { return uri.Port; }
    }
}
