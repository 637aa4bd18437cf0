/*
 * Authenticates users and reads their companies, identity details and module rights. Login without
 * a company loads the user row, checks the password and enabled flag in CheckUser, then lists the
 * companies the user holds roles in. Login with a company instead runs a company-restricted role
 * query and then reads user and personnel names. Passwords are compared both as given and in the
 * form returned by Utility.EncryptAndUnEncrypt.EncodeStr, so a stored value in either form
 * matches. GetModuleRight2 reduces the rights returned by a stored procedure to two
 * comma-separated module lists.
 */
using DBACCESS;
using LgcsFAI.Model;
using System.Data;

namespace LgcsFAI
{
    /// <summary>
    /// 用户基类
    /// </summary>
    public class LgcUser : LgcBase
    {
        /// <summary>
        /// 只验证用户名密码，读取管理的公司
        /// </summary>
        /// <param name="UserCode">用户编号</param>
        /// <param name="UserPassword">密码</param>
        /// <returns></returns>
        public static TableModel LoginNoCompanyID(string UserCode, string UserPassword)
        {

            // Both values are checked before any query runs, and the empty-input message differs
            // from the credential messages below.
            if (isNull(UserCode) || isNull(UserPassword))
            {
                return new TableModel { IsOK = false, Msg = "用户名和密码不能为空" };
            }
            // CheckUser gives distinct messages for an unknown user, a wrong password and a
            // disabled user, and its TableModel is reused as the result.
            TableModel re = CheckUser(GetUser(UserCode), UserPassword);
            if (!re.IsOK)
            {
                return re;
            }
            // Companies come from active companies linked through Sys_User_Role. A valid user with
            // no such company gets the same message as bad credentials.
            re.table = GetAccountCompany(0, UserCode, UserPassword);
            if (isNull(re.table))
            {
                re.IsOK = false;
                re.Msg = "用户名或密码错误";
                return re;
            }
            return re;
        }

