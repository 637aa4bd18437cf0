/*
 * A WCF service exposes POST endpoints through which clients run server logic selected by a
 * "label" string, submit tables, log in and check or run warehouse tasks. Most endpoints run
 * BasRequestCheck first and on failure return only the base error response. They then call a logic
 * class and copy IsAsk, IsOK, Msg and MsgList into the response with IniBasResponseWithModel.
 * GetTableByLabel and GetDataSetByLabel also serialize the whole response to JSON, store it
 * gzip-compressed and Base64-encoded in CompressData, then clear the plain lists, so clients must
 * read the data from CompressData. ExcuteByLabel's session-invalidation label, GetWhenNotLoginedIn
 * and UserLogin skip the request check.
 */
using ZenleRix.request;
using ZenleRix.response;
using ZenleRix.apibase;
using BrivoVio;
using System.Data;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ServiceModel;
using System.ServiceModel.Web;
using BrivoVio.Model;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

namespace ZenleRix.api
{
    /// <summary>
    /// 数据交换层,对MBS服务端提供WebInvoke
    /// </summary>
    [ServiceContract]
    public class WMS : BasAPI
    {
        /// <summary>
        /// 执行标签方法
        /// </summary>
        /// <param name="request">请求</param>
        /// <returns></returns>
        [MyAttribute]
        [OperationContract]
        [WebInvoke(UriTemplate = "ExcuteByLabel", Method = "POST")]
        public BaseResponse ExcuteByLabel(BaseLabelRequest request)
        {
            BaseResponse response = new BaseResponse();

            // This label is handled before BasRequestCheck, so a session key can be invalidated
            // without the request passing the usual check. The response is returned with its
            // default values.
            if (request.label == "InvalidateSessionKey")
            {
                LgcSDI.InvalidateSessionKey(request.SessionKey, request.CompanyID, request.UserID);
                return response;
            }
            if (!BasRequestCheck(request))
            {
                response.iniWithBas(GetBasResponse4Error());
                return response;
            }
            // The label selects the server-side operation, and request.list supplies its string
            // arguments in order.
            BaseModel model = LgcLabel.ExcuteByLabel(request.CompanyID, request.label, request.list);

            this.IniBasResponseWithModel(response, model);
            return response;
        }

        /// <summary>
        /// 执行标签方法,返回DataTable
        /// </summary>
        /// <param name="request">请求</param>
        /// <returns></returns>
        [MyAttribute]
        [OperationContract]
        [WebInvoke(UriTemplate = "GetTableByLabel", Method = "POST")]
        public DataTableResponse GetTableByLabel(BaseLabelRequest request)
        {
            string stra = OperationContext.Current.IncomingMessageProperties.ToString();
            DataTableResponse response = new DataTableResponse();
            if (!BasRequestCheck(request))
            {
                response.iniWithBas(GetBasResponse4Error());
                return response;
            }
            BaseDataTable model = LgcLabel.GetTableByLabel(request.CompanyID, request.label, request.list);

            this.IniBasResponseWithModel(response, model);
            // IsCut is copied even when the call failed, while the count and the rows are copied
            // only on success.
            response.IsCut = model.IsCut;
            if (response.IsOK)
            {
                response.totalCount = model.totalCount;
                response.list = model.list;
            }
            // The JSON is taken while response.list still holds the rows, so the compressed
            // payload includes them. CompressData itself is still unset at this point.
            string strjson = Util.JsonSerializerBySingleData(response);
            response.CompressData = Util.GZipCompressString(strjson);
            // Clearing the list after compression keeps the rows from being sent twice, once as
            // plain data and once compressed.
            response.list = null;
            return response;
        }

        /// <summary>
        /// 执行标签方法,返回DataSet
        /// </summary>
        /// <param name="request">请求</param>
        /// <returns></returns>
        [MyAttribute]
        [OperationContract]
        [WebInvoke(UriTemplate = "GetDataSetByLabel", Method = "POST")]
        public DataSetResponse GetDataSetByLabel(BaseLabelRequest request)
        {
            DataSetResponse response = new DataSetResponse();
            if (!BasRequestCheck(request))
            {
                response.iniWithBas(GetBasResponse4Error());
                return response;
            }
            // The model carries up to ten result lists, which are mapped one-to-one onto list0 to
            // list9 below.
            BaseDataSet model = LgcLabel.GetTablesByLabel(request.CompanyID, request.label, request.list);

            this.IniBasResponseWithModel(response, model);
            if (response.IsOK)
            {
                response.list0 = model.list0;
                response.list1 = model.list1;
                response.list2 = model.list2;
                response.list3 = model.list3;
                response.list4 = model.list4;
                response.list5 = model.list5;
                response.list6 = model.list6;
                response.list7 = model.list7;
                response.list8 = model.list8;
                response.list9 = model.list9;
            }
            // Same compress-then-clear sequence as GetTableByLabel. All ten lists are cleared
            // whether or not they held data.
            string strjson = Util.JsonSerializerBySingleData(response);
            response.CompressData = Util.GZipCompressString(strjson);
            response.list0 = null;
            response.list1 = null;
            response.list2 = null;
            response.list3 = null;
            response.list4 = null;
            response.list5 = null;
            response.list6 = null;
            response.list7 = null;
            response.list8 = null;
            response.list9 = null;
            return response;
        }

