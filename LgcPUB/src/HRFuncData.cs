/*
 * Provides two HR helpers: generating a new personnel work number, and saving rows that carry
 * image, text or ntext columns. GetPersonnelWorkNo reads a company's numbering rules from
 * Sys_ParameterDetail and takes a sequence number from LgcCommon.GetMaxCode. It formats a
 * candidate from the rules and the entry date, repeating until the candidate appears in neither
 * personnel table. SaveByteData loads each pair of description tables into the shared DescribeInfo
 * field. It then sends modified rows to UpdateByteData and added rows to InsertByteData, all
 * inside the caller's transaction. The row builders emit parameterized SQL through AddValueParam
 * and report failures as returned text instead of exceptions.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBACCESS;
using SQLPUB;
using Utility;
using System.Collections.Generic;

namespace LgcPUB
{
    public static class HRFuncData
    {
        /// <summary>
        /// 获取默认的自动生成的工号
        /// </summary>
        /// <param name="connstring">连接字符串</param>
        /// <param name="flag">部门、车间标志</param>
        /// <param name="CompanyID">公司</param>
        /// <param name="rzDate">入职时间</param>
        /// <returns>返回个人工号值</returns>
        public static string GetPersonnelWorkNo(string connstring, string flag, string CompanyID, DateTime rzDate)
        {
            string result = "";				//结果
            int autoSetType = 0;			//自动类型
            // Year, month and day come from the entry date, not the current date. Below, the year
            // is cut to its last two digits and month and day are zero-padded, so for a four-digit
            // year yy, mm and dd are two characters each.
            string nowYear = rzDate.Year.ToString();			//当前年份
            string nowMonth = rzDate.Month.ToString();			//当前月份
            string nowDay = rzDate.Day.ToString();				//当前日期
            string overCode = "";			//自定义工号前缀
            int noLength = 8;				//单位+序号长度
            // The three queries differ only in the SysParaCode appended below. CompanyID goes
            // through ReplaceStr because it sits inside a quoted literal.
            string psSql = "Select SysParaValue From Sys_ParameterDetail Where CompanyID='" + ReplaceStr(CompanyID) + "'";
            string coSql = "Select SysParaValue From Sys_ParameterDetail Where CompanyID='" + ReplaceStr(CompanyID) + "'";
            string nlSql = "Select SysParaValue From Sys_ParameterDetail Where CompanyID='" + ReplaceStr(CompanyID) + "'";

            nowYear = nowYear.Substring(2, 2);//当前年份
            if (nowMonth.Length == 1)
                nowMonth = "0" + nowMonth;

            if (nowDay.Length == 1)
                nowDay = "0" + nowDay;

            // flag "0" selects R0008 (numbering type), R0006 (prefix) and R0007 (total length).
            // Any other flag selects R0011, R0009 and R0010 instead. The sequence source below
            // switches between Bas_OfficePerCode and Bas_ShopPerCode on the same flag.
            if (flag.Equals("0"))
            {
                psSql += " And SysParaCode='R0008'";
                coSql += " And SysParaCode='R0006'";
                nlSql += " And SysParaCode='R0007'";
            }
            else
            {
                psSql += " And SysParaCode='R0011'";
                coSql += " And SysParaCode='R0009'";
                nlSql += " And SysParaCode='R0010'";
            }

            string resultPs = DataAccess.ExecuteScalar<string>(connstring, psSql);
            string resultCo = DataAccess.ExecuteScalar<string>(connstring, coSql);
            string resultNl = DataAccess.ExecuteScalar<string>(connstring, nlSql);

            // An empty string means no automatic number: any of the three parameters is missing,
            // or the type is "1".
            if (resultPs == null || resultPs == "1")
                return "";
            if (resultCo == null)
                return "";
            if (resultNl == null)
                return "";

            overCode = resultCo.ToString();
            // int.Parse throws on a non-numeric length or type. Nothing here catches it, so the
            // exception reaches the caller.
            noLength = int.Parse(resultNl.ToString());
            autoSetType = int.Parse(resultPs.ToString());

            bool judgeFlag = true;		//循环控制

            string sel_Sql = "";			//查找语句
            string table_Result = "";	//查找结果
            // firFlag counts passes. Width reductions happen only on pass 0, so later passes keep
            // the already reduced noLength rather than shrinking it again.
            int firFlag = 0;								//第一次运行标志
            string codeString = "";
            int codeInt = 0;

            // Each pass takes a sequence number and formats a candidate. The loop ends only when
            // the candidate is in neither personnel table, so it depends on GetMaxCode giving a
            // different number on a later pass.
            while (judgeFlag)
            {
                codeString = "0";
                if (flag == "0")
                    codeString = LgcPUB.LgcCommon.GetMaxCode(connstring, CompanyID, "Bas_OfficePerCode", 1, 0);
                else
                    codeString = LgcPUB.LgcCommon.GetMaxCode(connstring, CompanyID, "Bas_ShopPerCode", 1, 0);



                codeInt = int.Parse(codeString);
                // A type not listed below leaves result as it was on the previous pass, or empty
                // on the first.
                switch (autoSetType)
                {
                    //直接为序号
                    case 2:
                        // Type 2 is the sequence alone, zero-padded to noLength digits: 37 with
                        // length 8 gives 00000037. The D format pads but never truncates, so a
                        // longer number keeps all its digits.
                        result = string.Format("{0:D" + noLength.ToString() + "}", codeInt);
                        break;
                    //单位与序号
                    case 3:
                        // Type 3 is prefix then sequence; the sequence width is the total length
                        // minus the prefix length.
                        if (firFlag == 0)
                            noLength = noLength - overCode.Length;

                        result = overCode + string.Format("{0:D" + noLength.ToString() + "}", codeInt);
                        break;
                    //年月与序号
                    case 4:
                        // Types 4 to 7 reserve 4 characters for the two date fields.
                        if (firFlag == 0)
                            noLength = noLength - 4;

                        result = nowYear + nowMonth + string.Format("{0:D" + noLength.ToString() + "}", codeInt);
                        break;
                    //单位，年月与序号
                    case 5:
                        // Worked case for type 5: prefix HR, total length 10 and sequence 37 give
                        // width 10 - (2 + 4) = 4. The result is HR + yymm + 0037, ten characters
                        // in all.
                        if (firFlag == 0)
                            noLength = noLength - (overCode.Length + 4);

                        result = overCode + nowYear + nowMonth + string.Format("{0:D" + noLength.ToString() + "}", codeInt);
                        break;
                    //年月，单位与序号
                    case 6:
                        // Type 6 uses the same width as type 5 but puts yymm before the prefix.
                        // Type 7 uses month and day (mmdd) instead of yymm.
                        if (firFlag == 0)
                            noLength = noLength - (overCode.Length + 4);

                        result = nowYear + nowMonth + overCode + string.Format("{0:D" + noLength.ToString() + "}", codeInt);
                        break;
                    //单位，月日与序号
                    case 7:
                        if (firFlag == 0)
                            noLength = noLength - (overCode.Length + 4);

                        result = overCode + nowMonth + nowDay + string.Format("{0:D" + noLength.ToString() + "}", codeInt);
                        break;
                }
                // A candidate is taken if it appears as PersonnelCode in Bas_Personnel or as
                // WorkNo in Bas_Personnel_Entrant.
                sel_Sql = "Select PersonnelCode From Bas_Personnel " +
                    " Where  PersonnelCode='" + ReplaceStr(result) + "'" +
                    " Union" +
                    " Select WorkNo From Bas_Personnel_Entrant Where  WorkNo='" + ReplaceStr(result) + "'";

                table_Result = DataAccess.ExecuteScalar<string>(connstring, sel_Sql);
                // A null scalar is read as no match, which ends the loop and returns this
                // candidate.
                if (table_Result == null)
                    judgeFlag = false;
                firFlag++;
            }

            return result;
        }

        /// <summary>
        /// 保存变长数据
        /// </summary>
        public static string SaveByteData(IDbTransaction trn, DataSet fieldDataSet, DataSet sourceDataSet)
        {
            // Returns "0" on success. Otherwise it returns the text of the first failure, from
            // either a row builder or an exception caught here.
            try
            {
                if (sourceDataSet.Tables.Count > 0)
                {

                    for (int i = 0; i < sourceDataSet.Tables.Count; i++)
                    {
                        // Source table i is described by field tables 2i and 2i+1, so source table
                        // 1 uses field tables 2 and 3. When that pair is absent, objInfo keeps the
                        // description it was last given.
                        if (fieldDataSet.Tables.Count > i * 2 && fieldDataSet.Tables.Count > i * 2 + 1)
                            objInfo.InitDescribeInfo(fieldDataSet.Tables[i * 2], fieldDataSet.Tables[i * 2 + 1]);

                        //判断是否为首录（1）还是覆盖(0)数据
                        if (objInfo.PostMode.Trim() == "1")
                        {
                            // Only tables whose PostMode is "1" are written. Rows are handled in
                            // order, and any row neither Modified nor Added is skipped.
                            for (int j = 0; j < sourceDataSet.Tables[i].Rows.Count; j++)
                            {
                                if (sourceDataSet.Tables[i].Rows[j].RowState == DataRowState.Modified)
                                {
                                    string strRet = UpdateByteData(trn, objInfo, sourceDataSet.Tables[i].Rows[j]);
                                    // The first failing row stops the whole save. Rows already
                                    // written stay in the transaction for the caller to commit or
                                    // roll back.
                                    if (strRet != "0")
                                        return strRet;
                                }
                                else if (sourceDataSet.Tables[i].Rows[j].RowState == DataRowState.Added)
                                {
                                    string strRet = InsertByteData(trn, objInfo, sourceDataSet.Tables[i].Rows[j]);
                                    if (strRet != "0")
                                        return strRet;
                                }
                            }
                        }
                    }
                }
                return "0";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        #region "变长属性的与数据库数据交互"

        /// <summary>
        /// 插入时的操作
        /// </summary>
        private static string InsertByteData(IDbTransaction trn, DescribeInfo objInfo, DataRow tempRow)
        {
            // Builds one INSERT from tempRow's current values. Columns flagged A, B, C or V (in
            // any case), or 4, 6 or 8, in OtherKeyFlag are left out entirely.
            try
            {
                IList<string> ByteDataField = new List<string>();

                string strSql = "Insert Into " + objInfo.TableName;
                string strFields = "", strValues = "", strwhere = "";
                List<IDbDataParameter> valueParms = new List<IDbDataParameter>();

                for (int i = 0; i < objInfo.Count; i++)
                {
                    if (objInfo[i].OtherKeyFlag.Trim().ToUpper() != "A" &&
                        objInfo[i].OtherKeyFlag.Trim().ToUpper() != "B" &&
                        objInfo[i].OtherKeyFlag.Trim().ToUpper() != "C" &&
                        objInfo[i].OtherKeyFlag.Trim().ToUpper() != "V" &&
                        objInfo[i].OtherKeyFlag.Trim() != "4" &&
                        objInfo[i].OtherKeyFlag.Trim() != "6" &&
                        objInfo[i].OtherKeyFlag.Trim() != "8")
                    {

                        // Ordinary values become text first. A bit becomes "1" or "0" depending on
                        // whether it prints as true. A blank datetime becomes the marker NULL.
                        // Other types are trimmed.
                        if (objInfo[i].FieldType.Trim().ToLower() == "bit")
                        {
                            if (tempRow[objInfo[i].FieldName, DataRowVersion.Current].ToString().ToLower() == "true")
                                strwhere = "1";
                            else
                                strwhere = "0";
                        }
                        else if (objInfo[i].FieldType.Trim().ToLower() == "datetime")
                        {
                            strwhere = tempRow[objInfo[i].FieldName, DataRowVersion.Current].ToString();
                            if (strwhere.Trim() == string.Empty)
                                strwhere = "NULL";

                        }
                        else if (objInfo[i].FieldType.Trim().ToLower() != "image" && objInfo[i].FieldType.Trim().ToLower() != "text" && objInfo[i].FieldType.Trim().ToLower() != "ntext")
                        {
                            strwhere = tempRow[objInfo[i].FieldName, DataRowVersion.Current].ToString().Trim();
                        }

                        if (!((objInfo[i].FieldType.Trim().ToLower() == "datetime" && objInfo[i].DefaultValue.Trim().ToLower() == "null") && strwhere.Trim() == ""))
                        {
                            // image, text and ntext columns get a placeholder named after the
                            // column, such as @Photo for a column Photo. They are queued in
                            // ByteDataField for typed parameters later.
                            if (objInfo[i].FieldType.Trim().ToLower() == "image" || objInfo[i].FieldType.Trim().ToLower() == "text" || objInfo[i].FieldType.Trim().ToLower() == "ntext")
                            {
                                if (strFields.Trim() == "")
                                    strFields = objInfo[i].FieldName;
                                else
                                    strFields = strFields + "," + objInfo[i].FieldName;

                                if (strValues.Trim() == "")
                                    strValues = "@" + objInfo[i].FieldName;
                                else
                                    strValues = strValues + ",@" + objInfo[i].FieldName;

                                ByteDataField.Add(objInfo[i].FieldName);
                            }
                            else
                            {
                                if (strFields.Trim() == "")
                                    strFields = objInfo[i].FieldName;
                                else
                                    strFields = strFields + "," + objInfo[i].FieldName;

                                string strParam;
                                // A NULL datetime is written as the SQL keyword rather than a
                                // parameter. Every other value becomes an @__pN parameter holding
                                // its text.
                                if (objInfo[i].FieldType.ToLower() == "datetime" && strwhere.Trim() == "NULL")
                                    strParam = "NULL";
                                else
                                    strParam = AddValueParam(valueParms, objInfo[i].FieldType, strwhere);

                                if (strValues.Trim() == "")
                                    strValues = strParam;
                                else
                                    strValues = strValues + "," + strParam;
                            }
                        }
                    }
                }
                // Worked example: columns Code (varchar), Photo (image) and Note (nvarchar) in
                // table T give Insert Into T (Code,Photo,Note ) Values (@__p0,@Photo,@__p1).
                strSql = strSql + " (" + strFields + " ) Values (" + strValues + ")";

                // The insert runs only when at least one image, text or ntext column was included.
                // A row without one is not written here, and "0" is still returned.
                if (strSql.Trim() != "" && ByteDataField.Count > 0)
                {
                    string fildName = "";
                    string fildType = "";
                    IDbDataParameter[] parms = new IDbDataParameter[ByteDataField.Count];
                    for (int i = 0; i < ByteDataField.Count; i++)
                    {
                        fildName = "@" + ByteDataField[i].ToString().Trim();
                        fildType = objInfo.GetFieldType(ByteDataField[i].ToString().Trim());

                        // image maps to DbType.Binary, and text or ntext to DbType.String. The
                        // value is the row's stored current value, not its text form.
                        parms[i] = new SqlParameter();
                        if (fildType.Trim().ToLower() == "image")
                        {
                            parms[i].ParameterName = fildName;
                            parms[i].DbType = DbType.Binary;
                        }
                        else if (fildType.Trim().ToLower() == "text" || fildType.Trim().ToLower() == "ntext")
                        {
                            parms[i].ParameterName = fildName;
                            parms[i].DbType = DbType.String;
                        }

                        parms[i].Value = tempRow[ByteDataField[i].ToString().Trim()];
                    }

                    // The column-named parameters follow the @__pN ones in one array; their
                    // different names keep them apart.
                    valueParms.AddRange(parms);
                    DataAccess.TranExecuteNonQuery(trn, strSql, valueParms.ToArray());
                }

                return "0";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        /// <summary>
        /// 更新时的操作
        /// </summary>
        private static string UpdateByteData(IDbTransaction trn, DescribeInfo objInfo, DataRow tempRow)
        {
            // Builds one UPDATE that sets only changed columns and finds the row by its key
            // columns. Only described columns present in tempRow's table count, matched
            // case-insensitively by FieldIsExist.
            try
            {
                IList<string> ByteDataField = new List<string>();

                string strSql = "Update " + objInfo.TableName + " Set ";
                string strSet = "", strWhere = "", strOldValue = "", strNewvalue = "";
                List<IDbDataParameter> valueParms = new List<IDbDataParameter>();

                for (int i = 0; i < objInfo.Count; i++)
                {
                    // Reset on each pass, so an image, text or ntext column, which computes no
                    // text values, does not inherit the previous column's strings.
                    strOldValue = ""; strNewvalue = "";

                    if (FieldIsExist(tempRow.Table, objInfo[i].FieldName))
                    {
                        // Both the Original and Current versions are read, which needs a Modified
                        // row; SaveByteData calls this only for such rows.
                        if (objInfo[i].FieldType.Trim().ToLower() == "bit")
                        {
                            if (tempRow[objInfo[i].FieldName, DataRowVersion.Original].ToString().ToLower() == "true")
                                strOldValue = "1";
                            else
                                strOldValue = "0";

                            if (tempRow[objInfo[i].FieldName, DataRowVersion.Current].ToString().ToLower() == "true")
                                strNewvalue = "1";
                            else
                                strNewvalue = "0";
                        }
                        else if (objInfo[i].FieldType.Trim().ToLower() == "datetime")
                        {
                            strOldValue = tempRow[objInfo[i].FieldName, DataRowVersion.Original].ToString();
                            strNewvalue = tempRow[objInfo[i].FieldName, DataRowVersion.Current].ToString();

                            if (strNewvalue.Trim() == string.Empty)
                                strNewvalue = "NULL";

                            if (strOldValue.Trim() == string.Empty)
                                strOldValue = "NULL";
                        }
                        else if (objInfo[i].FieldType.Trim().ToLower() != "image" && objInfo[i].FieldType.Trim().ToLower() != "text" && objInfo[i].FieldType.Trim().ToLower() != "ntext")
                        {
                            strOldValue = tempRow[objInfo[i].FieldName, DataRowVersion.Original].ToString().Trim();
                            strNewvalue = tempRow[objInfo[i].FieldName, DataRowVersion.Current].ToString().Trim();
                        }
                        if (objInfo[i].FieldType.Trim().ToLower() == "image" || objInfo[i].FieldType.Trim().ToLower() == "text" || objInfo[i].FieldType.Trim().ToLower() == "ntext")
                        {
                            if (tempRow[objInfo[i].FieldName, DataRowVersion.Original] != tempRow[objInfo[i].FieldName, DataRowVersion.Current])
                            {
                                if (strSet.Trim() == "")
                                    strSet = objInfo[i].FieldName + " = @" + objInfo[i].FieldName;
                                else
                                    strSet = strSet + "," + objInfo[i].FieldName + " = @" + objInfo[i].FieldName;

                                ByteDataField.Add(objInfo[i].FieldName);
                            }
                        }
                        else
                        {
                            // An ordinary column enters SET only if its trimmed text changed and
                            // it is not flagged A, B, C, V, 4, 6 or 8. Key flags are not in that
                            // list, so a changed key is updated too.
                            if (strOldValue.Trim() != strNewvalue.Trim() &&
                                objInfo[i].OtherKeyFlag.Trim().ToUpper() != "A" &&
                                objInfo[i].OtherKeyFlag.Trim().ToUpper() != "B" &&
                                objInfo[i].OtherKeyFlag.Trim().ToUpper() != "C" &&
                                objInfo[i].OtherKeyFlag.Trim().ToUpper() != "V" &&
                                objInfo[i].OtherKeyFlag.Trim() != "4" &&
                                objInfo[i].OtherKeyFlag.Trim() != "6" &&
                                objInfo[i].OtherKeyFlag.Trim() != "8")
                            {
                                string strSetValue;
                                if (objInfo[i].FieldType.ToLower() == "datetime" && strNewvalue.Trim() == "NULL")
                                    strSetValue = "NULL";
                                else
                                    strSetValue = AddValueParam(valueParms, objInfo[i].FieldType, strNewvalue);

                                if (strSet.Trim() == "")
                                    strSet = objInfo[i].FieldName + " = " + strSetValue;
                                else
                                    strSet = strSet + "," + objInfo[i].FieldName + " = " + strSetValue;
                            }
                        }
                        // Columns flagged 1, 2, 9 or k form the WHERE clause. They use the
                        // original value whenever it differs from the current one, so the
                        // statement still matches the stored row. Example: key Code changed from
                        // A01 to A02 gives Update T Set Code = @__p0 Where Code = @__p1, with
                        // @__p0 = A02 and @__p1 = A01.
                        if (objInfo[i].OtherKeyFlag.Trim() == "1" || objInfo[i].OtherKeyFlag.Trim() == "2" || objInfo[i].OtherKeyFlag.Trim() == "9" || objInfo[i].OtherKeyFlag.ToLower().Trim() == "k")
                        {
                            string strWheValue = "";

                            if (strOldValue.Trim() != strNewvalue.Trim())
                                strWheValue = strOldValue;
                            else
                                strWheValue = strNewvalue;

                            if (objInfo[i].FieldType.ToLower() == "datetime" && strWheValue.Trim() == "NULL")
                                strWheValue = "NULL";
                            else
                                strWheValue = AddValueParam(valueParms, objInfo[i].FieldType, strWheValue);

                            if (strWhere.Trim() != "")
                                strWhere = strWhere + " and " + objInfo[i].FieldName + " = " + strWheValue;
                            else
                                strWhere = " Where " + objInfo[i].FieldName + " = " + strWheValue;
                        }
                    }
                }

                // When no column changed, nothing runs and "0" is still returned.
                if (strSet.Trim() != "")
                {
                    string fildName = "";
                    string fildType = "";
                    IDbDataParameter[] parms = new IDbDataParameter[ByteDataField.Count];
                    for (int i = 0; i < ByteDataField.Count; i++)
                    {
                        fildType = objInfo.GetFieldType(ByteDataField[i].ToString().Trim());
                        fildName = "@" + ByteDataField[i].ToString().Trim();

                        parms[i] = new SqlParameter();
                        if (fildType.Trim().ToLower() == "image")
                        {
                            parms[i].ParameterName = fildName;
                            parms[i].DbType = DbType.Binary;
                        }
                        else if (fildType.Trim().ToLower() == "text" || fildType.Trim().ToLower() == "ntext")
                        {
                            parms[i].ParameterName = fildName;
                            parms[i].DbType = DbType.String;
                        }
                        parms[i].Value = tempRow[ByteDataField[i].ToString().Trim()];
                    }

                    valueParms.AddRange(parms);
                    DataAccess.TranExecuteNonQuery(trn, strSql + strSet + strWhere, valueParms.ToArray());
                }

                return "0";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        /// <summary>
        /// 删除时的操作
        /// </summary>
        private static string DeleteByteData(IDbTransaction trn, DescribeInfo objInfo, DataRow tempRow)
        {
            // Builds a DELETE located by the original values of columns flagged 1, 2, 9 or k. If
            // there is no such column, nothing runs and "0" is returned.
            try
            {


                IList<string> ByteDataField = new List<string>();

                string strSql = "Delete From " + objInfo.TableName;
                string strWhere = "";
                List<IDbDataParameter> valueParms = new List<IDbDataParameter>();

                for (int i = 0; i < objInfo.Count; i++)
                {
                    if (FieldIsExist(tempRow.Table, objInfo[i].FieldName))
                    {
                        if (objInfo[i].OtherKeyFlag.Trim() == "1" || objInfo[i].OtherKeyFlag.Trim() == "2" || objInfo[i].OtherKeyFlag.Trim() == "9" || objInfo[i].OtherKeyFlag.ToLower().Trim() == "k")
                        {
                            string strValue = "";
                            strValue = tempRow[objInfo[i].FieldName, DataRowVersion.Original].ToString();

                            if (objInfo[i].FieldType.ToLower() == "datetime" && strValue.Trim() == "NULL")
                                strValue = "NULL";
                            else
                                strValue = AddValueParam(valueParms, objInfo[i].FieldType, strValue);

                            if (strWhere.Trim() != "")
                                strWhere = strWhere + " and " + objInfo[i].FieldName + " = " + strValue;
                            else
                                strWhere = " Where " + objInfo[i].FieldName + " = " + strValue;
                        }
                    }
                }

                if (strWhere.Trim() != "")
                    DataAccess.TranExecuteNonQuery(trn, strSql + strWhere, valueParms.ToArray());

                return "0";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        //将单引号替换为两个单引号
        private static string ReplaceStr(string strvalue)
        {
            // Example: a'b becomes a''b. A null, or a string without quotes, is returned as it
            // came in.
            if (strvalue != null && strvalue.IndexOf("'") >= 0)
                return strvalue.Replace("'", "''");
            else
                return strvalue;
        }
        //为字段值添加参数，返回参数名
        private static string AddValueParam(IList<IDbDataParameter> parms, string fieldType, string value)
        {
            // Names follow the list size, so successive calls on one list give @__p0, @__p1 and so
            // on, each unique within that statement.
            IDbDataParameter parm = new SqlParameter();
            parm.ParameterName = "@__p" + parms.Count.ToString();
            string type = fieldType.Trim().ToLower();
            // Types containing char but not starting with n, such as char and varchar, are sent as
            // AnsiString. nchar, nvarchar and every other type, such as int or datetime, are sent
            // as String, so all these values reach the server as text.
            if (type.IndexOf("char") >= 0 && !type.StartsWith("n"))
                parm.DbType = DbType.AnsiString;
            else
                parm.DbType = DbType.String;
            parm.Value = value;
            parms.Add(parm);
            return parm.ParameterName;
        }
        //判断表中是否含有该列
        private static bool FieldIsExist(DataTable sourceTable, string fieldname)
        {
            // Linear scan comparing trimmed names without regard to case.
            for (int i = 0; i < sourceTable.Columns.Count; i++)
            {
                if (sourceTable.Columns[i].ColumnName.Trim().ToUpper() == fieldname.Trim().ToUpper())
                    return true;
            }
            return false;
        }

       
        /// <summary>
        /// One DescribeInfo shared by every SaveByteData call. InitDescribeInfo reloads it per
        /// source table, and the row builders receive it as an argument.
        /// </summary>
        private static DescribeInfo objInfo = new DescribeInfo();
        #endregion
    }


}
