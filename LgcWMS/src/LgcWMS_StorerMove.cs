/*
 * Attaches movable storage locations to a parent location, or detaches them, by rewriting
 * ParentStorerID. StorerUp and StorerDown both end in SetParentStorer. SetParentStorer parses the
 * comma-separated id list and updates each location in one transaction. Errors are thrown to the
 * caller, not returned as text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DBACCESS;

namespace LgcWMS
{
    /// <summary>
    /// 可移动储位(如托盘、推车)在父级储位上的上架和下架
    /// </summary>
    public class LgcWMS_StorerMove : LgcWms_Base
    {
        #region 储位上下架
        /// <summary>
        /// 可下架储位上架: 把储位挂到父级储位下
        /// </summary>
        /// <param name="connString">数据库连接</param>
        /// <param name="CompanyID">公司账套代码</param>
        /// <param name="OperatorID">登录操作ID</param>
        /// <param name="PersonnelID">人员ID</param>
        /// <param name="StockID">仓库ID</param>
        /// <param name="ParentStorerCodeID">父级储位ID</param>
        /// <param name="StoreIDs">储位IDS(逗号分隔)</param>
        /// <returns>处理的储位数</returns>
        public static string StorerUp(string connString, string CompanyID, string OperatorID, string PersonnelID, string StockID, string ParentStorerCodeID, string StoreIDs)
        {
            // The parent must exist in the same company and stock; ExecuteScalar yields null when
            // no row matches.
            object parent = DataAccess.ExecuteScalar<object>(connString,
                "SELECT StorerID FROM Wms_Bas_Storer WHERE CompanyID = @CompanyID AND StockID = @StockID AND StorerID = @StorerID",
                new IDbDataParameter[] { InParam("@CompanyID", CompanyID), InParam("@StockID", StockID), InParam("@StorerID", ParentStorerCodeID) });
            // A found row with a NULL StorerID also counts as missing.
            if (parent == null || parent == DBNull.Value)
            {
                throw new Exception("父级储位[" + ParentStorerCodeID + "]不存在!");
            }
            return SetParentStorer(connString, CompanyID, StockID, ParentStorerCodeID, StoreIDs);
        }

        /// <summary>
        /// 可下架储位下架: 储位离开父级储位
        /// </summary>
        /// <param name="connString">数据库连接</param>
        /// <param name="CompanyID">公司账套代码</param>
        /// <param name="OperatorID">登录操作ID</param>
        /// <param name="PersonnelID">人员ID</param>
        /// <param name="StockID">仓库ID</param>
        /// <param name="StorerCodeIDs">将被下架的储位ID(逗号分隔)</param>
        /// <returns>处理的储位数</returns>
        public static string StorerDown(string connString, string CompanyID, string OperatorID, string PersonnelID, string StockID, string StorerCodeIDs)
        {
            // Detaching passes null as the parent; no parent lookup is made.
            return SetParentStorer(connString, CompanyID, StockID, null, StorerCodeIDs);
        }

        /// <summary>
        /// 在一个事务中改储位的父级储位; 有储位不存在时回滚并报错
        /// </summary>
        private static string SetParentStorer(string connString, string CompanyID, string StockID, string ParentStorerID, string StorerIDs)
        {
            List<string> ids = new List<string>();
            // A null list becomes empty and so ends in the "cannot be empty" error below.
            foreach (string id in (StorerIDs ?? "").Split(','))
            {
                // Spaces, then single quotes, then spaces again are stripped. "' A1 '" becomes
                // "A1", so " 'A1', A2 ,,A1" yields the ids A1 and A2.
                string storerID = id.Trim().Trim('\'').Trim();
                if (storerID.Length > 0 && !ids.Contains(storerID))
                {
                    ids.Add(storerID);
                }
            }
            // Checked before a connection is opened, so an empty list never starts a transaction.
            if (ids.Count == 0)
            {
                throw new Exception("储位不能为空!");
            }

            IDbConnection conn = DataAccess.GetConn(connString);
            IDbTransaction tran = DataAccess.OpenTrans(conn);
            try
            {
                string sql = "UPDATE Wms_Bas_Storer SET ParentStorerID = @ParentStorerID WHERE CompanyID = @CompanyID AND StockID = @StockID AND StorerID = @StorerID";
                foreach (string storerID in ids)
                {
                    int rows = DataAccess.TranExecuteNonQuery(tran, sql, new IDbDataParameter[] {
                        InParam("@ParentStorerID", ParentStorerID), InParam("@CompanyID", CompanyID), InParam("@StockID", StockID), InParam("@StorerID", storerID) });
                    // Zero rows means the location is not in this company and stock. The throw
                    // rolls back the locations already updated in this call.
                    if (rows <= 0)
                    {
                        throw new Exception("储位[" + storerID + "]不存在!");
                    }
                }
                tran.Commit();
                // Returns the number of distinct ids updated, so the example list above returns
                // "2".
                return ids.Count.ToString();
            }
            catch
            {
                tran.Rollback();
                // The original exception is rethrown after the rollback, and the finally block
                // still closes the connection.
                throw;
            }
            finally
            {
                DataAccess.Close(conn);
            }
        }
        #endregion
    }
}