        /// <summary>
        /// 执行标签方法,提交DataTable
        /// </summary>
        /// <param name="request">请求</param>
        /// <returns></returns>
        [MyAttribute]
        [OperationContract]
        [WebInvoke(UriTemplate = "SubmitTableByLabel", Method = "POST")]
        public BaseResponse SubmitTableByLabel(SubmitTableRequest request)
        {
            BaseResponse response = new BaseResponse();
            if (!BasRequestCheck(request))
            {
                response.iniWithBas(GetBasResponse4Error());
                return response;
            }

            // Submits the rows in request.list to the operation named by the label. Only status
            // fields come back.
            BaseModel model = LgcLabel.SubmitTableByLabel(request.CompanyID, request.label, request.list);
            this.IniBasResponseWithModel(response, model);
            return response;
        }

        /// <summary>
        /// 执行标签方法,提交多个DataTable
        /// </summary>
        /// <param name="request">请求</param>
        /// <returns></returns>
        [MyAttribute]
        [OperationContract]
        [WebInvoke(UriTemplate = "SubmitTablesByLabel", Method = "POST")]
        public BaseResponse SubmitTablesByLabel(SubmitTablesRequest request)
        {
            BaseResponse response = new BaseResponse();
            if (!BasRequestCheck(request))
            {
                response.iniWithBas(GetBasResponse4Error());
                return response;
            }

            // Only three tables, list0 to list2, are passed on to the label logic.
            BaseModel model = LgcLabel.SubmitTablesByLabel(request.CompanyID, request.label, request.list0, request.list1, request.list2);
            this.IniBasResponseWithModel(response, model);
            return response;
        }


        /// <summary>
        /// 执行标签方法,不用登陆即可操作
        /// </summary>
        /// <param name="request">请求</param>
        /// <returns></returns>
        [MyAttribute]
        [OperationContract]
        [WebInvoke(UriTemplate = "GetWhenNotLoginedIn", Method = "POST")]
        public DataSetResponse GetWhenNotLoginedIn(BaseLabelRequest request)
        {
            DataSetResponse response = new DataSetResponse();

            // No BasRequestCheck here, so these labels run without a valid session. Each branch
            // reads its arguments by position from this list.
            List<string> list = request.list;
            if (request.label == "SDI_AdviceSubmit")
            {
                // Needs at least five entries in the list; otherwise indexing throws out of this
                // method.
                if (LgcSDI.AdviceSubmit(request.CompanyID, request.UserID, request.APIKey, request.SessionKey, list[0], list[1], list[2], list[3], list[4]))
                {
                    response.IsOK = true;
                }
                else
                {
                    response.IsOK = false;
                }
                return response;
            }
            if (request.label == "SDI_ClientError")
            {
                //产生错误
                string strLog = "客户端错误: CompanyID:{0},UserID:{1},APIKey:{2},SessionKey:{3},IMEI:{4},ServiceIP:{5},ClientType:{6},ClientVersion:{7}  \r\nErrorMessage:\r\n{8}";
                // The session key is masked as "***" in the log entry, while the other request
                // fields and the five list entries are written as given.
                FenbeRel.LgcComm.SaveErrorLog(LgcSDI.ConnString, string.Format(strLog, request.CompanyID, request.UserID, request.APIKey, "***", list[0], list[1], list[2], list[3], list[4]));
                response.IsOK = true;
            }
            else
            {
                response.IsOK = false;
                // Any other label is rejected, and the message names the label that was not found.
                response.Msg = "GetByLabelNotLoginedIn:标签不存在:" + request.label;
            }
            return response;
        }

