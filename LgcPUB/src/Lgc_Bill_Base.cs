/*
 * Holds the shared bill logic for un-auditing, deleting, reading and looking up bills, and for
 * logging these operations. It builds SQL text from metadata rows and the bill's master row, and
 * runs it through DataAccess. To un-audit, a public BackAuditBill overload gathers overridable
 * hooks for the parameters, filter, procedure name and check flag. It then calls the core
 * overload, which runs an optional pre-check, calls the check procedure inside a transaction,
 * writes a status update and an audit-flow insert, commits, and then starts a background log
 * thread. Readers walk the metadata DataSet in pairs: an info table at each even index, followed
 * by its field table. The instance field sqllist and the static SQL builder objects are shared
 * state.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using DBACCESS;
using Utility;
using ExManagement;
using SQLAF;
using LanguageResource;
using SQLPUB;
using LgcPUB.Delegates;

namespace LgcPUB
{
    /// <summary>
    /// 单据逻辑基类
    /// </summary>
    public class Lgc_Bill_Base : LgcBase
    {
        /// <summary>
        /// 检测单据是否可被反审的存储过程名称【系统保留，请勿使用】
        /// </summary>
        protected const string spSD_AuditBill_WF_Const = "spSD_AuditBill_WF";

        /// <summary>
        /// 自定义反审核日志
        /// </summary>
        protected CustomBackAuditLogHandle customBackAuditLog;

        /// <summary>
        /// 是否需要反审核检测
        /// </summary>
        protected virtual bool IsNeedBackAuditCheck
        {
            get
            {
                // The default turns on the spSD_BackAuditCheckBill pre-check. A derived bill that
                // returns false leaves dtCheck null in the core BackAuditBill, so control goes
                // straight to the transactional check procedure.
                return true;
            }
        }

        /// <summary>
        /// 检测单据是否可被反审的存储过程名称
        /// </summary>
        protected virtual string CheckAuditBillProductName
        {
            get
            {
                // The core BackAuditBill runs this procedure inside its transaction. A derived
                // bill can return another procedure name, which must accept the parameters that
                // CreateBackAuditParameter builds.
                return spSD_AuditBill_WF_Const;
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value">原始值</param>
        /// <returns>转义后的值</returns>
        private static string EscapeSqlValue(string value)
        {
            // Null comes back unchanged. Otherwise each single quote is doubled, so "O'Neil"
            // becomes "O''Neil". Every string method below passes values through this before
            // placing them inside '...' literals.
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// 创建反审核参数
        /// </summary>
        /// <param name="sysLang">系统语言</param>
        /// <param name="masterRow">单据主表对应行数据</param>
        /// <param name="masterTableInfoRow">单据主表元数据对应的行数据</param>
        /// <returns></returns>
        protected virtual IDbDataParameter[] CreateBackAuditParameter(string sysLang, DataRow masterRow, DataRow masterTableInfoRow)
        {
            //单据编码字段名称
            string billNoFieldName = masterTableInfoRow["BillNoFieldName"].ToString().Trim();

            //表的公司字段值
            string companyID = masterRow["CompanyID"].ToString().Trim();

            //单据编号字段的值
            string billNo = masterRow[billNoFieldName].ToString().Trim();

            //单据类型的值
            string billTypeID = masterRow["BillTypeID"].ToString().Trim();

            // The order and sizes follow the parameter list the check procedure expects: CompanyID
            // as AnsiString(20), BillNo as String(40) and BillTypeID as String(20), with
            // OperateType fixed at 1. masterRow must contain the column named by BillNoFieldName,
            // CompanyID and BillTypeID, or the indexer throws.
            IDbDataParameter[] parameters = new IDbDataParameter[]{
                DataAccess.CreateInParam<string>("@CompanyID", DbType.AnsiString, 20, companyID),
                DataAccess.CreateInParam<string>("@BillNo", DbType.String, 40, billNo),
                DataAccess.CreateInParam<string>("@BillTypeID", DbType.String, 20, billTypeID),
                DataAccess.CreateInParam<int>("@OperateType", DbType.Int32, 1, 1)
            };

            return parameters;
        }

        /// <summary>
        /// 获取反审核过滤条件
        /// </summary>
        /// <param name="sysLang">系统语言</param>
        /// <param name="masterRow">单据主表对应行数据</param>
        /// <param name="masterTableInfoRow">单据主表元数据对应的行数据</param>
        /// <returns></returns>
        protected virtual string GetBackAuditFilter(string sysLang, DataRow masterRow, DataRow masterTableInfoRow)
        {
            //单据编码字段名称
            string billNoFieldName = masterTableInfoRow["BillNoFieldName"].ToString().Trim();

            //表的公司字段值
            string companyID = masterRow["CompanyID"].ToString().Trim();

            //单据编号字段的值
            string billNo = masterRow[billNoFieldName].ToString().Trim();

            // The filter column is always written as BillNo, while the value comes from whatever
            // column BillNoFieldName names. For CompanyID "C01" and bill "B001" the result is
            // "CompanyID = 'C01' And BillNo = 'B001'". BackAuditBill uses this as the only entry
            // of filterList.
            return string.Format("{0} = '{1}' And {2} = '{3}'", "CompanyID", EscapeSqlValue(companyID), "BillNo", EscapeSqlValue(billNo));
        }

        /// <summary>
        /// 单据反审
        /// </summary>
        /// <param name="connString">数据库连接字符串</param>
        /// <param name="sysLang">系统语言</param>
        /// <param name="masterRow">表行</param>
        /// <param name="masterInfoTable">单据元数据</param>
        /// <param name="auditRow">插入审核记录</param> 
        /// <param name="checkAuditBillProductName">检测单据是否可被反审的存储过程名称</param> 
        /// <param name="parameters">调用存储过程传入的参数。如果checkAuditBillProductName的值为【spSD_AuditBill_WF】，则参数值如下：
        ///                         parameters[0] = new SqlParameter("@CompanyID", SqlDbType.NVarChar, 20);
        ///                         parameters[1] = new SqlParameter("@BillNo", SqlDbType.NVarChar, 40);
        ///                         parameters[2] = new SqlParameter("@BillTypeID", SqlDbType.NVarChar, 20);
        ///                         parameters[3] = new SqlParameter("@OperateType", SqlDbType.Int);</param> 
        /// <param name="auditFilter">过滤条件</param> 
        /// <param name="isNeedBackAuditCheck">是否需要进行反审核检测</param> 
        /// <param name="exceptionMsg">发生异常时的异常信息</param>
        /// <returns>返回用户操作时的错误提示信息</returns>
        public virtual DataTable BackAuditBill(string connString, string sysLang, DataRow masterRow, DataTable masterInfoTable, DataRow auditRow,
                                    string checkAuditBillProductName, IDbDataParameter[] parameters, string auditFilter, bool isNeedBackAuditCheck, out string exceptionMsg)
        {

            //返回提示信息
            DataTable dtReturn = CreateReturnTable();
            // Set to empty first. The string overload treats any non-empty value as "an exception
            // happened" and returns it in place of the result table's text.
            exceptionMsg = string.Empty;

            // With no metadata row, the bill cannot be located, so the method skips all database
            // work and returns a single NotFindTableInfoData row.
            if (masterInfoTable != null && masterInfoTable.Rows.Count > 0)
            {
                int retVal = 0;

                //反审核检查返回值
                DataTable dtCheck = null;

                //制单人字段
                string billMan = string.Empty;

                //主表行
                DataRow dr = null;
                string billNoFieldName;
                string companyID;
                object obj;
                string billType, strBillNo;

                // Any failure while reading metadata or master-row columns, or inside the
                // pre-check query, ends here. Nothing has been opened yet, so the method can
                // simply return an Error row.
                try
                {
                    //主表行
                    dr = masterInfoTable.Rows[0];

                    //单据编码字段名称
                    billNoFieldName = dr["BillNoFieldName"].ToString().Trim();

                    //单档编码
                    companyID = masterRow["CompanyID"].ToString().Trim();

                    //单据类型id
                    string billTypeId = masterRow["BillTypeID"].ToString().Trim();

                    //制单人字段
                    obj = dr["BillCheckerField"];
                    // BillCheckerField is optional. billMan stays empty when the cell is DBNull,
                    // null or blank, and that later selects the status SQL variant that takes no
                    // operator value.
                    if (obj != DBNull.Value && obj != null)
                    {
                        if (obj.ToString().Trim().Length > 0)
                        {
                            billMan = obj.ToString().Trim();
                        }
                    }

                    //单据类型
                    billType = dr["BillType"].ToString().Trim();
                    // The bill number is read through the metadata-named column, so a
                    // BillNoFieldName that is missing from masterRow raises here and is reported
                    // as an Error row.
                    strBillNo = masterRow[billNoFieldName].ToString().Trim();

                    //判断是否需要反审核检测
                    if (isNeedBackAuditCheck)
                    {
                        //反审核检查
                        dtCheck = BackAuditCheck(ref retVal, connString, sysLang,
                                                 companyID, billType, strBillNo);
                    }

                }
                catch (Exception ex)
                {
                    // The detailed description from LogHelper goes both to the out parameter and
                    // to the ErrorInfo column, so either form of the caller sees it.
                    exceptionMsg = LogHelper.GetExceptionDesc(ex);
                    dtReturn.Rows.Add(new object[] { BackAuditResultEnum.Error.GetHashCode().ToString(), exceptionMsg, "" });
                    return dtReturn;
                }

                // The pre-check result stops the un-audit in two cases: it has more than one
                // column, or it has exactly one column whose first cell is "0". A single column
                // holding "1" continues. A null or empty table also continues.
                if (dtCheck != null && dtCheck.Rows.Count > 0)
                {
                    if (dtCheck.Columns.Count > 1 || (dtCheck.Columns.Count == 1 && dtCheck.Rows[0][0].ToString().Trim() == "0"))
                    {
                        return dtCheck;
                    }
                }

                // The list normally holds two statements, the status update and the audit-flow
                // insert, plus an optional statement from the custom log hook. All of them run in
                // one transaction.
                IList<string> sqlList = new List<string>(2);
                IList<string> filterList = new List<string>();

                IDbConnection conn = DataAccess.GetConn(connString);
                // The check procedure and the update statements share this transaction, so a
                // refusal or a failure leaves no partial status change behind. The finally block
                // closes the connection on every path.
                IDbTransaction tran = DataAccess.OpenTrans(conn);

                try
                {

                    //存储过程名称spSD_AuditBill_WF(用于控制账表，流程调用)
                    //在事务中调用单据存储过程
                    DataSet retValSet = DataAccess.TranRunProc(checkAuditBillProductName, parameters, tran);
                    // The bill is un-audited when the procedure returns no DataSet, returns no
                    // tables, or returns "1" in the first cell of its first table. A first table
                    // with a row holding "0", or with no rows at all, goes to the else branch.
                    if (retValSet == null || retValSet.Tables.Count==0 || (retValSet.Tables.Count > 0 && retValSet.Tables[0].Rows.Count > 0 && retValSet.Tables[0].Rows[0][0].ToString() == "1"))
                    {
                        //能被反审时
                        filterList.Add(auditFilter);

                        //create update SQL from bill
                        string billKeyConfigFields = masterInfoTable.Rows[0]["BillKeyConfigFields"].ToString().Trim();
                        string[] billKeyConfigFieldsStringList = billKeyConfigFields.Split(';');

                        // The backup variant is chosen only when BillKeyConfigFields, split on
                        // ';', has at least seven segments and both its fifth and seventh segments
                        // are real column names of masterRow rather than "*". Otherwise the
                        // checker-field and plain status variants are tried in that order.
                        if (billKeyConfigFieldsStringList.Length > 6 && billKeyConfigFieldsStringList[6].Trim() != "*" && masterRow.Table.Columns.Contains(billKeyConfigFieldsStringList[6].Trim())
                            && billKeyConfigFieldsStringList[4].Trim() != "*" && masterRow.Table.Columns.Contains(billKeyConfigFieldsStringList[4].Trim()))
                        {
                            // All three variants pass the same state value "3" and the same filter
                            // list. They differ only in the SQL builder method and in whether the
                            // checker's current value is supplied.
                            sqlList.Add(LgcBase.objMakeSql.CreateBackUpBillInfoSql(masterInfoTable, "3", filterList));
                        }
                        else if (!string.IsNullOrEmpty(billMan) && masterRow.Table.Columns.Contains(billMan))
                        {
                            // The current value of the checker column on masterRow is handed to
                            // the builder. This branch is reached only when BillCheckerField named
                            // a column that actually exists in masterRow's table.
                            sqlList.Add(LgcBase.objMakeSql.CreateBillStatusSql(masterInfoTable, masterRow[billMan].ToString(), "3", filterList));
                        }
                        else
                        {
                            sqlList.Add(LgcBase.objMakeSql.CreateBillStatusSql(masterInfoTable, "3", filterList));
                        }
                        // The audit-flow record is inserted after the status change in the same
                        // batch, so both are committed or neither is.
                        sqlList.Add(sql_AF_AuditFlow.Insert(auditRow));
                        if (customBackAuditLog != null)
                        {
                            // The hook sees the language, master row, metadata row and audit row.
                            // A null or empty return adds nothing, so the hook can decline per
                            // bill.
                            string backAuditLogSql = customBackAuditLog(sysLang, masterRow, dr, auditRow);
                            if (!string.IsNullOrEmpty(backAuditLogSql)) sqlList.Add(backAuditLogSql);
                        }

                        // Every collected statement runs on the open transaction. If any one of
                        // them throws, the catch blocks dispose the transaction without
                        // committing.
                        DataAccess.TranExecuteNonQuery(tran,sqlList);

                        // The commit happens before the log is written, so a logging failure can
                        // never undo the un-audit.
                        tran.Commit();


                        DataSet dsBillInfo = new DataSet("TableAndFieldInfo");
                        dsBillInfo.Tables.Add(masterInfoTable.Copy());
                        // The copy goes into a DataSet named TableAndFieldInfo and keeps its own
                        // table name. WriteBillAuditLogWithThread looks up the table
                        // "{ModuleCode}A", so the log is written only when the metadata table
                        // carries that name. newStateValue is empty, so none of the fill-in cases
                        // apply.
                        WriteBillAuditLog(connString, ModuleCode, dsBillInfo, auditRow, null, string.Empty);

                        // The success row has an empty ErrorInfo column. The string overload
                        // therefore falls back to returning this ReturnType code.
                        dtReturn.Rows.Add(new object[] { BackAuditResultEnum.Success.GetHashCode().ToString(), "", "" });
                        return dtReturn;
                    }
                    else
                    {
                        if (tran.Connection != null)
                        {
                            // A refusal rolls back here, while the connection is still attached to
                            // the transaction, before the procedure's own table is handed back to
                            // the caller.
                            tran.Rollback();
                        }
                        
                        // This branch is reached only when the DataSet has at least one table, so
                        // Tables[0] exists. Its contents, such as a refusal message, are returned
                        // as the result.
                        DataTable dtbux = retValSet.Tables[0];

                        if (dtbux.Columns.Count == 1)
                        {
                            // A one-column result gets a second column so that callers reading
                            // Rows[0][1] find a cell. For a single "0" row, the string overload
                            // reads the empty column 1 and then falls back to "0" from column 0.
                            dtbux.Columns.Add(new DataColumn("ReturnFlag", typeof(string)));
                            if (dtbux.Rows.Count > 0) dtbux.Rows[0][1] = string.Empty;
                        }

                        return dtbux;
                    }
                    
                }
                catch (SqlException ex)
                {
                    // A database error keeps its raw message. Other exceptions go through
                    // LogHelper for a fuller description. In both cases the transaction is
                    // disposed without a commit.
                    tran.Dispose();
                    exceptionMsg = ex.Message;
                    dtReturn.Rows.Add(new object[] { BackAuditResultEnum.Error.GetHashCode().ToString(), exceptionMsg, "" });
                    return dtReturn;
                }
                catch (Exception ex)
                {
                    tran.Dispose();
                    exceptionMsg = LogHelper.GetExceptionDesc(ex);
                    dtReturn.Rows.Add(new object[] { BackAuditResultEnum.Error.GetHashCode().ToString(), exceptionMsg, "" });
                    return dtReturn;
                }
                finally
                {
                    // This also runs for the returns inside the try block, so the connection is
                    // closed after a success, a refusal or an error.
                    DataAccess.Close(conn);
                }

            }
            else
            {
                //返回警告信息（如果表元数据行为空）
                dtReturn.Rows.Add(new object[] { BackAuditResultEnum.NotFindTableInfoData.GetHashCode().ToString(), "", "" });
                // A three-value row matches the CreateReturnTable layout. The code names the
                // missing-metadata case, and the message column is left empty.
                return dtReturn;
            }

        }

        /// <summary>
        /// 单据反审
        /// </summary>
        /// <param name="connString">数据库连接字符串</param>
        /// <param name="sysLang">系统语言</param>
        /// <param name="masterRow">表行</param>
        /// <param name="masterInfoTable">单据元数据</param>
        /// <param name="auditRow">插入审核记录</param> 
        /// <returns>返回用户操作时的错误提示信息</returns>
        public virtual string BackAuditBill(string connString, string sysLang, DataRow masterRow,
                                DataTable masterInfoTable, DataRow auditRow)
        {
            //发生异常时存储异常描述
            string exceptionMsg = string.Empty;

            //主表元数据行
            DataRow dataRowTableInfo = masterInfoTable.Rows[0];
            //调用单据是否可被反审的存储过程的参数
            IDbDataParameter[] parameters = CreateBackAuditParameter(sysLang, masterRow, dataRowTableInfo);
            //反审过滤条件
            string auditFilter = GetBackAuditFilter(sysLang, masterRow, dataRowTableInfo);

            // masterInfoTable must be non-null and have at least one row here, because Rows[0] is
            // read before the core overload's own empty check. The parameters, filter, procedure
            // name and check flag all come from the overridable members.
            DataTable dtReturn = BackAuditBill(connString, sysLang, masterRow, masterInfoTable, auditRow, CheckAuditBillProductName,
                                          parameters, auditFilter, IsNeedBackAuditCheck, out exceptionMsg);

            string strReturnInfo = string.Empty;
            // Priority: the exception text comes first, then the ErrorInfo cell, then the
            // ReturnType code. For example, a success row ("code", "", "") yields that code, and a
            // refusal row ("0", "locked", "") yields "locked".
            if (!string.IsNullOrEmpty(exceptionMsg))
            {
                //在发生异常后，把异常内容作为提示信息反馈给用户
                strReturnInfo = exceptionMsg;
            }
            else if (dtReturn != null && dtReturn.Rows.Count > 0)
            {
                //返回操作的错误提示信息
                strReturnInfo = dtReturn.Rows[0][1].ToString().Trim();
                if (string.IsNullOrEmpty(strReturnInfo))
                {
                    strReturnInfo = dtReturn.Rows[0][0].ToString().Trim();
                }
            }

            return strReturnInfo;
        }

        /// <summary>
        /// 反审核单据
        /// </summary>
        /// <param name="connString">数据库连接字符串</param>
        /// <param name="sysLang">系统语言</param>
        /// <param name="masterRow">表行</param>
        /// <param name="masterInfoTable">单据元数据</param>
        /// <param name="auditRow">插入审核记录</param> 
        /// <returns>返回用户操作时的错误提示信息</returns>
        public virtual DataTable BackAuditBill2(string connString, string sysLang, DataRow masterRow,
                                DataTable masterInfoTable, DataRow auditRow)
        {
            //发生异常时存储异常描述
            string exceptionMsg = string.Empty;
            //主表元数据行
            DataRow dataRowTableInfo = masterInfoTable.Rows[0];
            //调用单据是否可被反审的存储过程的参数
            IDbDataParameter[] parameters = CreateBackAuditParameter(sysLang, masterRow, dataRowTableInfo);
            //反审过滤条件
            string auditFilter = GetBackAuditFilter(sysLang, masterRow, dataRowTableInfo);

            // Does the same as the string overload, but hands back the whole result table. Callers
            // can then read ReturnType, ErrorInfo and ReturnFlag themselves instead of getting one
            // collapsed string.
            DataTable dtReturn = BackAuditBill(connString, sysLang, masterRow, masterInfoTable, auditRow, CheckAuditBillProductName,
                                          parameters, auditFilter, IsNeedBackAuditCheck, out exceptionMsg);
            return dtReturn;
        }

        /// <summary>
        /// 反审核检查
        /// </summary>
        /// <param name="retVal">错误码</param>
        /// <param name="connString">数据库连接字符串</param>
        /// <param name="sysLang">系统语言</param>
        /// <param name="companyID">公司标识</param>
        /// <param name="billType">单据类型</param>
        /// <param name="billNo">单据编码</param>
        /// <returns></returns>
        protected virtual DataTable BackAuditCheck(ref int retVal, string connString, string sysLang, string companyID,
                           string billType, string billNo)
        {
            // Builds an EXEC-style text in which the values are ordered companyID, billNo,
            // billType, sysLang, which differs from this method's parameter order. For example:
            // spSD_BackAuditCheckBill 0,'C01','B001','SO','en'. retVal is written as the first
            // argument.
            return DataAccess.ExecDataTableQuery(connString, "spSD_BackAuditCheckBill " + retVal.ToString() + ",'" +
                                                    EscapeSqlValue(companyID) + "','" + EscapeSqlValue(billNo) + "','" + EscapeSqlValue(billType) + "','" + EscapeSqlValue(sysLang) + "'");
        }

        /// <summary>
        /// 构造第三方表的Sql语句
        /// </summary>
        /// <param name="forCheckTable">第三方表的数据集</param>
        /// <param name="destList">拼接好的Sql语句</param>
        public virtual void CreateForCheck(DataTable forCheckTable, IList<string> destList)
        {
            // Each pending-check row adds two statements in order: the row's insert into the check
            // table, then the matching Sys_Msg insert from GetMsgFromForCheck. n rows therefore
            // add 2n entries to destList.
            foreach (DataRow everyForCheckRow in forCheckTable.Rows)
            {
                destList.Add(string.Format("{0} ", sql_AF_ForCheck.Insert(everyForCheckRow)));
                destList.Add(string.Format("{0} ", GetMsgFromForCheck(everyForCheckRow)));
            }
        }

        /// <summary>
        /// 创建返回的表格式
        /// </summary>
        /// <returns></returns>
        protected DataTable CreateReturnTable()
        {
            // Every result row built in this class has three string values in this column order:
            // ReturnType, ErrorInfo and ReturnFlag. The string overload of BackAuditBill reads
            // columns 0 and 1 by position.
            DataTable dtReturn = new DataTable("ReturnInfo");

            //返回状态：Error、Warning 或 Success
            DataColumn dcReturnType = new DataColumn("ReturnType", typeof(string));
            dtReturn.Columns.Add(dcReturnType);

            //返回的错误提示信息
            DataColumn dcErrorInfo = new DataColumn("ErrorInfo", typeof(string));
            dtReturn.Columns.Add(dcErrorInfo);

            DataColumn dcReturnFlag = new DataColumn("ReturnFlag", typeof(string));
            dtReturn.Columns.Add(dcReturnFlag);

            return dtReturn;
        }

        /// <summary>
        /// 多包资料删除单据
        /// </summary>
        /// <param name="connString">数据库的连接字符串</param>
        /// <param name="sysLang">系统语言</param>
        /// <param name="infoDataSet">元数据数据集</param>
        /// <param name="masterRow">主表行数据</param>
        /// <returns>返回是否成功</returns>
        public virtual string DelBill(string connString, string sysLang, DataSet infoDataSet, DataRow masterRow)
        {
            string CSReturn;
            // Returns "0" when the deletes ran, or the exception message otherwise. The delete log
            // is started only after ExecuteNonQuery returns, so a failed delete writes no log.
            try
            {
                //删除where
                IList<string> deleteWhere = new List<string>();
                // Key conditions come from the first metadata table's BillKeyList and are joined
                // into the WHERE clause by CreateDeleteSql.
                this.DeleteBillWhere(infoDataSet.Tables[0], masterRow, deleteWhere);
                //生成delete SQL
                sqllist = LgcBase.objMakeSql.CreateDeleteSql(infoDataSet, deleteWhere);

                // By this point the instance field sqllist has been replaced with the generated
                // deletes. The audit-flow delete is appended to the same list, so it runs after
                // the bill deletes in one ExecuteNonQuery call.
                this.DeleteAuditFlow(infoDataSet.Tables[0], masterRow, sqllist);
                DataAccess.ExecuteNonQuery(connString, sqllist);
                //记录删除单据操作日志
                WriteBillDeleteLog(connString, ModuleCode, infoDataSet, masterRow);
                CSReturn = "0";
            }
            catch (Exception ex)
            {
                CSReturn = ex.Message;
                // The exception is logged as well as returned, so the caller gets the message text
                // while the full details go to the exception log.
                Utility.LogHelper.WriteExceptionLog(ex);
            }
            return CSReturn;
        }

        /// <summary>
        /// 删除审核流程表
        /// </summary>
        /// <param name="billMasterInfo"></param>
        /// <param name="masterRow"></param>
        /// <param name="destList"></param>
        public virtual void DeleteAuditFlow(DataTable billMasterInfo, DataRow masterRow, IList<string> destList)
        {
            #region 主键信息
            //主键信息
            IList<string> keyFiendWhere = new List<string>();
            IList<string> keyFiends = new List<string>();
            // Each fragment begins with " and ", which is ready to be appended after a base
            // condition by the audit-flow SQL builder. The company condition always comes first.
            keyFiendWhere.Add(" and CompanyID='" + EscapeSqlValue(masterRow["CompanyID"].ToString().Trim()) + "'");
            if (billMasterInfo.Rows.Count > 0)
                keyFiends = AnalyseString(billMasterInfo.Rows[0]["BillKeyList"].ToString().Trim());
            int i = 0;
            // Key columns map by position to BillKey1, BillKey2 and so on. With key list
            // [CompanyID, BillNo] and values C01/B001 this adds " and BillKey1 = 'C01'" and " and
            // BillKey2 = 'B001'". Empty metadata produces only the company condition.
            for (int j = 0; j < keyFiends.Count; j++)
            {
                i = j + 1;
                keyFiendWhere.Add(" and BillKey" + i.ToString() + " = '" + EscapeSqlValue(masterRow[keyFiends[j].ToString().Trim()].ToString().Trim()) + "'");
            }
            // One delete statement is appended to the caller's list. DelBill passes the list that
            // already holds the bill deletes.
            destList.Add(sql_AF_AuditFlow.Delete(keyFiendWhere));
            #endregion
        }

        /// <summary>
        /// 多包资料删除单据
        /// </summary>
        /// <param name="billMasterInfo"></param>
        /// <param name="masterRow"></param>
        /// <param name="destList"></param>
        public virtual void DeleteBillWhere(DataTable billMasterInfo, DataRow masterRow, IList<string> destList)
        {
            #region 主键信息

            //主键信息
            IList<string> keyFiends = new List<string>();
            // With no metadata row, no key fragments are added, and the caller's list is left as
            // it was.
            if (billMasterInfo.Rows.Count > 0)
                keyFiends = AnalyseString(billMasterInfo.Rows[0]["BillKeyList"].ToString().Trim());

            for (int i = 0; i < keyFiends.Count; i++)
            {
                // Only the first fragment of an empty list lacks " and ". Keys [CompanyID, BillNo]
                // give " CompanyID='C01' " and then " and BillNo='B001' ". If the list already has
                // entries, every fragment gets " and ".
                if (destList.Count > 0)
                    destList.Add(" and " + keyFiends[i].ToString().Trim() + "='" + EscapeSqlValue(masterRow[keyFiends[i].ToString().Trim()].ToString().Trim()) + "' ");
                else
                    destList.Add(" " + keyFiends[i].ToString().Trim() + "='" + EscapeSqlValue(masterRow[keyFiends[i].ToString().Trim()].ToString().Trim()) + "' ");
            }
            #endregion
        }

        /// <summary>
        /// 删除单据
        /// </summary>
        /// <param name="billMasterInfo"></param>
        /// <param name="masterRow"></param>
        /// <returns></returns>
        public virtual IList<string> CreateDeleteSql(DataSet billMasterInfo, DataRow masterRow)
        {
            //返回列表
            IList<string> billDeleteSql = new List<string>();

            //变量
            IList<string> keyFiends;
            string filterString;
            int i;
            string lstrSql;
            foreach (DataTable table in billMasterInfo.Tables)
            {
                #region 主键信息

                //主键信息
                keyFiends = new List<string>();
                filterString = string.Empty;
                if (table.Rows.Count > 0)
                    keyFiends = AnalyseString(table.Columns.Contains("BillKeyList")
                                                    ? table.Rows[0]["BillKeyList"].ToString().Trim()
                                                    : table.Rows[0]["KeyFieldList"].ToString().Trim());

                // The key list comes from BillKeyList when the table has that column, otherwise
                // from KeyFieldList. Every key value is read from the single masterRow, so that
                // row must contain the key columns of every table.
                for (i = 0; i < keyFiends.Count; i++)
                {
                    if (!string.IsNullOrEmpty(filterString))
                        filterString = filterString + " and " + keyFiends[i].ToString().Trim() + "='" + EscapeSqlValue(masterRow[keyFiends[i].ToString().Trim()].ToString().Trim()) + "' ";
                    else
                        filterString = filterString + " " + keyFiends[i].ToString().Trim() + "='" + EscapeSqlValue(masterRow[keyFiends[i].ToString().Trim()].ToString().Trim()) + "' ";
                }
                #endregion

                //SQL
                lstrSql = string.Format("DELETE {0} where {1}",
                       string.IsNullOrWhiteSpace(table.Rows[0]["DeleteTableName"].ToString()) ? table.Rows[0]["TableName"] : table.Rows[0]["DeleteTableName"],
                        filterString);

                // Each table needs at least one metadata row, because its target name is read from
                // Rows[0]. DeleteTableName is used when it is not blank, otherwise TableName. For
                // example: DELETE SO_Detail where  CompanyID='C01'  and BillNo='B001'.
                billDeleteSql.Add(lstrSql);
            }

            return billDeleteSql;
        }

        /// <summary>
        /// 删除第三方表
        /// </summary>
        /// <param name="infoDataSet"></param>
        /// <param name="mastRow"></param>
        /// <param name="deleteList"></param>
        public virtual void DeleteForCheck(DataSet infoDataSet, DataRow mastRow, IList<string> deleteList)
        {
            IList<string> deleteWhereList = new List<string>();
            IList<string> keyFiends = new List<string>();

            string moduleCode = string.Empty;

            //公司标识
            string whereStr = string.Format("And {0} = '{1}' ", "CompanyID", EscapeSqlValue(mastRow["CompanyID"].ToString().Trim()));
            // Fragments here start with "And", unlike the " and " fragments in DeleteAuditFlow.
            // The company condition is always present, even when the metadata is empty.
            deleteWhereList.Add(whereStr);

            //模块码
            if (infoDataSet.Tables.Count > 0 && infoDataSet.Tables[0].Rows.Count > 0)
            {  
                
                // ModuleCode and the key list are taken only from the first table's first row.
                // With no such row, the filter holds only CompanyID.
                moduleCode = infoDataSet.Tables[0].Rows[0]["ModuleCode"].ToString().Trim();

                whereStr = string.Format("And {0} = '{1}' ", "ModuleCode", EscapeSqlValue(moduleCode));
                deleteWhereList.Add(whereStr);

                keyFiends = AnalyseString(infoDataSet.Tables[0].Rows[0]["BillKeyList"].ToString().Trim());
            }

            //键值
            int i = 0;
            // As in DeleteAuditFlow, key i maps to column BillKey{i+1}. Two keys with values C01
            // and B001 add "And BillKey1 = 'C01' " and "And BillKey2 = 'B001' ".
            for (int j = 0; j < keyFiends.Count; j++)
            {
                i = j + 1;
                whereStr = string.Format("And {0}{1} = '{2}' ", "BillKey", i.ToString(), EscapeSqlValue(mastRow[keyFiends[j].ToString().Trim()].ToString().Trim()));
                deleteWhereList.Add(whereStr);
            }

            // The message delete that follows reads infoDataSet.Tables[0].Rows[0] directly, so it
            // requires at least one metadata row even though the filter built above tolerates
            // none.
            deleteList.Add(sql_AF_ForCheck.Delete(deleteWhereList));
            //删除消息表代码
            deleteList.Add(DeleteMsgFromForCheck(infoDataSet.Tables[0].Rows[0], mastRow, moduleCode));

        }

        /// <summary>
        /// 判断一个字段是否存在
        /// </summary>
        /// <param name="infoTable"></param>
        /// <param name="fieldname"></param>
        /// <returns></returns>
        private bool FieldExist(DataTable infoTable, string fieldname)
        {
            // Column names are compared after trimming and lowercasing, so "ModuleDetail" matches
            // "moduledetail ". GetTableName uses this to choose which module column names a result
            // table.
            for (int i = 0; i < infoTable.Columns.Count; i++)
            {
                if (infoTable.Columns[i].ColumnName.Trim().ToLower() == fieldname.Trim().ToLower())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取单据
        /// </summary>
        /// <param name="connString">数据库的连接字符串</param>
        /// <param name="sysLang">系统语言</param>
        /// <param name="fieldDataSet">包括单据信息元数据和元数据对应字段信息的数据集</param>
        /// <param name="sqlList">取数据时附加的过滤行条件</param>
        /// <returns>返回单据信息的数据集</returns>
        public virtual DataSet GetBill(string connString, string sysLang, DataSet fieldDataSet, IList<string> sqlList)
        {
            DataSet dsBill = new DataSet();
            DataTable dtInfo = null;
            DataTable dtField = null;

            IDbConnection conn = DataAccess.GetConn(connString);

            string sql = "";
            // Tables are read in pairs: the info table at i and its field table at i+1. An odd
            // table count leaves a last info table with no field table, and that pair is skipped.
            for (int i = 0; i < fieldDataSet.Tables.Count; i += 2)
            {
                dtInfo = GetSingleTableFieldInfo(fieldDataSet, i);
                dtField = GetSingleTableFieldInfo(fieldDataSet, i + 1);
                if (dtInfo != null && dtField != null)
                {
                    sql = GetSelectSql(sysLang, dtInfo, dtField, sqlList);

                    // One connection serves every query in the loop and is closed once at the end.
                    // Each result table is renamed from its metadata so callers can find it by
                    // module name.
                    dsBill.Tables.Add(DataAccess.ExecDataTableQuery(conn, sql, false));
                    dsBill.Tables[dsBill.Tables.Count - 1].TableName = GetTableName(dtInfo);
                }
            }

            DataAccess.Close(conn);
            return dsBill;
        }

        /// <summary>
        /// 通过条件，查询指定的单据信息（包含模块联动）
        /// </summary>
        /// <param name="connString">数据库的连接字符串</param>
        /// <param name="sysLang">系统语言</param>
        /// <param name="fieldDataSet">包括单据信息元数据和元数据对应字段信息的数据集</param>
        /// <param name="moduleFieldDic">模块联动字段</param>
        /// <param name="moduleDataWhereDic">模块联动过滤条件</param>
        /// <param name="defaultSqlList">默认取数据时附加的过滤行条件</param>
        /// <returns>返回单据信息的数据集</returns>
        public virtual DataSet GetBill(string connString, string sysLang, DataSet fieldDataSet,
            Dictionary<string, string> moduleFieldDic, Dictionary<string, string> moduleDataWhereDic, IList<string> defaultSqlList)
        {
            DataSet dsBill = new DataSet();
            DataTable dtInfo = null;
            DataTable dtField = null;

            IDbConnection conn = DataAccess.GetConn(connString);

            string sql = string.Empty;
            string curModuleCode = string.Empty;
            string curModuleFieldColumn = string.Empty;
            IList<string> tmpFilterList = new List<string>();
            // Same pair walk as the simpler GetBill, but the filter for each pair is picked by the
            // most specific module code in its info table.
            for (int i = 0; i < fieldDataSet.Tables.Count; i += 2)
            {
                dtInfo = GetSingleTableFieldInfo(fieldDataSet, i);
                dtField = GetSingleTableFieldInfo(fieldDataSet, i + 1);
                if (dtInfo != null && dtInfo.Rows.Count > 0 && dtField != null)
                {
                    tmpFilterList = new List<string>();
                    //根据当前元数据最细明细模块，来获取有效的过滤条件
                    bool hasFounded = false;
                    // Priority is ModuleGrandson, then ModuleDetail, then ModuleCode. If none of
                    // these columns exists, curModuleCode keeps the value from the previous pair,
                    // which is empty for the first pair.
                    if (dtInfo.Columns.IndexOf("ModuleGrandson") > -1)
                    {
                        curModuleFieldColumn = "ModuleGrandson";
                        curModuleCode = dtInfo.Rows[0][curModuleFieldColumn].ToString().Trim();
                    }
                    else if (dtInfo.Columns.IndexOf("ModuleDetail") > -1)
                    {
                        curModuleFieldColumn = "ModuleDetail";
                        curModuleCode = dtInfo.Rows[0][curModuleFieldColumn].ToString().Trim();
                    }
                    else if (dtInfo.Columns.IndexOf("ModuleCode") > -1)
                    {
                        curModuleFieldColumn = "ModuleCode";
                        curModuleCode = dtInfo.Rows[0][curModuleFieldColumn].ToString().Trim();
                    }
                    
                    foreach (KeyValuePair<string, string> kv in moduleDataWhereDic)
                    {
                        // Keys are matched case-insensitively, so "so01" matches "SO01". The first
                        // match contributes its single condition and ends the search.
                        if (string.Compare(kv.Key, curModuleCode, true) == 0)
                        {
                            tmpFilterList.Add(moduleDataWhereDic[kv.Key]);
                            hasFounded = true;
                            break;
                        }
                    }
                    //使用默认查询条件
                    if (!hasFounded)
                        tmpFilterList = defaultSqlList;
                    sql = GetSelectSql(sysLang, dtInfo, dtField, tmpFilterList);

                    dsBill.Tables.Add(DataAccess.ExecDataTableQuery(conn, sql, false));
                    dsBill.Tables[dsBill.Tables.Count - 1].TableName = GetTableName(dtInfo);
                }
            }

            DataAccess.Close(conn);
            return dsBill;
        }

        /// <summary>
        /// 获取取单据Select语句
        /// </summary>
        /// <param name="sysLang">系统语言</param>
        /// <param name="infoTable">单据元数据的数据表</param>
        /// <param name="fieldTable">单据元数据对应字段信息的数据表</param>
        /// <param name="sqlList">获取数据时附加的过滤行条件</param>
        /// <returns></returns>
        public virtual string GetSelectSql(string sysLang, DataTable infoTable, DataTable fieldTable, IList<string> sqlList)
        {
            //获取多语言数据表中的系统语言字段与基础语言字段信息
            DataTable dtLanField = GetLanField(infoTable, fieldTable);

            // The user data-language table is loaded on first use and then reused by later calls
            // on this object.
            if (dtUserDataLanInfo == null) GetUserDataLanInfo();

            //获取单据的Select语句
            return objMakeSql.CreateSelectSql(sysLang, infoTable, fieldTable, dtUserDataLanInfo, dtLanField, sqlList);
        }

        /// <summary>
        /// 获取贸易帮助的单据库存信息
        /// </summary>
        /// <param name="connString">数据库的连接字符串</param>
        /// <param name="sysLang">系统语言</param>
        /// <param name="fieldDataSet">包括单据信息元数据和元数据对应字段信息的数据集</param>
        /// <param name="sqlList">取数据时附加的过滤行条件</param>
        /// <returns>返回单据信息的数据集</returns>
        public virtual DataSet GetLookUpBill(string connString, string sysLang, DataSet fieldDataSet, IList<string> sqlList)
        {
            DataSet dsBill = new DataSet();
            DataTable dtInfo = null;
            DataTable dtField = null;
            IDbConnection conn = DataAccess.GetConn(connString);

            DataTable dt = null;

            // Loaded before the loop because every pair's lookup SQL needs the user data-language
            // table.
            if (dtUserDataLanInfo == null) GetUserDataLanInfo();

            // Builds the filter OtherKeyFlag in ('A', 'B').
            string filter = string.Format("{0} in ({1})", "OtherKeyFlag", "'A', 'B'");
            for (int i = 0; i < fieldDataSet.Tables.Count; i += 2)
            {
                dtInfo = GetSingleTableFieldInfo(fieldDataSet, i);
                dtField = GetSingleTableFieldInfo(fieldDataSet, i + 1);
                if (dtInfo != null && dtField != null)
                {
                    //获取多语言数据表中的系统语言字段与基础语言字段信息
                    dt = GetLanField(fieldDataSet, i);

                    // The language-field table is taken from the same pair index as the info
                    // table. The query result is added first and then renamed, so the extra
                    // columns below attach to the table just added.
                    dsBill.Tables.Add(DataAccess.ExecDataTableQuery(conn, objMakeSql.CreateLookUpBillSelectSql(sysLang, dtInfo, dtField, sqlList, dtUserDataLanInfo, dt), false));
                    dsBill.Tables[dsBill.Tables.Count - 1].TableName = GetTableName(dtInfo);

                    //SelectReturnField为2时，把符合条件的字段作为附加列加入返回的数据表
                    if (dtInfo.Rows[0]["SelectReturnField"].ToString().Trim() == "2")
                    {
                        // Field rows whose OtherKeyFlag is A or B, sorted by FieldName, become
                        // extra empty string columns on the result table. For example, flagged
                        // fields Qty and Price add Price and then Qty.
                        DataView dv = new DataView(dtField, filter, "FieldName", DataViewRowState.CurrentRows);

                        for (int j = 0; j < dv.Count; j++)
                        {
                            // New columns hold DBNull for the rows already loaded. A FieldName
                            // that is already a column of the result makes Add throw on the
                            // duplicate name.
                            dsBill.Tables[dsBill.Tables.Count - 1].Columns.Add(dv[j]["FieldName"].ToString().Trim());
                        }
                    }
                }
            }

            DataAccess.Close(conn);
            return dsBill;
        }

        /// <summary>
        /// 获取指定序号的单据元数据表
        /// </summary>
        /// <param name="fieldDataSet">元数据DataSet</param>
        /// <param name="Sequence">要取的单据元数据表的序号</param>
        /// <returns></returns>
        protected virtual DataTable GetSingleTableFieldInfo(DataSet fieldDataSet, int Sequence)
        {
            // Returning null past the end is what lets the pair loops skip an info table that has
            // no following field table.
            if (Sequence < fieldDataSet.Tables.Count)
                return fieldDataSet.Tables[Sequence];
            return null;
        }

        /// <summary>
        /// 获取数据源表的类名
        /// 根据元数据是否包含细明细所属模块字段取不同的细明细所属模块字段
        /// </summary>
        /// <param name="infoTable">单据元数据表</param>
        /// <returns>返回单据表的表名</returns>
        protected virtual string GetTableName(DataTable infoTable)
        {
            string tbName = "";
            // A null or row-less info table yields an empty name, which GetBill then assigns as
            // the result table's name.
            if (infoTable == null || infoTable.Rows.Count <= 0) return tbName;

            // The most specific module column wins. A table with both ModuleGrandson and
            // ModuleDetail is named by ModuleGrandson.
            if (FieldExist(infoTable, "ModuleGrandson"))
                return infoTable.Rows[0]["ModuleGrandson"].ToString().Trim();

            else if (FieldExist(infoTable, "ModuleDetail"))
                return infoTable.Rows[0]["ModuleDetail"].ToString().Trim();

            return infoTable.Rows[0]["ModuleCode"].ToString().Trim();
        }

        /// <summary>
        /// 保存单据信息，fieldDataSet参数没有信息时，自动提交
        /// </summary>
        /// <param name="connString">数据库的连接字符串</param>
        /// <param name="sysLang">系统语言</param>
        /// <param name="fieldDataSet">包括单据元数据信息和元数据对应字段信息的数据集</param>
        /// <param name="changeDataSet">有变化的元数据数据集</param>
        /// <returns>返回操作是否成功</returns>
        public virtual string SaveBill(string connString, string sysLang, DataSet fieldDataSet, DataSet changeDataSet)
        {
            // The default does no work and reports success with "0", the same success value that
            // DelBill uses. Derived bills override it to save.
            return "0";
        }

        /// <summary>
        /// 保存单据信息，在存储过程中判断有效性，完成保存、插入审核流程
        /// </summary>
        /// <param name="connString">数据库的连接字符串</param>
        /// <param name="sysLang">系统语言</param>
        /// <param name="fieldDataSet">包括单据元数据信息和元数据对应字段信息的数据集</param>
        /// <param name="changeDataSet">有变化的元数据数据集</param>
        /// <returns>返回操作是否成功</returns>
        public virtual DataSet SaveBill2(string connString, string sysLang, DataSet fieldDataSet, DataSet changeDataSet)
        {
            // The default returns no result set. Derived bills override it with the
            // procedure-based save.
            return null;
        }

        /// <summary>
        /// 保存单据信息
        /// 在存储过程调用分开，先调用单据存储过程，然后才创建自动流程
        /// </summary>
        /// <param name="connString">数据库连接字符串</param>
        /// <param name="sysLang">系统语言</param>
        /// <param name="fieldDataSet"></param>
        /// <param name="dataSourceDataSet">单据数据集</param>
        /// <returns></returns>
        public virtual DataSet SaveBill3(string connString, string sysLang, DataSet fieldDataSet, DataSet dataSourceDataSet)
        {
            // The default returns null. Derived bills override it for the save that calls the bill
            // procedure first and creates the flow afterwards.
            return null;
        }

        /// <summary>
        /// 设置单据状态
        /// </summary>
        /// <param name="connString">数据库的连接字符串</param>
        /// <param name="sysLang">系统语言</param>
        /// <param name="infoDataSet">单据元数据</param>
        /// <param name="forCheckTable">对应的第三方表</param>
        /// <param name="mastRow">主表行</param>
        /// <param name="auditRow">审核表行</param>
        /// <param name="isoverAudit">是否为最后一级审核</param>
        /// <param name="oldStateValue">原单据状态值</param>
        /// <param name="newStateValue">新单据状态值</param>
        /// <param name="sqlList">其他的过滤条件</param>
        /// <returns>返回操作的结果</returns>
        public virtual string SetBillStatus(string connString, string sysLang, DataSet infoDataSet, DataTable forCheckTable,
           DataRow mastRow, DataRow auditRow, bool isoverAudit, string oldStateValue, string newStateValue, IList<string> sqlList)
        {
            // The default reports "0" without changing anything. Derived bills supply the real
            // status update.
            return "0";
        }

        /// <summary>
        /// 设置单据状态
        /// </summary>
        /// <param name="connString">数据库的连接字符串</param>
        /// <param name="sysLang">系统语言</param>
        /// <param name="infoDataSet">单据元数据</param>
        /// <param name="forCheckTable">对应的第三方表</param>
        /// <param name="drowMastRow">主表行</param>
        /// <param name="auditRow">审核表行</param>
        /// <param name="isoverAudit">是否为最后一级审核</param>
        /// <param name="oldStateValue">原单据状态值</param>
        /// <param name="newStateValue">新单据状态值</param>
        /// <param name="sqlList">其他的过滤条件</param>
        /// <returns>返回操作的结果</returns>
        public virtual DataSet SetBillStatus2(string connString, string sysLang, DataSet infoDataSet, DataTable forCheckTable,
            DataRow drowMastRow, DataRow auditRow, bool isoverAudit, string oldStateValue, string newStateValue, IList<string> sqlList)
        {
            // The default returns null. Derived bills supply the DataSet-returning status update.
            return null;
        }

        /// <summary>
        /// 创建审批审核流程语句
        /// </summary>
        /// <param name="auditRow"></param>
        /// <param name="listSql"></param>
        public virtual void CreateSongShenAuditFlowSql(DataRow auditRow, IList<string> listSql)
        {
            // An insert is added only when auditRow exists and its AuditResult is exactly "7"
            // after trimming. Any other value, or DBNull, leaves listSql unchanged.
            if (auditRow != null && auditRow["AuditResult"] != DBNull.Value
                && auditRow["AuditResult"].ToString().Trim() == "7")
            {
                listSql.Add(sql_AF_AuditFlow.Insert(auditRow));
            }
        }

        /// <summary>
        /// 删除单据日志
        /// </summary>
        /// <param name="connString">数据库连接字符串</param>
        /// <param name="moduleCode">模块码</param>
        /// <param name="fieldDataSet">元数据数据集</param>
        /// <param name="masterRow">主表行数据</param>
        public virtual void WriteBillDeleteLog(string connString, string moduleCode, DataSet fieldDataSet, DataRow masterRow)
        {
            try
            {
                // A null row logs nothing. The DataSet is copied before the thread starts, while
                // the row itself is passed by reference.
                if (masterRow == null) return;
                List<object> paramsList = new List<object>(4);
                paramsList.Add(connString);
                paramsList.Add(moduleCode);
                paramsList.Add(fieldDataSet.Copy());
                paramsList.Add(masterRow);
                // A background thread at lower priority does the write, so the caller returns at
                // once and an unfinished log does not keep the process alive. Failures to start
                // are sent to the error log.
                Thread deleteLogThread = new Thread(new ParameterizedThreadStart(WriteBillDeleteLogWithThread));
                deleteLogThread.Name = "writeBillDeleteLogWithThread";
                deleteLogThread.IsBackground = true;
                deleteLogThread.Priority = ThreadPriority.BelowNormal;
                deleteLogThread.Start(paramsList);
            }
            catch (Exception ex)
            {
                Common.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 删除信心日志线程
        /// </summary>
        /// <param name="objParamList"></param>
        protected virtual void WriteBillDeleteLogWithThread(object objParamList)
        {
            // The unpacking order must match the order in which WriteBillDeleteLog added the
            // values. Anything other than a List<object> ends the thread silently.
            List<object> paramsList = objParamList as List<object>;
            if (paramsList == null) return;
            string connString = paramsList[0].ToString();
            string moduleCode = paramsList[1].ToString();
            DataSet fieldDataSet = paramsList[2] as DataSet;
            DataRow masterRow = paramsList[3] as DataRow;

            IList<string> writeLogTypeList = null;

            IDbConnection conn = DataAccess.GetConn(connString);
            IDbTransaction tran = DataAccess.OpenTrans(conn);

            try
            {
                StringBuilder sbOperator = new StringBuilder(10);
                StringBuilder sbRecord = new StringBuilder(10);
                StringBuilder sbReason = new StringBuilder(10);
                string billNoFlag = string.Empty;
                string billNoInfo = string.Empty;
                string reason = string.Empty;
                string menuName = string.Empty;
                string billNoFieldNameText = string.Empty;
                string tmp = string.Empty;
                string langSeg = string.Empty;
                if (masterRow == null)
                {
                    return;
                }

                writeLogTypeList = new List<string>(1);
                writeLogTypeList.Add(OperateWriteLogTypeEnum.DeleteData.ToString());

                tmp = string.Format("{0}A", masterRow.Table.TableName);
                // The metadata table is looked up as the master table name plus "A". If it is
                // missing, the method returns without writing, and the finally block still closes
                // the connection.
                if (fieldDataSet.Tables.IndexOf(tmp) < 0) return;
                GetTableNameMenu(moduleCode, tmp, fieldDataSet, masterRow.Table.TableName, out menuName, out langSeg);
                DataRow tmpFieldRow = fieldDataSet.Tables[tmp].Rows[0];
                billNoFieldNameText = tmpFieldRow["BillNoFieldName"].ToString().Trim();
                string tmpBillNo = string.Empty;
                // A deleted DataRow throws when its Current version is read, so the bill number is
                // taken from the Original version in that state.
                if (masterRow.RowState == DataRowState.Deleted)
                    tmpBillNo = masterRow[billNoFieldNameText, DataRowVersion.Original].ToString().Trim();
                else
                    tmpBillNo = masterRow[billNoFieldNameText, DataRowVersion.Current].ToString().Trim();
                // For BillNo "B001" the operator text becomes "{menu}([{lang}]):BillNo:B001", and
                // the record text is "{menu}:" followed by the DeleteBillNo resource formatted
                // with B001.
                billNoFlag = string.Format("{0}:{1}", billNoFieldNameText, tmpBillNo);
                billNoInfo = string.Format(LanguageInfo.GetInfo("DeleteBillNo"), tmpBillNo);
                reason = string.Empty;

                //写日志信息
                //操作类型
                if (!string.IsNullOrEmpty(billNoFlag))
                    sbOperator.AppendFormat("{0}([{1}]):{2}", menuName, langSeg, billNoFlag);
                //操作记录
                if (!string.IsNullOrEmpty(billNoInfo))
                    sbRecord.AppendFormat("{0}:{1}", menuName, billNoInfo);
                //原因
                if (!string.IsNullOrEmpty(reason))
                    sbReason.Append(reason);

                string resultReasonStr = sbReason.ToString().Trim();
                if (sbOperator.ToString().Trim().Length > 0 || sbRecord.ToString().Trim().Length > 0
                    || resultReasonStr.Length > 0)
                {
                    // The connection and transaction are reopened only if they are missing. The
                    // commit is skipped when the transaction no longer has a connection.
                    if (conn == null)
                        conn = DataAccess.GetConn(connString);
                    if (tran == null)
                        tran = DataAccess.OpenTrans(conn);
                    OperateLogHelper.WriteOperateLog(tran, writeLogTypeList, moduleCode, sbOperator.ToString().Trim(), sbRecord.ToString().Trim(), resultReasonStr);
                    if (tran != null && tran.Connection != null) tran.Commit();
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, because nothing can catch them on this thread. Disposing
                // the transaction without a commit discards the partial log write.
                if (tran != null) tran.Dispose();
                Common.WriteErrorLog(ex);
            }
            finally
            {
                DataAccess.Close(conn);
            }
        }

        /// <summary>
        /// 单据审核日志
        /// </summary>
        /// <param name="connString">数据库连接字符串</param>
        /// <param name="moduleCode">模块码</param>
        /// <param name="fieldDataSet">元数据数据集</param>
        /// <param name="auditRow">审核记录行</param>
        /// <param name="dtForCheck">第三方表</param>
        /// <param name="newStateValue">新单据状态值</param>
        public virtual void WriteBillAuditLog(string connString, string moduleCode, DataSet fieldDataSet, DataRow auditRow, DataTable dtForCheck, string newStateValue)
        {
            try
            {
                // Six values are packed in a fixed order that WriteBillAuditLogWithThread reads
                // back by index. Only the DataSet is copied; auditRow and dtForCheck are shared
                // with the caller.
                if (auditRow == null) return;
                List<object> paramsList = new List<object>(6);
                paramsList.Add(connString);
                paramsList.Add(moduleCode);
                paramsList.Add(fieldDataSet.Copy());
                paramsList.Add(auditRow);
                paramsList.Add(dtForCheck);
                paramsList.Add(newStateValue);
                Thread deleteLogThread = new Thread(new ParameterizedThreadStart(WriteBillAuditLogWithThread));
                deleteLogThread.Name = "writeBillAuditLogWithThread";
                deleteLogThread.IsBackground = true;
                deleteLogThread.Priority = ThreadPriority.BelowNormal;
                deleteLogThread.Start(paramsList);
            }
            catch (Exception ex)
            {
                Common.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 单据审核日志线程
        /// </summary>
        /// <param name="objParamList"></param>
        protected virtual void WriteBillAuditLogWithThread(object objParamList)
        {
            List<object> paramsList = objParamList as List<object>;
            if (paramsList == null) return;
            string connString = paramsList[0].ToString();
            string moduleCode = paramsList[1].ToString();
            DataSet fieldDataSet = paramsList[2] as DataSet;
            DataRow auditRow = paramsList[3] as DataRow;
            DataTable dtForCheck = paramsList[4] as DataTable;
            string newStateValue = paramsList[5] as string;
            IList<string> writeLogTypeList = null;

            IDbConnection conn = DataAccess.GetConn(connString);
            IDbTransaction tran = DataAccess.OpenTrans(conn);

            try
            {
                StringBuilder sbOperator = new StringBuilder(10);
                StringBuilder sbRecord = new StringBuilder(10);
                StringBuilder sbReason = new StringBuilder(10);
                string billNoInfo = string.Empty;
                string reason = string.Empty;
                string menuName = string.Empty;
                string tmp = string.Empty;
                string langSeg = string.Empty;

                if (auditRow == null)
                {
                    return;
                }

                writeLogTypeList = new List<string>(1);
                writeLogTypeList.Add(OperateWriteLogTypeEnum.AuditBill.ToString());
                // Unlike the delete log, the metadata table is found by the module code plus "A".
                // A bill whose metadata table is named differently gets no audit log.
                tmp = string.Format("{0}A", moduleCode);
                if (fieldDataSet.Tables.IndexOf(tmp) < 0) return;
                GetTableNameMenu(moduleCode, tmp, fieldDataSet, auditRow.Table.TableName, out menuName, out langSeg);

                string tmpUserName = auditRow["AuditUserName"].ToString().Trim();
                string tmpAuditResultName = auditRow["AuditResultName"].ToString().Trim();
                string tmpBillKey1 = auditRow["BillKey1"].ToString().Trim();
                string tmpBillKey2 = auditRow["BillKey2"].ToString().Trim();
                // LevelID feeds the third key slot that is shown in the operator text.
                string tmpBillKey3 = auditRow["LevelID"].ToString().Trim();

                //审核信息不完整时，根据新状态补充
                if (string.IsNullOrEmpty(tmpBillKey1) || string.IsNullOrEmpty(tmpBillKey2) ||
                    string.IsNullOrEmpty(tmpBillKey3) || string.IsNullOrEmpty(tmpAuditResultName))
                {
                    // Fill-ins run only when a key or the result name is empty. For state "1",
                    // missing pending-check rows end the thread without a log. For state "4", only
                    // the result name is set. Other values, such as the empty string from
                    // BackAuditBill, change nothing.
                    switch (newStateValue)
                    {
                        case "1":
                            if (dtForCheck == null || dtForCheck.Rows.Count == 0)
                                return;
                            // Empty keys are filled from the first pending-check row, with the
                            // company ID as key 1.
                            if (string.IsNullOrEmpty(tmpBillKey1))
                                tmpBillKey1 = dtForCheck.Rows[0]["CompanyID"].ToString();
                            if (string.IsNullOrEmpty(tmpBillKey2))
                                tmpBillKey2 = dtForCheck.Rows[0]["BillKey2"].ToString();
                            if (string.IsNullOrEmpty(tmpBillKey3))
                                tmpBillKey3 = dtForCheck.Rows[0]["LevelID"].ToString();
                            // When the bill number is still empty after the fill-in, the result
                            // name becomes the SendBill resource, or the built-in fallback if the
                            // resource returns null.
                            if (string.IsNullOrEmpty(tmpBillKey2))
                            {
                                tmpAuditResultName = LanguageInfo.GetInfo("SendBill") ?? "送审";
                            }
                            break;
                        case "4":
                            tmpAuditResultName = LanguageInfo.GetInfo("TakeEffect") ?? "生效";
                            break;
                    }
                }

                //审核信息【审核人|审核意见|审核单据编号】
                string aduitInfo = LanguageInfo.GetInfo("AuditInfo");
                // The AuditInfo resource is formatted with the user as {0}, the result name as {1}
                // and the bill number as {2}.
                billNoInfo = string.Format(aduitInfo, tmpUserName, tmpAuditResultName,
                                                                                  tmpBillKey2);
                reason = string.Empty;

                //写日志信息
                //操作类型
                sbOperator.AppendFormat("{0}([{1}]):", menuName, langSeg);
                // For module SO, company C01, bill B001 and level 1 the operator text becomes
                // "{menu}([{lang}]):ModuleCode:SO,CompanyID:C01,BillNo:B001,LevelID:1".
                sbOperator.AppendFormat("{0}:{1},", "ModuleCode", moduleCode);
                sbOperator.AppendFormat("{0}:{1},", "CompanyID", tmpBillKey1);
                sbOperator.AppendFormat("{0}:{1},", "BillNo", tmpBillKey2);
                sbOperator.AppendFormat("{0}:{1}", "LevelID", tmpBillKey3);
                //操作记录
                if (!string.IsNullOrEmpty(billNoInfo))
                    sbRecord.AppendFormat("{0}:{1}", menuName, billNoInfo);
                //原因
                if (!string.IsNullOrEmpty(reason))
                    sbReason.Append(reason);

                string resultReasonStr = sbReason.ToString().Trim();
                // The operator text always has its fixed prefix, so this condition holds whenever
                // execution gets this far.
                if (sbOperator.ToString().Trim().Length > 0 || sbRecord.ToString().Trim().Length > 0 || resultReasonStr.Length > 0)
                {
                    if (conn == null)
                        conn = DataAccess.GetConn(connString);
                    if (tran == null)
                        tran = DataAccess.OpenTrans(conn);
                    OperateLogHelper.WriteOperateLog(tran, writeLogTypeList, moduleCode, sbOperator.ToString().Trim(), sbRecord.ToString().Trim(), resultReasonStr);
                    if (tran != null && tran.Connection != null) tran.Commit();
                }
            }
            catch (Exception ex)
            {
                if (tran != null) tran.Dispose();
                Common.WriteErrorLog(ex);
            }
            finally
            {
                DataAccess.Close(conn);
            }
        }

        /// <summary>
        /// 获取第三方部表的Insert语句
        /// </summary>
        /// <param name="rowForCheck">第三方表行数据</param>
        /// <returns>返回构造的语句</returns>
        public virtual string GetMsgFromForCheck(DataRow rowForCheck)
        {
            // Builds one Sys_Msg insert per pending-check row with ReadFlag 0 and MsgType 2.
            // UserID is the receiver and CheckTime is the send time.
            string subject = rowForCheck["ModuleName"].ToString().Trim();
            // The content is the literal token GetLan(NeedAuditBill) followed directly by the bill
            // number, such as GetLan(NeedAuditBill)B001.
            string msgContent = string.Format("GetLan(NeedAuditBill){0}", rowForCheck["BillKey2"].ToString().Trim());
            StringBuilder insertSql = new StringBuilder(10);
            insertSql.Append(@"Insert Into Sys_Msg(ReadFlag, MsgType, ModuleCode, BillNo, ");
            insertSql.Append(@"CompanyID, SendUserID, ReceiveUserID, [Subject], MsgContent, SendDTM) ");
            insertSql.AppendFormat(@"Values(0 , 2, '{0}', '{1}', ", EscapeSqlValue(rowForCheck["ModuleCode"].ToString()),
                                    EscapeSqlValue(rowForCheck["BillKey2"].ToString().Trim()));
            // Subject and content are written as N'...' literals, so Unicode text is kept.
            // ModuleCode and the user IDs are escaped but, unlike the other values, not trimmed.
            insertSql.AppendFormat(@"'{0}', '{1}', '{2}', N'{3}', N'{4}', '{5}')",
                EscapeSqlValue(rowForCheck["CompanyID"].ToString().Trim()), EscapeSqlValue(rowForCheck["SendUserID"].ToString()),
                EscapeSqlValue(rowForCheck["UserID"].ToString()), EscapeSqlValue(subject), EscapeSqlValue(msgContent), EscapeSqlValue(rowForCheck["CheckTime"].ToString().Trim()));

            return insertSql.ToString().Trim();
        }

        /// <summary>
        /// 创建删除消息表的Sql
        /// </summary>
        /// <param name="masterTableFieldInfoRow">主表元数据存储过程行</param>
        /// <param name="mastRow">主表行</param>
        /// <param name="moduleCode">模块码</param>
        /// <returns>返回删除消息表的Sql</returns>
        public virtual string DeleteMsgFromForCheck(DataRow masterTableFieldInfoRow, DataRow mastRow, string moduleCode)
        {
            // The bill number column comes from the metadata, so the same BillNoFieldName rule
            // applies here as in the un-audit filter.
            string billNoFieldName = masterTableFieldInfoRow["BillNoFieldName"].ToString().Trim();

            StringBuilder deleteSql = new StringBuilder(10);
            deleteSql.Append(@"Delete From Sys_Msg ");
            // For C01, B001 and module SO this gives: Delete From Sys_Msg Where CompanyID = 'C01'
            // And BillNo = 'B001' And ModuleCode = 'SO'.
            deleteSql.AppendFormat(@"Where {0} = '{1}' And {2} = '{3}' And {4} = '{5}'", 
                                                                           "CompanyID", EscapeSqlValue(mastRow["CompanyID"].ToString().Trim()),
                                                                           "BillNo", EscapeSqlValue(mastRow[billNoFieldName].ToString().Trim()),
                                                                           "ModuleCode", EscapeSqlValue(moduleCode));

            return deleteSql.ToString().Trim();
        }

        /// <summary>
        /// 该方法暂时没涉及到的，不用废弃
        /// </summary>
        /// <param name="connString"></param>
        /// <param name="sysLang"></param>
        /// <param name="fieldDataSet"></param>
        /// <param name="billDataSet"></param>
        /// <returns></returns>
        public virtual DataSet CheckBillData(string connString, string sysLang, DataSet fieldDataSet, DataSet billDataSet)
        {
            // The default performs no checks and returns null. Derived bills override it for data
            // validation.
            return null;
        }

        /// <summary>
        /// DelBill replaces this list on every call, and it then holds that call's delete
        /// statements. It is an instance field, so calls on the same object share it.
        /// </summary>
        protected IList<string> sqllist = new List<string>();
        #region 中间变量

        /// <summary>
        /// 带审管理SQL类对象（单例对象）
        /// </summary>
        protected static SQLBase_AF_AuditFlow sql_AF_AuditFlow = new SQLBase_AF_AuditFlow();

        /// <summary>
        /// 其他系统待审核业务记录 SQL类对象（单例对象）
        /// </summary>
        protected static SQLBase_AF_AuditForCheck sql_AF_ForCheck = new SQLBase_AF_AuditForCheck();

        #endregion

    }
}
