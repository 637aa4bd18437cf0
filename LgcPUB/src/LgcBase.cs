/*
 * Serves as the base of logic-layer classes. It calls subclass methods by name through reflection
 * and reads language, print-template and custom grid settings from SQL Server through DataAccess.
 * It also builds print data sets from parameter rows and writes operation logs. Query methods use
 * ConnString, and the language lookups leave their last result in dtLanField and
 * dtUserDataLanInfo. For logging, WriteLog copies its datasets and hands them to
 * WriteLogWithThread on a background thread, which pairs each source table with its A and B tables
 * in the field dataset and writes the combined log in one transaction. For printing, GetPrintParam
 * or GetAuditOtherCompanyBillParam supplies the parameter rows that GetExtendDS turns into a
 * procedure call or a filtered query.
 */
using System;
using System.Data;
using System.Collections;
using System.Reflection;
using System.Data.SqlClient;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using LanguageResource.Common;
using DBACCESS;
using Utility;
using System.Globalization;
namespace LgcPUB
{
	/// <summary>
	/// Subclasses add the methods reached through GetMethod and override the virtual hooks. Every
	/// query method here reads ConnString, so it must be set before any of them runs; WriteLog
	/// instead takes its connection string as an argument.
	/// </summary>
	public class LgcBase : ILgcBase
    {        
        /// <summary>
        /// Column names of the template and print-parameter tables; GetExtendDS reads each
        /// parameter row through the KeyField, KeyDataType, KeySequence, SqlType and SqlInfo names
        /// below.
        /// </summary>
        protected const string TemplateContent_FieldName_Const = "TemplateContent";
        protected const string TemplateResources_FieldName_Const = "TemplateResources";

        protected const string KeyField_FieldNmae_Const = "KeyField";

        protected string SqlType_FieldName_Const = "SqlType";

        protected string KeySequence_FieldName_const = "KeySequence";

        protected const string KeyDataType_FieldName_Const = "KeyDataType";

        protected string SqlInfo_FieldName_Const = "SqlInfo";
        
        /// <summary>
        /// Type names matched against KeyDataType in GetExtendDS, case-insensitively: Char, NChar,
        /// VarChar and NVarChar as prefixes in the procedure branch, money and numeric as
        /// substrings, the others as whole values.
        /// </summary>
        protected const string Char_Const = "Char";
        protected const string NChar_Const = "NChar";
        protected const string VarChar_Const = "VarChar";
        protected const string NVarChar_Const = "NVarChar";
        protected const string Int16_Const = "Int16";
        protected const string Int32_Const = "Int32";
        protected const string Int_Const = "int";
        protected const string Numeric_Const = "numeric";
        protected const string Money_Const = "money";
        protected const string DateTime_Const = "DateTime";

        public delegate object InstantiateObjectHandler();
        static protected string LayerFlag = "LgcLayer";
        /// <summary>
        /// Static, so this single instance is shared by every LgcBase object and subclass.
        /// </summary>
        static protected SQLPUB.MakeSql objMakeSql = new SQLPUB.MakeSql();
        /// <summary>
        /// Backing field for ConnString; empty until a caller sets it.
        /// </summary>
        protected string connString = string.Empty;        
        /// <summary>
        /// Holds the last table returned by GetLanField(IList&lt;string&gt;); each call overwrites
        /// it, so IsHaveSetUserDataLan and later readers see only the most recent lookup on this
        /// instance.
        /// </summary>
        protected DataTable dtLanField;
        /// <summary>
        /// Holds the last result of GetUserDataLanInfo.
        /// </summary>
        protected DataTable dtUserDataLanInfo;
        #region 公共属性

        public string ModuleCode { get; set; }
        /// <summary>
        /// 数据库连接
        /// </summary>
        public string ConnString
        {
            get { return this.connString; }
            set { this.connString = value; }
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// 分解字符串,返回key列表
        /// </summary>
        /// <param name="sourceStr"></param>
        /// <returns>返回key列表</returns>
        protected IList<string> AnalyseString(string sourceStr)
        {
            // A null input gives null rather than an empty list. Otherwise the text is cut at
            // semicolons from the left; leading spaces of each piece are trimmed, spaces before a
            // semicolon stay, and blank pieces are dropped. For example "a;b ;;c" gives "a", "b "
            // and ";c".
            if (sourceStr == null)
                return null;

            IList<string> keyLists = new List<string>();
            string tempStr = sourceStr, tempKey = "";
            while (tempStr.Trim().Length > 0)
            {
                // A semicolon at position zero does not count as a separator, because IndexOf must
                // be greater than zero, so the whole remaining text, semicolon included, becomes
                // the last key.
                if (tempStr.Trim().IndexOf(";") > 0)
                    tempKey = tempStr.Trim().Substring(0, tempStr.Trim().IndexOf(";"));
                else
                    tempKey = tempStr;
                if (tempKey.Trim().Length != 0)
                    keyLists.Add(tempKey);
                if (tempStr.Trim().IndexOf(";") > 0)
                    tempStr = tempStr.Trim().Remove(0, tempStr.Trim().IndexOf(";") + 1);
                else
                    tempStr = "";
            }

            return keyLists;
        }

        /// <summary>
        /// 过滤掉dataset的一条记录
        /// </summary>
        /// <param name="tempTable"></param>
        /// <param name="flag">0：过滤新增数据，1：过滤修改数据，2：过滤删除数据</param>
        /// <returns></returns>
        protected DataTable FilterRecord(DataTable tempTable, string flag)
        {
            // Flag "0" keeps added rows, "1" modified rows in their current values, "2" deleted
            // rows; any other flag uses None, which yields a table with the columns but no rows.
            // ToTable returns a new table, so edits to it do not reach tempTable.
            DataView DV = new DataView(tempTable);
            switch (flag)
            {
                case "0":
                    DV.RowStateFilter = DataViewRowState.Added;
                    break;
                case "1":
                    DV.RowStateFilter = DataViewRowState.ModifiedCurrent;
                    break;
                case "2":
                    DV.RowStateFilter = DataViewRowState.Deleted;
                    break;
                default:
                    DV.RowStateFilter = DataViewRowState.None;
                    break;
            }
            return DV.ToTable();

        }

		/// <summary>
		/// 利用发射技术,执行子类方法名称=当前方法名称的方法。
		/// 在子类中,方法的输入参数类型必须为object,且返回值必须为object,否则会产生错误.
		/// </summary>
		/// <param name="methodName">方法名称(利用方法的反射)</param>
		/// <param name="methodParams">按方法参数顺序顺序填写参数列表(作为对象类型依次传入)
		/// <example>
		/// 注意:参数顺序
		/// </example>
		/// </param>
		/// <returns>返回调用的方法返回的结果</returns>
        public virtual T GetMethod<T>(string methodName, params object[] methodParams)
        {
            try
            {
                // The lookup signature is built from each argument's runtime type, so every
                // argument here must be non-null for GetType to work; no arguments means a
                // parameterless method is sought.
                Type[] methodTypes = null;
                if (methodParams == null || methodParams.Length == 0)
                    methodTypes = new Type[] { };
                else
                {
                    methodTypes = new Type[methodParams.Length];
                    object methodParam = null;
                    for (int i = 0; i < methodParams.Length; i++)
                    {
                        methodParam = methodParams[i];
                        methodTypes[i] = methodParam.GetType();
                    }
                }

                //调用相应子类的方法
                MethodInfo oM = this.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, methodTypes, null);
                // The search runs on the runtime type, so instance methods declared in the
                // subclass are found whether public or not; when none matches the argument types,
                // a localized FindMethodError message carrying the method name is thrown.
                if (oM == null)
                    throw new Exception(string.Format(LanguageInfo.GetInfo("FindMethodError"), methodName));
                //方法调用
                object oR = oM.Invoke(this, methodParams);

                // A null return gives default(T); any other result is cast directly to T, and a
                // mismatched type raises InvalidCastException, which the catch below rethrows.
                if (oR != null)
                    return (T)oR;
            }
            catch (Exception ex)
            {
                // Reflection wraps exceptions thrown by the invoked method in an outer exception,
                // so its InnerException is rethrown to let callers see the subclass's own
                // exception; lookup and cast errors have no inner exception and are rethrown as
                // they are.
                if (ex.InnerException != null)
                    throw ex.InnerException;

                throw ex;

            }

            return default(T);
        }

