/*
 * Submits a load-car handover in one stored procedure call. The master row's four fields go in as
 * parameters, and the box table goes in as the temp table #LoadCarDetail. The procedure's first
 * returned value is then turned into the reply string.
 */
using System;
using System.Data;
using DBACCESS;

namespace LgcWMS
{
    /// <summary>
    /// 装车交接
    /// </summary>
    public class LgcWMS_LoadCarTran : LgcWms_Base
    {
        /// <summary>
        /// 装车交接提交: 主表(CompanyID, StockID, PersonnelID, Operator)作参数, 箱明细以 #LoadCarDetail 交给 spWMS_LoadCarTranSubmit
        /// </summary>
        /// <param name="connString">数据库连接</param>
        /// <param name="dsParameter">第一张表主表一行, 第二张表箱明细</param>
        /// <returns>成功返回 "1", 否则返回提示</returns>
        public static string spWMS_LoadCarTranSubmit(string connString, DataSet dsParameter)
        {
            try
            {
                DataRow master = dsParameter.Tables[0].Rows[0];
                IDbDataParameter[] parms = {
                    InParam("@CompanyID", master["CompanyID"]), InParam("@StockID", master["StockID"]),
                    InParam("@PersonnelID", master["PersonnelID"]), InParam("@Operator", master["Operator"]) };
                DataSet ds = RunProcWithTempTables(connString, "spWMS_LoadCarTranSubmit", parms, new string[] { "#LoadCarDetail" }, dsParameter.Tables[1]);
                string msg = GetFirst(ds);
                // An empty first value means success and becomes "1"; any other text is returned
                // as the message.
                return msg.Length == 0 ? "1" : msg;
            }
            catch (Exception ex)
            {
                // Every failure, including a DataSet with no master row, comes back as the
                // exception's message instead of being thrown, so callers must compare the reply
                // with "1".
                return ex.Message;
            }
        }
    }
}
