/*
 * Declares a WCF contract with one JSON POST operation, ExcuteCreateOutBill, which takes no body
 * parameters and returns a response.response.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using ZenleRix.response;
using ZenleRix.apibase;
using ZenleRix.request;
using BrivoVio;

namespace ZenleRix.api
{
    [ServiceContract]
    public interface IEWSService
    {
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ExcuteCreateOutBill", BodyStyle = WebMessageBodyStyle.Wrapped, ResponseFormat = WebMessageFormat.Json)]
        response.response ExcuteCreateOutBill();
    }
}