        /// <summary>
        /// 利用发射技术,只执行子类方法名称=当前方法名称的方法,不返回任何值。是上一个同名方法的区分方法
		/// 在子类中,方法的输入参数类型必须为object,否则会产生错误.
		/// </summary>
		/// <param name="methodName">方法名称(利用方法的反射)</param>
		/// <param name="methodParams">按方法参数顺序顺序填写参数列表(作为对象类型依次传入)
		/// <example>
		/// 注意:参数顺序
		/// </example>
		/// </param>
        public virtual void GetMethod(string methodName, params object[] methodParams)
        {
            try
            {
                // Same lookup and unwrapping as GetMethod<T>, but the return value is discarded,
                // and a null argument leaves its slot in the type array unset instead of calling
                // GetType on it.
                Type[] methodTypes = null;
                if (methodParams == null || methodParams.Length == 0)
                    methodTypes = new Type[] { };
                else
                {
                    methodTypes = new Type[methodParams.Length];
                    object methodParam = null;
                    for (int i = 0; i < methodParams.Length; i++)
                    {
                        methodParam = methodParams[i];
                        if (methodParam != null)
                            methodTypes[i] = methodParam.GetType();
                    }
                }

                //调用相应子类的方法
                MethodInfo oM = this.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, methodTypes, null);
                if (oM == null)
                    throw new Exception(string.Format(LanguageInfo.GetInfo("FindMethodError"), methodName));
                //方法调用
                oM.Invoke(this, methodParams);

            }
            catch (Exception ex)
            {
                if (ex.InnerException != null)
                    throw ex.InnerException;

                throw ex;
            }
        }

        /// <summary>
        /// 调用多线程日志
        /// </summary>
        /// <param name="connString"></param>
        /// <param name="moduleCode"></param>
        /// <param name="fieldDataSet"></param>
        /// <param name="sourceDataSet"></param>
		public virtual void WriteLog(string connString, string moduleCode, DataSet fieldDataSet, DataSet sourceDataSet)
		{
            try
            {
                // WriteLogWithThread reads this list by position, so the order of connection
                // string, module code, field dataset and source dataset must stay as built. The
                // thread gets copies of both datasets, so the caller may go on changing its own
                // once WriteLog returns.
                List<object> objectList = new List<object>(4);
                objectList.Add(connString);
                objectList.Add(moduleCode);
                objectList.Add(fieldDataSet.Copy());
                objectList.Add(sourceDataSet.Copy());

                // A background thread at below-normal priority does not keep the process alive,
                // and WriteLog returns at once while the log is written later. Only errors raised
                // while preparing or starting the thread reach this catch, for example a null
                // dataset.
                Thread thLog = new Thread(this.WriteLogWithThread);
                thLog.Name = "writeLogWithThread";
                thLog.IsBackground = true;
                thLog.Priority = ThreadPriority.BelowNormal;
                thLog.Start(objectList);
            }
            catch (Exception ex)
            {
                Common.WriteErrorLog(ex);
            }
		}
        
        public virtual string GetTableNameMenu(string moduleCode, string _tableInfoName, DataSet infoDS, string defaultTableName, out string tableNameMenu, out string tableName)
        {
            // When infoDS has no table named _tableInfoName, both outputs are defaultTableName.
            // Otherwise the first row supplies both values, so that table must have at least one
            // row.
            tableNameMenu = string.Empty;
            string tableInfoName = string.Empty;
            if (infoDS.Tables.IndexOf(_tableInfoName) < 0)
            {
                tableNameMenu = defaultTableName;
                tableName = defaultTableName;
            }
            else
            {
                // The CN-prefixed column names only show which layout the table has; the value is
                // read from the column for Global.SystemLanguage. For example, with language EN
                // and a CNModuleDetailName column but no CNModuleGrandsonName, the menu name comes
                // from ENModuleDetailName.
                string CNModuleGrandsonNameColName = "CNModuleGrandsonName";
                string CNModuleDetailNameColName = "CNModuleDetailName";
                DataTable dtTableNameMenu = infoDS.Tables[_tableInfoName];
                if (dtTableNameMenu.Columns.IndexOf(CNModuleGrandsonNameColName) > -1)
                    tableInfoName = string.Format("{0}ModuleGrandsonName", Global.SystemLanguage);
                else if (dtTableNameMenu.Columns.IndexOf(CNModuleDetailNameColName) > -1)
                    tableInfoName = string.Format("{0}ModuleDetailName", Global.SystemLanguage);
                else
                    tableInfoName = string.Format("{0}Title", Global.SystemLanguage);

                tableNameMenu = dtTableNameMenu.Rows[0][tableInfoName].ToString().Trim();
                tableName = dtTableNameMenu.Rows[0]["TableName"].ToString().Trim();
            }

            return tableNameMenu;
        }


        
        public virtual void RemoveFiledInfoTable(DataSet infoDS)
        {
            // Walks from the last table down so that removing one does not shift the indexes still
            // to visit. Every table whose name ends in B is removed, whatever it holds.
            if (infoDS != null && infoDS.Tables.Count > 0)
            {
                string tableName = string.Empty;
                DataTable tempTable = null;
                for (int i = infoDS.Tables.Count - 1; i >= 0; i--)
                {
                    tempTable = infoDS.Tables[i];
                    if (tempTable != null)
                    {
                        tableName = tempTable.TableName;
                        if (tableName.EndsWith("B") && infoDS.Tables.IndexOf(tableName) > -1)
                            infoDS.Tables.Remove(tableName);
                    }
                }
            }
        }