        /// <summary>
        /// 登录，并拿到基本信息{用户ID,用户名，人员IDx}
        /// </summary>
        /// <param name="UserCode"></param>
        /// <param name="UserPassword"></param>
        /// <param name="CompanyID">公司ID</param>
        /// <returns></returns>
        public static BaseModel LoginWithCompanyID(string UserCode, string UserPassword, string CompanyID)
        {
            BaseModel re = new BaseModel();
            // All three values are required before the company-specific check runs.
            if (isNull(UserCode) || isNull(UserPassword) || isNull(CompanyID))
            {
                re.IsOK = false;
                re.Msg = "用户名,密码和公司为必填项";
                return re;
            }

            // The private overload, called with loginMethod 0, matches UserCode and password and
            // requires a role in the given active company. Its result replaces re, so its failure
            // Msg carries through.
            re = LoginWithCompanyID(0, UserCode, UserPassword, CompanyID);
            if (re.IsOK)
            {
                // The LEFT JOIN keeps the user row when no personnel record matches, leaving the
                // personnel columns empty.
                string sql = "SELECT a.PersonnelID, b.PersonnelName, a.UserID, a.UserName FROM Sys_User a"
                    + " LEFT JOIN Bas_Personnel b ON a.CompanyID=b.CompanyID AND a.PersonnelID=b.PersonnelID"
                    + " WHERE  a.UserCode=@UserCode and a.CompanyID=@CompanyID ";
                IDbDataParameter[] _dbParameters = 
                {
                    DataAccess.CreateInParam("@UserCode", DbType.String,0,UserCode),
                    DataAccess.CreateInParam("@CompanyID", DbType.String,0,CompanyID),
                };
                DataSet ds = DataAccess.ExecDataSetQuery(ConnString, sql, _dbParameters);

                if (!isNull(ds))
                {
                    //人员
                    DataTable dt = ds.Tables[0];
                    // MsgList receives UserID, UserName, PersonnelID and PersonnelName, in that
                    // order, from the first row, so callers read them by position.
                    re.MsgList.Add(dt.Rows[0]["UserID"] + "");
                    re.MsgList.Add(dt.Rows[0]["UserName"] + "");
                    re.MsgList.Add(dt.Rows[0]["PersonnelID"] + "");
                    re.MsgList.Add(dt.Rows[0]["PersonnelName"] + "");
                }
            }
            return re;
        }






        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="loginMethod">0：用户；1：域账号</param>
        /// <param name="userCode">域账号/登录用户名</param>
        /// <param name="userPwd">登录密码</param>
        /// <param name="companyID">公司ID</param>
        /// <returns>
        /// 成功：IsOK=true;      
        /// 失败：IsOK=false，Msg存放错误信息
        /// </returns>
        private static BaseModel LoginWithCompanyID
            (int loginMethod, string userCode, string userPwd, string companyID)
        {
            BaseModel re = new BaseModel();
            // userPwd2 holds the EncodeStr form, so the first branch matches whether Sys_User
            // stores the password as typed or encoded.
            string userPwd2 = Utility.EncryptAndUnEncrypt.EncodeStr(userPwd);
            IDbDataParameter[] dbParameters = null;
            string sqlSelect = string.Empty;
            // loginMethod 0 checks both code and password. Any other value matches ADAccount only
            // and binds no password.
            if (loginMethod == 0)
            {
                sqlSelect = " Select Distinct a.CompanyID,a.CompanyCode,a.CompanyName,a.ParentID,a.FullParentID,c.AllowUsed ";
                sqlSelect += " From Bas_Company a ";
                sqlSelect += " Inner Join Sys_User_Role b On a.CompanyID=b.CompanyID ";
                sqlSelect += " Inner Join Sys_User c On b.UserID=c.UserID ";
                sqlSelect += " Where c.UserCode=@userCode And c.UserPassword=@userPwd And a.AllowUsed=1 And a.CompanyID=@companyID";
                // The two halves of the UNION ALL differ only in which password parameter they
                // compare.
                sqlSelect += " Union All ";
                sqlSelect += " Select Distinct a.CompanyID,a.CompanyCode,a.CompanyName,a.ParentID,a.FullParentID,c.AllowUsed ";
                sqlSelect += " From Bas_Company a ";
                sqlSelect += " Inner Join Sys_User_Role b On a.CompanyID=b.CompanyID ";
                sqlSelect += " Inner Join Sys_User c On b.UserID=c.UserID ";
                sqlSelect += " Where c.UserCode=@userCode And c.UserPassword=@userPwd2 And a.AllowUsed=1 And a.CompanyID=@companyID";
                dbParameters = new IDbDataParameter[4];
                dbParameters[0] = DataAccess.CreateInParam("@userCode", DbType.String, 0, userCode);
                dbParameters[1] = DataAccess.CreateInParam("@userPwd", DbType.String, 0, userPwd);
                dbParameters[2] = DataAccess.CreateInParam("@userPwd2", DbType.String, 0, userPwd2);
                dbParameters[3] = DataAccess.CreateInParam("@companyID", DbType.String, 0, companyID);

            }
            else
            {
                sqlSelect = " Select Distinct a.CompanyID,a.CompanyCode,a.CompanyName,a.ParentID,a.FullParentID,c.AllowUsed ";
                sqlSelect += " From Bas_Company a ";
                sqlSelect += " Inner Join Sys_User_Role b On a.CompanyID=b.CompanyID ";
                sqlSelect += " Inner Join Sys_User c On b.UserID=c.UserID ";
                sqlSelect += " Where c.ADAccount=@userCode And a.AllowUsed=1 And a.CompanyID=@companyID";
                dbParameters = new IDbDataParameter[2];
                dbParameters[0] = DataAccess.CreateInParam("@userCode", DbType.String, 0, userCode);
                dbParameters[1] = DataAccess.CreateInParam("@companyID", DbType.String, 0, companyID);

            }

            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, sqlSelect, dbParameters);
            // Success needs at least one row; the rows themselves are discarded.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                re.IsOK = true;
                return re;
            }
            else
            {
                re.IsOK = false;
                re.Msg = "登录失败";
                return re;
            }
        }

        /// <summary>
        /// 获取用户管理的公司
        /// </summary>
        /// <param name="loginMethod"></param>
        /// <param name="userCode"></param>
        /// <param name="userPwd"></param>
        /// <returns></returns>
        private static DataTable GetAccountCompany(int loginMethod, string userCode, string userPwd)
        {
            // Uses the same two-form password match as the private LoginWithCompanyID but without
            // a company filter, so every active company where the user holds a role is returned.
            string userPwd2 = Utility.EncryptAndUnEncrypt.EncodeStr(userPwd);
            string sqlSelect = string.Empty;
            IDbDataParameter[] dbParameter = null;
            if (loginMethod == 0)
            {
                sqlSelect = " Select Distinct a.CompanyID,a.CompanyCode,a.CompanyName,a.ParentID,a.FullParentID,c.AllowUsed ";
                sqlSelect += " From Bas_Company a ";
                sqlSelect += " Inner Join Sys_User_Role b On a.CompanyID=b.CompanyID ";
                sqlSelect += " Inner Join Sys_User c On b.UserID=c.UserID ";
                sqlSelect += " Where c.UserCode=@userCode And c.UserPassword=@userPwd And a.AllowUsed=1 ";
                sqlSelect += " Union All ";
                sqlSelect += " Select Distinct a.CompanyID,a.CompanyCode,a.CompanyName,a.ParentID,a.FullParentID,c.AllowUsed ";
                sqlSelect += " From Bas_Company a ";
                sqlSelect += " Inner Join Sys_User_Role b On a.CompanyID=b.CompanyID ";
                sqlSelect += " Inner Join Sys_User c On b.UserID=c.UserID ";
                sqlSelect += " Where c.UserCode=@userCode And c.UserPassword=@userPwd2 And a.AllowUsed=1 ";
                dbParameter = new IDbDataParameter[3];
                dbParameter[0] = DataAccess.CreateInParam("@userCode", DbType.String, 0, userCode);
                dbParameter[1] = DataAccess.CreateInParam("@userPwd", DbType.String, 0, userPwd);
                dbParameter[2] = DataAccess.CreateInParam("@userPwd2", DbType.String, 0, userPwd2);
            }
            else
            {
                sqlSelect = " Select Distinct a.CompanyID,a.CompanyCode,a.CompanyName,a.ParentID,a.FullParentID,c.AllowUsed ";
                sqlSelect += " From Bas_Company a ";
                sqlSelect += " Inner Join Sys_User_Role b On a.CompanyID=b.CompanyID ";
                sqlSelect += " Inner Join Sys_User c On b.UserID=c.UserID ";
                sqlSelect += " Where c.ADAccount=@userCode And a.AllowUsed=1 ";
                dbParameter = new IDbDataParameter[1];
                dbParameter[0] = DataAccess.CreateInParam("@userCode", DbType.String, 0, userCode);
            }

            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, sqlSelect, dbParameter);
            // Returns null when isNull rejects the data set; otherwise returns the first table,
            // with one row per matched company.
            if (isNull(ds))
            {
                return null;
            }
            return ds.Tables[0];
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <param name="UserCode"></param>
        /// <returns></returns>
        private static DataTable GetUser(string UserCode)
        {
            // The table is null when no result set comes back; CheckUser uses only its first row.
            string sql = "Select UserID,UserName,UserPassword,AllowUsed from sys_user where UserCode=@UserCode";
            IDbDataParameter[] dbParameters = new IDbDataParameter[] { DataAccess.CreateInParam("@UserCode", DbType.String, 0, UserCode) };
            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, sql, dbParameters);
            DataTable re = null;
            if (!(ds == null || ds.Tables.Count <= 0))
            {
                re = ds.Tables[0];
            }
            return re;
        }

        /// <summary>
        /// 验证用户信息
        /// </summary>
        /// <param name="requestPassword">密码</param>
        /// <returns></returns>
        private static TableModel CheckUser(DataTable dtUser, string requestPassword)
        {
            TableModel re = new TableModel();
            // Rows[0] is read next, so this relies on isNull rejecting a table without rows.
            if (isNull(dtUser))
            {
                re.IsOK = false;
                re.Msg = "用户名不存在";
                return re;
            }

            DataRow dr = dtUser.Rows[0];
            // The password is checked before AllowUsed, so a disabled user who gives a wrong
            // password is told the password is wrong.
            if (IsPasswordEqual(requestPassword, dr["UserPassword"] + ""))
            {
                // AllowUsed is cast directly to bool, so the column must hold a non-null bit
                // value.
                if ((bool)dr["AllowUsed"])
                {
                    re.IsOK = true;
                }
                else
                {
                    re.IsOK = false;
                    re.Msg = "本用户已停止使用";
                }
            }
            else
            {
                re.IsOK = false;
                re.Msg = "密码错误";
            }
            return re;
        }

        /// <summary>
        /// 验证密码是否相同
        /// </summary>
        /// <param name="password1">密码1</param>
        /// <param name="password2">密码2</param>
        /// <returns></returns>
        private static bool IsPasswordEqual(string password1, string password2)
        {
            // Argument order matters: only password1, the submitted value, is encoded, and it is
            // compared with password2 as stored. For example, a stored value equal to EncodeStr of
            // the input matches on the second test.
            if (password1 == password2)
            {
                return true;
            }
            if (Utility.EncryptAndUnEncrypt.EncodeStr(password1) == password2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 用户信息
        /// </summary>
        /// <param name="UserID"></param>
        /// <returns></returns>
        public static DataTable GetPersonnelInfo(string UserID)
        {
            string sql = "Select PersonnelID From Sys_User where UserID=@UserID ";
            IDbDataParameter[] dbParameters = new IDbDataParameter[] { DataAccess.CreateInParam("@UserID", DbType.String, 0, UserID) };
            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, sql, dbParameters);
            DataTable re = null;
            // Returns the first result table, which may be empty, or null when the query yields no
            // table.
            if (!(ds == null || ds.Tables.Count <= 0))
            {
                re = ds.Tables[0];
            }
            return re;
        }


        /// <summary>
        /// 获取权限
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="UserID"></param>
        /// <returns></returns>
        private static DataTable GetModuleRight(string CompanyID, string UserID)
        {

            // The rights lookup is fixed to these two module codes, sent as one comma-separated
            // string to spWMS_GetModuleRight.
            string ModuleCode = "CardCheckScheme,CardCheck";

            IDbDataParameter[] dbParameters = 
            {
                DataAccess.CreateInParam("@CompanyID", DbType.String, 0, CompanyID),
                DataAccess.CreateInParam("@UserID", DbType.String, 0, UserID),
                DataAccess.CreateInParam("@ModuleCode", DbType.String, 0, ModuleCode),
            };

            DataSet ds = DataAccess.RunProc(ConnString, dbParameters, "spWMS_GetModuleRight");
            DataTable re = null;
            if (!(ds == null || ds.Tables.Count <= 0))
            {
                re = ds.Tables[0];
            }
            return re;
        }
        /// <summary>
        /// 获取权限，return M,M
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="UserID"></param>
        /// <returns></returns>
        public static BaseModel GetModuleRight2(string CompanyID, string UserID)
        {
            BaseModel re = new BaseModel();
            DataTable dt = GetModuleRight(CompanyID, UserID);
            // Rows with FuncItemID 'Browse' form the first list and rows with 'Insert' form the
            // second. For example, rows (CardCheckScheme, Browse), (CardCheck, Browse) and
            // (CardCheck, Insert) make MsgList "CardCheckScheme,CardCheck" then "CardCheck".
            DataRow[] rows = dt.Select("FuncItemID = 'Browse'");
            string rowsStr = "";
            foreach (var row in rows)
            {
                rowsStr += row["ModuleCode"] + ",";
            }
            DataRow[] rows1 = dt.Select("FuncItemID = 'Insert'");
            string rows1Str = "";
            foreach (var row in rows1)
            {
                rows1Str += row["ModuleCode"] + ",";
            }

            // Trimming removes the trailing comma. With no matching rows a list stays an empty
            // string, so MsgList ends up with exactly two entries.
            rowsStr = rowsStr.Trim(new char[] { ',' });
            rows1Str = rows1Str.Trim(new char[] { ',' });
            re.MsgList.Add(rowsStr);
            re.MsgList.Add(rows1Str);

            return re;
        }
    }
}
