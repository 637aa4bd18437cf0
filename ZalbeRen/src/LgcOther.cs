/*
 * Reads shared lookup data for the ordering-meeting pages: notices addressed to a user, a system
 * parameter value, the SDI configuration held by the base class, account companies, current
 * meetings and the batch still open today. Each method runs one parameterised query and returns
 * its table or single value; none of them writes.
 */
using System;
using System.Data;
using System.Data.OleDb;
using DBACCESS;

namespace ZalbeRen
{
    public class LgcOther : LgcBase
    {
        public static DataTable GetNotify(string CompanyID, string ExhibitionID, string ExhibitionBatchID
            , string NotifyID, string ReceiverType, string ReceiverID)
        {
            // Two branches are joined by UNION ALL: notices sent to everyone (IsAllReceiver 1),
            // and notices with IsAllReceiver 0 or NULL whose active receiver row matches
            // ReceiverType and ReceiverID. Both branches keep only active notices for the meeting
            // that belong to the given batch or have no batch. Both also require a NotifyID above
            // the one passed in, so passing the last ID seen returns only later notices.
            const string strSql = @"
SELECT a.*
FROM   SD_Web_OrderingMeeting_Notify a
WHERE  a.CompanyID = @CompanyID
AND    a.ExhibitionID = @ExhibitionID
AND    (a.BatchID = @BatchID or isnull(a.BatchID,'')='')
AND    a.IsAllReceiver = 1
AND    a.NotifyID > @NotifyID
AND    a.AllowUsed = 1
UNION ALL
SELECT a.*
FROM   SD_Web_OrderingMeeting_Notify a INNER JOIN SD_Web_OrderingMeeting_NotifyReceiver b ON a.NotifyID = b.NotifyID
WHERE  a.CompanyID = @CompanyID
AND    a.ExhibitionID = @ExhibitionID
AND    (a.BatchID = @BatchID or isnull(a.BatchID,'')='')
AND    isnull(a.IsAllReceiver, 0) = 0
AND    a.NotifyID > @NotifyID
AND    a.AllowUsed = 1
AND    b.ReceiverType = @ReceiverType
AND    b.ReceiverID = @ReceiverID
AND    b.AllowUsed = 1
";
            IDbDataParameter[] fParams = new IDbDataParameter[] { 
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@ExhibitionID", 50, ExhibitionID),
                GetDBParamString("@BatchID", 50, ExhibitionBatchID),
                GetDBParamString("@NotifyID", 50, NotifyID),
                GetDBParamString("@ReceiverType", 50, ReceiverType),
                GetDBParamString("@ReceiverID", 50, ReceiverID)};
            return ExecuteQuery(strSql, fParams);
        }

        /// <summary>
        /// 获得服务器配置参数[http://127.0.0.1]
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="sysParaCode"></param>
        /// <returns></returns>
        public static string GetParameter(string CompanyID, string sysParaCode)
        {
            // Isnull turns a stored NULL value into an empty string.
            const string strSql = @"
SELECT Isnull(SysParaValue, '')
FROM   dbo.Sys_ParameterDetail
WHERE  CompanyID = @CompanyID
AND    SysParaCode = @SysParaCode
";
            IDbDataParameter[] fParams = new IDbDataParameter[] { 
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@SysParaCode", 50, sysParaCode)};
            return ExecuteQueryString(strSql, fParams);
        }

        public static DataTable GetSDIConfig()
        {
            // Returns the table held by LgcBase rather than running a query.
            return DataTableSDIConfig;
        }

        /// <summary>
        /// 账套列表
        /// </summary>
        /// <returns></returns>
        public static DataTable GetCompanyList()
        {
            // Only active companies flagged as accounts are listed.
            string strSql = "SELECT CompanyID, CompanyCode, CompanyName, ShortName, ForeignName, FullName "
                          + "FROM Bas_Company "
                          + "WHERE  AllowUsed = 1 AND IsAccount = 1";
            return ExecuteQuery(strSql);
        }

        public static DataTable GetOrderingMeetingList(string CompanyID)
        {
            string strSql = "SELECT  ExhibitionID, ExhibitionCode, ExhibitionName "
                         + " FROM SD_Web_OrderingMeeting "
                         + " WHERE IsCurrent = 1 AND CompanyID = @CompanyID";
            IDbDataParameter[] fParams = new IDbDataParameter[] { 
                GetDBParamString("@CompanyID", 50, CompanyID)};
            return ExecuteQuery(strSql, fParams);
        }
        /// <summary>
        /// 当前时间所属订货会 场次
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="ExhibitionID"></param>
        /// <returns></returns>
        public static DataTable GetOrderingMeetingBatchInfo(string CompanyID, string ExhibitionID)
        {
            const string strSql = @"
SELECT   TOP 1
         Sequence, BatchNo, FirstStartTime, SecondEndTime
FROM     dbo.SD_Web_OrderingMeetingDetail
WHERE    CompanyID = @CompanyID
AND      ExhibitionID = @ExhibitionID
AND      SecondEndTime >= @SecondEndTime
ORDER BY Sequence
";
            // Today's date from the local clock as year-month-day, without zero padding and with
            // no time part, so SQL reads it as midnight. A batch ending at any time today
            // therefore still qualifies, and TOP 1 with ORDER BY Sequence picks the earliest such
            // batch.
            string dateTimeString = DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day;
            IDbDataParameter[] fParams = new IDbDataParameter[] { 
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@ExhibitionID", 50, ExhibitionID),
                GetDBParamString("@SecondEndTime", 50, dateTimeString)};
            return ExecuteQuery(strSql, fParams);
        }
    }
}
