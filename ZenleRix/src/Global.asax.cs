/*
 * Maps seven URL prefixes under api/ to WCF service types when the ASP.NET application starts.
 * Each route uses WebServiceHostFactory, so each type is hosted as a web-style endpoint at its own
 * prefix.
 */
using System;
using System.Web;
using System.Web.Routing;
using System.ServiceModel.Activation;
using ZenleRix.api;

using Newtonsoft.Json;
using NLog;

namespace ZenleRix
{
    public class Global : System.Web.HttpApplication
    {
        /// <summary>
        /// Runs once per application domain before requests are served, so the routes exist before
        /// the first api/ call arrives.
        /// </summary>
        void Application_Start(object sender, EventArgs e)
        {
            // 在应用程序启动时运行的代码
            RegisterRoutes();
            
        }
        /// <summary>
        /// Each prefix must stay unique in RouteTable.Routes. The factory builds the host for the
        /// mapped type when its route is first requested.
        /// </summary>
        void RegisterRoutes()
        {
            //WMS服务
            RouteTable.Routes.Add(new ServiceRoute("api/WMS", new WebServiceHostFactory(), typeof(WMS)));
            //OMS服务
            RouteTable.Routes.Add(new ServiceRoute("api/OMS", new WebServiceHostFactory(), typeof(ZenleRix.api.OMS)));
            //FAI服务
            RouteTable.Routes.Add(new ServiceRoute("api/FAI", new WebServiceHostFactory(), typeof(ZenleRix.api.FAI)));
            //BDS服务
            RouteTable.Routes.Add(new ServiceRoute("api/QUAVABEX", new WebServiceHostFactory(), typeof(ZenleRix.api.QUAVABEX)));
            //测试
            RouteTable.Routes.Add(new ServiceRoute("api/Test", new WebServiceHostFactory(), typeof(Test)));
            //RFID服务
            RouteTable.Routes.Add(new ServiceRoute("api/RFID", new WebServiceHostFactory(), typeof(ZenleRix.api.RFID)));
            //提供给电子面单的服务
            RouteTable.Routes.Add(new ServiceRoute("api/EWS", new WebServiceHostFactory(), typeof(ZenleRix.api.EWS)));
            
        }

    }
}
