/*
 * Provides the standard save, select, delete and validation flow for basic business data, handing
 * the database work to BasicOperation. Before saving or selecting, the user-defined data-language
 * table is loaded once and kept in dtUserDataLanInfo. Language fields are taken from the field
 * DataSet. Save and Delete write an operation log after the database step succeeds. They catch
 * every exception, log it and return its message instead of "0".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Utility;

namespace LgcPUB
{
    /// <summary>
    /// 基本业务维护规范的逻辑层
    /// </summary>
    public class Lgc_Basic_SubBase : LgcBasic_Base
    {
        #region Save
        
        /// <summary>
        /// 保存基本业务
        /// </summary>
        /// <param name="connString">数据库标识串</param>
        /// <param name="fieldDataSet">字段数据集合</param>
        /// <param name="sourceDataSet">数据集合</param>
        /// <returns>返回信息（0：成功）</returns>
        public override string Save(string connString, DataSet fieldDataSet, DataSet sourceDataSet)
        {
            try
            {
                #region 用户自定义语言字段的保存
                //获取用户自定义数据语言字段
                if (dtUserDataLanInfo == null)
                    GetUserDataLanInfo();
                // The language fields are taken from the field DataSet and passed with the cached
                // language table, so BasicOperation can save the user-language columns along with
                // the main data.
                DataTable lanField = this.GetLanField(fieldDataSet);
                BasicOperation.Save(connString, fieldDataSet, sourceDataSet, dtUserDataLanInfo, lanField);
                #endregion

                // A log entry is written only when both DataSets are non-null and have tables, and
                // only after BasicOperation.Save has returned without an exception.
                if (fieldDataSet != null && fieldDataSet.Tables.Count > 0
                    && sourceDataSet != null && sourceDataSet.Tables.Count > 0)
                    WriteLog(connString, this.ModuleCode, fieldDataSet, sourceDataSet);
            }
            catch (Exception ex)
            {
                // The exception is logged and then turned into a return value, so callers must
                // compare the result with "0" rather than rely on an exception.
                LogHelper.WriteErrorLog(ex);
                return ex.Message;
            }
            return "0";
        }

        #endregion

        #region Select
        
        /// <summary>
        /// 基本业务的查询
        /// </summary>
        /// <param name="connString">数据库标识串</param>
        /// <param name="sysLang">语言</param>
        /// <param name="fieldDataSet">字段数据集合</param>
        /// <param name="SqlList">条件列表</param>
        /// <returns>返回查询结果</returns>
        public override DataTable Select(string connString, string sysLang, DataSet fieldDataSet, IList<string> SqlList)
        {
            //在查询前执行操作
            ExecOPBeforeSelect(connString, sysLang, fieldDataSet, SqlList);
            //用户自定义语言字段的查询
            DataTable lanField = this.GetLanField(fieldDataSet);
            // Before this point, ExecOPBeforeSelect has already run with the same SqlList instance
            // that is passed on below. An override can therefore act on the conditions before the
            // query.
            if (dtUserDataLanInfo == null)
                GetUserDataLanInfo();
            return BasicOperation.Select(connString, sysLang, fieldDataSet, dtUserDataLanInfo, lanField, SqlList);
        }

        #endregion

        #region Delete

        /// <summary>
        /// 删除由该业务ID维护的信息
        /// </summary>
        /// <param name="connString">数据库标识串</param>
        /// <param name="infoDataSet">字段数据集合</param>
        /// <param name="sourceDataSet">数据集合</param>
        /// <param name="currentRow">删除数据的行</param>
        /// <param name="SqlList">条件列表</param>
        /// <returns>返回信息（0：成功）</returns>
        public override string Delete(string connString, DataSet infoDataSet, DataSet sourceDataSet, DataRow currentRow, IList<string> SqlList)
        {
            try
            {
                // A log entry is written only when infoDataSet is non-null with tables.
                // sourceDataSet is passed to WriteLog without being checked.
                BasicOperation.Delete(connString, infoDataSet, currentRow, SqlList);
                if (infoDataSet != null && infoDataSet.Tables.Count > 0)
                    WriteLog(connString, this.ModuleCode, infoDataSet, sourceDataSet);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                // Errors are logged and their message is returned, matching Save.
                return ex.Message;
            }
            return "0";
        }
        #endregion 
        
        #region 单据数据合法性验证
        
        /// <summary>
        /// 单据数据合法性验证
        /// </summary>
        /// <param name="connString">数据库标识串</param>
        /// <param name="companyID">公司ID</param>
        /// <param name="infoDataSet">字段数据集合</param>
        /// <param name="currentRow">需要校验的数据行</param>
        /// <param name="stateFlag">状态字段名</param>
        /// <param name="flag">状态标识：1-暂存；2-提交；3-提交复核</param>
        /// <returns>0 成功，其他失败</returns>
        public override string CheckData(string connString, string companyID, DataSet infoDataSet, DataRow currentRow, string stateFlag, string flag)
        {
            // This is a direct pass-through with no try/catch. Unlike Save and Delete, any
            // exception from BasicOperation.CheckData reaches the caller.
            return BasicOperation.CheckData(connString, companyID, infoDataSet, currentRow, stateFlag, flag);
        }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public Lgc_Basic_SubBase()
        { }

        /// <summary>
        /// 在查询前执行
        /// </summary>
        /// <param name="connString">数据库标识串</param>
        /// <param name="sysLang">语言</param>
        /// <param name="fieldDataSet">字段数据集合</param>
        /// <param name="sqlList">查询SQL条件串</param>
        protected virtual void ExecOPBeforeSelect(string connString, string sysLang, DataSet fieldDataSet, IList<string> sqlList)
        { 
             
        }
    }
}
