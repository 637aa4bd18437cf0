/*
 * Declares the WCF contract for label-driven calls. Each operation is a JSON POST at its own URI
 * template, takes one wrapped request and returns a response with status fields, plus table data
 * for the Get operations. OMS implements it. Every operation carries [@My(MaxLength = 10000)]; the
 * @ prefix makes C# resolve the attribute to class My exactly, without trying MyAttribute.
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
    public interface ILabelService
    {
        #region 共通标签 动态注入

        /// <summary>
        /// 基本
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ExcuteByLabel", BodyStyle = WebMessageBodyStyle.Wrapped, ResponseFormat = WebMessageFormat.Json)]
        [@My(MaxLength = 10000)]
        BaseResponse ExcuteByLabel(BaseLabelRequest request);

        /// <summary>
        /// Returns one table together with totalCount and IsCut. GetTablesByLabel instead spreads
        /// up to nine tables across list0 to list8.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetTableByLabel", BodyStyle = WebMessageBodyStyle.Wrapped, ResponseFormat = WebMessageFormat.Json)]
        [@My(MaxLength = 10000)]
        DataTableResponse GetTableByLabel(BaseLabelRequest request);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetTablesByLabel", BodyStyle = WebMessageBodyStyle.Wrapped, ResponseFormat = WebMessageFormat.Json)]
        [@My(MaxLength = 10000)]
        DataSetResponse GetTablesByLabel(BaseLabelRequest request);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SubmitTableByLabel", BodyStyle = WebMessageBodyStyle.Wrapped, ResponseFormat = WebMessageFormat.Json)]
        [@My(MaxLength = 10000)]
        BaseResponse SubmitTableByLabel(SubmitTableRequest2 request);
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SubmitTablesByLabel", BodyStyle = WebMessageBodyStyle.Wrapped, ResponseFormat = WebMessageFormat.Json)]
        [@My(MaxLength = 10000)]
        BaseResponse SubmitTablesByLabel(SubmitTablesRequest2 request);

        /// <summary>
        /// In OMS this is the only operation that skips BasRequestCheck; request.label alone
        /// selects login or advice submission.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetWhenNotLoginedIn", BodyStyle = WebMessageBodyStyle.Wrapped, ResponseFormat = WebMessageFormat.Json)]
        [@My(MaxLength = 10000)]
        DataSetResponse GetWhenNotLoginedIn(SubmitTablesRequest2 request);

        #endregion
    }
}
