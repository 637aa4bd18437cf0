/*
 * Runs generated save, select and delete SQL, and checks single rows for key rules before they are
 * saved. Save and Select pass the field-description and source data sets to the shared MakeSql
 * instance, which builds the SQL text. That text then goes to DataAccess, either on a connection
 * string or inside an open transaction supplied by the caller. CheckData calls one of two stored
 * procedures: spSys_ExistSingleKeyValue for a duplicate-key check or spSys_ExistForeignKeyValue
 * for a foreign-key check. It reads table and column names from the first row of the first table
 * in infoDataSet. Failures are reported differently per method: Select logs and returns null,
 * CheckData returns the exception text, and Save and Delete have no catch of their own.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

using DBACCESS;
using Utility;
using SQLPUB;
using ExManagement;

namespace LgcPUB
{
    /// <summary>
    /// Every member is static, so the class keeps no per-instance state.
    /// </summary>
    public class BasicOperation
    {
        /// <summary>
        /// Layer label sent with each exception that CheckData passes to EM.ProcessExeception in
        /// this class.
        /// </summary>
        protected static string LayerFlag = "LgcLayer";
        /// <summary>
        /// One MakeSql instance shared by every call in this class. It only turns data sets into
        /// SQL text; the DataAccess call that follows runs that text.
        /// </summary>
        protected static MakeSql objMakeSql = new MakeSql();

        #region "保存相关运算(新增、修改、删除),检查"

        /// <summary>
        /// 保存方法
        /// </summary>
        public static void Save(string connString, DataSet fieldDataSet, DataSet sourceDataSet)
        {
            // Null for both language tables: a plain save with no language data and no
            // transaction.
            Save(connString, fieldDataSet, sourceDataSet, null, null);
        }
        /// <summary>
        /// 保存方法
        /// </summary>
        public static void Save(string connString, DataSet fieldDataSet, DataSet sourceDataSet, DataTable userDataLanInfoDT, DataTable lanFieldDT)
        {
            // A null transaction makes the core overload run the statement directly on connString.
            Save(null, connString, fieldDataSet, sourceDataSet, userDataLanInfoDT, lanFieldDT);
        }
        /// <summary>
        /// 保存方法
        /// </summary>
        public static void Save(IDbTransaction tran, string connString, DataSet fieldDataSet, DataSet sourceDataSet, DataTable userDataLanInfoDT, DataTable lanFieldDT)
        {
            // With no transaction, the statement runs on connString. With one, it runs inside tran
            // and connString is not read, so commit or rollback stays with the caller.
            if (tran == null)
            {
                DataAccess.ExecuteNonQuery(connString, objMakeSql.CreateSaveSql(fieldDataSet, sourceDataSet, userDataLanInfoDT, lanFieldDT));
            }
            else
            {
                DataAccess.TranExecuteNonQuery(tran, objMakeSql.CreateSaveSql(fieldDataSet, sourceDataSet, userDataLanInfoDT, lanFieldDT));
            }
        }
        /// <summary>
        /// 查询方法
        /// </summary>
        public static DataTable Select(string connString, string sysLang, DataSet fieldDataSet, IList<string> SqlList)
        {
            // Shorthand that passes no language tables.
            return Select(connString, sysLang, fieldDataSet, null, null, SqlList);
        }
        /// <summary>
        /// 查询方法
        /// </summary>
        public static DataTable Select(string connString, string sysLang, DataSet fieldDataSet, DataTable _dtUserDataLanInfo, DataTable _dtLanField, IList<string> SqlList)
        {
            try
            {
                // MakeSql builds the query from sysLang, the field descriptions, the optional
                // language tables and SqlList. DataAccess then runs it as a query returning one
                // DataTable.
                string strSql = objMakeSql.CreateSelectSql(sysLang, fieldDataSet, _dtUserDataLanInfo, _dtLanField, SqlList);
                return DataAccess.ExecDataTableQuery(connString, strSql);
            }
            catch (Exception ex)
            {
                // Any failure, whether building or running the SQL, is logged and turned into a
                // null result. Callers must test for null rather than catch.
                LogHelper.WriteErrorLog(ex);
                return null;
            }
        }
        /// <summary>
        /// 删除方法
        /// </summary>
        public static void Delete(string connString, DataSet infoDataSet, DataRow currentRow, IList<string> SqlList)
        {
            // The delete statement is built from infoDataSet and SqlList.
            DataAccess.ExecuteNonQuery(connString, objMakeSql.CreateDeleteSql(infoDataSet, SqlList));
        }
        /// <summary>
        /// 判断主键是否重复与外键是否有效
        /// </summary>
        public static string CheckData(string connString, string companyID, DataSet infoDataSet, DataRow currentRow, string stateFlag, string checkType)
        {
            // Result codes: "0" means the check passed and "1" means it failed. Any other text is
            // the message of an exception caught below.
            string retValue = "0";
            string recordCount = "";
            IDbDataParameter[] Parms = null;
            try
            {
                switch (checkType)
                {
                    case "0":
                        // Type "0" is the duplicate-key check. Row 0 of the first table gives the
                        // tables to search (ReferenceTableList) and the key column name
                        // (KeyFieldName). The value checked is currentRow's entry in that column,
                        // trimmed.
                        Parms = new IDbDataParameter[]{DataAccess.CreateInParam("@SourceTable", DbType.String, 1000, infoDataSet.Tables[0].Rows[0]["ReferenceTableList"].ToString().Trim()),
                                                       DataAccess.CreateInParam("@SourceColumn", DbType.String, 100,infoDataSet.Tables[0].Rows[0]["KeyFieldName"].ToString().Trim()),
                                                       DataAccess.CreateInParam("@FiledValues", DbType.String, 8000,  currentRow[infoDataSet.Tables[0].Rows[0]["KeyFieldName"].ToString()].ToString().Trim()),
                                                       DataAccess.CreateReturnParam("@RetValue", DbType.Int32, 1)};
                        // The procedure's return value arrives as text. Exactly "1" maps to a pass
                        // ("0"); anything else maps to a failure ("1").
                        recordCount = DataAccess.RunProc(connString, "spSys_ExistSingleKeyValue", Parms, "@RetValue");
                        if (recordCount.Trim() == "1")
                            retValue = "0";
                        else
                            retValue = "1";//检查到主键字符内容重复,则返回1.
                        break;
                    case "1":
                        // Type "1" is the foreign-key check. If the row has no CompanyID column,
                        // the companyID argument is used and @Flag is 0. Otherwise the row's own
                        // CompanyID is used and @Flag comes from ForeignCodeMode; if that is not
                        // an integer, int.Parse throws and the caller receives that exception's
                        // message. Key and foreign values have single quotes doubled before they
                        // are passed, so a''b reaches the procedure for a'b.
                        if (!currentRow.Table.Columns.Contains("CompanyID"))
                            Parms = new IDbDataParameter[]{DataAccess.CreateInParam("@TableName", DbType.String, 50, infoDataSet.Tables[0].Rows[0]["TableName"].ToString().Trim()),
                                                           DataAccess.CreateInParam("@KeyFieldName", DbType.String, 50, infoDataSet.Tables[0].Rows[0]["KeyFieldName"].ToString().Trim()),
                                                           DataAccess.CreateInParam("@KeyFiledValue", DbType.String, 50, currentRow[infoDataSet.Tables[0].Rows[0]["KeyFieldName"].ToString()].ToString().Trim().Replace("'","''")),
                                                           DataAccess.CreateInParam("@ForeignFieldName", DbType.String, 50, infoDataSet.Tables[0].Rows[0]["ForeignCodeField"].ToString().Trim()),
                                                           DataAccess.CreateInParam("@ForeignFiledValue", DbType.String, 50, currentRow[infoDataSet.Tables[0].Rows[0]["ForeignCodeField"].ToString()].ToString().Trim().Replace("'","''")),
                                                           DataAccess.CreateInParam("@CompanyID", DbType.String, 50, companyID),
                                                           DataAccess.CreateInParam("@OperationType", DbType.String, 1, stateFlag),
                                                           DataAccess.CreateInParam("@FixWhere", DbType.String, 500, infoDataSet.Tables[0].Rows[0]["FixWhere"].ToString().Trim()),
                                                           DataAccess.CreateInParam("@Flag", DbType.Int32, 1, 0),
                                                           DataAccess.CreateReturnParam("@RetValue", DbType.Int32, 1)};
                        else
                            Parms = new IDbDataParameter[]{DataAccess.CreateInParam("@TableName", DbType.String, 50, infoDataSet.Tables[0].Rows[0]["TableName"].ToString().Trim()),
                                                           DataAccess.CreateInParam("@KeyFieldName", DbType.String, 50, infoDataSet.Tables[0].Rows[0]["KeyFieldName"].ToString().Trim()),
                                                           DataAccess.CreateInParam("@KeyFiledValue", DbType.String, 50, currentRow[infoDataSet.Tables[0].Rows[0]["KeyFieldName"].ToString()].ToString().Trim().Replace("'","''")),
                                                           DataAccess.CreateInParam("@ForeignFieldName", DbType.String, 50, infoDataSet.Tables[0].Rows[0]["ForeignCodeField"].ToString().Trim()),
                                                           DataAccess.CreateInParam("@ForeignFiledValue", DbType.String, 50, currentRow[infoDataSet.Tables[0].Rows[0]["ForeignCodeField"].ToString()].ToString().Trim().Replace("'","''")),
                                                           DataAccess.CreateInParam("@CompanyID", DbType.String, 50, currentRow["CompanyID"].ToString().Trim()),
                                                           DataAccess.CreateInParam("@OperationType", DbType.String, 1, stateFlag),
                                                           DataAccess.CreateInParam("@FixWhere", DbType.String, 500, infoDataSet.Tables[0].Rows[0]["FixWhere"].ToString().Trim()),
                                                          DataAccess.CreateInParam("@Flag", DbType.Int32, 1, int.Parse(infoDataSet.Tables[0].Rows[0]["ForeignCodeMode"].ToString().Trim())),
                                                           DataAccess.CreateReturnParam("@RetValue", DbType.Int32, 1)};
                        // Same mapping as the duplicate check: a returned "1" is a pass.
                        recordCount = DataAccess.RunProc(connString, "spSys_ExistForeignKeyValue", Parms, "@RetValue");
                        if (recordCount.Trim() == "1")
                            retValue = "0";
                        else
                            retValue = "1";
                        break;
                    // Any other checkType runs no procedure and returns "0".
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // The message replaces the "0"/"1" result, so the caller sees it directly. The
                // exception is also reported through EM.ProcessExeception with connString and
                // LayerFlag.
                retValue = ex.Message;
                ExManagement.EM.ProcessExeception(connString, ex, "", LayerFlag);
            }
            return retValue;
        }

        /// <summary>
        /// Transactional form of CheckData, with the same parameters and result codes. Both
        /// procedures run through TranRunProc on tran, so the check runs inside that transaction.
        /// connString is still used for exception reporting.
        /// </summary>
        public static string CheckData(string connString, string companyID, DataSet infoDataSet, DataRow currentRow, string stateFlag, string checkType, IDbTransaction tran)
        {
            string retValue = "0";
            string recordCount = "";
            IDbDataParameter[] Parms = null;
            try
            {
                switch (checkType)
                {
                    case "0":
                        Parms = new IDbDataParameter[]{ DataAccess.CreateInParam("@SourceTable", DbType.String, 1000, infoDataSet.Tables[0].Rows[0]["ReferenceTableList"].ToString().Trim()),
                                                       DataAccess.CreateInParam("@SourceColumn", DbType.String, 100, infoDataSet.Tables[0].Rows[0]["KeyFieldName"].ToString().Trim()),
                                                       DataAccess.CreateInParam("@FiledValues", DbType.String,  8000, currentRow[infoDataSet.Tables[0].Rows[0]["KeyFieldName"].ToString()].ToString().Trim()),
                                                       DataAccess.CreateReturnParam("@RetValue", DbType.Int32, 1)};
                        // Note the argument order: procedure name first, then the transaction.
                        recordCount = DataAccess.TranRunProc("spSys_ExistSingleKeyValue",tran, Parms, "@RetValue");

                        if (recordCount.Trim() == "1")
                            retValue = "0";
                        else
                            retValue = "1";//检查到主键字符内容重复,则返回1.
                        break;
                    case "1":
                        // Same CompanyID and @Flag choice as in the overload without a
                        // transaction.
                        if (!currentRow.Table.Columns.Contains("CompanyID"))
                            Parms = new IDbDataParameter[]{DataAccess.CreateInParam("@TableName", DbType.String, 50, infoDataSet.Tables[0].Rows[0]["TableName"].ToString().Trim()),
                                                           DataAccess.CreateInParam("@KeyFieldName", DbType.String, 50, infoDataSet.Tables[0].Rows[0]["KeyFieldName"].ToString().Trim()),
                                                           DataAccess.CreateInParam("@KeyFiledValue", DbType.String, 50, currentRow[infoDataSet.Tables[0].Rows[0]["KeyFieldName"].ToString()].ToString().Trim().Replace("'","''")),
                                                           DataAccess.CreateInParam("@ForeignFieldName", DbType.String, 50, infoDataSet.Tables[0].Rows[0]["ForeignCodeField"].ToString().Trim()),
                                                           DataAccess.CreateInParam("@ForeignFiledValue", DbType.String, 50, currentRow[infoDataSet.Tables[0].Rows[0]["ForeignCodeField"].ToString()].ToString().Trim().Replace("'","''")),
                                                           DataAccess.CreateInParam("@CompanyID", DbType.String, 50, companyID),
                                                           DataAccess.CreateInParam("@OperationType", DbType.String, 1, stateFlag),
                                                           DataAccess.CreateInParam("@FixWhere", DbType.String, 500, infoDataSet.Tables[0].Rows[0]["FixWhere"].ToString().Trim()),
                                                           DataAccess.CreateInParam("@Flag", DbType.Int32, 1, 0),
                                                           DataAccess.CreateReturnParam("@RetValue", DbType.Int32, 1)};
                        else
                            Parms = new IDbDataParameter[]{DataAccess.CreateInParam("@TableName", DbType.String, 50, infoDataSet.Tables[0].Rows[0]["TableName"].ToString().Trim()),
                                                           DataAccess.CreateInParam("@KeyFieldName", DbType.String, 50, infoDataSet.Tables[0].Rows[0]["KeyFieldName"].ToString().Trim()),
                                                           DataAccess.CreateInParam("@KeyFiledValue", DbType.String, 50, currentRow[infoDataSet.Tables[0].Rows[0]["KeyFieldName"].ToString()].ToString().Trim().Replace("'","''")),
                                                           DataAccess.CreateInParam("@ForeignFieldName", DbType.String, 50, infoDataSet.Tables[0].Rows[0]["ForeignCodeField"].ToString().Trim()),
                                                           DataAccess.CreateInParam("@ForeignFiledValue", DbType.String, 50, currentRow[infoDataSet.Tables[0].Rows[0]["ForeignCodeField"].ToString()].ToString().Trim().Replace("'","''")),
                                                           DataAccess.CreateInParam("@CompanyID", DbType.String, 50, currentRow["CompanyID"].ToString().Trim()),
                                                           DataAccess.CreateInParam("@OperationType", DbType.String, 1, stateFlag),
                                                           DataAccess.CreateInParam("@FixWhere", DbType.String, 500, infoDataSet.Tables[0].Rows[0]["FixWhere"].ToString().Trim()),
                                                          DataAccess.CreateInParam("@Flag", DbType.Int32, 1, int.Parse(infoDataSet.Tables[0].Rows[0]["ForeignCodeMode"].ToString().Trim())),
                                                           DataAccess.CreateReturnParam("@RetValue", DbType.Int32, 1)};

              
                        // A returned "1" again means the foreign value passed.
                        recordCount = DataAccess.TranRunProc("spSys_ExistForeignKeyValue", tran, Parms, "@RetValue");



                        if (recordCount.Trim() == "1")
                            retValue = "0";
                        else
                            retValue = "1";
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                retValue = ex.Message;
                ExManagement.EM.ProcessExeception(connString, ex, "", LayerFlag);
            }
            return retValue;
        }
        #endregion
    }
}
