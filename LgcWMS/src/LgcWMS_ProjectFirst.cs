/*
 * Routes one warehouse operation by its option type to a put-away calculation. That calculation
 * turns the caller's company, stock and sub-area values into stored procedure parameters. It then
 * passes the first table of the supplied DataSet together with the temp table name #MatSizeQty.
 */
using System.Data;
using DBACCESS;

namespace LgcWMS
{
    /// <summary>
    /// 波次计划: 上架储位计算
    /// </summary>
    public class LgcWMS_ProjectFirst : LgcWms_Base
    {
        /// <summary>
        /// 按操作类型计算
        /// </summary>
        public override DataSet ExecEspecialOperate2(string connString, string sysLang, string optionType, string[] arParameter, DataSet dsParameter)
        {
            // Only "CalcPutShelf" is handled, and the comparison is case-sensitive.
            switch (optionType)
            {
                case "CalcPutShelf":
                    return CalcPutShelf(connString, sysLang, optionType, arParameter, dsParameter);
                default:
                    // Any other option type, null included, throws the exception that
                    // UnknownOption builds.
                    throw UnknownOption(optionType);
            }
        }

        /// <summary>
        /// 计算上架储位: 货品尺码数量以 #MatSizeQty 交给 spWms_Project_Calc_PutShelf(同 Lgc_EWS_Pick.GetReplenishUpDetail)
        /// </summary>
        /// <param name="connString">数据库连接</param>
        /// <param name="sysLang">系统语言</param>
        /// <param name="optionType">操作类型</param>
        /// <param name="arParameter">{CompanyID, StockID, SubAreaIDs, "0"}</param>
        /// <param name="dsParameter">第一张表: MaterialID, SizeID, Qty</param>
        /// <returns>计算出的上架明细</returns>
        public static DataSet CalcPutShelf(string connString, string sysLang, string optionType, string[] arParameter, DataSet dsParameter)
        {
            // arParameter must hold at least three elements; a fourth element is never read.
            IDbDataParameter[] prams = new IDbDataParameter[4];
            prams[0] = InParam("@CompanyID", arParameter[0]);
            prams[1] = InParam("@StockID", arParameter[1]);
            prams[2] = InParam("@SubAreaIDS", arParameter[2]);
            // ExtentCode is always sent as an empty string, whatever the caller passes.
            prams[3] = InParam("@ExtentCode", "");
            // dsParameter must contain at least one table, since only Tables[0] is passed on and
            // later tables are ignored.
            return RunProcWithTempTables(connString, "spWms_Project_Calc_PutShelf", prams, new string[] { "#MatSizeQty" }, dsParameter.Tables[0]);
        }
    }
}
