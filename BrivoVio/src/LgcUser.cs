/*
 * Authenticates users against the Sys_User, Sys_User_Role and Bas_Company tables and returns a
 * LoginInfo with an outcome, a message and related data. Without a company, LoginNoCompanyID loads
 * the user by code through GetUser and checks the password and enabled flag in memory through
 * CheckUser and IsPasswordEqual. It then lists the user's enabled companies through GetCompanyList
 * and GetAccountCompany. With a company, the eight-argument LoginWithCompanyID runs the
 * four-argument overload's single-company query and on success looks up the user's personnel
 * record. A password matches if it is stored either verbatim or as its EncodeStr output, and this
 * rule holds in memory and in SQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBACCESS;
using System.Data;
using BrivoVio.Model;

namespace BrivoVio
{
    /// <summary>
    /// 登录处理类<br />
    /// </summary>

    public class LgcUser : LgcBase
    {
        /// <summary>
        /// 用户名密码登录[general],不输入公司ID
        /// </summary>
        /// <param name="UserCode"></param>
        /// <param name="UserPassword"></param>
        /// <returns></returns>
        public static LoginInfo LoginNoCompanyID(string UserCode, string UserPassword)
        {
            // On success only User and ListCompany are assigned here; IsOK is written only on the
            // failure paths.
            LoginInfo ret = new LoginInfo();

            // Both credentials must pass isNull before any database call; otherwise the method
            // returns at once with the empty-credentials message.
            if (isNull(UserCode) || isNull(UserPassword))
            {
                ret.IsOK = false;
                ret.Msg = "用户名和密码不能为空";
                return ret;
            }
            // CheckUser replaces a null user with a new Sys_User whose IsLogin is false, so
            // ret.User is non-null after this call.
            ret.User = CheckUser(GetUser(UserCode), UserPassword);
            // If either flag fails, the login stops and the message CheckUser stored on the user
            // is copied to the result.
            if (ret.User.AllowUsed == false || ret.User.IsLogin == false)
            {
                ret.IsOK = false;
                ret.Msg = ret.User.Msg;
                return ret;
            }
            // The password is checked a second time here, in SQL, while collecting every enabled
            // company where the user holds a role; GetCompanyList returns null when that set is
            // empty.
            ret.ListCompany = GetCompanyList(UserCode, UserPassword);
            if (ret.ListCompany == null)
            {
                ret.IsOK = false;
                ret.Msg = "用户名或密码错误";
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// 用户名密码、公司ID登录
        /// </summary>
        /// <param name="UserCode"></param>
        /// <param name="UserPassword"></param>
        /// <param name="CompanyID"></param>
        /// <returns></returns>
        public static LoginInfo LoginWithCompanyID(string UserCode, string UserPassword, string APIKey, string CompanyID, string IMEI, string ServiceIP, string ClientType, string ClientVersion)
        {
            LoginInfo ret = new LoginInfo();

            if (isNull(UserCode) || isNull(UserPassword) || isNull(CompanyID))
            {
                ret.IsOK = false;
                ret.Msg = "用户名,密码和公司为必填项";
                return ret;
            }
            // The four-argument overload with loginMethod 0 replaces ret wholesale, so its IsOK
            // and Msg become this method's result.
            ret = LoginWithCompanyID(0, UserCode, UserPassword, CompanyID);
            if (ret.IsOK == true)
            {
                // Runs only after the credential check succeeded; the left join keeps the user row
                // even without a matching Bas_Personnel record, in which case PersonnelName is
                // DBNull and ToString yields an empty string.
                string sql = "SELECT a.personnelid, b.PersonnelName, a.UserID FROM Sys_User a "
                    + "LEFT JOIN Bas_Personnel b ON a.CompanyID=b.CompanyID "
                    + "                            AND a.PersonnelID=b.PersonnelID "
                    + "WHERE  a.UserCode=@UserCode and a.CompanyID=@CompanyID ";
                IDbDataParameter[] parameters =
				{
					DataAccess.CreateInParam("@UserCode",DbType.String ,0, UserCode),
					DataAccess.CreateInParam("@CompanyID",DbType.String ,0, CompanyID)
				};

                DataSet ds = DataAccess.ExecDataSetQuery(ConnString, sql, parameters);
                DataTable dt = null;
                if (ds != null && ds.Tables.Count > 0)
                {
                    dt = ds.Tables[0];
                }
                if (!isNull(dt))
                {
                    // Only the first row is read, and columns are taken by position in SELECT
                    // order: personnel ID, personnel name, user ID.
                    ret.PersonnelID = dt.Rows[0][0].ToString();
                    ret.PersonnelName = dt.Rows[0][1].ToString();
                    // ret.User is replaced by a new Sys_User holding only UserID, so no password
                    // or other Sys_User column reaches the caller.
                    ret.User = new Sys_User();
                    ret.User.UserID = dt.Rows[0][2].ToString();
                }
            }
            return ret;
        }

        /// <summary>
        /// 用户名密码、公司ID登录
        /// </summary>
        /// <param name="UserCode"></param>
        /// <param name="UserPassword"></param>
        /// <param name="CompanyID"></param>
        /// <returns></returns>
        public static LoginInfo LoginWithCompanyID(int loginMethod, string userCode, string userPwd, string companyID)
        {
            LoginInfo ret = new LoginInfo();
            // Both the raw password and its EncodeStr form are sent as parameters, so a stored
            // password matches whether it was saved verbatim or encoded, as in IsPasswordEqual.
            string userPwd2 = Utility.EncryptAndUnEncrypt.EncodeStr(userPwd);
            IDbDataParameter[] parameter = null;
            string sql = string.Empty;
            // loginMethod 0 means code-and-password login; any other value matches the ADAccount
            // column against userCode and puts no password in the query.
            if (loginMethod == 0)
            {
                sql = " Select Distinct a.CompanyID,a.CompanyCode,a.CompanyName,a.ParentID,a.FullParentID,c.AllowUsed ";
                sql += " From Bas_Company a ";
                sql += " Inner Join Sys_User_Role b On a.CompanyID=b.CompanyID ";
                sql += " Inner Join Sys_User c On b.UserID=c.UserID ";
                sql += " Where c.UserCode=@userCode And c.UserPassword=@userPwd And a.AllowUsed=1 And a.CompanyID=@companyID";
                // Union All keeps both branches, and Distinct only removes duplicates within a
                // branch, such as a user holding two roles in one company; if the raw and encoded
                // passwords were equal, the company would appear once from each branch.
                sql += " Union All ";
                sql += " Select Distinct a.CompanyID,a.CompanyCode,a.CompanyName,a.ParentID,a.FullParentID,c.AllowUsed ";
                sql += " From Bas_Company a ";
                sql += " Inner Join Sys_User_Role b On a.CompanyID=b.CompanyID ";
                sql += " Inner Join Sys_User c On b.UserID=c.UserID ";
                sql += " Where c.UserCode=@userCode And c.UserPassword=@userPwd2 And a.AllowUsed=1 And a.CompanyID=@companyID";
                parameter = new IDbDataParameter[]
                {
                    DataAccess.CreateInParam("@userCode",DbType.String ,0, userCode),
                    DataAccess.CreateInParam("@userPwd",DbType.String ,0, userPwd),
                    DataAccess.CreateInParam("@userPwd2",DbType.String ,0, userPwd2),
                    DataAccess.CreateInParam("@companyID",DbType.String ,0, companyID)
                };
            }
            else
            {
                sql = " Select Distinct a.CompanyID,a.CompanyCode,a.CompanyName,a.ParentID,a.FullParentID,c.AllowUsed ";
                sql += " From Bas_Company a ";
                sql += " Inner Join Sys_User_Role b On a.CompanyID=b.CompanyID ";
                sql += " Inner Join Sys_User c On b.UserID=c.UserID ";
                sql += " Where c.ADAccount=@userCode And a.AllowUsed=1 And a.CompanyID=@companyID";
                parameter = new IDbDataParameter[]
                {
                    DataAccess.CreateInParam("@userCode",DbType.String ,0, userCode),
                    DataAccess.CreateInParam("@companyID",DbType.String ,0, companyID)
                };
            }
            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, sql, parameter);
            // Success depends only on at least one row coming back. The selected c.AllowUsed is
            // not inspected, so only the company's AllowUsed=1 filter applies, and no company data
            // is copied into the result.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                ret.IsOK = true;
            }
            else
            {
                ret.IsOK = false;
                ret.Msg = "登录失败";
            }
            return ret;
        }

        /// <summary>
        /// 根据用户名、密码获取用户的公司列表
        /// </summary>
        /// <param name="UserCode"></param>
        /// <param name="UserPassword"></param>
        /// <returns></returns>
        public static List<Company> GetCompanyList(string UserCode, string UserPassword)
        {
            // The list stays null, not empty, when no company matches, which is how
            // LoginNoCompanyID detects a failed login.
            List<Company> listCompany = null;

            DataTable dt = GetAccountCompany(0, UserCode, UserPassword);
            // A null table (no DataSet or no tables) and a zero-row table are treated the same.
            if (dt == null || dt.Rows.Count <= 0)
            {
                return null;
            }
            listCompany = new List<Company>();
            foreach (DataRow dr in dt.Rows)
            {
                Company company = new Company();
                // The direct string casts require these columns to be non-null, because a DBNull
                // value would throw InvalidCastException; ParentID, FullParentID and AllowUsed
                // from the query are not copied.
                company.CompanyID = (string)dr["CompanyID"];
                company.CompanyCode = (string)dr["CompanyCode"];
                company.CompanyName = (string)dr["CompanyName"];
                listCompany.Add(company);
            }
            return listCompany;
        }

        /// <summary>
        /// 根据用户名和密码，获取账户公司列表
        /// </summary>
        /// <param name="userCode"></param>
        /// <param name="userPwd"></param>
        /// <returns></returns>
        public static DataTable GetAccountCompany(int loginMethod, string userCode, string userPwd)
        {
            // Uses the same two-branch scheme as the four-argument LoginWithCompanyID but without
            // a company filter, so it returns every enabled company where the user holds a role.
            string userPwd2 = Utility.EncryptAndUnEncrypt.EncodeStr(userPwd);
            string sql = string.Empty;
            IDbDataParameter[] parameter = null;
            if (loginMethod == 0)
            {
                sql = " Select Distinct a.CompanyID,a.CompanyCode,a.CompanyName,a.ParentID,a.FullParentID,c.AllowUsed ";
                sql += " From Bas_Company a ";
                sql += " Inner Join Sys_User_Role b On a.CompanyID=b.CompanyID ";
                sql += " Inner Join Sys_User c On b.UserID=c.UserID ";
                sql += " Where c.UserCode=@userCode And c.UserPassword=@userPwd And a.AllowUsed=1 ";
                sql += " Union All ";
                sql += " Select Distinct a.CompanyID,a.CompanyCode,a.CompanyName,a.ParentID,a.FullParentID,c.AllowUsed ";
                sql += " From Bas_Company a ";
                sql += " Inner Join Sys_User_Role b On a.CompanyID=b.CompanyID ";
                sql += " Inner Join Sys_User c On b.UserID=c.UserID ";
                sql += " Where c.UserCode=@userCode And c.UserPassword=@userPwd2 And a.AllowUsed=1 ";
                parameter = new IDbDataParameter[]
                {
                    DataAccess.CreateInParam("@userCode",DbType.String ,0, userCode),
                    DataAccess.CreateInParam("@userPwd",DbType.String ,0, userPwd),
                    DataAccess.CreateInParam("@userPwd2",DbType.String ,0, userPwd2)
                };
            }
            else
            {
                sql = " Select Distinct a.CompanyID,a.CompanyCode,a.CompanyName,a.ParentID,a.FullParentID,c.AllowUsed ";
                sql += " From Bas_Company a ";
                sql += " Inner Join Sys_User_Role b On a.CompanyID=b.CompanyID ";
                sql += " Inner Join Sys_User c On b.UserID=c.UserID ";
                sql += " Where c.ADAccount=@userCode And a.AllowUsed=1 ";
                parameter = new IDbDataParameter[]
                {
                    DataAccess.CreateInParam("@userCode",DbType.String ,0, userCode)
                };
            }
            // The first table is returned as-is, possibly with zero rows; the result is null only
            // when the query produced no DataSet or no tables.
            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, sql, parameter);
            DataTable dt = null;
            if (ds != null && ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }

            return dt;
        }

        /// <summary>
        /// 根据用户名返回用户对象
        /// </summary>
        /// <param name="UserCode"></param>
        /// <returns></returns>
        private static Sys_User GetUser(string UserCode)
        {
            // Password and AllowUsed are read here so the check happens in CheckUser rather than
            // in SQL.
            String sql = "Select UserID,UserName,UserPassword,AllowUsed from sys_user where UserCode=@UserCode";
            IDbDataParameter[] parameters =
				{
					DataAccess.CreateInParam("@UserCode",DbType.String ,0, UserCode)
				};

            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, sql, parameters);
            DataTable dt = null;
            if (ds != null && ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            // Returns null when isNull judges the table missing or empty; CheckUser relies on that
            // null to report the not-found message.
            if (isNull(dt))
            {
                return null;
            }
            // If several users share the code, only the first returned row is used.
            DataRow dr = dt.Rows[0];
            Sys_User user = new Sys_User();
            user.UserID = (string)dr["UserID"];
            user.UserName = (string)dr["UserName"];
            user.UserPassword = (string)dr["UserPassword"];
            // The cast requires AllowUsed to come back as a boolean, and any other type throws.
            user.AllowUsed = (bool)dr["AllowUsed"];
            return user;
        }

        /// <summary>
        /// 检查用户信息
        /// </summary>
        /// <param name="user">检查的用户对象</param>
        /// <param name="requestPassword">输入的密码</param>
        /// <returns></returns>
        private static Sys_User CheckUser(Sys_User user, string requestPassword)
        {
            // Always returns a non-null Sys_User with IsLogin set, and sets Msg on each failure
            // path. The checks run in the order existence, password, enabled flag, so a disabled
            // user with a wrong password gets the wrong-password message.
            if (user == null)
            {
                user = new Sys_User();
                user.IsLogin = false;
                user.Msg = "用户名不存在";
            }
            else
            {
                // The typed password goes first and the stored one second; the order matters
                // because IsPasswordEqual encodes only its first argument.
                if (IsPasswordEqual(requestPassword, user.UserPassword))
                {
                    if (user.AllowUsed)
                    {
                        user.IsLogin = true;
                    }
                    else
                    {
                        user.IsLogin = false;
                        user.Msg = "本用户已停止使用";
                    }
                }
                else
                {
                    user.IsLogin = false;
                    user.Msg = "密码错误";
                }
            }
            return user;
        }

        /// <summary>
        /// 判断密码是否相同
        /// </summary>
        /// <param name="password1">密码1</param>
        /// <param name="password2">密码2</param>
        /// <returns></returns>
        private static bool IsPasswordEqual(string password1, string password2)
        {
            //登录页输入密码
            if (password1 == password2)
            {
                // A stored password saved verbatim matches the typed text directly.
                return true;
            }
            //登录页输入密码（加密）
            string newPassword = Utility.EncryptAndUnEncrypt.EncodeStr(password1);
            // Otherwise the typed text is encoded and compared to the stored value; for example,
            // typed "abc" matches when the stored value equals EncodeStr("abc"). Both comparisons
            // are exact and case-sensitive.
            if (newPassword == password2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取员工信息
        /// </summary>
        /// <param name="paramArray"></param>
        /// <returns></returns>
        public static DataTable GetPersonnelInfo(string[] paramArray)
        {
            // When CheckArrStrLength with 1 fails, a plain Exception is thrown rather than null
            // returned; only paramArray[0], the user ID, is used.
            if (CheckArrStrLength(paramArray, 1) == false)
            {
                throw new Exception("参数为空或缺少");
            }

            String sql = "Select PersonnelID From Sys_User where UserID=@UserID ";
            IDbDataParameter[] parameters =
				{
					DataAccess.CreateInParam("@UserID",DbType.String ,0, paramArray[0])
				};

            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, sql, parameters);
            DataTable dt = null;
            if (ds != null && ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            // The table may have zero rows when the user ID is unknown, so callers must check
            // Rows.Count.
            return dt;
        }

        /// <summary>
        /// 将DataTable转换为字符串数组列表(首行为列名)
        /// </summary>
        /// <param name="list">输出列表</param>
        /// <param name="dt">DataTable</param>
        public static void DataTable2StringList(List<string[]> list, DataTable dt)
        {
            // A null table or a null list returns without adding anything; the list is appended
            // to, never cleared, so earlier contents stay ahead of the new header.
            if (dt == null || dt.Columns == null)
            {
                return;
            }
            if (list == null)
            {
                return;
            }
            //set column header
            string[] headList = new string[dt.Columns.Count];
            // colNo indexes headList and each rowData in column order; for example, columns UserID
            // and PersonnelID give the header {"UserID","PersonnelID"} and a two-element array per
            // row.
            int colNo = 0;
            foreach (DataColumn col in dt.Columns)
            {
                headList[colNo] = col.ColumnName;
                colNo++;
            }
            // The header is added even when the table has no rows, so an empty table yields
            // exactly one array.
            list.Add(headList);
            foreach (DataRow dr in dt.Rows)
            {
                string[] rowData = new string[dt.Columns.Count];
                colNo = 0;
                foreach (object obj in dr.ItemArray)
                {
                    // Each cell, DBNull included, is turned into text by FormatDBdata, so that
                    // method decides how empty cells appear.
                    rowData[colNo] = FormatDBdata(obj);
                    colNo++;
                }
                list.Add(rowData);
            }
        }

    }
}