       /// <summary>
        /// 获取用户数据语言信息
       /// </summary>
       /// <returns>用户数据语言信息</returns>
        public DataTable GetUserDataLanInfo()
        {
            StringBuilder sbSql = new StringBuilder();

            // When Sys_LanInfo exists, only languages with AllowUsed = 1 are returned; otherwise
            // two fixed rows stand in, CN and TW, with only CN allowed as a data language. The
            // result is also kept in dtUserDataLanInfo.
            sbSql.Append("If Exists(Select Top 1 1 From sysobjects Where id = object_id('Sys_LanInfo')) ");
            sbSql.Append("Begin ");
            sbSql.Append("SELECT Lan, LanCode, LanName, AllowUsed,AllowDataLan ");
            sbSql.Append("FROM Sys_LanInfo ");
            sbSql.Append("Where isnull(AllowUsed,0)=1 ");
            sbSql.Append("End ");
            sbSql.Append("Else ");
            sbSql.Append("Begin ");
            sbSql.Append("Select 0 as Lan, 'CN' as LanCode,'中文简体' as LanName, cast(1 as bit) as AllowUsed,cast(1 as bit) as AllowDataLan ");
            sbSql.Append("Union ");
            sbSql.Append("Select 1 as Lan, 'TW' as LanCode,'中文繁體' as LanName, cast(1 as bit) as AllowUsed,cast(0 as bit) as AllowDataLan  ");
            sbSql.Append("End ");

            dtUserDataLanInfo = DataAccess.ExecDataTableQuery(this.ConnString, sbSql.ToString().Trim());
            return dtUserDataLanInfo;
        }

        /// <summary>
        /// 是否设置表的数据字典多语言
        /// </summary>
        /// <param name="tableNameLists"></param>
        /// <returns></returns>
        public bool IsHaveSetUserDataLan(IList<string> tableNameLists)
        {
            bool result = false;
            // Returns false without querying when the list is empty or Global.AllowDataLan is off.
            // The lookup below also replaces dtLanField and removes blank names from the caller's
            // list.
            if (tableNameLists == null || tableNameLists.Count == 0 || !Global.AllowDataLan)
                return result;

            dtLanField = GetLanField(tableNameLists);
            if (dtLanField == null || dtLanField.Rows.Count == 0)
                return result;

            // Filtering again by table name is needed because, when Sys_LanField is missing,
            // GetLanField returns one placeholder row with an empty TableName; that row matches
            // none of the listed names, so the result stays false.
            string tableNames = GetTableNames(tableNameLists);
            string filterString = string.Format("TableName in ({0})", tableNames);
            DataRow[] drLanItems = dtLanField.Select(filterString);
            if (drLanItems == null || drLanItems.Length == 0)
                return result;

            result = true;
            return result;
        }

        /// <summary>
        /// 获取某一模块需要设置的字段（Sys_LanField）
        /// </summary>
        /// <param name="fieldDataSet">配置档案字段dataset</param>
        /// <returns>字典多语言字段源信息</returns>        
        public DataTable GetLanField(DataSet fieldDataSet)
        {
            IList<string> tableNameLists = null;
            // A null or table-less dataset yields a one-entry placeholder list so the list is
            // never empty and the query is still issued.
            if (fieldDataSet == null || fieldDataSet.Tables.Count == 0)
            {
                tableNameLists = new List<string>(1);
                tableNameLists.Add("''");
            }
            else
            {
                tableNameLists = new List<string>(40);
                // The dataset is read in pairs: an info table at each even index and its field
                // table right after it, with names gathered across all pairs. The loop stops
                // before the last table, so with five tables the pairs 0-1 and 2-3 are read and
                // table 4 is skipped.
                for (int i = 0; i < fieldDataSet.Tables.Count - 1; i += 2)
                    GetTableNameLists(fieldDataSet, i, tableNameLists);
            }

            return GetLanField(tableNameLists);
        }

        /// <summary>
        /// 获取某一模块需要设置的字段（Sys_LanField）
        /// </summary>
        /// <param name="fieldDataSet">配置档案字段dataset</param>
        /// <param name="tableInfoIndex">配置档案Table中TableInfoTemp的索引</param>
        /// <returns>字典多语言字段源信息</returns>
        public DataTable GetLanField(DataSet fieldDataSet, int tableInfoIndex)
        {
            // Reads only the info/field pair starting at tableInfoIndex.
            IList<string> tableNameLists = new List<string>(10);
            GetTableNameLists(fieldDataSet, tableInfoIndex, tableNameLists);
            return GetLanField(tableNameLists);
        }

        /// <summary>
        /// 获取某一模块需要设置的字段（Sys_LanField）
        /// </summary>
        /// <param name="infoTable">配置档案TableInfoTemp</param>
        /// <param name="fieldTable">配置档案TableInfoTempB</param>
        /// <returns>字典多语言字段源信息</returns>
        public DataTable GetLanField(DataTable infoTable, DataTable fieldTable)
        {
            // Names come from the OtherTableName column of fieldTable first, then the first row's
            // TableName in infoTable is added when it is not blank. A null or empty fieldTable
            // still gives a list, so infoTable alone can supply the name.
            IList<string> tableNameLists = GetTables(fieldTable);
            if (infoTable != null && infoTable.Rows.Count > 0)
            {
                if (tableNameLists == null)
                    tableNameLists = new List<string>(2);

                if (infoTable.Rows[0]["TableName"] != DBNull.Value && infoTable.Rows[0]["TableName"].ToString().Trim().Length > 0)
                    tableNameLists.Add(infoTable.Rows[0]["TableName"].ToString().Trim());
            }

            return GetLanField(tableNameLists);
        }

        /// <summary>
        /// 获取某一模块需要设置的字段（Sys_LanField）
        /// </summary>
        /// <param name="fieldTable">配置档案TableInfoTempB</param>
        /// <returns>字典多语言字段源信息</returns>
        public DataTable GetLanField(DataTable fieldTable)
        {
            // Only the OtherTableName values of fieldTable are looked up; no main table name is
            // added.
            IList<string> tableNameLists = GetTables(fieldTable);
            return GetLanField(tableNameLists);
        }

