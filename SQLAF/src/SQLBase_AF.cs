using System;
using System.Collections.Generic;
using System.Data;
using LanguageResource.Common;
using LanguageResource.EntityLibrary;
using SQLPUB;

namespace SQLAF
{
    /// <summary>
    /// 说明：提供一组最基本的操作数据库的方法
    ///       具体操作
    ///       支持多国语言
    /// </summary>
    public abstract class SQLBase_AF
    {
        protected DataTable userDataLanInfoDT;
        /// <summary>
        /// 外部传入的语言字段Info
        /// </summary>
        public DataTable UserDataLanInfoDT
        {
            get { return userDataLanInfoDT; }
            set { userDataLanInfoDT = value; }
        }
        /// <summary>
        /// Row set that HaveLanField filters by its TableName and TableMode columns; when it is
        /// null or has no rows, every table is treated as having no language field.
        /// </summary>
        protected DataTable lanFieldDT;
        /// <summary>
        /// 外部传入的语言字段(含属性：表名，字段名，是否记录附注信息，是否多国语言字段)
        /// </summary>
        public DataTable LanFieldDT
        {
            get { return lanFieldDT; }
            set { lanFieldDT = value; }
        }

        /// <summary>
        /// 产生新增的SQL
        /// </summary>
        /// <param name="dr">最新的行数据</param>
        /// <returns></returns>
        public abstract string Insert(DataRow dr);
        /// <summary>
        /// 产生修改的SQL
        /// </summary>
        /// <param name="dr">最新的行数据</param>
        /// <returns></returns>
        public abstract string Update(DataRow dr);
        /// <summary>
        /// 产生删除的SQL（根据附注表的相应字段）
        /// </summary>
        /// <param name="did">对应的ID可能是一个或多个字段（例如用;隔开）</param>
        /// <returns></returns>
        public abstract string Delete(string did);
        /// <summary>
        /// 产生删除的SQL
        /// </summary>
        /// <param name="WhereStr">删除的条件列表</param>
        /// <returns></returns>
        public abstract string Delete(IList<string> WhereStr);
        /// <summary>
        /// 产生查询的SQL（根据附注表的相应字段）
        /// </summary>
        /// <param name="did">对应的ID可能是一个或多个字段（例如用;隔开）</param>
        /// <returns></returns>
        public abstract string Select(string did);
        /// <summary>
        /// 产生查询的SQL
        /// </summary>
        /// <param name="WhereStr">查询的条件列表</param>
        /// <returns></returns>
        public abstract string Select(IList<string> WhereStr);

        /// <summary>
        /// Each subclass generator overwrites this with the statement it just built and then
        /// returns it, so it only ever holds the latest text.
        /// </summary>
        protected string SqlStr = "";
        /// <summary>
        /// 构造函数
        /// </summary>
        public SQLBase_AF()
        {

        }

        /// <summary>
        /// 把文本替换为数据库字符串
        /// </summary>
        /// <param name="strvalue"></param>
        /// <returns></returns>
        protected string ReplaceStr(string strvalue)
        {
            // Doubles every single quote so the value stays inside one '...' literal, e.g. O'Neil
            // becomes O''Neil; null and quote-free text come back unchanged.
            if (strvalue != null && strvalue.IndexOf("'") >= 0)
            {
                return strvalue.Replace("'", "''");
            }
            return strvalue;
        }

        /// <summary>
        /// 根据签入转入数据库的int
        /// </summary>
        protected string GetBitFieldValue(string value)
        {
            // Only "true" in any case with surrounding spaces maps to "1", e.g. " True " gives
            // "1"; any other text, including "1" or "yes", gives "0".
            if (value.Trim().ToLower() == "true")
            {
                return "1";
            }
            return "0";
        }

        /// <summary>
        /// 得到数据库表名的字符串（用逗号分开并加引号）
        /// </summary>
        protected string GetTableNames(IList<string> tableNameLists)
        {
            // Walks backwards so removing blank entries does not shift the indexes still to be
            // visited; the removal changes the caller's list itself.
            for (int i = tableNameLists.Count - 1; i >= 0; i--)
            {
                if (String.IsNullOrWhiteSpace(tableNameLists[i]))
                {
                    tableNameLists.Remove(tableNameLists[i]);
                }
            }

            List<string> quotedNames = new List<string>();
            foreach (string name in tableNameLists)
            {
                quotedNames.Add(ReplaceStr(name));
            }
            // Joins with ',' and then wraps the result in outer quotes, e.g. [A, " ", B'C] gives
            // 'A','B''C'; an empty list gives ''.
            string tableNames =
                string.Join("','", quotedNames);
            tableNames = string.Format("'{0}'", tableNames);
            return tableNames;
        }

