// Bill service stand-in (stubs/BillService): not part of the product. 001's WmsService.ZenvivelI_BillClient
// calls a remote bill service (contract ZenvivelI_Bill) when the SDI_Config setting WMSCallType is not
// "ado"; that server can't be had here. This small program hosts the same contract over
// basicHttpBinding on 127.0.0.1 and hands each call to the LgcWMS class the module names, so the
// remote path does the same work as the in-process one.
// Start: mono BillService.exe <port> [<connection string>]
using System;
using System.ServiceModel;
using System.Threading;

namespace BillServiceStandIn
{
    /// <summary>
    /// 单据服务替身：启动 ZenvivelI_Bill 服务
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// 没有给连接串时用的库(与发布的配置相同)
        /// </summary>
        private const string DefaultConnString = "Data Source=127.0.0.1,14330;Initial Catalog=ZenleRix;User ID=sa;Password=sa";

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: mono BillService.exe <port> [<connection string>]");
                return 2;
            }
            BillService.ConnString = args.Length > 1 ? args[1] : DefaultConnString;

            BasicHttpBinding binding = new BasicHttpBinding();
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.MaxBufferSize = int.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            binding.SendTimeout = binding.ReceiveTimeout = TimeSpan.FromMinutes(10);

            Uri address = new Uri("http://127.0.0.1:" + int.Parse(args[0]) + "/BillService");
            ServiceHost host = new ServiceHost(typeof(BillService), address);
            host.AddServiceEndpoint(typeof(BrivoVio.WmsService.ZenvivelI_Bill), binding, "");
            host.Open();
            Console.WriteLine("Bill service stand-in on {0}, database {1}", address, BillService.ConnString);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
