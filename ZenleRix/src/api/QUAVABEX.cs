/*
 * Routes label-based client calls to the logic layer and wraps the results in response objects.
 * Each method except the login entry point and the session-invalidation branch first runs
 * BasRequestCheck. On failure the method returns the base error response without calling the logic
 * layer. Otherwise it copies the IsOK, IsAsk, Msg and MsgList status fields from the returned
 * model. The table-returning methods also serialize the filled response to JSON, gzip it into
 * CompressData, and then clear the plain lists, so row data travels only in compressed form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenleRix.request;
using FenbeRel;
using ZenleRix.response;
using FenbeRel.Model;
using Newtonsoft.Json;

namespace ZenleRix.api
{
    public class QUAVABEX:BasAPI,ILabelService
    {
        public response.BaseResponse ExcuteByLabel(request.BaseLabelRequest request) {
            BaseResponse rspQUAVABEX = new BaseResponse();

            // This label is handled before BasRequestCheck, so a session key can be invalidated
            // even when the request would fail that check. The new response is returned with its
            // default field values.
            if (request.label == "InvalidateSessionKey") {
                LgcSDI.InvalidateSessionKey(request.SessionKey, request.CompanyID, request.UserID);
                return rspQUAVABEX;
            } 
            else if (!BasRequestCheck(request))
            {
                rspQUAVABEX.iniWithBas(GetBasResponse4Error());
                return rspQUAVABEX; 
            }
            // request.listDetail is passed only on this path; the other label calls take
            // request.list alone or with submitted tables.
            BaseModel model = LgcLabel.ExcuteByLabel(request.label, request.list, request.listDetail);
            rspQUAVABEX.IsOK = model.IsOK;
            rspQUAVABEX.IsAsk = model.IsAsk;
            rspQUAVABEX.Msg = model.Msg;
            rspQUAVABEX.MsgList = model.MsgList;

            return rspQUAVABEX;
        }


        public ZenleRix.response.DataTableResponse GetTableByLabel(request.BaseLabelRequest request)
        {
            DataTableResponse rspQUAVABEX = new DataTableResponse();

            if (!BasRequestCheck(request)) {
                rspQUAVABEX.iniWithBas(GetBasResponse4Error());
                return rspQUAVABEX;
            }

            // model.IsCut is copied only here, alongside the row list and TotalCount.
            TableModel model = LgcLabel.GetTableByLabel(request.label, request.list);

            rspQUAVABEX.IsAsk = model.IsAsk;
            rspQUAVABEX.IsOK = model.IsOK;
            rspQUAVABEX.IsCut = model.IsCut;
            rspQUAVABEX.Msg = model.Msg;
            rspQUAVABEX.MsgList = model.MsgList;

            rspQUAVABEX.list = Convert2List(model.table);
            rspQUAVABEX.totalCount = model.TotalCount;

            // The JSON is built while the list is still filled, so the compressed payload carries
            // the rows.
            string jsonCompressQUAVABEX = Util.JsonSerializerBySingleData(rspQUAVABEX);
            rspQUAVABEX.CompressData = Util.GZipCompressString(jsonCompressQUAVABEX);
            // Clearing the list afterwards keeps the rows from being sent a second time
            // uncompressed.
            rspQUAVABEX.list = null;
            return rspQUAVABEX;
        }

        public response.DataSetResponse GetTablesByLabel(request.BaseLabelRequest request)
        {
            DataSetResponse rspQUAVABEX = new DataSetResponse();

            if (!BasRequestCheck(request))
            {
                rspQUAVABEX.iniWithBas(GetBasResponse4Error());
                return rspQUAVABEX;
            }

            TableModel model = LgcLabel.GetTablesByLabel(request.label, request.list);

            rspQUAVABEX.IsAsk = model.IsAsk;
            rspQUAVABEX.IsOK = model.IsOK;
            rspQUAVABEX.Msg = model.Msg;
            rspQUAVABEX.MsgList = model.MsgList;

            // When the logic layer returns no DataSet, the status fields go back without any lists
            // and without CompressData.
            if(model.ds == null)
                return rspQUAVABEX;
            if (model.ds.Tables.Count > 0)
            {
                rspQUAVABEX.list0 = Convert2List(model.ds.Tables[0]);
            }
            if (model.ds.Tables.Count > 1)
            {
                rspQUAVABEX.list1 = Convert2List(model.ds.Tables[1]);
            }
            if (model.ds.Tables.Count > 2)
            {
                rspQUAVABEX.list2 = Convert2List(model.ds.Tables[2]);
            }
            // Tables 3 to 8 are read by index with no count check. If only five tables exist,
            // reading Tables[5] throws, the catch swallows the exception, and list3 and list4 stay
            // set while list5 to list8 keep their prior values.
            try
            {
                rspQUAVABEX.list3 = Convert2List(model.ds.Tables[3]);
                rspQUAVABEX.list4 = Convert2List(model.ds.Tables[4]);
                rspQUAVABEX.list5 = Convert2List(model.ds.Tables[5]);
                rspQUAVABEX.list6 = Convert2List(model.ds.Tables[6]);
                rspQUAVABEX.list7 = Convert2List(model.ds.Tables[7]);
                rspQUAVABEX.list8 = Convert2List(model.ds.Tables[8]);
            }
            catch { 
            }
             
            // As in GetTablesByLabel's single-table sibling, the response is serialized and
            // compressed before list0 to list9 are nulled. The clients therefore receive the
            // tables only inside CompressData.
            string jsonCompressQUAVABEX = Util.JsonSerializerBySingleData(rspQUAVABEX);
            rspQUAVABEX.CompressData = Util.GZipCompressString(jsonCompressQUAVABEX);
            rspQUAVABEX.list0 = null;
            rspQUAVABEX.list1 = null;
            rspQUAVABEX.list2 = null;
            rspQUAVABEX.list3 = null;
            rspQUAVABEX.list4 = null;
            rspQUAVABEX.list5 = null;
            rspQUAVABEX.list6 = null;
            rspQUAVABEX.list7 = null;
            rspQUAVABEX.list8 = null;
            rspQUAVABEX.list9 = null;

            return rspQUAVABEX;
        }

        public response.BaseResponse SubmitTableByLabel(request.SubmitTableRequest2 request)
        {
            BaseResponse rspQUAVABEX = new BaseResponse();

            if (!BasRequestCheck(request)) {
                rspQUAVABEX.iniWithBas(GetBasResponse4Error());
                return rspQUAVABEX;
            }

            // A single submitted table is passed together with request.list under the same label.
            BaseModel model = LgcLabel.SubmitTableByLabel(request.label,request.list,request.table);

            rspQUAVABEX.IsAsk = model.IsAsk;
            rspQUAVABEX.IsOK = model.IsOK;
            rspQUAVABEX.Msg = model.Msg;
            rspQUAVABEX.MsgList = model.MsgList;

            return rspQUAVABEX;
        }


        public response.BaseResponse SubmitTablesByLabel(request.SubmitTablesRequest2 request)
        {
            BaseResponse rspQUAVABEX = new BaseResponse();

            if (!BasRequestCheck(request)) {
                rspQUAVABEX.iniWithBas(GetBasResponse4Error());
                return rspQUAVABEX;
            }

            // Exactly three submitted tables, table0 to table2, are forwarded.
            BaseModel model = LgcLabel.SubmitTablesByLabel(request.label, request.list, request.table0,request.table1,request.table2);

            rspQUAVABEX.IsAsk = model.IsAsk;
            rspQUAVABEX.IsOK = model.IsOK;
            rspQUAVABEX.Msg = model.Msg;
            rspQUAVABEX.MsgList = model.MsgList;

            return rspQUAVABEX;
        }

        /// <summary>
        /// Serves labels that need no logged-in session, so BasRequestCheck is not applied. Each
        /// branch reads fixed positions of request.list, and a list shorter than a branch needs
        /// throws an index exception.
        /// </summary>
        public response.DataSetResponse GetWhenNotLoginedIn(request.SubmitTablesRequest2 request) {
            DataSetResponse rspQUAVABEX = new DataSetResponse();
            List<String> array = request.list;
            switch (request.label) {
                case "User_UserLoginNoCompanyID":
                    {
                        // This branch reads array[0] to array[7], so the list needs at least eight
                        // items.
                        string APIKey = array[4];
                        string msg = LgcSDI.InsertLoginAction(array[2],array[0],array[1],array[3], APIKey, array[5], array[6],array[7]);
                        // InsertLoginAction signals success with the string "1". Any other string
                        // is returned to the caller as the failure message, and the login lookup
                        // is skipped.
                        if ("1" != msg)
                        {
                            rspQUAVABEX.IsOK = false;
                            rspQUAVABEX.Msg = msg;
                            return rspQUAVABEX;
                        }
                        TableModel md = LgcUser.LoginNoCompanyID(array[0], array[1], APIKey);
                        rspQUAVABEX.IsOK = md.IsOK;
                        rspQUAVABEX.Msg = md.Msg;
                        rspQUAVABEX.list0 = Convert2List(md.table);

                        #region  获取新版本信息
                        rspQUAVABEX.list5 = Convert2List(LgcSDI.GetNewVersionInfo("QUAVABEX"));
                        #endregion
                    }
                    break;
                case "User_UserLoginWithCompanyID": {
                    // The first three list items go to the login check, and array[1] to array[7]
                    // are reused below for session creation.
                    BaseModel md = LgcUser.LoginWithCompanyID(array[0],array[1],array[2]);
                    rspQUAVABEX.IsOK = md.IsOK;
                    rspQUAVABEX.Msg = md.Msg;
                    rspQUAVABEX.MsgList = md.MsgList;
                    // This test runs whether or not the login succeeded. An empty or null MsgList
                    // therefore replaces the model's message with one saying only users of the
                    // current company may log in.
                    if ((rspQUAVABEX.MsgList == null) || (rspQUAVABEX.MsgList.Count <= 0))
                    {
                        rspQUAVABEX.IsOK = false;
                        rspQUAVABEX.Msg = "只允许当前公司的用户登录!";
                        return rspQUAVABEX;
                    }
                    if (md.IsOK)
                    {
                        // The first MsgList entry from the login model is passed as the second
                        // argument, alongside array[2] and array[1], so the session is created
                        // from that login result.
                        BaseResponse sessionRes = LgcSDI.CreateSessionKey(array[2],rspQUAVABEX.MsgList[0],array[1],array[3],array[4],array[5],array[6],array[7]);
                        if (!sessionRes.IsOK)
                        {
                            rspQUAVABEX.IsOK = false;
                            rspQUAVABEX.Msg = sessionRes.Msg;
                            return rspQUAVABEX;
                        }
                        // On success, CreateSessionKey returns the new key in Msg. The key is
                        // appended after the login model's entries, so a client finds it at the
                        // end of MsgList.
                        String sessionKey = sessionRes.Msg;
                        rspQUAVABEX.MsgList.Add(sessionKey);
                        #region  获取新版本信息
                        rspQUAVABEX.list5 = Convert2List(LgcSDI.GetNewVersionInfo("QUAVABEX"));
                        #endregion     
                    }
                } break;
                case "SDI_AdviceSubmit": {
                    // The request's own identity fields are passed together with the first five
                    // list items. The boolean result maps directly to IsOK, and Msg is left unset.
                    if (LgcSDI.AdviceSubmit(request.CompanyID,request.UserID,request.APIKey,request.SessionKey,array[0],array[1],array[2],array[3],array[4]))
                    {
                        rspQUAVABEX.IsOK = true;
                    }
                    else {
                        rspQUAVABEX.IsOK = false;
                    }                    
                } break;
                case "SDI_ClientError":
                    {
                        String msg = "客户端错误: CompanyID:{0},UserID:{1},APIKey:{2},SessionKey:{3},IMEI:{4},ServiceIP:{5},ClientType:{6},ClientVersion:{7}  \r\nErrorMessage:\r\n{8}";
                        // A non-empty session key is logged as "***". A null or empty one is
                        // passed through unchanged.
                        string maskedSessionKey = String.IsNullOrEmpty(request.SessionKey) ? request.SessionKey : "***";
                        // The template has nine placeholders: four request fields, the masked key,
                        // and array[0] to array[4], so five list items are required.
                        msg = String.Format(msg, request.CompanyID, request.UserID, request.APIKey, maskedSessionKey, array[0], array[1], array[2], array[3], array[4]);
                        LgcComm.SaveErrorLog(LgcSDI.ConnString, msg);
                        // The branch reports success after writing the log line, whatever
                        // SaveErrorLog does internally.
                        rspQUAVABEX.IsOK = true;
                    }
                    break;
                default:
                    rspQUAVABEX.IsOK = false;
                    // An unknown label is not thrown. It comes back as a failed response whose
                    // message ends with the label, for example "...:Foo" for label Foo.
                    rspQUAVABEX.Msg = @"GetByLabelNotLoginedIn:标签不存在:"+request.label;
                    break;
            }
            return rspQUAVABEX;
        }
    }
}
