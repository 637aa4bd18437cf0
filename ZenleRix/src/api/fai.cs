/*
 * Exposes a label-driven service. Each ILabelService method checks the request session with
 * BasRequestCheck, then passes the label and its string parameter list to LgcLabel. It copies the
 * returned model's status fields (IsOK, IsAsk, Msg, MsgList) into a response object, and
 * Convert2List turns any tables into lists. GetWhenNotLoginedIn handles calls that have no
 * session: login, which creates the session key that later requests carry, plus advice submissions
 * and client error reports. A failed check returns early, so a response may carry only status
 * fields.
 */
using System.Collections.Generic;
using System.Web;
using System.Data;
using Newtonsoft.Json;
using System.ServiceModel;
using ZenleRix.request;
using ZenleRix.response;
using LgcsFAI;

namespace ZenleRix.api
{
    public class FAI : BasAPI, ILabelService
    {
        #region ILabelService 成员

        /// <summary>
        /// Runs a label that returns only status and messages. The label "InvalidateSessionKey" is
        /// handled before the session check, so a session can be invalidated even when it would
        /// fail validation; that path returns a response with nothing set.
        /// </summary>
        public response.BaseResponse ExcuteByLabel(BaseLabelRequest request)
        {
            response.BaseResponse response = new response.BaseResponse();

            //特殊标签-超期
            if (request.label == "InvalidateSessionKey")
            {
                LgcSDI.InvalidateSessionKey(request.SessionKey, request.CompanyID, request.UserID);
                return response;
            }

            //验证会话
            if (!BasRequestCheck(request))
            {
                // When the session check fails the label is never run, and the response is filled
                // from the base error response instead.
                response.iniWithBas(GetBasResponse4Error());
                return response;
            }

            //执行标签
            LgcsFAI.Model.BaseModel model = LgcLabel.ExcuteByLabel(request.label, request.list);
            //输出
            response.IsOK = model.IsOK;
            response.IsAsk = model.IsAsk;
            response.Msg = model.Msg;
            response.MsgList = model.MsgList;

            return response;
        }

        /// <summary>
        /// Follows the same check-then-run flow as ExcuteByLabel, but for a label that yields one
        /// table; IsCut and totalCount are passed through from the model alongside the rows.
        /// </summary>
        public response.DataTableResponse GetTableByLabel(BaseLabelRequest request)
        {

            DataTableResponse response = new DataTableResponse();

            //验证会话
            if (!BasRequestCheck(request))
            {
                response.iniWithBas(GetBasResponse4Error());
                return response;
            }

            //执行标签
            LgcsFAI.Model.TableModel model = LgcLabel.GetTableByLabel(request.label, request.list);
            //输出
            response.IsAsk = model.IsAsk;
            response.IsOK = model.IsOK;
            response.IsCut = model.IsCut;
            response.Msg = model.Msg;
            response.MsgList = model.MsgList;
            // Convert2List turns the DataTable rows into the list that the response carries.
            response.list = Convert2List(model.table);
            response.totalCount = model.TotalCount;

            return response;
        }

        /// <summary>
        /// Returns up to nine tables from one label, placed by position into list0 through list8.
        /// </summary>
        public response.DataSetResponse GetTablesByLabel(BaseLabelRequest request)
        {
            DataSetResponse response = new DataSetResponse();

            //验证会话
            if (!BasRequestCheck(request))
            {
                response.iniWithBas(GetBasResponse4Error());

                return response;
            }

            //执行标签
            LgcsFAI.Model.TableModel model = LgcLabel.GetTablesByLabel(request.label, request.list);
            //输出
            response.IsAsk = model.IsAsk;
            response.IsOK = model.IsOK;
            response.Msg = model.Msg;
            response.MsgList = model.MsgList;
            // With no DataSet, the status fields are still returned and every list stays unset.
            if (model.ds == null)
            {
                return response;
            }

            // The first three tables are each guarded by a count check.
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
            // Tables 3 to 8 rely on the exception from an out-of-range index instead. With a
            // DataSet of five tables, list3 and list4 are set, Tables[5] throws, and list5 to
            // list8 stay unset. Any exception from Convert2List inside this block is swallowed the
            // same way.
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
            { }
            return response;
        }

        /// <summary>
        /// Sends one submitted table along with the label parameters; only status comes back.
        /// </summary>
        public response.BaseResponse SubmitTableByLabel(request.SubmitTableRequest2 request)
        {

            response.BaseResponse response = new response.BaseResponse();

            //验证会话
            if (!BasRequestCheck(request))
            {
                response.iniWithBas(GetBasResponse4Error());
                return response;
            }

            //执行标签
            LgcsFAI.Model.BaseModel model = LgcLabel.SubmitTableByLabel(request.label, request.list,request.table);
            //输出
            response.IsAsk = model.IsAsk;
            response.IsOK = model.IsOK;
            response.Msg = model.Msg;
            response.MsgList = model.MsgList;

            return response;
        }

