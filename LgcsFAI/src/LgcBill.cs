/*
 * Saves a stock-check bill. It copies the rows of table into a session temp table, runs the stored
 * procedure spFAI_CreateCardCheckBill inside the same transaction, and commits. It then turns the
 * first cell the procedure returns into a BaseModel result. Database errors roll the transaction
 * back and are rethrown to the caller.
 */
using System;
using System.Data;
using System.Collections.Generic;
using DBACCESS;
using LgcsFAI.Model;

namespace LgcsFAI
{
    public class LgcBill : LgcBase
    {        

        #region 资产管理
        #region 盘点单创建
        /// <summary>
        /// 盘点单创建
        /// </summary>
        /// <returns></returns>
        public static BaseModel CreateCardCheckBill(string CompanyID, string UserID, string PlanBillNo, List<string[]> table)
        {
            BaseModel bm = new BaseModel();
            // A # temp table belongs to the connection's session, so it exists only for the
            // statements run through tran below and goes away once conn is closed.
            string sql_01 = @"CREATE TABLE #FAI_CHK_Detail(Sequence VARCHAR( 50 ),AssetCardID VARCHAR( 50 ), ccDQty VARCHAR( 50 ), BookQty VARCHAR( 50 ), AssetStateID VARCHAR( 50 ),AdscDpt VARCHAR( 50 ),UseDept VARCHAR( 50 ), State int) ";
            // Placeholders map to AssetCardID, ccDQty, BookQty, AssetStateID and State, in that
            // order; Sequence is always '0' and the two department columns are always empty.
            string sql_02 = @"INSERT INTO #FAI_CHK_Detail VALUES ('0', '{0}', '{1}', '{2}', '{3}', '', '', {4}); ";
            string sqlInsert = "";
            // The loop starts at index 1, so table[0] is never inserted; each later row must have
            // at least four elements, or indexing throws.
            for (int i = 1; i < table.Count; i++)
            {
                string[] item = table[i];
                string asscardcd = SqlQuote(item[0]);//FAI_NewCard_H.CardID 卡片编码
                string cdqty = SqlQuote(item[1]);//盘点数量
                string asstate = SqlQuote(item[2]);
                string urid = SqlQuote(item[3]);
                string stat = "0";
                // All rows are joined into one batch string; for example, three rows give three
                // INSERT statements, executed by a single call.
                sqlInsert += string.Format(sql_02, asscardcd, cdqty, asstate, urid, stat);
            }
            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);
                int result = 0;
                try
                {
                    result += DataAccess.TranExecuteNonQuery(tran, sql_01);
                    result += DataAccess.TranExecuteNonQuery(tran, sqlInsert);

                    IDbDataParameter[] param = {
                             GetDBParamString("@CompanyID", 50, CompanyID),
                             GetDBParamString("@UserID", 50, UserID),
                             GetDBParamString("@PlanBillNo", 50, PlanBillNo),
                             GetDBParamString("@SysLanguage", 50, SysLangCode) 
                        };
                    DataSet ds = DataAccess.TranRunProc("spFAI_CreateCardCheckBill", param, tran);
                    // The commit comes before the returned value is checked, so even the "-7"
                    // failure case keeps whatever the procedure wrote.
                    tran.Commit();

                    string msgError = Util.GetCol0Row0(ds);
                    // A non-empty value other than "-7" leaves IsOK true and becomes Msg as-is;
                    // "-7" sets IsOK false with a fixed message; an empty or missing value also
                    // counts as failure.
                    if (!isNull(msgError))
                    {//表示出错了
                        bm.Msg = msgError;
                        switch (msgError)
                        {
                            case "-7":
                                bm.IsOK = false;
                                bm.Msg = "保存盘点单失败!";
                                break;
                        }
                    }
                    else
                    {
                        bm.IsOK = false;
                        bm.Msg = "保存盘点单失败!";
                    }

                    return bm;
                }
                catch (Exception ex)
                {
                    // Rollback is attempted only while the transaction still has a connection.
                    if (tran.Connection != null)
                    {
                        tran.Rollback();
                    }
                    result = 0;
                    throw ex;
                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }
        }

        /// <summary>
        /// Doubles single quotes so a value such as O'Neil stays inside its '...' literal in
        /// sql_02; null returns null, which string.Format writes as an empty string.
        /// </summary>
        private static string SqlQuote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion
        #endregion

    }
}