        /// <summary>
        /// 执行一些特殊的方法，
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "GetDataSetByDataSet", Method = "POST")]
        public DataSetResponse GetDataSetByDataSet(SubmitTablesRequest2 request)
        {
            DataSetResponse response = new DataSetResponse();

            if (!BasRequestCheck(request))
            {
                response.iniWithBas(GetBasResponse4Error());
                return response;
            }
            // The result carries status fields and an optional DataSet. Its status is copied field
            // by field here instead of through IniBasResponseWithModel.
            TableModel model = LgcLabel.GetDataSetByDataSet(request.CompanyID, request.label, request.list, request.table0, request.table1, request.table2);

            response.IsAsk = model.IsAsk;
            response.IsOK = model.IsOK;
            response.Msg = model.Msg;
            response.MsgList = model.MsgList;

            // With no DataSet, only the status is returned and every list stays unset.
            if (model.ds == null)
            {
                return response;
            }
            if (model.ds.Tables.Count > 0)
            {
                response.list0 = Convert2List(model.ds.Tables[0]);
            }
            if (model.ds.Tables.Count > 1)
            {
                response.list1 = Convert2List(model.ds.Tables[1]);
            }
            if (model.ds.Tables.Count > 2)
            {
                response.list2 = Convert2List(model.ds.Tables[2]);
            }
            // Tables 3 to 8 are mapped without count checks. The first missing table throws, the
            // catch ignores it, and the lists assigned before it stay set. list9 is never filled,
            // and the result is not compressed.
            try
            {
                response.list3 = Convert2List(model.ds.Tables[3]);
                response.list4 = Convert2List(model.ds.Tables[4]);
                response.list5 = Convert2List(model.ds.Tables[5]);
                response.list6 = Convert2List(model.ds.Tables[6]);
                response.list7 = Convert2List(model.ds.Tables[7]);
                response.list8 = Convert2List(model.ds.Tables[8]);
            }
            catch
            {
            }

            return response;
        }

        /// <summary>
        /// 用户登陆
        /// </summary>
        /// <param name="request">用户名/密码</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "UserLogin", Method = "POST")]
        public LoginInfo UserLogin(LoginRequst request)
        {
            LoginInfo response = new LoginInfo();

            // Configuration is loaded before any login logic runs.
            LgcBase.InitConfig();
            //不管什么情况(是否有公司,是否需要Session),直接提交到公司新表
            string reString = LgcSDI.InsertLoginAction(request.CompanyID, "LoginAction", request.UserPassword
            , request.APIKey, request.IMEI, request.ServiceIP, request.OSType, request.ClientVersion);

            // InsertLoginAction returns "1" on success. Any other string is treated as the error
            // text and sent back as Msg.
            if ("1" != reString)
            {
                response.IsOK = false;
                response.Msg = reString;
                return response;
            }

            if (isNull(request.CompanyID))
            {
                // Without a company ID the login creates no session key, and the response also
                // carries version information for the client's OS type.
                response = LgcUser.LoginNoCompanyID(request.UserCode, request.UserPassword);
                DataTable dt = LgcSDI.GetNewVersionInfo(request.OSType);
                response.ListVersionInfo = Convert2List(dt);
            }
            else
            {
                response = LgcUser.LoginWithCompanyID(request.UserCode, request.UserPassword
                    , request.APIKey, request.CompanyID, request.IMEI, request.ServiceIP, request.OSType, request.ClientVersion);

                if (response.IsOK)
                {
                    // A session key is created only after a successful login with a company ID.
                    // The new key is returned in res.Msg and copied into SessionKey.
                    BaseResponse res = LgcSDI.CreateSessionKey(request.CompanyID, response.User.UserID, request.UserPassword
                        , request.APIKey, request.IMEI, request.ServiceIP, request.OSType, request.ClientVersion);
                    if (!res.IsOK)
                    {
                        response.IsOK = false;
                        response.Msg = res.Msg;
                        return response;
                    }
                    response.SessionKey = res.Msg;
                }
            }
            return response;
        }


        /// <summary>
        /// 获取缓存表
        /// </summary>
        /// <param name="request">请求体</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "GetMatSizeBarcodeCache", Method = "POST")]
        public DataTableResponse GetMatSizeBarcodeCache(BaseRequest request)
        {
            DataTableResponse response = new DataTableResponse();

            if (!BasRequestCheck(request))
            {
                response.iniWithBas(GetBasResponse4Error());
                return response;
            }
            // The cached table is returned as plain rows, without the CompressData step used by
            // GetTableByLabel.
            BrivoVio.Model.BaseDataTable model = LgcComm.GetMatSizeBarcodeCache(request.CompanyID);

            this.IniBasResponseWithModel(response, model);
            if (response.IsOK)
            {
                response.totalCount = model.totalCount;
                response.list = model.list;
            }
            return response;
        }


        /// <summary>
        /// 校验呼叫任务
        /// </summary>
        /// <param name="request">封装参数</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "CheckCallProjectTask", Method = "POST")]
        private BaseResponse CheckCallProjectTask(WMS_CheckCallProjectTask request)
        {
            BaseResponse response = new BaseResponse();
            if (!BasRequestCheck(request))
            {
                response.iniWithBas(GetBasResponse4Error());
                return response;
            }

            // The check returns only a bool. IsAsk and Msg are read from WMS_ScanParam afterwards,
            // so these reads have to follow the call.
            bool isOk = WMS_ScanParam.CheckCallProjectTask(request.CompanyID, request.UserID, request.PersonnelID, request.StockID
                , request.TaskType, request.ProjectBillNo, request.SourceBillNo, request.SourceBillTypeID
                , request.calltype, request.sourcebillparamtype);

            response.IsOK = isOk;
            response.IsAsk = WMS_ScanParam.isAsk;
            response.Msg = WMS_ScanParam.Msg;

            return response;
        }

        /// <summary>
        /// 校验是否完成任务
        /// </summary>
        /// <param name="request">封装参数</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "CheckFinishProjectTask", Method = "POST")]
        private BaseResponse CheckFinishProjectTask(WMS_CheckCallProjectTask request)
        {
            BaseResponse response = new BaseResponse();
            if (!BasRequestCheck(request))
            {
                response.iniWithBas(GetBasResponse4Error());
                return response;
            }

            // Same pattern as CheckCallProjectTask: the result comes back as a bool, and the
            // prompt flag and message are read from WMS_ScanParam afterwards.
            bool isOk = WMS_ScanParam.CheckFinishProjectTask(request.CompanyID, request.UserID, request.PersonnelID, request.StockID
                , request.TaskType, request.ProjectBillNo, request.SourceBillNo, request.SourceBillTypeID, request.sourcebillparamtype);

            response.IsOK = isOk;
            response.IsAsk = WMS_ScanParam.isAsk;
            response.Msg = WMS_ScanParam.Msg;

            return response;
        }

        /// <summary>
        /// 开始任务
        /// </summary>
        /// <param name="request">任务参数</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "TaskListStartTask", Method = "POST")]
        private OneResultResponse TaskListStartTask(ListRequest<string> request)
        {
            OneResultResponse response = new OneResultResponse();
            if (!BasRequestCheck(request))
            {
                response.iniWithBas(GetBasResponse4Error());
                return response;
            }

            // The list entries are passed as positional arguments, and the string result goes back
            // unchanged in result. IsOK is not set here.
            string r = TaskListBusiness.StartTask(request.list.ToArray());
            response.result = r;

            return response;
        }

        /// <summary>
        /// 完成任务
        /// </summary>
        /// <param name="request">任务参数</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "TaskListFinishTask", Method = "POST")]
        private OneResultResponse TaskListFinishTask(ListRequest<string> request)
        {
            OneResultResponse response = new OneResultResponse();
            if (!BasRequestCheck(request))
            {
                response.iniWithBas(GetBasResponse4Error());
                return response;
            }
            // Uses the generic operation runner with the fixed operation name "FinishTask" and the
            // list entries as its arguments.
            string r = Lgc_WMS_TaskList.ExecEspecialOperate("FinishTask", request.list.ToArray());
            response.result = r;

            return response;
        }

        /// <summary>
        /// 校验是否完成任务(新)
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "SetFinishedTask", Method = "POST")]
        private OneResultResponse SetFinishedTask(ListRequest<string> request)
        {
            OneResultResponse response = new OneResultResponse();
            if (!BasRequestCheck(request))
            {
                response.iniWithBas(GetBasResponse4Error());
                return response;
            }
            DataSet ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_SetFinishedTask", request.list.ToArray());
            // Any row in the first result table means the task could not be finished. A null or
            // empty result counts as success.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                response.IsOK = false;
                // A single-column result is taken as the error message itself. Any other shape
                // gets a generic failure text.
                if (ds.Tables[0].Columns.Count == 1)
                {
                    response.Msg = ds.Tables[0].Rows[0][0].ToString();
                }
                else
                {
                    response.Msg = "操作失败";
                }
            }
            else
            {
                response.IsOK = true;
            }
            return response;

        }

        /// <summary>
        /// Copies the status fields shared by every response from the logic-layer model. A null
        /// model makes this throw.
        /// </summary>
        protected void IniBasResponseWithModel(BaseResponse response, BaseModel model)
        {
            response.IsAsk = model.IsAsk;
            response.IsOK = model.IsOK;
            response.Msg = model.Msg;
            response.MsgList = model.MsgList;
        }

    }
}
