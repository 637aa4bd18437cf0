/*
 * Checks a user's login for an ordering-meeting batch by calling the stored procedure
 * spOMS_Bas_UserLogin and turning its status code into a TableModel. Both overloads reject a blank
 * company or batch, send five string parameters built by GetDBParamString, require at least three
 * result sets, and read a status from the third. The first overload finds the batch itself through
 * LgcOther and, on success, puts batch details and several SDIConfig values into a JSON string in
 * Msg; the second takes the batch ID from the caller and puts only the user ID in Msg. Failures
 * set IsOK false with a message, and success also returns the procedure's whole DataSet in ds.
 */
using DBACCESS;
using NLog;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Web;

using ZalbeRen.Model;

namespace ZalbeRen
{
   /// <summary>
   /// Inherits isNull, GetDBParamString, RunProc and GetConfig from LgcBase; all members are
   /// static.
   /// </summary>
   public class LgcUser : LgcBase
    {
        /// <summary>
        /// 用户登录验证
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="ExhibitionID"></param>
        /// <param name="UserCode"></param>
        /// <param name="PassWord"></param>
        /// <returns></returns>
        public static TableModel UserLogin(string CompanyID, string ExhibitionID, string UserCode, string PassWord)
        {
            TableModel rst = new TableModel();
            //读取订货会设置
            if (isNull(CompanyID))
            {
                rst.Msg = "订货会配置错误(OM-001)!";
                rst.IsOK = false;
                return rst;
            }
            DataTable dtexb = LgcOther.GetOrderingMeetingBatchInfo(CompanyID, ExhibitionID);
            if (isNull(dtexb))
            {
                rst.Msg = "当前订货会没有进行中批次(OM-003)!";
                rst.IsOK = false;
                return rst;
            }
            // The first row of the batch table is taken as the current batch; its Sequence becomes
            // the batch ID sent to the procedure, and its first start and second end times are
            // passed back to the client.
            DataRow drbatc = dtexb.Rows[0];
            string ExhibitionBatchID = drbatc["Sequence"].ToString();
            string BatchNo = drbatc["BatchNo"].ToString();
            string StartTime = drbatc["FirstStartTime"].ToString();
            string EndTime = drbatc["SecondEndTime"].ToString();
            // A row can exist with a blank Sequence, which is rejected with the same message as
            // having no row at all.
            if (isNull(ExhibitionBatchID))
            {
                rst.Msg = "当前订货会没有进行中批次(OM-003)!";
                rst.IsOK = false;
                return rst;
            }

            // Each value gets declared size 50 when shorter than that, otherwise size 0, as
            // GetDBParamString decides.
            IDbDataParameter[] dbParameters = new IDbDataParameter[5] {      
                                              GetDBParamString("@CompanyID",50, CompanyID),
                                              GetDBParamString("@ExhibitionID",50,ExhibitionID),
                                              GetDBParamString("@BatchID",50,ExhibitionBatchID),
                                              GetDBParamString("@UserCode",50,UserCode),
                                              GetDBParamString("@PassWord",50,PassWord)
                                              };
            DataSet ds = LgcBase.RunProc("spOMS_Bas_UserLogin", dbParameters);
            if (null == ds)
            {
                rst.IsOK = false;
                rst.Msg = "获取订货会信息失败(OM-021)!";
                return rst;
            }
            else if (ds.Tables.Count < 3)
            {
                rst.IsOK = false;
                rst.Msg = "获取订货会信息失败(OM-022)!";
                return rst;
            }
            DataRow dr = ds.Tables[2].Rows[0];
            #region
            // The first column of the third table's first row is the status; any non-blank value
            // other than "-1", "-2" or "-3" counts as success, after which UserID is read from the
            // same row.
            string re = string.Concat(dr[0]);
            if (isNull(re))
            {
                rst.IsOK = false;
                rst.Msg = "获取订货会信息失败(OM-023)!";
                return rst;
            }
            // "-1" means a wrong password, "-2" an unknown user and "-3" a user not allowed in
            // this batch; only "-3" is logged, with the user code to the "Error" logger and the
            // company, meeting and batch to the "Info" logger.
            if ("-1" == re)
            {
                rst.IsOK = false;
                rst.Msg = "密码错误!";
                return rst;
            }
            else if ("-2" == re)
            {
                rst.IsOK = false;
                rst.Msg = "用户名不存在!";
                return rst;
            }
            else if ("-3" == re)
            {
                rst.IsOK = false;
                rst.Msg = "用户不能参加当前批次订货会!";
                LogManager.GetLogger("Error").Info("用户不能参加当前批次订货会,UserCode:" + UserCode);
                LogManager.GetLogger("Info").Info(
                      "当前公司:" + CompanyID +
                    "   当前订货会:" + ExhibitionID +
                    "  当前订货会批次:" + ExhibitionBatchID
                    );
                return rst;
            }
            #endregion

            String strUserID = string.Concat(dr["UserID"]);

            //获取展会是否显示价格
            string IsShowMoney = LgcOther.GetParameter(CompanyID, "F0073");
            // On success Msg carries this JSON object instead of a plain message; the config
            // entries come from GetConfig, so missing keys appear as empty strings.
            JObject obj = new JObject();
            obj.Add("UserID", strUserID);
            obj.Add("ExhibitionBatchID", ExhibitionBatchID);
            obj.Add("BatchNo", BatchNo);
            obj.Add("StartTime", StartTime);
            obj.Add("EndTime", EndTime);
            obj.Add("IsShowMoney", IsShowMoney);
            obj.Add("AllowSubmit", GetConfig("AllowLogin"));
            obj.Add("AllowLogin", GetConfig("AllowLogin"));
            obj.Add("Message", GetConfig("Message"));
            obj.Add("PicPath", GetConfig("PicPath"));
            obj.Add("OMSIndexImageRefreshNumber", GetConfig("OMSIndexImageRefreshNumber"));
            rst.Msg = obj.ToString();
            rst.IsOK = true;
            // The full procedure output is handed back so the caller can read the other result
            // sets.
            rst.ds = ds;
            return rst;
        }

