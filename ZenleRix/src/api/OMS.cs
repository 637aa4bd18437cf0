/*
 * Implements the label contract. Each request becomes a call on LgcLabel, LgcSDI or LgcUser, and
 * the returned model's IsOK, IsAsk, Msg and MsgList are copied onto a response. Logged-in
 * operations first run BasRequestCheck; if it fails, they return GetBasResponse4Error's content
 * without calling the logic layer. ExcuteByLabel's InvalidateSessionKey label and all of
 * GetWhenNotLoginedIn bypass that check. Result tables pass through Convert2List, and DataSet
 * tables are mapped by position onto numbered response fields.
 */
using DBACCESS;
using ZenleRix.apibase;
using ZenleRix.response;
using ZalbeRen;
using System.Collections.Generic;
using System.Data;
using ZenleRix.request;
using Newtonsoft.Json.Linq;

namespace ZenleRix.api
{
    public class OMS : BasAPI, ILabelService
    {
        #region 共通标签 动态注入

        /// <summary>
        /// 执行标签
        /// </summary>
        public BaseResponse ExcuteByLabel(BaseLabelRequest request)
        {
            BaseResponse response = new BaseResponse();
            // This label is served before BasRequestCheck, so it succeeds even when the check
            // would fail, and the response keeps its default values.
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
            // Remark1, Remark2, the label and its parameter list are forwarded unchanged; the
            // logic layer decides what the label runs.
            ZalbeRen.Model.BaseModel model = LgcLabel.ExcuteByLabel(request.CompanyID, request.Remark1, request.Remark2, request.label, request.list);
            response.IsOK = model.IsOK;
            response.IsAsk = model.IsAsk;
            response.Msg = model.Msg;
            response.MsgList = model.MsgList;
            return response;
        }

        public DataTableResponse GetTableByLabel(BaseLabelRequest request)
        {
            DataTableResponse response = new DataTableResponse();
            if (!BasRequestCheck(request))
            {
                response.iniWithBas(GetBasResponse4Error());
                return response;
            }
            ZalbeRen.Model.TableModel model = LgcLabel.GetTableByLabel(request.CompanyID, request.Remark1, request.Remark2, request.label, request.list);
            response.IsAsk = model.IsAsk;
            response.IsOK = model.IsOK;
            // Only this single-table path copies IsCut and TotalCount; the multi-table methods
            // return neither.
            response.IsCut = model.IsCut;
            response.Msg = model.Msg;
            response.MsgList = model.MsgList;
            response.list = Convert2List(model.table);
            response.totalCount = model.TotalCount;
            return response;
        }

