/*
 * Handles splitting a storage-location pick task among people. It lists a bill's people, the
 * locations in Wms_PickTaskCheckDetail that have no person yet, and a person's own locations, each
 * flagged if check logs exist. An assignment loads the chosen rows into a session temp table and
 * lets spWMS_AllotPickStorer apply them within one transaction. Finishing sets the person's task
 * row to status 2, and deleting a location's log first subtracts its logged quantity from the
 * person's InQty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using DBACCESS;
using NLog;
using Utility;
using BrivoVio.Model;
using BrivoVio.WmsService;


namespace BrivoVio.wms
{
    /// <summary>
    /// 按储位拣货
    /// </summary>
    class Lgc_WMS_PickTaskByStorer : LgcBase
    {
        /// <summary>
        /// 获取参与任务的人员
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="BillNo">拣货单号</param>
        public static TableModel GetPersonnelList(string CompanyID, string BillNo)
        {
            // IsOK keeps its default of true on success; only a thrown query sets it false.
            TableModel result = new TableModel();
            // The LEFT JOIN keeps task people who are missing from Bas_Personnel, with null code
            // and name.
            string sql = @"
SELECT a.CompanyID,a.BillNo,a.PersonnelID,b.PersonnelCode,b.PersonnelName
FROM Wms_PickTaskPerson a LEFT JOIN  Bas_Personnel b ON
a.CompanyID = b.CompanyID AND a.PersonnelID = b.PersonnelID
where a.CompanyID = {0} AND a.BillNo = {1}
";
            sql = string.Format(sql, SPF(CompanyID), SPF(BillNo));
            try
            {
                DataTable dt = DataAccess.ExecDataTableQuery(ConnString, sql);
                result.table = dt;
            }
            catch (Exception ex)
            {
                result.IsOK = false;
                result.Msg = "执行数据库查询出错\n" + ex.ToString();
            }

            return result;
        }

        /// <summary>
        /// 获取可拣货储位
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="BillNo">拣货单号</param>
        public static TableModel GetPickStorerList(string CompanyID, string BillNo)
        {
            TableModel result = new TableModel();
            // Only locations whose PersonnelID is null or empty are returned. A location with a
            // non-empty parent code takes its subarea and passageway from the parent, otherwise
            // its own. A NULL parent code fails the > '' test and falls to ELSE.
            string sql = @"
SELECT a.StorerID, a.StorerCode,
       d.StorerCode ParentStorerCode, CASE WHEN d.StorerCode > '' THEN d.SubareaID ELSE c.SubareaID END SubareaID,
       CASE WHEN d.StorerCode > '' THEN d.PassagewayID ELSE c.PassagewayID END PassagewayID
FROM   Wms_PickTaskCheckDetail a
       LEFT JOIN Wms_Bas_Storer c
         ON c.CompanyID = a.CompanyID
         AND c.StorerID = a.StorerID
       LEFT JOIN Wms_Bas_Storer d
         ON d.CompanyID = c.CompanyID
         AND d.StorerID = c.ParentStorerID
WHERE  a.CompanyID = {0}
AND    a.BillNo = {1}
AND    ISNULL(a.PersonnelID, '') = ''
";
            sql = string.Format(sql, SPF(CompanyID), SPF(BillNo));
            try
            {
                DataTable dt = DataAccess.ExecDataTableQuery(ConnString, sql);
                result.table = dt;
            }
            catch (Exception ex)
            {
                result.IsOK = false;
                result.Msg = "执行数据库查询出错\n" + ex.ToString();
            }

            return result;
        }

        /// <summary>
        /// 获取已分配储位
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="BillNo">拣货单号</param>
        public static TableModel GetAllotedStorer(string CompanyID, string BillNo, string PersonnelID)
        {
            TableModel result = new TableModel();
            // Flag is 1 when the person has any Wms_MaterialCheckLog row for that location on this
            // wave bill, and 0 otherwise. DISTINCT keeps several log rows from duplicating a
            // location.
            string sql = @"
SELECT   a.StorerID, a.StorerCode, d.StorerCode ParentStorerCode, CASE Isnull(b.StorerID, '') WHEN '' THEN 0 ELSE 1 END AS Flag
FROM     Wms_PickTaskCheckDetail a
         LEFT JOIN (SELECT DISTINCT StorerID
                    FROM   Wms_MaterialCheckLog
                    WHERE  CompanyID = {0}
                    AND    WaveBillNo = {1}
                    AND    PersonnelID = {2}) b
           ON a.StorerID = b.StorerID
         LEFT JOIN Wms_Bas_Storer c ON a.StorerID = c.StorerID
         LEFT JOIN Wms_Bas_Storer d ON c.ParentStorerID = d.StorerID
WHERE    a.CompanyID = {0}
AND      a.BillNo = {1}
AND      a.PersonnelID = {2}
ORDER BY a.StorerCode
";
            // Each placeholder is reused in both the subquery and the outer WHERE.
            sql = string.Format(sql, SPF(CompanyID), SPF(BillNo), SPF(PersonnelID));
            try
            {
                DataTable dt = DataAccess.ExecDataTableQuery(ConnString, sql);
                result.table = dt;
            }
            catch (Exception ex)
            {
                result.IsOK = false;
                result.Msg = "执行数据库查询出错\n" + ex.ToString();
            }

            return result;
        }

        /// <summary>
        /// 提交储位到人员
        /// </summary>
        /// <param name="table">集合</param>
        /// <returns></returns>
        public static TableModel SubmitPickStorer(List<string[]> table)
        {
            TableModel result = new TableModel();

            // Null or empty input returns IsOK false before any connection is opened.
            if (null == table || table.Count <= 0)
            {
                result.IsOK = false;
                result.Msg = "必填参数不能为空";
                return result;
            }

            // A # table exists only for this connection's session, so it must be created on the
            // same connection that runs the procedure.
            string tempTableSql = "CREATE TABLE #pickStorterTable (CompanyID VARCHAR(20),BillNo VARCHAR(40),PersonnelID VARCHAR(50),StorerID VARCHAR(50))";
            string sql = "INSERT INTO #pickStorterTable(CompanyID,BillNo,PersonnelID,StorerID) VALUES({0},{1},{2},{3})";

            // The procedure's company, bill and person come from the first row only, while each
            // row's own values go into the temp table.
            string CompanyID = table[0][0];
            string BillNo = table[0][1];
            string PersonnelID = table[0][2];

            StringBuilder strSQL = new StringBuilder();

            for (int i = 0; i < table.Count; i++)
            {
                string[] item = table[i];
                // All inserts form one batch, which must run after the temp table is created.
                strSQL.AppendFormat(sql, SPF(item[0]), SPF(item[1]), SPF(item[2]), SPF(item[3]));
            }

            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                IDbTransaction trans = DataAccess.OpenTrans(conn);
                try
                {
                    DataAccess.TranExecuteNonQuery(trans, tempTableSql);

                    DataAccess.TranExecuteNonQuery(trans, strSQL.ToString());

                    IDbDataParameter[] parms ={
                                                   GetDBParamString("@CompanyID",50,CompanyID),
                                                   GetDBParamString("@BillNo",50,BillNo),
                                                   GetDBParamString("@PersonnelID",50,PersonnelID),
                                               };

                    DataSet ds = DataAccess.TranRunProc("spWMS_AllotPickStorer", parms, trans);

                    // A returned PickedStorer column means a chosen location was already taken.
                    // All work is rolled back and only the first such location is named. The early
                    // return still runs finally, which closes the connection.
                    if (!isNull(ds) && ds.Tables[0].Columns.Contains("PickedStorer"))
                    {
                        trans.Rollback();
                        result.IsOK = false;
                        result.Msg = "储位[" + ds.Tables[0].Rows[0]["PickedStorer"] + "]已经被分配过!";
                        return result;
                    }

                    trans.Commit();
                    result.IsOK = true;
                    result.Msg = "提交成功!";
                }
                catch (Exception ex)
                {
                    // An exception rolls back the temp-table load and the procedure's work
                    // together.
                    trans.Rollback();
                    result.IsOK = false;
                    result.Msg = ex.Message;
                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }

            return result;
        }


        /// <summary>
        /// 完成分配储位
        /// </summary>
        /// <param name="arrParameter">参数数组</param>
        /// <returns></returns>
        public static BaseModel SubmitUpdateCheck(string[] arrParameter)
        {
            // arrParameter holds [0] CompanyID, [1] BillNo and [2] PersonnelID.
            BaseModel result = new BaseModel();

            string CompanyID = arrParameter[0];
            string BillNo = arrParameter[1];
            string PersonnelID = arrParameter[2];

            #region 验证是否有盘点储位

            // Only the row count matters: the bill must have at least one Wms_PickTaskCheckDetail
            // row, and the selected columns are never read.
            string sqlExist = @"
SELECT TOP 1 SourceBillNo, SourceBillTypeID FROM Wms_PickTaskCheckDetail
WHERE  CompanyID = '{0}' AND BillNo = '{1}'
";

            // This template quotes values itself, and the values pass through SF instead of SPF.
            DataTable dtExist = ExecutQuery(string.Format(sqlExist, SF(CompanyID), SF(BillNo)));

            if (dtExist.Rows.Count > 0)
            {

            }
            else
            {
                result.IsOK = false;
                result.IsAsk = false;
                result.Msg = "任务方案不存在！";
                return result;
            }

            #endregion

            // Only the person's row with TaskType '11' gets status '2'. This update runs alone,
            // outside any transaction shared with the existence check.
            string sql = @"
Update Wms_PickTaskPerson set TaskStatus='2' WHERE CompanyID = '{0}' AND BillNo = '{1}' AND PersonnelID = '{2}' AND TaskType='11'";

            int num = DataAccess.ExecuteNonQuery(ConnString, string.Format(sql, SF(CompanyID), SF(BillNo), SF(PersonnelID)));
            // On success, Msg holds the affected row count as text, such as "1", and IsAsk is
            // true. Zero rows gives IsOK false.
            if (num > 0)
            {
                result.IsOK = true;
                result.IsAsk = true;
                result.Msg = num.ToString();
            }
            else
            {
                result.IsOK = false;
                result.IsAsk = false;
                result.Msg = "完成盘点失败！";
            }

            return result;

        }

        /// <summary>
        /// 删除储位盘点记录
        /// </summary>
        public static BaseModel DelStorerCheckLog(string[] arrParameter)
        {
            BaseModel result = new BaseModel();

            // The argument order is [0] CompanyID, [1] BillNo, [2] StorerID, [3] PersonnelID,
            // while the SQL placeholders use {2} for PersonnelID and {3} for StorerID.
            string CompanyID = arrParameter[0];
            string BillNo = arrParameter[1];
            string StorerID = arrParameter[2];
            string PersonnelID = arrParameter[3];

            // This update must run before the delete, because it sums the log rows the delete
            // removes. For example, logged quantities 3 and 2 take an InQty of 10 down to 5. With
            // no log rows, the inner join matches nothing and InQty is unchanged.
            string sql = @"
UPDATE a
SET    a.InQty = a.InQty - b.Qty
FROM  Wms_PickTaskPerson a
       INNER JOIN
       (SELECT   CompanyID, WaveBillNo, PersonnelID, Sum(Qty) AS Qty
        FROM     Wms_MaterialCheckLog
        WHERE    CompanyID = {0} AND WaveBillNo = {1} AND PersonnelID = {2} AND StorerID
                 = {3}
        GROUP BY CompanyID, WaveBillNo, PersonnelID) b
         ON a.CompanyID = b.CompanyID AND a.BillNo = b.WaveBillNo AND a.PersonnelID = b.PersonnelID
WHERE  a.CompanyID = {0} AND a.BillNo = {1} AND a.TaskType = '11' AND a.PersonnelID = {2}
";

            sql += @" Delete From Wms_MaterialCheckLog Where CompanyID={0} And WaveBillNo={1} And PersonnelID={2} And StorerID={3} ";

            // Both statements share placeholders {0} to {3}, so one Format call fills the combined
            // text.
            sql = string.Format(sql, new object[] { SPF(CompanyID), SPF(BillNo), SPF(PersonnelID), SPF(StorerID) });

            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                // Subtraction and deletion commit or roll back together. Msg stays empty on
                // success and holds the full exception text on failure.
                IDbTransaction trans = DataAccess.OpenTrans(conn);
                try
                {
                    DataAccess.TranExecuteNonQuery(trans, sql);
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    result.IsOK = false;
                    result.Msg = ex.ToString();
                }
                finally
                {
                    conn.Close();
                }
            }
            return result;
        }
    }

}
