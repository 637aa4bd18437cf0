/*
 * Declares a WCF contract of JSON POST operations returning BaseResponse: batch label execution,
 * and saving box detail for an inbound bill and for a check. Each carries [@My(MaxLength =
 * 15000)], a higher limit than ILabelService's 10000.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using BrivoVio;
using BrivoVio.Model;
using ZenleRix.apibase;
using ZenleRix.request;
using ZenleRix.response;

namespace ZenleRix.api
{
    [ServiceContract]
    public interface IRFID
    {
        /// <summary>
        /// 服务端批量执行标签,无存储过程返回
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ExecuteByLabel", BodyStyle = WebMessageBodyStyle.Wrapped, ResponseFormat = WebMessageFormat.Json)]
        [@My(MaxLength = 15000)]
        BaseResponse ExecuteByLabel(BaseLabelRequest request);

        /// <summary>
        /// With the Wrapped body style, the JSON body member must be named after the parameter,
        /// here boxDetial as spelled.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveBoxDetail2InBill", BodyStyle = WebMessageBodyStyle.Wrapped, ResponseFormat = WebMessageFormat.Json)]
        [@My(MaxLength = 15000)]
        BaseResponse SaveBoxDetail2InBill(URInBoxDetail boxDetial);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveCheckBoxInfo", BodyStyle = WebMessageBodyStyle.Wrapped, ResponseFormat = WebMessageFormat.Json)]
        [@My(MaxLength = 15000)]
        BaseResponse SaveCheckBoxInfo(URCheckBoxDetail boxDetial);
    }
}