        /// <summary>
        /// 判断表是否有语言字段（多国语言：ABB、ABB1、...ABB9）
        /// </summary>
        protected virtual bool HaveLanField(string tableName, TableOperateMode tableOperateMode)
        {
            bool result = false;
            // Without any language field rows, the method returns false whatever the table or
            // mode.
            if (lanFieldDT != null && lanFieldDT.Rows.Count > 0)
            {
                string queryLanFieldWhere = string.Empty;
                DataRow[] searchRow = null;
                //查询、删除表附注時，如果找到表名等于“表名”且“表模式”等于“v”，则为視圖，否则就是表
                if (tableOperateMode == TableOperateMode.Delete || tableOperateMode == TableOperateMode.Select)
                {
                    // IsNull here is the DataTable expression function, so a row whose TableMode
                    // is DBNull compares as '' and is not taken as a view.
                    queryLanFieldWhere = string.Format("{0} = '{1}' And IsNull({2}, '') = 'v'", "TableName", ReplaceStr(tableName), "TableMode");
                    searchRow = lanFieldDT.Select(queryLanFieldWhere);
                    if (searchRow != null && searchRow.Length > 0)
                    {
                        // For Delete and Select, a table marked 'v' counts as having no language
                        // field even when it is also listed, so no Lan filter is added for it.
                        return result;
                    }
                }
                //查找传入的语言字段
                queryLanFieldWhere = string.Format("{0} = '{1}'", "TableName", ReplaceStr(tableName));
                searchRow = lanFieldDT.Select(queryLanFieldWhere);
                if (searchRow != null && searchRow.Length > 0)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 在开始条件之前重新组装Where条件（如果没有Where重新组装，有则原样返回）
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        protected virtual string BecomeWhereStrInBeginWhere(string strWhere)
        {
            // Text that is null, blank or already starts with Where (any case) is returned
            // untouched; only other text is rebuilt.
            if (!String.IsNullOrWhiteSpace(strWhere) && !strWhere.TrimStart().StartsWith("Where", StringComparison.OrdinalIgnoreCase))
            {
                // A leading And is dropped first, so "And a=1" becomes "Where a=1" rather than
                // "Where And a=1".
                strWhere = RemoveAndStrInBeginWhere(strWhere);
                //如果不是全部是空格，则需要生成Where
                if (strWhere.Trim().Length > 0)
                {
                    // If stripping the And leaves only spaces, nothing is prefixed and that
                    // whitespace text is returned.
                    strWhere = string.Format("{0} {1}", "Where", strWhere);
                }
            }
            return strWhere;
        }

        /// <summary>
        /// 方法：去掉开始是And或Where的字符串
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        protected virtual string RemoveWhereAndStrInBeginWhere(string strWhere)
        {
            //去掉Where
            strWhere = RemoveWhereStrInBeginWhere(strWhere);
            //去掉And，因为SQLPUB.BaseSQL会自动增加Where
            strWhere = RemoveAndStrInBeginWhere(strWhere);
            return strWhere;
        }

        /// <summary>
        /// 方法：去掉开始And字符串
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        protected virtual string RemoveAndStrInBeginWhere(string strWhere)
        {
            string trimmedWhere = strWhere.TrimStart();
            // The word must stand alone: "And a=1" and a bare "And" are stripped, but "Android=1"
            // or "And_x=1" are left as they are because the next character is a letter, digit or
            // underscore.
            if (trimmedWhere.StartsWith("And", StringComparison.OrdinalIgnoreCase)
                && (trimmedWhere.Length == "And".Length || (!char.IsLetterOrDigit(trimmedWhere["And".Length]) && trimmedWhere["And".Length] != '_')))
            {
                // The leading spaces are trimmed from the result only when an And was removed;
                // otherwise the original string keeps its leading spaces.
                strWhere = trimmedWhere.Substring("And".Length).TrimStart();
            }
            return strWhere;
        }

        /// <summary>
        /// 方法：去掉开始Where字符串
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        protected virtual string RemoveWhereStrInBeginWhere(string strWhere)
        {
            if (strWhere.TrimStart().StartsWith("Where", StringComparison.OrdinalIgnoreCase))
            {
                // IndexOf searches the untrimmed text, so leading spaces are skipped, e.g. "
                // Where a=1" finds index 2.
                int where = strWhere.IndexOf("Where", StringComparison.OrdinalIgnoreCase);
                // Cuts the keyword plus exactly one following character, so "Where a=1" gives
                // "a=1" while "Where  a=1" keeps one leading space.
                strWhere = strWhere.Substring(where + "Where".Length + 1, strWhere.Length - where - "Where".Length - 1);
            }
            return strWhere;
        }

        /// <summary>
        /// 获取查询条件（Where部分）
        /// </summary>
        protected virtual string GetWhereStr(string strCondition, string moduleCode, string tableName, string otherTableAlias)
        {
            // The language value is quoted through ReplaceStr because it is embedded in the Lan =
            // '...' literal below.
            string userDataLan = ReplaceStr(Global.GetUserDataLan(moduleCode).ToString().Trim());
            // Any leading Where or And is stripped first, so the Where is written exactly once
            // below whatever form the caller passes.
            strCondition = RemoveWhereAndStrInBeginWhere(strCondition);
            // Insert mode is passed, so the view check in HaveLanField is skipped and any listed
            // table gets the Lan filter.
            bool haveLanField = HaveLanField(tableName, TableOperateMode.Insert);
            // Four cases: with a condition and a language field, e.g. "And ModuleCode='M1'" with
            // alias a and language L, the result is "Where a.Lan = 'L' And ModuleCode='M1'";
            // without an alias it is plain "Lan"; with no language field it is just "Where
            // condition"; and an empty condition gives only the Lan filter.
            if (!string.IsNullOrWhiteSpace(strCondition))
            {
                if (haveLanField)
                {
                    if (string.IsNullOrWhiteSpace(otherTableAlias))
                    {
                        strCondition = String.Format("{0} Lan = '{1}' And {2}", "Where", userDataLan, strCondition);
                    }
                    else
                    {
                        strCondition = String.Format("{0} {1}.Lan = '{2}' And {3}", "Where", otherTableAlias, userDataLan, strCondition);
                    }
                }
                else
                {
                    strCondition = String.Format("{0} {1} ", "Where", strCondition);
                }
            }
            else
            {
                if (haveLanField)
                {
                    if (string.IsNullOrWhiteSpace(otherTableAlias))
                    {
                        strCondition = String.Format("{0} Lan = '{1}' ", "Where", userDataLan);
                    }
                    else
                    {
                        strCondition = String.Format("{0} {1}.Lan = '{2}' ", "Where", otherTableAlias, userDataLan);
                    }
                }

            }
            return strCondition;
        }
    }
}