        /// <summary>
        /// Like SubmitTableByLabel, but passes three tables, table0 to table2, to the label.
        /// </summary>
        public response.BaseResponse SubmitTablesByLabel(SubmitTablesRequest2 request)
        {

            response.BaseResponse response = new response.BaseResponse();

            //验证会话
            if (!BasRequestCheck(request))
            {
                response.iniWithBas(GetBasResponse4Error());
                return response;
            }

            //执行标签
            LgcsFAI.Model.BaseModel model = LgcLabel.SubmitTablesByLabel(request.label, request.list, request.table0,request.table1,request.table2);
            //输出
            response.IsAsk = model.IsAsk;
            response.IsOK = model.IsOK;
            response.Msg = model.Msg;
            response.MsgList = model.MsgList;

            return response;
        }
        #endregion

        /// <summary>
        /// Handles labels that need no session, so BasRequestCheck is never called here. An unknown
        /// label yields IsOK false, with the label echoed in Msg.
        /// </summary>
        public DataSetResponse GetWhenNotLoginedIn(SubmitTablesRequest2 request)
        {
            DataSetResponse response = new DataSetResponse();           
            List<string> label_list = request.list;
            switch (request.label)
            {
                case "User_UserLogin":
                    // Two parameters mean a login without a company ID, whose table is returned in
                    // list0. Any other count takes the company path, which reads indices 0 to 7
                    // and so needs at least eight entries.
                    if (label_list.Count == 2)
                    {
                        LgcsFAI.Model.TableModel LgcUserModel = LgcUser.LoginNoCompanyID(label_list[0], label_list[1]);//0icon,1userid
                        response.IsOK = LgcUserModel.IsOK;
                        response.Msg = LgcUserModel.Msg;
                        response.list0 = Convert2List(LgcUserModel.table);
                    }
                    else
                    {
                        // The login action is recorded first; any return value other than "1" is
                        // treated as the error text and ends the call.
                        string InsertRet = LgcSDI.InsertLoginAction(label_list[2], "", label_list[1], label_list[3], label_list[4], label_list[5], label_list[6], label_list[7]);
                        if ("1" !=InsertRet)
                        {
                            response.IsOK = false;
                            response.Msg =InsertRet;
                            return response;
                        }
                        LgcsFAI.Model.BaseModel LgcUserModel = LgcUser.LoginWithCompanyID(label_list[0], label_list[1], label_list[2]);//0icon,1userid,2公司pai
                        response.IsOK = LgcUserModel.IsOK;
                        response.Msg = LgcUserModel.Msg;
                        response.MsgList = LgcUserModel.MsgList;
                        if (!response.IsOK)
                        {
                            return response;
                        }
                        // MsgList[0] from the company login is passed as the second argument, so
                        // the login must put that value first. The new session key is then
                        // appended to MsgList, after the login's own messages.
                        response.BaseResponse CreateSessionKeyResponse = LgcSDI.CreateSessionKey(label_list[2], response.MsgList[0], label_list[1], label_list[3], label_list[4], label_list[5], label_list[6], label_list[7]);//0公司id,1用户id,2IMEI,3IP,4ClientType,5ClientVersion
                        if (!CreateSessionKeyResponse.IsOK)
                        {
                            response.IsOK = false;
                            response.Msg = CreateSessionKeyResponse.Msg;
                            return response;
                        }
                        string sessionkey = CreateSessionKeyResponse.Msg;
                        response.MsgList.Add(sessionkey);
                    }
                    // Version info for "FAI" goes into list5 on both login paths, but only when
                    // the call gets this far; the early returns above skip it.
                    System.Data.DataTable dtTmp = LgcSDI.GetNewVersionInfo("FAI");
                    response.list5 = Convert2List(dtTmp);         
                    break;
                case "SDI_AdviceSubmit":
                    // Reads five parameters, so the list needs at least five entries; IsOK mirrors
                    // the bool that AdviceSubmit returns.
                    if (LgcSDI.AdviceSubmit(request.CompanyID, request.UserID, request.APIKey, request.SessionKey, label_list[0], label_list[1], label_list[2], label_list[3],label_list[4]))
                    {
                        response.IsOK = true;
                    }
                    else
                    {
                        response.IsOK = false;
                    }
                    break;
                case "SDI_ClientError":
                    // The format has nine placeholders: four filled from the request itself and
                    // five from the parameter list, so the list must hold at least five entries.
                    string szAdviceContent="客户端错误: CompanyID:{0},UserID:{1},APIKey:{2},SessionKey:{3},IMEI:{4},ServiceIP:{5},ClientType:{6},ClientVersion:{7}  \r\nErrorMessage:\r\n{8}";
                    FenbeRel.LgcComm.SaveErrorLog(LgcSDI.ConnString, string.Format(szAdviceContent, request.CompanyID, request.UserID, request.APIKey, request.SessionKey, label_list[0], label_list[1], label_list[2], label_list[3], label_list[4]));
                    // IsOK is set true once SaveErrorLog returns, with no result checked.
                    response.IsOK = true;
                    break;
                default:
                    response.IsOK = false;
                    response.Msg = "GetByLabelNotLoginedIn:标签不存在:" + request.label;
                    break;
            }

            return response;

        }

    }// end FAI

}// end namespace ZenleRix.api