        /// <summary>
        /// Same status handling as the overload above, but the batch ID comes from the caller, no
        /// batch lookup or config read is done, and success returns only the UserID.
        /// </summary>
        public static TableModel UserLogin(string CompanyID, string ExhibitionID,string ExhibitionBatchID, string UserCode, string PassWord)
        {
            TableModel rst = new TableModel();
            //读取订货会设置
            if (isNull(CompanyID))
            {
                rst.Msg = "订货会配置错误(OM-001)!";
                rst.IsOK = false;
                return rst;
            }
            // The batch is not looked up in this method; a non-blank value goes straight to the
            // procedure as @BatchID.
            if (isNull(ExhibitionBatchID))
            {
                rst.Msg = "当前订货会没有进行中批次(OM-003)!";
                rst.IsOK = false;
                return rst;
            }

            IDbDataParameter[] dbParameters = new IDbDataParameter[5] {      
                                              GetDBParamString("@CompanyID",50, CompanyID),
                                              GetDBParamString("@ExhibitionID",50,ExhibitionID),
                                              GetDBParamString("@BatchID",50,ExhibitionBatchID),
                                              GetDBParamString("@UserCode",50,UserCode),
                                              GetDBParamString("@PassWord",50,PassWord)
                                              };
            DataSet ds = LgcBase.RunProc("spOMS_Bas_UserLogin", dbParameters);
            if (null == ds)
            {
                rst.IsOK = false;
                rst.Msg = "获取订货会信息失败(OM-021)!";
                return rst;
            }
            else if (ds.Tables.Count<3)
            {
                rst.IsOK = false;
                rst.Msg = "获取订货会信息失败(OM-022)!";
                return rst;
            }
            DataRow dr = ds.Tables[2].Rows[0];
            #region
            string re = string.Concat(dr[0]);
            if (isNull(re))
            {
                rst.IsOK = false;
                rst.Msg = "获取订货会信息失败(OM-023)!";
                return rst;
            }
            // The same codes as above: "-1" wrong password, "-2" unknown user, "-3" not allowed in
            // the batch, which alone is logged.
            if ("-1" == re)
            {
                rst.IsOK = false;
                rst.Msg = "密码错误!";
                return rst;
            }
            else if ("-2" == re)
            {
                rst.IsOK = false;
                rst.Msg = "用户名不存在!";
                return rst;
            }
            else if ("-3" == re)
            {
                rst.IsOK = false;
                rst.Msg = "用户不能参加当前批次订货会!";
                LogManager.GetLogger("Error").Info("用户不能参加当前批次订货会,UserCode:" + UserCode);
                LogManager.GetLogger("Info").Info(
                      "当前公司:" + CompanyID +
                    "   当前订货会:" + ExhibitionID +
                    "  当前订货会批次:" + ExhibitionBatchID
                    );
                return rst;
            }
            #endregion

            String strUserID = string.Concat(dr["UserID"]);

            // Callers of this overload receive the bare UserID string in Msg rather than JSON.
            rst.Msg = strUserID;
            rst.IsOK = true;
            rst.ds = ds;
            return rst;
        }


    }
}