        public DataSetResponse GetTablesByLabel(BaseLabelRequest request)
        {
            DataSetResponse response = new DataSetResponse();
            if (!BasRequestCheck(request))
            {
                response.iniWithBas(GetBasResponse4Error());
                return response;
            }
            ZalbeRen.Model.TableModel model = LgcLabel.GetTablesByLabel(request.CompanyID, request.Remark1, request.Remark2, request.label, request.list);
            response.IsAsk = model.IsAsk;
            response.IsOK = model.IsOK;
            response.Msg = model.Msg;
            response.MsgList = model.MsgList;
            // Without a DataSet only the status fields come back and every list stays unset.
            if (model.ds == null)
            {
                return response;
            }
            // Tables 0 to 2 are each bounds-checked, so a DataSet with fewer tables leaves the
            // remaining lists unset.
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
            // Tables 3 to 8 are filled in order inside one try, and the first missing index throws
            // into the empty catch. With five tables, list3 and list4 are set, Tables[5] throws,
            // and list5 to list8 stay unset. A throwing Convert2List stops the sequence the same
            // way.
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
        public BaseResponse SubmitTableByLabel(SubmitTableRequest2 request)
        {
            BaseResponse response = new BaseResponse();
            if (!BasRequestCheck(request))
            {
                response.iniWithBas(GetBasResponse4Error());
                return response;
            }
            ZalbeRen.Model.BaseModel model = LgcLabel.SubmitTableByLabel(request.CompanyID, request.Remark1, request.Remark2, request.label, request.list, request.table);
            response.IsAsk = model.IsAsk;
            response.IsOK = model.IsOK;
            response.Msg = model.Msg;
            response.MsgList = model.MsgList;
            return response;
        }
        public BaseResponse SubmitTablesByLabel(SubmitTablesRequest2 request)
        {
            BaseResponse response = new BaseResponse();
            if (!BasRequestCheck(request))
            {
                response.iniWithBas(GetBasResponse4Error());
                return response;
            }
            // Only table0 to table2 from the request are forwarded with the label parameters; no
            // data comes back.
            ZalbeRen.Model.BaseModel model = LgcLabel.SubmitTablesByLabel(request.CompanyID, request.Remark1, request.Remark2, request.label, request.list, request.table0, request.table1, request.table2);
            response.IsAsk = model.IsAsk;
            response.IsOK = model.IsOK;
            response.Msg = model.Msg;
            response.MsgList = model.MsgList;
            return response;
        }
        /// <summary>
        /// Follows the same flow as GetTablesByLabel, but sends three tables with the call and maps
        /// results onto table0 to table9, one slot more than list0 to list8.
        /// </summary>
        public TablesResponse GetTablesByTables(SubmitTablesRequest2 request)
        {
            TablesResponse response = new TablesResponse();
            if (!BasRequestCheck(request))
            {
                response.iniWithBas(GetBasResponse4Error());
                return response;
            }
            ZalbeRen.Model.TableModel model = LgcLabel.GetTablesByTables(request.CompanyID, request.Remark1, request.Remark2, request.label, request.list, request.table0, request.table1, request.table2);
            response.IsAsk = model.IsAsk;
            response.IsOK = model.IsOK;
            response.Msg = model.Msg;
            response.MsgList = model.MsgList;
            if (model.ds == null)
            {
                return response;
            }
            if (model.ds.Tables.Count > 0)
            {
                response.table0 = Convert2List(model.ds.Tables[0]);
            }
            if (model.ds.Tables.Count > 1)
            {
                response.table1 = Convert2List(model.ds.Tables[1]);
            }
            if (model.ds.Tables.Count > 2)
            {
                response.table2 = Convert2List(model.ds.Tables[2]);
            }
            // As above, tables 3 to 9 are filled in order until the first missing index throws
            // into the empty catch.
            try
            {
                response.table3 = Convert2List(model.ds.Tables[3]);
                response.table4 = Convert2List(model.ds.Tables[4]);
                response.table5 = Convert2List(model.ds.Tables[5]);
                response.table6 = Convert2List(model.ds.Tables[6]);
                response.table7 = Convert2List(model.ds.Tables[7]);
                response.table8 = Convert2List(model.ds.Tables[8]);
                response.table9 = Convert2List(model.ds.Tables[9]);
            }
            catch
            {
            }
            return response;
        }
        public DataSetResponse GetWhenNotLoginedIn(SubmitTablesRequest2 request)
        {
            DataSetResponse response = new DataSetResponse();
            // The label alone picks the branch and pmt is read by position. A list too short for
            // the chosen branch throws ArgumentOutOfRangeException.
            List<string> pmt = request.list;
            switch(request.label){
                case "SDI_AdviceSubmit":
                    // Reads pmt[0] to pmt[4], so this label needs at least five entries; IsOK
                    // mirrors the boolean result.
                    bool adviceSubmitresult = LgcSDI.AdviceSubmit(request.CompanyID, request.UserID, request.APIKey, request.SessionKey, pmt[0], pmt[1], pmt[2], pmt[3], pmt[4]);
                    if (adviceSubmitresult)
                    {
                        response.IsOK = true;
                    }
                    else
                    {
                        response.IsOK = false;
                    }
                    return response;
                case "User_UserLogin":
                    // Reads up to pmt[6], so at least seven entries are required.
                    // InsertLoginAction runs first with the fixed tag LoginSession_OMS, and any
                    // result other than ErrorCodeMenu.Success ("1") is returned as Msg before the
                    // credentials are checked.
                    string sessionCheckResult = LgcSDI.InsertLoginAction(request.CompanyID, "LoginSession_OMS", pmt[1], pmt[2], pmt[3], pmt[4], pmt[5], pmt[6]);
                    if (sessionCheckResult != ErrorCodeMenu.Success)
                    {
                        response.IsOK = false;
                        response.Msg = sessionCheckResult;
                        return response;
                    }
                    // Login is refused unless the AllowLogin config equals "1". Msg then comes
                    // from the Message config, or from the built-in text when isNull reports it
                    // empty.
                    if (LgcBase.GetConfig("AllowLogin") != ErrorCodeMenu.Success)
                    {
                        response.IsOK = false;
                        if (isNull(LgcBase.GetConfig("Message")))
                        {
                            response.Msg = "系统暂未开放!";
                        }
                        else
                        {
                            response.Msg = LgcBase.GetConfig("Message");
                        }
                        return response;
                    }
                    ZalbeRen.Model.TableModel loginResultModel = LgcUser.UserLogin(request.CompanyID, request.Remark1, pmt[0], pmt[1]);
                    response.IsOK = loginResultModel.IsOK;
                    response.Msg = loginResultModel.Msg;
                    // Version info for OMS goes into list5 before IsOK is tested, so a failed
                    // login still returns it.
                    DataTable flyDT = LgcSDI.GetNewVersionInfo("OMS");
                    response.list5 = Convert2List(flyDT);
                    if (!response.IsOK)
                    {
                        return response;
                    }
                    DataSet ds = loginResultModel.ds;
                    // Tables 0 to 2 are read unguarded, so a successful login whose DataSet has
                    // fewer than three tables throws here. Tables 3 and 4 are optional.
                    response.list0 = Convert2List(ds.Tables[0]);
                    response.list1 = Convert2List(ds.Tables[1]);
                    response.list2 = Convert2List(ds.Tables[2]);
                    try
                    {
                        response.list3 = Convert2List(ds.Tables[3]);
                        response.list4 = Convert2List(ds.Tables[4]);
                    }
                    catch
                    {
                    }
                    if (response.IsOK)
                    {
                        // On success, Msg must be a JSON object containing UserID. That ID and
                        // pmt[1] to pmt[6] create the session key, which is added as SessionKey
                        // before the object is re-serialized into Msg. If key creation fails, IsOK
                        // becomes false and its message replaces Msg, while list0 to list4 stay
                        // filled.
                        JObject jo = JObject.Parse(response.Msg);
                        string userID = jo["UserID"].ToString();
                        BaseResponse berp = LgcSDI.CreateSessionKey(request.CompanyID, userID, pmt[1], pmt[2], pmt[3], pmt[4], pmt[5], pmt[6]);
                        if (!berp.IsOK)
                        {
                            response.IsOK = false;
                            response.Msg = berp.Msg;
                            return response;
                        }
                        string key = berp.Msg;
                        jo.Add("SessionKey", key);
                        response.Msg = jo.ToString();
                    }
                    return response;
                default:
                    response.IsOK = false;
                    // An unknown label gets IsOK false and a message naming the label.
                    response.Msg = "GetByLabelNotLoginedIn:标签不存在:"+request.label;
                    return response;
            }
            
        }
        #endregion
    }
}
