/*
 * Records a person starting and finishing a pick task, and runs the related task queries, chosen
 * by option name. Starting and finishing use direct SQL on Wms_PickTaskPerson. Per-task status
 * updates, the task list and the sync of source bills' WMS status go to stored procedures. Start
 * and finish find their row through the same WHERE clause and parameter builder, so both address
 * one row per company, bill, person, task type and source bill. A task moves from status 1
 * (started) to 2 (finished), and FinishTask acts only on status 1.
 */
using System;
using System.Data;
using DBACCESS;

namespace LgcWMS
{
    /// <summary>
    /// WMS任务列表: 人员开始/完成任务、任务列表、来源单WMS状态同步
    /// </summary>
    public class LgcWMS_TaskList : LgcWms_Base
    {
        #region 个性化扩展方法
        /// <summary>
        /// 任务操作, 成功返回 "0", 否则返回提示
        /// </summary>
        public override string ExecEspecialOperate(string connString, string sysLang, string optionType, string[] arParameter)
        {
            switch (optionType)
            {
                case "StartTask":
                    return StartTask(connString, arParameter);
                case "FinishTask":
                    return FinishTask(connString, arParameter);
                // The procedure's result is discarded, and "0" is returned whenever it doesn't
                // throw; sysLang is passed as null, so no @FormLang parameter is added.
                case "UpdatePerTaskStatus":
                    // {CompanyID, BillNo, PersonnelID, BillTypeIDs, BillCon}
                    RunProc(connString, null, "spWms_Inv_UpdatePerTaskStatus",
                        new string[] { "@CompanyID", "@BillNo", "@PersonnelID", "@BillTypeIDs", "@BillCon" }, arParameter);
                    return "0";
                default:
                    throw UnknownOption(optionType);
            }
        }

        /// <summary>
        /// 任务查询和同步
        /// </summary>
        public override DataSet ExecEspecialOperate2(string connString, string sysLang, string optionType, string[] arParameter)
        {
            switch (optionType)
            {
                case "GetTaskListTable":
                    // {CompanyID, PersonnelID, BillCon, StockIDS}: tables are the task list, the ERP bills and the bills each task contains
                    return RunProc(connString, null, "spWms_Inv_GetTaskListInfo",
                        new string[] { "@CompanyID", "@PersonnelID", "@BillCon", "@StockIDS" }, arParameter);
                case "SyncBillWmsStatus":
                    return SyncBillWmsStatus(connString, sysLang, arParameter);
                default:
                    throw UnknownOption(optionType);
            }
        }
        #endregion

        #region 任务
        /// <summary>
        /// 人员任务的条件: 公司、波次、人员、任务类型、来源单
        /// </summary>
        private const string PersonTaskWhere = " WHERE CompanyID = @CompanyID AND BillNo = @BillNo AND PersonnelID = @PersonnelID AND TaskType = @TaskType AND SourceBillNo = @SourceBillNo AND SourceBillTypeID = @SourceBillTypeID";

        /// <summary>
        /// {CompanyID, BillNo, PersonnelID, UserID, SourceBillNo, TaskType, SourceBillTypeID, BillCon, StockID} 的参数
        /// </summary>
        private static IDbDataParameter[] PersonTaskParams(string[] arParameter)
        {
            // A null SourceBillNo or SourceBillTypeID becomes an empty string, so the equality
            // tests in PersonTaskWhere can match rows stored with empty values; under standard SQL
            // NULL comparison a DBNull there would match no row. StartTask calls this once per
            // statement, so each command gets its own parameter objects.
            return new IDbDataParameter[] {
                InParam("@CompanyID", arParameter[0]), InParam("@BillNo", arParameter[1]), InParam("@PersonnelID", arParameter[2]),
                InParam("@SourceBillNo", arParameter[4] ?? ""), InParam("@TaskType", arParameter[5]), InParam("@SourceBillTypeID", arParameter[6] ?? "") };
        }