        /// <summary>
        /// 获取表格某一模块需要设置的字段（Sys_LanField）
        /// </summary>
        /// <param name="tableNameLists">在配置档案中涉及到的表名列表</param>
        /// <returns>字典多语言字段源信息</returns>
        public DataTable GetLanField(IList<string> tableNameLists)
        {
            // dtLanField is cleared first, so a null or empty list leaves it null and returns
            // null. GetTableNames turns the list into a quoted IN list and removes blank names
            // from the caller's list on the way.
            dtLanField = null;
            if (tableNameLists == null || tableNameLists.Count == 0)
                return dtLanField;

            StringBuilder sbSql = new StringBuilder();
            string tableNames = GetTableNames(tableNameLists);

            // When Sys_LanField does not exist, one placeholder row with an empty TableName and
            // IsUseLan false comes back, so callers see one row rather than none; otherwise only
            // fields with IsUseLan = 1 for the listed tables are returned.
            sbSql.Append("If Exists(Select Top 1 1 From sysobjects Where id = object_id('Sys_LanField')) ");
            sbSql.Append("Begin ");
            sbSql.AppendFormat("Select TableName, FieldName, TableMode, IsUseLan from Sys_LanField where TableName in ({0}) And IsUseLan = 1 ", tableNames);

            sbSql.Append("End ");
            sbSql.Append("Else ");
            sbSql.Append("Begin ");
            sbSql.Append("Select '' as TableName,'' as FieldName,'' as TableMode, cast(0 as bit) as IsUseLan ");
            sbSql.Append("End ");

            dtLanField = DataAccess.ExecDataTableQuery(this.ConnString, sbSql.ToString().Trim());
            return dtLanField;
        }

        /// <summary>
        /// 获取表格列表
        /// </summary>
        /// <param name="fieldTable">配置档案TableInfoTempB</param>
        /// <returns>表格列表</returns>
        public IList<string> GetTables(DataTable fieldTable)
        {
            // Collects the distinct non-empty OtherTableName values in row order; a null or
            // row-less table gives an empty list, never null.
            IList<string> tableNameLists = new List<string>(10);
            if (fieldTable != null && fieldTable.Rows.Count > 0)
            {

                StringBuilder allTables = new StringBuilder(10);
                string OtherTableNameColName = "OtherTableName";
                string otherTableName = string.Empty;
                string filterString = string.Format("{0}<>''", OtherTableNameColName);
                DataRow[] drItems = fieldTable.Select(filterString);
                foreach (DataRow drItem in drItems)
                {
                    otherTableName = drItem[OtherTableNameColName].ToString().Trim();
                    // allTables holds every name seen so far, each followed by a comma; prefixing
                    // one more comma lets the search look for the whole name between commas. With
                    // "AB," stored, ",AB," does not contain ",B,", so B is still added, while a
                    // second AB is skipped.
                    if (string.Format(",{0}", allTables.ToString().Trim()).IndexOf(string.Format(",{0},", otherTableName)) < 0)
                    {
                        allTables.AppendFormat("{0},", otherTableName);
                        tableNameLists.Add(otherTableName);
                    }
                }

                allTables.Clear();
            }

            return tableNameLists;
        }

        /// <summary>
        /// 获取选择表的字符串
        /// </summary>
        /// <param name="fieldDataSet">配置档案字段dataset</param>
        /// <param name="tableInfoIndex">配置档案Table中TableInfoTemp的索引</param>
        /// <param name="tableNameLists">表名列表</param>
        /// <returns>表名列表</returns>
        protected IList<string> GetTableNameLists(DataSet fieldDataSet, int tableInfoIndex, IList<string> tableNameLists)
        {
            string deleteTableName = string.Empty;
            string tableName = string.Empty;
            // Only the first row of the info table is read. TableName and DeleteTableName are kept
            // when not blank, and the next table, if present, adds its OtherTableName values. The
            // resulting order is the other tables, then the main table, then the delete table,
            // each added once. An info table with no rows adds the placeholder "''" instead.
            if (fieldDataSet.Tables[tableInfoIndex] != null && fieldDataSet.Tables[tableInfoIndex].Rows.Count > 0)
            {
                object tempTableName = fieldDataSet.Tables[tableInfoIndex].Rows[0]["TableName"];
                object tempDeleteTableName = fieldDataSet.Tables[tableInfoIndex].Rows[0]["DeleteTableName"];
                if (tempTableName != DBNull.Value && tempTableName.ToString().Trim().Length > 0)
                    tableName = tempTableName.ToString().Trim();

                if (tempDeleteTableName != DBNull.Value && tempDeleteTableName.ToString().Trim().Length > 0)
                    deleteTableName = tempDeleteTableName.ToString().Trim();

                if (fieldDataSet.Tables.Count > tableInfoIndex + 1)
                {
                    IList<string> tempTableNameLists = GetTables(fieldDataSet.Tables[tableInfoIndex + 1]);
                    if (tempTableNameLists != null && tempTableNameLists.Count > 0)
                    {
                        foreach (string tempItem in tempTableNameLists)
                        {
                            // Names already in the list, including those gathered from earlier
                            // pairs, are not added again.
                            if (tableNameLists.IndexOf(tempItem) < 0)
                                tableNameLists.Add(tempItem);
                        }
                        tempTableNameLists.Clear();
                    }
                }

                if (!string.IsNullOrEmpty(tableName) && tableNameLists.IndexOf(tableName) < 0)
                    tableNameLists.Add(tableName);

                if (!string.IsNullOrEmpty(deleteTableName) && tableNameLists.IndexOf(deleteTableName) < 0)
                    tableNameLists.Add(deleteTableName);
            }
            else
                tableNameLists.Add("''");

            return tableNameLists;
        }

        /// <summary>
        /// 获取字段名称之间用逗号隔开的字符串
        /// </summary>
        /// <param name="tableNameLists">表名列表</param>
        /// <returns>表名之间用逗号隔开的字符串</returns>
        protected string GetTableNames(IList<string> tableNameLists)
        {
            // Walks backwards so removing blank entries skips none; this changes the caller's
            // list. The remaining names are joined into a quoted list, so A and B give 'A','B',
            // and an empty list gives ''.
            for (int i = tableNameLists.Count - 1; i >= 0; i--)
            {
                if (string.IsNullOrWhiteSpace(tableNameLists[i]))
                    tableNameLists.Remove(tableNameLists[i]);
            }
            string tableNames = string.Join("','", tableNameLists);
            tableNames = string.Format("'{0}'", tableNames);
            return tableNames;
        }

