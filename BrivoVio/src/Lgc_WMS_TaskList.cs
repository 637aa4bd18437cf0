/*
 * Picking-task list logic. Two methods forward special operations to a shared
 * LgcWMS.LgcWMS_TaskList object that is created lazily, and the query methods call stored
 * procedures directly through DataAccess.RunProc. Each query first checks its string array with
 * CheckArrStrLength and throws an exception when that check fails. It then maps array positions to
 * named procedure parameters in a fixed order, so callers must supply values in exactly that
 * order. The single-table queries return the first result table, or null when there is no DataSet
 * or no tables; GetMgPersTaskListTable returns the whole DataSet.
 */
using System;
using System.Data;
using DBACCESS;

namespace BrivoVio
{
    /// <summary>
    /// 逻辑层-拣货任务列表
    /// </summary>
    public class Lgc_WMS_TaskList : LgcBase
    {
        #region 全局

        /// <summary>
        /// Being public and static, this field can be read or replaced by code outside this class,
        /// and GetErpLgcTaskListInstance returns whatever it holds.
        /// </summary>
        public static LgcWMS.LgcWMS_TaskList erpLgcTaskList;
        public static LgcWMS.LgcWMS_TaskList GetErpLgcTaskListInstance()
        {
            // The instance is created only when the field is still null, so the first call builds
            // it and later calls reuse it.
            if (erpLgcTaskList == null)
            {
                erpLgcTaskList = new LgcWMS.LgcWMS_TaskList();
            }
            return erpLgcTaskList;
        }
        #endregion

        #region 公用方法

        #region 配置类
        /// <summary>
        /// 操作特殊条码相关操作
        /// </summary>
        /// <param name="optionType">操作类型</param>
        /// <param name="arParameter">参数</param>
        /// <returns></returns>
        public static string ExecEspecialOperate(string optionType, string[] arParameter)
        {
            // The call adds ConnString and sysLang ahead of the caller's operation type and
            // parameters.
            return GetErpLgcTaskListInstance().ExecEspecialOperate(ConnString, sysLang, optionType, arParameter);
        }
        /// <summary>
        /// 操作特殊条码相关操作
        /// </summary>
        /// <param name="optionType">操作类型</param>
        /// <param name="arParameter">参数</param>
        /// <returns></returns>
        public static DataSet ExecEspecialOperate2(string optionType, string[] arParameter)
        {
            return GetErpLgcTaskListInstance().ExecEspecialOperate2(ConnString, sysLang, optionType, arParameter);
        }
        /// <summary>
        /// 获取任务列表详细
        /// </summary>
        /// <param name="arrParameter">参数</param>
        /// <returns></returns>
        public static DataTable GetTaskListInfo(string[] arrParameter)
        {
            // Four values are required, matching the four procedure parameters built below.
            if (!CheckArrStrLength(arrParameter, 4))
            {
                throw new Exception("参数为空或缺少");
            }
            // Array index 0 becomes @CompanyID, 1 becomes @PersonnelID, 2 becomes @BillCon and 3
            // becomes @StockIDS, each as a string input parameter.
            IDbDataParameter[] param = new IDbDataParameter[4] { 
                DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, arrParameter[0]) ,
                DataAccess.CreateInParam<string>("@PersonnelID", DbType.String, 0, arrParameter[1]) ,
                DataAccess.CreateInParam<string>("@BillCon", DbType.String, 0, arrParameter[2]) ,
                DataAccess.CreateInParam<string>("@StockIDS", DbType.String, 0, arrParameter[3]) 
            };
            DataSet ds = DataAccess.RunProc(ConnString, param, "spWms_Inv_GetTaskListInfo");
            DataTable tb = null;
            // Only the first table is used; a null DataSet or one with zero tables yields null, so
            // callers must check for null before reading rows.
            if (ds != null && ds.Tables.Count > 0)
            {
                tb = ds.Tables[0];
            }
            return tb;
        }

        /// <summary>
        /// 获取任务列表分组详细
        /// </summary>
        /// <param name="arrParameter">参数</param>
        /// <returns></returns>
        public static DataTable GetTaskListInfoGroup(string[] arrParameter)
        {
            if (!CheckArrStrLength(arrParameter, 4))
            {
                throw new Exception("参数为空或缺少");
            }
            // The parameters and their order are the same as in GetTaskListInfo; only the
            // procedure name differs.
            IDbDataParameter[] param = new IDbDataParameter[4] { 
                DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, arrParameter[0]) ,
                DataAccess.CreateInParam<string>("@PersonnelID", DbType.String, 0, arrParameter[1]) ,
                DataAccess.CreateInParam<string>("@BillCon", DbType.String, 0, arrParameter[2]) ,
                DataAccess.CreateInParam<string>("@StockIDS", DbType.String, 0, arrParameter[3]) 
            };
            DataSet ds = DataAccess.RunProc(ConnString, param, "spWms_Inv_GetTaskListInfoGroup");
            DataTable tb = null;
            if (ds != null && ds.Tables.Count > 0)
            {
                tb = ds.Tables[0];
            }
            return tb;
        }
        /// <summary>
        /// 获取拣货任务详细(监控模块)
        /// </summary>
        /// <param name="arrParameter">参数</param>
        /// <returns></returns>
        public static DataTable GetTaskMonitorInfo(string[] arrParameter)
        {
            // Three values are needed here, and the order differs from the task-list queries:
            // index 1 is @StockIDS and index 2 is @BillCon.
            if (!CheckArrStrLength(arrParameter, 3))
            {
                throw new Exception("参数为空或缺少");
            }
            IDbDataParameter[] param = new IDbDataParameter[3] { 
                DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, arrParameter[0]) ,
                DataAccess.CreateInParam<string>("@StockIDS", DbType.String, 0, arrParameter[1]) ,
                DataAccess.CreateInParam<string>("@BillCon", DbType.String, 0, arrParameter[2])
            };
            DataSet ds = DataAccess.RunProc(ConnString, param, "spWms_Inv_GetTaskMonitorInfo");
            DataTable tb = null;
            if (ds != null && ds.Tables.Count > 0)
            {
                tb = ds.Tables[0];
            }
            return tb;
        }
        /// <summary>
        /// 获得周转指令详细
        /// </summary>
        /// <param name="arrParameter">参数</param>
        /// <returns></returns>
        public static DataSet GetMgPersTaskListTable(string[] arrParameter)
        {
            // Two values are needed, with index 0 as @CompanyID and index 1 as @BillNo.
            if (!CheckArrStrLength(arrParameter, 2))
            {
                throw new Exception("参数为空或缺少");
            }
            IDbDataParameter[] param = new IDbDataParameter[2] { 
                DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, arrParameter[0]) ,
                DataAccess.CreateInParam<string>("@BillNo", DbType.String, 0, arrParameter[1]) 
            };
            DataSet ds = DataAccess.RunProc(ConnString, param, "spWms_Inv_GetMGPersTaskInfo");
            // The DataSet is returned exactly as RunProc gives it, so callers must handle each
            // result table and a possible null themselves.
            return ds;
        }
        #endregion

        #endregion
    }
}