        /// <summary>
        /// 开始任务: 人员领取任务(没有则加一行), 状态置为1并记开始时间
        /// </summary>
        /// <param name="arParameter">{CompanyID, BillNo, PersonnelID, UserID, SourceBillNo, TaskType, SourceBillTypeID, BillCon, StockID}</param>
        /// <returns>成功返回 "0"</returns>
        private static string StartTask(string connString, string[] arParameter)
        {
            // The status read and the insert or update share one connection and transaction, so
            // they commit or roll back together.
            IDbConnection conn = DataAccess.GetConn(connString);
            IDbTransaction tran = DataAccess.OpenTrans(conn);
            try
            {
                // A null result means no row exists for this person and task, which leads to the
                // insert below; status "2" ends the call.
                object status = TranExecuteScalar(tran, "SELECT TaskStatus FROM Wms_PickTaskPerson" + PersonTaskWhere, PersonTaskParams(arParameter));
                if (status != null && status.ToString() == "2")
                {
                    tran.Rollback();
                    return "任务已经完成!";
                }
                if (status == null)
                {
                    // Sequence numbers the rows within the bill across all persons: with 3 rows
                    // already under this BillNo, the new row gets 4. A new row starts with both
                    // quantities at 0, TaskStatus 1, SyncStatus 0 and the current time.
                    string insert = @"
INSERT INTO Wms_PickTaskPerson(CompanyID, BillNo, Sequence, TaskType, SourceBillNo, SourceBillTypeID, PersonnelID, InQty, OutQty, TaskStatus, SyncStatus, BegDate)
SELECT @CompanyID, @BillNo, COUNT(1) + 1, @TaskType, @SourceBillNo, @SourceBillTypeID, @PersonnelID, 0, 0, '1', '0', GETDATE()
FROM   Wms_PickTaskPerson WHERE CompanyID = @CompanyID AND BillNo = @BillNo";
                    DataAccess.TranExecuteNonQuery(tran, insert, PersonTaskParams(arParameter));
                }
                else
                {
                    // Any existing status other than 2 is set to 1; IsNull keeps the first start
                    // time, so starting again leaves BegDate unchanged.
                    DataAccess.TranExecuteNonQuery(tran, "UPDATE Wms_PickTaskPerson SET TaskStatus = '1', BegDate = IsNull(BegDate, GETDATE())" + PersonTaskWhere, PersonTaskParams(arParameter));
                }
                tran.Commit();
                return "0";
            }
            catch (Exception ex)
            {
                // Failures roll back and return the exception text instead of throwing; the caller
                // tells this apart from success because it isn't "0".
                tran.Rollback();
                return ex.Message;
            }
            finally
            {
                DataAccess.Close(conn);
            }
        }

        /// <summary>
        /// 完成任务: 已开始的人员任务状态置为2并记结束时间
        /// </summary>
        /// <param name="arParameter">同开始任务</param>
        /// <returns>成功返回 "0"</returns>
        private static string FinishTask(string connString, string[] arParameter)
        {
            try
            {
                // A single UPDATE outside any transaction. The extra TaskStatus = '1' condition
                // makes it change no row when the task was never started or is already finished,
                // and that zero row count becomes the message.
                int rows = DataAccess.ExecuteNonQuery(connString,
                    "UPDATE Wms_PickTaskPerson SET TaskStatus = '2', EndDate = GETDATE()" + PersonTaskWhere + " AND TaskStatus = '1'", PersonTaskParams(arParameter));
                return rows > 0 ? "0" : "任务没有开始或已经完成!";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// 同步来源单的WMS状态: 来源单以写入 #BillListTable 的语句交给存储过程(@Sql)
        /// </summary>
        /// <param name="connString">数据库连接</param>
        /// <param name="sysLang">系统语言</param>
        /// <param name="arParameter">{CompanyID, 语言, 写入 #BillListTable 的语句}</param>
        /// <returns></returns>
        public static DataSet SyncBillWmsStatus(string connString, string sysLang, string[] arParameter)
        {
            // Positions don't follow parameter order: index 1 goes to @FormLang and index 2 to
            // @Sql, and the sysLang argument is not sent.
            return DataAccess.RunProc(connString, new IDbDataParameter[] {
                InParam("@CompanyID", arParameter[0]), InParam("@Sql", arParameter[2]), InParam("@FormLang", arParameter[1]) },
                "spWms_Inv_SyncBillWmsStatus");
        }
        #endregion
    }
}