        /// <summary>
        /// 写日志线程方法
        /// </summary>
        /// <param name="objParamList"></param>
        protected virtual void WriteLogWithThread(object objParamList)
        {
            // Anything other than the list built by WriteLog ends the thread without logging.
            List<object> objectList = objParamList as List<object>;
            if (objectList == null)
                return;

            string connString = objectList[0].ToString();
            string moduleCode = objectList[1].ToString();
            DataSet fieldDataSet = objectList[2] as DataSet;
            DataSet sourceDataSet = objectList[3] as DataSet;

            IList<string> tableNameLists = null;
            IDbConnection conn = DataAccess.GetConn(connString);
            IDbTransaction trans = DataAccess.OpenTrans(conn);
            try
            {
                StringBuilder optModule = new StringBuilder(10);
                StringBuilder optOperation = new StringBuilder(10);
                StringBuilder contentDesc = new StringBuilder(10);

                string tableNameMenuKey = string.Empty;
                string operationLog = string.Empty;
                string xmlContent = string.Empty;
                string tableNameMenu = string.Empty;
                string loopTableName = string.Empty;
                string tableName = string.Empty;
                string dataStateTableName = string.Empty;

                // Each source table named X is logged against two tables in fieldDataSet: XA gives
                // its menu and table name through GetTableNameMenu, falling back to X, and XB goes
                // to GetLogContent with the data. tableNameLists is overwritten on each pass, so
                // WriteOperateLog receives the one from the last table.
                foreach (DataTable dtItem in sourceDataSet.Tables)
                {
                    loopTableName = string.Format("{0}A", dtItem.TableName);
                    dataStateTableName = string.Format("{0}B", dtItem.TableName);
                    //各表格分别记功能模块日志
                    GetTableNameMenu(moduleCode, loopTableName, fieldDataSet, dtItem.TableName, out tableNameMenu, out tableName);
                    operationLog = OperateLogHelper.GetLogContent(fieldDataSet.Tables[dataStateTableName], dtItem, tableNameMenu, out tableNameMenuKey, out xmlContent, out tableNameLists);
                    // A table contributes only when GetLogContent produced XML; its module text
                    // and operation text are then appended, each only when non-empty and without
                    // any separator between tables.
                    if (!string.IsNullOrEmpty(xmlContent))
                    {
                        if (!string.IsNullOrEmpty(tableNameMenuKey))
                            optModule.AppendFormat("{0}([{1}]):{2}", tableNameMenu, tableName, tableNameMenuKey);

                        if (!string.IsNullOrEmpty(operationLog))
                            optOperation.AppendFormat("{0}:{1}", tableNameMenu, operationLog);

                        // Each table's XML comes wrapped in its own DocumentElement root, which is
                        // removed here so the fragments can be joined and wrapped once below:
                        // "<DocumentElement><a/></DocumentElement>" and
                        // "<DocumentElement><b/></DocumentElement>" end up as
                        // "<DocumentElement><a/><b/></DocumentElement>".
                        xmlContent = xmlContent.Replace(string.Format("<{0}>", "DocumentElement"), string.Empty).Replace(string.Format("</{0}>", "DocumentElement"), string.Empty);
                        contentDesc.Append(xmlContent);
                    }
                }

                string logDescContent = string.Empty;
                // Only non-empty content is wrapped; otherwise logDescContent stays empty and
                // counts as nothing to write.
                if (contentDesc.ToString().Trim().Length > 0)
                    logDescContent = string.Format("{0}{1}{2}", string.Format("<{0}>", "DocumentElement"), contentDesc.ToString().Trim(), string.Format("</{0}>", "DocumentElement")).Trim();

                #region 写操作日志

                // Nothing is written when module, operation and content are all empty. The
                // connection and transaction are reopened if missing, and the commit happens only
                // when the transaction still holds a connection.
                if (optModule.ToString().Trim().Length > 0 || optOperation.ToString().Trim().Length > 0 || logDescContent.Length > 0)
                {
                    //可能日志连接已经Dispose，需重建日志事物
                    if (conn == null)
                        conn = DataAccess.GetConn(connString);
                    if (trans == null)
                        trans = DataAccess.OpenTrans(conn);
                    OperateLogHelper.WriteOperateLog(trans, tableNameLists, moduleCode, optModule.ToString().Trim(), optOperation.ToString().Trim(), logDescContent);
                    if (trans != null && trans.Connection != null)
                        trans.Commit();
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Errors are only logged, never rethrown, so a failed log write does not surface
                // as an unhandled exception on this thread; the transaction is disposed without a
                // commit, and finally closes the connection in every case.
                if (trans != null)
                    trans.Dispose();
                Common.WriteErrorLog(ex);
            }
            finally
            {
                DataAccess.Close(conn);
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal, so
            // O'Neil becomes O''Neil; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 将逗号隔开的值列表转换为带引号的SQL值列表
        /// </summary>
        private static string QuoteSqlValueList(string values)
        {
            // Splits on commas and quotes each trimmed item. An item already wrapped in quotes is
            // unwrapped and its doubled quotes undone first, so it is not quoted twice: A, 'B'
            // ,C'D gives 'A','B','C''D'. Null gives an empty string.
            if (values == null)
                return string.Empty;
            string[] items = values.Split(new char[] { ',' });
            for (int i = 0; i < items.Length; i++)
            {
                string item = items[i].Trim();
                if (item.Length >= 2 && item.StartsWith("'") && item.EndsWith("'"))
                    item = item.Substring(1, item.Length - 2).Replace("''", "'");
                items[i] = string.Format("'{0}'", EscapeSqlValue(item));
            }
            return string.Join(",", items);
        }

       #region 模板
        /// <summary>
        /// 获得打印模板
        /// </summary>
        public DataRow GetTemplateContent(string companyID, string moduleCode, string templateID)
        {
            DataRow drTemplate = null;
            string templateContent = string.Empty;
            string templateResources = string.Empty;
            // Any null or empty argument returns null without querying.
            if (string.IsNullOrEmpty(companyID)|| string.IsNullOrEmpty(moduleCode)||string.IsNullOrEmpty(templateID))
                return drTemplate;
            StringBuilder sbSql = new StringBuilder();

            // Both the company's own template and the one stored under '@Default' match; the
            // ordering puts the company row first, so Top 1 prefers it and falls back to the
            // default. A NULL FileType is read as XtraReport.
            sbSql.Append("Select Top 1 CompanyID, ModuleCode, TemplateID, TemplateName, TemplateContent, TemplateResources, ISNULL(FileType, 'XtraReport') As FileType ");
            sbSql.Append("FROM Bas_CustomPrintTemplate ");
            sbSql.AppendFormat("Where (CompanyID = '{0}' OR CompanyID = '@Default') And ModuleCode = '{1}' And TemplateID = '{2}' ", EscapeSqlValue(companyID), EscapeSqlValue(moduleCode), EscapeSqlValue(templateID));
            sbSql.Append("Order By Case When CompanyID = '@Default' Then 1 Else 0 End ");

            DataTable dtTemplate = DataAccess.ExecDataTableQuery(this.ConnString, sbSql.ToString().Trim());
            if (dtTemplate != null && dtTemplate.Rows.Count > 0)
                drTemplate = dtTemplate.Rows[0];
            return drTemplate;
        }

       /// <summary>
       /// 获得模板参数(Bas_CustomPrintTemplateParam、Bas_CustomPrintTemplateParamKey
       /// Bas_CustomPrintTemplateCustomParam、Bas_CustomPrintTemplateCustomParamKey
       /// </summary>
       /// <param name="moduleCode">模块编号</param>
       /// <returns>模板参数</returns>
        public DataTable GetPrintParam(string moduleCode)
        {
            DataTable dtPrintParam = null;
            if (string.IsNullOrEmpty(moduleCode))
                return dtPrintParam;
            StringBuilder sbSql = new StringBuilder();

            // The batch returns one or two result sets: the module's standard parameters, and,
            // only when Bas_CustomPrintTemplateCustomParam exists, the custom parameters joined to
            // Sys_Too_CompanyAccount. Both use the same columns, so GetExtendDS can read either.
            sbSql.Append("SELECT bctp.ModuleCode, bctpk.KeyField, bctpk.KeyDataType, bctpk.KeySequence, SqlType, SqlInfo, KeyValueFrom, ");
            sbSql.Append("bctp.ModifyDTM ");
            sbSql.Append("FROM  Bas_CustomPrintTemplateParam bctp ");
            sbSql.Append("LEFT JOIN Bas_CustomPrintTemplateParamKey bctpk on bctp.ModuleCode = bctpk.ModuleCode ");
            sbSql.AppendFormat("WHERE bctp.ModuleCode = '{0}'", EscapeSqlValue(moduleCode));

            sbSql.Append("IF EXISTS(SELECT Top 1 1 From information_schema.columns WHERE TABLE_NAME = 'Bas_CustomPrintTemplateCustomParam') ");
            sbSql.Append("BEGIN ");
            sbSql.Append("SELECT bctcp.ModuleCode, bctcpk.KeyField, bctcpk.KeyDataType, bctcpk.KeySequence, SqlType, SqlInfo, KeyValueFrom, ");
            sbSql.Append("bctcp.ModifyDTM ");
            sbSql.Append("FROM  Bas_CustomPrintTemplateCustomParam bctcp ");
            sbSql.Append("LEFT JOIN Bas_CustomPrintTemplateCustomParamKey bctcpk ON bctcpk.ModuleCode = bctcp.ModuleCode ");
            sbSql.Append("INNER JOIN Sys_Too_CompanyAccount stca ON stca.AccountCompanyID = bctcp.AccountCompanyID ");
            sbSql.AppendFormat("WHERE bctcp.ModuleCode = '{0}' ", EscapeSqlValue(moduleCode));
            sbSql.Append("END ");

            DataSet dsPintParam = DataAccess.ExecDataSetQuery(this.ConnString, sbSql.ToString().Trim());
            if (dsPintParam == null)
                return dtPrintParam;

            // Custom parameters take precedence when their result set has rows; otherwise the
            // standard set is returned, even when it is empty.
            if (dsPintParam.Tables.Count == 2 && dsPintParam.Tables[1] != null && dsPintParam.Tables[1].Rows.Count > 0)
                dtPrintParam = dsPintParam.Tables[1];
            else
                dtPrintParam = dsPintParam.Tables[0];

            return dtPrintParam;
        }

        /// <summary>
        /// 获取审核他公司单据时模板的参数
        /// </summary>
        /// <param name="moduleCode">模块编号</param>
        /// <returns>模板参数</returns>
        public DataTable GetAuditOtherCompanyBillParam(string moduleCode)
        {
            DataTable dtPrintParam = null;
            if (string.IsNullOrEmpty(moduleCode))
                return dtPrintParam;
            StringBuilder sbSql = new StringBuilder();
            // Returns the parameter rows in the same column layout as GetPrintParam, so the result
            // can be passed to GetExtendDS in the same way.
            sbSql.Append("SELECT saa.ModuleCode, saapk.KeyField, saapk.KeyDataType, saapk.KeySequence, SqlType, SqlInfo, KeyValueFrom, ");
            sbSql.Append("saa.ModifyDTM ");
            sbSql.Append("FROM Sys_AF_AuditOtherCompanyBillParam saa ");
            sbSql.Append("LEFT JOIN Sys_AF_AuditOtherCompanyBillParamKey saapk on saapk.ModuleCode = saa.ModuleCode ");
            sbSql.AppendFormat("where saapk.ModuleCode = '{0}'", EscapeSqlValue(moduleCode));

            dtPrintParam = DataAccess.ExecDataTableQuery(this.ConnString, sbSql.ToString().Trim());
            return dtPrintParam;
        }

        /// <summary>
        /// 根据参数生成信息集 
        /// </summary>
        /// <param name="dtPrintParam">参数表</param>
        /// <param name="fieldValueDic">参数值dictionary</param>
        /// <returns>信息集</returns>
        public DataSet GetExtendDS(DataTable dtPrintParam, Dictionary<string, object> fieldValueDic)
        {
            DataSet dsResult = null;
            // A null or empty parameter table gives null. The rows form one definition: the first
            // row supplies SqlType and SqlInfo, and every row supplies one key.
            if (dtPrintParam == null || dtPrintParam.Rows.Count == 0)
                return dsResult;

            if (dtPrintParam != null && dtPrintParam.Rows.Count > 0)
            {
                IDbDataParameter[] parasPintParam = new IDbDataParameter[dtPrintParam.Rows.Count];//参数
                // A missing or blank SqlType counts as 0; any other non-numeric text makes
                // int.Parse throw.
                object tempSql = dtPrintParam.Rows[0][SqlType_FieldName_Const];
                if (tempSql == DBNull.Value || tempSql == null || tempSql.ToString().Trim().Length == 0)
                    tempSql = 0;
                int intSqlType = int.Parse(tempSql.ToString().Trim());

                string strSqlInfo = dtPrintParam.Rows[0][SqlInfo_FieldName_Const].ToString().Trim();
                // Mode 0 treats SqlInfo as a stored procedure name and passes one parameter per
                // row, sorted by KeySequence. Each KeyField names both the parameter, as
                // @KeyField, and the fieldValueDic entry holding its value, so every key field
                // must be present in the dictionary.
                if (intSqlType == 0)
                {
                    int paramIndex = 0;
                    string fieldTemp = string.Empty;
                    foreach (DataRow drItem in dtPrintParam.Select(string.Empty, this.KeySequence_FieldName_const))
                    {
                        fieldTemp = drItem[KeyField_FieldNmae_Const].ToString().Trim();
                        // Char, NChar, VarChar and NVarChar are matched as prefixes, so Char(10)
                        // becomes an ANSI string of size 50 and NVarChar(max) a Unicode string
                        // with size 0. Int and Int32 must match whole, and any type containing
                        // money or numeric, such as smallmoney, becomes a decimal.
                        if (drItem[KeyDataType_FieldName_Const].ToString().Trim().StartsWith(Char_Const, System.StringComparison.OrdinalIgnoreCase))
                            parasPintParam[paramIndex] = DataAccess.CreateInParam<string>(string.Format("@{0}", fieldTemp), DbType.AnsiString, 50, fieldValueDic[fieldTemp].ToString().Trim());
                        else if (drItem[KeyDataType_FieldName_Const].ToString().Trim().StartsWith(NChar_Const, System.StringComparison.OrdinalIgnoreCase))
                            parasPintParam[paramIndex] = DataAccess.CreateInParam<string>(string.Format("@{0}", fieldTemp), DbType.String, 50, fieldValueDic[fieldTemp].ToString().Trim());
                        else if (drItem[KeyDataType_FieldName_Const].ToString().Trim().StartsWith(VarChar_Const, System.StringComparison.OrdinalIgnoreCase))
                            parasPintParam[paramIndex] = DataAccess.CreateInParam<string>(string.Format("@{0}", fieldTemp), DbType.AnsiString, 0, fieldValueDic[fieldTemp].ToString().Trim());
                        else if (drItem[KeyDataType_FieldName_Const].ToString().Trim().StartsWith(NVarChar_Const, System.StringComparison.OrdinalIgnoreCase))
                            parasPintParam[paramIndex] = DataAccess.CreateInParam<string>(string.Format("@{0}", fieldTemp), DbType.String, 0, fieldValueDic[fieldTemp].ToString().Trim());

                        else if (string.Compare(drItem[KeyDataType_FieldName_Const].ToString().Trim(), Int32_Const, true) == 0 || string.Compare(drItem[KeyDataType_FieldName_Const].ToString().Trim(), Int_Const, true) == 0)
                            parasPintParam[paramIndex] = DataAccess.CreateInParam<int>(string.Format("@{0}", fieldTemp), DbType.Int32, 40, int.Parse(fieldValueDic[fieldTemp].ToString().Trim()));
                        else if (string.Compare(drItem[KeyDataType_FieldName_Const].ToString().Trim(), Int16_Const, true) == 0)
                            parasPintParam[paramIndex] = DataAccess.CreateInParam<short>(string.Format("@{0}", fieldTemp), DbType.Int16, 40, short.Parse(fieldValueDic[fieldTemp].ToString().Trim()));

                        else if (drItem[KeyDataType_FieldName_Const].ToString().Trim().IndexOf(Money_Const, System.StringComparison.OrdinalIgnoreCase) > -1 || drItem[KeyDataType_FieldName_Const].ToString().Trim().IndexOf(Numeric_Const, System.StringComparison.OrdinalIgnoreCase) > -1)
                            parasPintParam[paramIndex] = DataAccess.CreateInParam<decimal>(string.Format("@{0}", fieldTemp), DbType.Decimal, 40, decimal.Parse(fieldValueDic[fieldTemp].ToString().Trim()));

                        else if (string.Compare(drItem[KeyDataType_FieldName_Const].ToString().Trim(), DateTime_Const, true) == 0)
                            parasPintParam[paramIndex] = DataAccess.CreateInParam<DateTime>(string.Format("@{0}", fieldTemp), DbType.DateTime, 50, DateTime.Parse(fieldValueDic[fieldTemp].ToString().Trim()));

                        // The index advances for every row, so each parameter keeps the position
                        // of its row in KeySequence order.
                        paramIndex++;
                    }
                    dsResult = DataAccess.RunProc(this.ConnString, parasPintParam, strSqlInfo);
                }
                else
                {
                    // Any other SqlType treats SqlInfo as a query and appends a WHERE clause built
                    // from the keys in KeySequence order, each compared as a quoted literal: text
                    // is escaped, numbers are parsed first, and dates are written in invariant
                    // yyyy-MM-dd HH:mm:ss.fff form. SqlInfo must therefore be a statement to which
                    // " where ..." can be appended.
                    StringBuilder sbSelect = new StringBuilder();
                    string keyField = string.Empty;
                    foreach (DataRow drItem in dtPrintParam.Select(string.Empty, KeySequence_FieldName_const))
                    {
                        keyField = drItem[KeyField_FieldNmae_Const].ToString().Trim();
                        // Here Char is matched anywhere in the type name, so char, nchar, varchar
                        // and nvarchar all take this branch.
                        if (drItem[KeyDataType_FieldName_Const].ToString().Trim().IndexOf(Char_Const, System.StringComparison.OrdinalIgnoreCase) > -1)
                            sbSelect.AppendFormat("{0} = '{1}' and ", keyField, EscapeSqlValue(fieldValueDic[keyField].ToString().Trim()));

                        else if (string.Compare(drItem[KeyDataType_FieldName_Const].ToString().Trim(), Int32_Const, true) == 0 || string.Compare(drItem[KeyDataType_FieldName_Const].ToString().Trim(), Int_Const, true) == 0)
                            sbSelect.AppendFormat("{0} = '{1}' and ", keyField, int.Parse(fieldValueDic[keyField].ToString().Trim()));
                        else if (string.Compare(drItem[KeyDataType_FieldName_Const].ToString().Trim(), Int16_Const, true) == 0)
                            sbSelect.AppendFormat("{0} = '{1}' and ", keyField, short.Parse(fieldValueDic[keyField].ToString().Trim()));

                        else if (drItem[KeyDataType_FieldName_Const].ToString().Trim().IndexOf(Money_Const, System.StringComparison.OrdinalIgnoreCase) > -1 || drItem[KeyDataType_FieldName_Const].ToString().Trim().IndexOf(Numeric_Const, System.StringComparison.OrdinalIgnoreCase) > -1)
                            sbSelect.AppendFormat("{0} = '{1}' and ", keyField, decimal.Parse(fieldValueDic[keyField].ToString().Trim()));

                        else if (string.Compare(drItem[KeyDataType_FieldName_Const].ToString().Trim(), DateTime_Const, true) == 0)
                            sbSelect.AppendFormat("{0} = '{1}' and ", keyField, DateTime.Parse(fieldValueDic[keyField].ToString().Trim()).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
                    }

                    // Every condition ends with a closing quote followed by " and", so trimming
                    // the characters a, n and d from the end removes only the last "and": "ID =
                    // '5' and Type = 'X' and" becomes "ID = '5' and Type = 'X' ".
                    string strSelect = sbSelect.ToString().Trim().TrimEnd('a', 'n', 'd');

                    // No usable keys gives the always-false condition 1 = 2, so the query returns
                    // its columns with no rows instead of every row.
                    if (strSelect.Length == 0)
                        strSelect = "1 = 2";
                    string sqlPintParam = string.Format("{0} where {1} ", strSqlInfo, strSelect);
                    dsResult = DataAccess.ExecDataSetQuery(this.ConnString, sqlPintParam);
                }
            }

            // Result tables are renamed PrintExpandTable__1, PrintExpandTable__2 and so on in
            // result order, whatever names SqlInfo gave them.
            if (dsResult != null && dsResult.Tables.Count > 0)
            {
                int index = 1;
                foreach (DataTable dtItem in dsResult.Tables)
                {
                    dtItem.TableName = string.Format("{0}{1}", "PrintExpandTable__", index.ToString());
                    index++;
                }
            }

            return dsResult;
        }
        #endregion

        #region 可自定义字段设置保存与查询

        protected string GetSelectCustomSetGridFieldSQL(string moduleCode, string companyID, string userID)
        {
            // Selects rows for every module in the comma-separated moduleCode and one company,
            // owned either by userID or by the shared "@Defualt" user; both kinds come back
            // together and GetCustomSetGrid decides which to keep. A NULL AllowNullOrEmpty is read
            // as 1.
            StringBuilder sbSql = new StringBuilder(10);
            sbSql.Append("SELECT ModuleCode, CompanyID, UserID, FieldName, CNFieldTitle, TWFieldTitle, ");
            sbSql.Append("ENFieldTitle, JPFieldTitle, KRFieldTitle, ShowFlag, ShowSequence, PrintFlag, ");
            sbSql.Append("ExcelFlag, SelectShow, SelectSequence, ");
            sbSql.Append("SelectWidth, ControlWidth, OperatorID, DisplayFormat, FooterType, ModifyDTM, ");
            sbSql.Append("IsNull(AllowNullOrEmpty, 1) AS AllowNullOrEmpty, FieldSource, DefaultValue, OtherKeyFlag, OtherKeyField, ");
            sbSql.Append("OtherTableName, OtherTableAlias, ControlType, FieldType, MaxLength, ReadFlag ");
            sbSql.Append("FROM Sys_CustomSetGridField ");
            sbSql.AppendFormat("WHERE {0} IN ({1}) AND {2} = '{3}' ",
                "ModuleCode", QuoteSqlValueList(moduleCode), "CompanyID", EscapeSqlValue(companyID));
            sbSql.AppendFormat("AND {0} In ('{1}', '{2}') ", "UserID", EscapeSqlValue(userID), "@Defualt");

            return sbSql.ToString();
        }

        /// <summary>
        /// 取自定义字段设置信息
        /// </summary>
        /// <param name="moduleCode">模块编号，多个模块用逗号隔开</param>
        /// <param name="companyID">公司组织</param>
        /// <param name="userID">用户编号</param>
        /// <returns>自定义字段设置信息</returns>
        public DataTable GetCustomSetGrid(string moduleCode, string companyID, string userID)
        {
            // Each comma-separated module code is later handled on its own when choosing between
            // user and default rows.
            string[] arModuleCode = moduleCode.Split(new char[] { ',' });

            StringBuilder sbSql = new StringBuilder(10);

            // The query runs only when Sys_CustomSetGridField exists as a user table; otherwise no
            // result set comes back and null is returned.
            sbSql.Append("IF EXISTS(SELECT TOP 1 1 FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[Sys_CustomSetGridField]') AND type in (N'U')) ");
            sbSql.Append("BEGIN ");
            sbSql.Append(GetSelectCustomSetGridFieldSQL(moduleCode, companyID, userID));
            sbSql.Append("END ");

            DataSet tempDataSet = DataAccess.ExecDataSetQuery(this.ConnString, sbSql.ToString());
            DataTable tempDataTable = null;

            if (tempDataSet != null && tempDataSet.Tables.Count > 0)
            {
                tempDataTable = tempDataSet.Tables[0];
                tempDataTable.TableName = "Sys_CustomSetGridField";
                string selectString = string.Empty;

                DataRow[] tempUserRows = null;
                DataRow[] tempDefaultRows = null;

                // For each module where the user has rows of their own, all shared default rows of
                // that module are removed, so the user's rows replace the defaults as a whole
                // rather than field by field. Modules where the user has no rows keep the
                // defaults.
                foreach (string tempModuleCode in arModuleCode)
                {
                    selectString = string.Format("{0} = {1} And {2} = '{3}'",
                        "ModuleCode", QuoteSqlValueList(tempModuleCode), "UserID", EscapeSqlValue(userID));

                    tempUserRows = tempDataTable.Select(selectString);

                    if (tempUserRows != null && tempUserRows.Length > 0)
                    {
                        selectString = string.Format("{0} = {1} And {2} = '{3}'",
                            "ModuleCode", QuoteSqlValueList(tempModuleCode), "UserID", "@Defualt");

                        tempDefaultRows = tempDataTable.Select(selectString);

                        if (tempDefaultRows != null && tempDefaultRows.Length > 0)
                        {
                            // Deleting from the end and then calling AcceptChanges removes the
                            // rows for good, so the returned table carries no pending deletions.
                            for (int i = tempDefaultRows.Length - 1; i >= 0; i--)
                                tempDefaultRows[i].Delete();
                            tempDataTable.AcceptChanges();
                        }
                    }
                }
            }

            return tempDataTable;

        }

        #endregion

        #region 个性化扩展方法
        /// <summary>
        /// Default hooks that do nothing and return an empty string or an empty DataSet; subclasses
        /// override the ones they need.
        /// </summary>
        public virtual string ExecEspecialOperate(string connString, string sysLang,string optionType, DataSet dsParameter) { return ""; }
        public virtual string ExecEspecialOperate(string connString, string sysLang,string optionType, string[] arParameter) { return ""; }
        public virtual string ExecEspecialOperate(string connString, string sysLang,string optionType, string[] arParameter, DataSet dsParameter) { return ""; }

        public virtual DataSet ExecEspecialOperate2(string connString, string sysLang,string optionType, DataSet dsParameter) { return new DataSet(); }
        public virtual DataSet ExecEspecialOperate2(string connString, string sysLang,string optionType, string[] arParameter) { return new DataSet(); }
        public virtual DataSet ExecEspecialOperate2(string connString, string sysLang,string optionType, string[] arParameter, DataSet dsParameter) { return new DataSet(); }
        #endregion
        #endregion

    }
}
