/*
 * Handles user login against Sys_User, Sys_User_Role and Bas_Company, reporting the outcome in
 * IsOK and Msg. LoginNoCompanyID checks the device id and inputs, loads the user row through
 * GetUser, and validates the password and enabled flag in CheckUser. It then lists, through
 * GetAccountCompany, the enabled companies in which the user holds a role. LoginWithCompanyID
 * first confirms a role in the given company through its private overload, then fills MsgList with
 * user, personnel, shop and stock fields in a fixed order that callers read by position. Stored
 * passwords match either as sent or in their EncryptAndUnEncrypt.EncodeStr form.
 */
using System;
using DBACCESS;
using Utility;
using System.Data;
using FenbeRel.Model;

namespace FenbeRel
{
    /// <summary>
    /// Every member is static, and the only things shared between methods are ConnString and the
    /// helpers inherited from LgcBase.
    /// </summary>
    public class LgcUser : LgcBase
    {
        #region 登录校验

        #region * 不传公司ID * * * * * * * * * * * * * * * * * * * *
        /// <summary>
        /// 用户登录--不传公司ID
        /// </summary>
        /// <param name="UserCode"></param>
        /// <param name="UserPassword"></param>
        /// <param name="IMEI"></param>
        /// <returns></returns>
        public static TableModel LoginNoCompanyID(string UserCode, string UserPassword, string IMEI)
        {

            TableModel model = new TableModel();
            // The device id is checked only for presence, and the failure message echoes whatever
            // was sent.
            if (isNull(IMEI))
            {
                model.IsOK = false;
                model.Msg = "授权验证失败:" + IMEI;//您上报的设备号无权使用此应用程序
                return model;
            }

            if (isNull(UserCode) || isNull(UserPassword))
            {
                model.IsOK = false;
                model.Msg = "用户名和密码不能为空";
                return model;
            }

            // Order matters here: CheckUser returns a new model that replaces the current one, so
            // from this point only its IsOK and Msg count.
            DataTable dtUser = GetUser(UserCode);
            model = CheckUser(dtUser, UserPassword);//校验用户名及密码
            if (!model.IsOK) return model;
            //获取可登录公司
            model.table = GetAccountCompany(0, UserCode, UserPassword);
            // The company list was requested with loginMethod 0, meaning user code and password.
            // When isNull reports that list empty, the caller gets a generic failure even though
            // the password already passed.
            if (isNull(model.table))
            {
                model.IsOK = false;
                model.Msg = "用户名或密码错误";//该用户没有登入公司的角色权限          
                return model;
            }
            return model;
        }

        /// <summary>
        /// 用户登录--不传公司ID
        /// </summary>
        /// <param name="UserCode"></param>
        /// <param name="UserPassword"></param>
        /// <param name="IMEI"></param>
        /// <returns></returns>
        public static TableModel LoginNoCompanyID(string UserCode, string UserPassword, string IMEI, string LicenseKey)
        {
            // LicenseKey is accepted for callers that send it but is not passed on.
            return LoginNoCompanyID(UserCode, UserPassword, IMEI);
        }
        #endregion

        #region * 传公司ID * * * * * * * * * * * * * * * * * * * * *
        /// <summary>
        /// 用户登录-传公司ID
        /// </summary>
        /// <param name="UserCode">账号</param>
        /// <param name="UserPassword">密码</param>
        /// <param name="CompanyID">公司ID</param>
        /// <returns></returns>
        public static BaseModel LoginWithCompanyID(string UserCode, string UserPassword, string CompanyID)
        {
            //session <= 公司信息 
            BaseModel model = new BaseModel();

            // All three values must be present before any query runs.
            if (isNull(UserCode) || isNull(UserPassword) || isNull(CompanyID))
            {
                model.IsOK = false;
                model.Msg = "用户名,密码和公司为必填项";
                return model;
            }

            // The private overload with loginMethod 0 replaces the model, and the profile fields
            // are added only when it reports a role in this company.
            model = LoginWithCompanyID(0, UserCode, UserPassword, CompanyID);
            if (model.IsOK)
            {
                // The LEFT JOINs keep the user row when the personnel record, shop or stock is
                // missing, and leave those columns empty. The shop's stock and the personnel's own
                // stock come back as separate column sets.
                string strSql = @"
SELECT a.UserID, a.UserName, a.PersonnelID, b.PersonnelName, b.ShopID, sh.ShopCode, sh.ShopName, sh.StockID ShopStockID,
       sh.StockCode ShopStockCode, sh.StockName ShopStockName, b.StockID, st.StockCode, st.StockName
FROM   Sys_User a
       LEFT JOIN Bas_Personnel b
         ON a.CompanyID = b.CompanyID
         AND a.PersonnelID = b.PersonnelID
       LEFT JOIN (SELECT a.ShopID, a.ShopCode, a.ShopName, b.StockID, b.StockCode, b.StockName
                  FROM   Bas_Shop a LEFT JOIN Bas_Stock b ON a.StockID = b.StockID) sh
         ON b.ShopID = sh.ShopID
       LEFT JOIN Bas_Stock st ON b.StockID = st.StockID
WHERE  a.UserCode = @UserCode
AND    a.CompanyID = @CompanyID
";
                IDbDataParameter[] parms = {DataAccess.CreateInParam<string>("@UserCode", DbType.String, 0, UserCode), 
                                               DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, CompanyID) };
                DataSet ds = DataAccess.ExecDataSetQuery(ConnString, strSql, parms);
                if (!isNull(ds))
                {
                    // Only row 0 is read. MsgList positions 0 to 9 are user id, user name,
                    // personnel id, personnel name, shop id, shop code, shop name and shop stock
                    // id, code and name; positions 10 to 12 hold the resolved stock.
                    DataTable dt = ds.Tables[0];
                    //填充用户登入的session数据
                    model.MsgList.Add(Convert.ToString(dt.Rows[0]["UserID"]));
                    model.MsgList.Add(Convert.ToString(dt.Rows[0]["UserName"]));
                    model.MsgList.Add(Convert.ToString(dt.Rows[0]["PersonnelID"]));
                    model.MsgList.Add(Convert.ToString(dt.Rows[0]["PersonnelName"]));
                    model.MsgList.Add(Convert.ToString(dt.Rows[0]["ShopID"]));
                    model.MsgList.Add(Convert.ToString(dt.Rows[0]["ShopCode"]));
                    model.MsgList.Add(Convert.ToString(dt.Rows[0]["ShopName"]));
                    model.MsgList.Add(Convert.ToString(dt.Rows[0]["ShopStockID"]));
                    model.MsgList.Add(Convert.ToString(dt.Rows[0]["ShopStockCode"]));
                    model.MsgList.Add(Convert.ToString(dt.Rows[0]["ShopStockName"]));

                    // The lookup starts from the personnel's own stock, which the fallback below
                    // may replace.
                    string stockID = Convert.ToString(dt.Rows[0]["StockID"]);
                    string stockCode = Convert.ToString(dt.Rows[0]["StockCode"]);
                    string stockName = Convert.ToString(dt.Rows[0]["StockName"]);
                    //如果自已或者所在柜都没有仓库，则用所在柜的所在仓库
                    if (dt.Rows[0]["ShopStockID"].ToString().Equals("") && dt.Rows[0]["StockID"].ToString().Equals(""))
                    {
                        // This is reached only when both the shop stock and the own stock are
                        // empty. ShopID is split on semicolons and only the first id is looked up;
                        // for example, "S1;S2" queries S1.
                        string shops = dt.Rows[0]["ShopID"].ToString();
                        string[] arrShopID = shops.Split(';');
                        string sql = @"Select a.StockID, b.stockcode, b.stockname from Bas_shop a
inner join Bas_Stock b on a.stockid = b.stockid
where a.CompanyID = @CompanyID and a.ShopID = @ShopID";
                        IDbDataParameter[] shopParms = {DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, CompanyID), 
                                                           DataAccess.CreateInParam<string>("@ShopID", DbType.String, 0, arrShopID[0]) };
                        DataSet ds1 = DataAccess.ExecDataSetQuery(ConnString, sql, shopParms);
                        // A null or tableless result becomes an empty table, so the row count
                        // check below needs no null test.
                        DataTable dt1 = (ds1 != null && ds1.Tables.Count > 0) ? ds1.Tables[0] : new DataTable();
                        // When the shop has no stock row, the empty strings taken from the
                        // personnel row stay in place.
                        if (dt1.Rows.Count > 0)
                        {
                            stockID = Convert.ToString(dt1.Rows[0]["StockID"]);
                            stockCode = Convert.ToString(dt1.Rows[0]["StockCode"]);
                            stockName = Convert.ToString(dt1.Rows[0]["StockName"]);
                        }
                    }
                    // Within this branch three more entries are always added, so positions 10 to
                    // 12 exist whether or not the fallback ran.
                    model.MsgList.Add(stockID);
                    model.MsgList.Add(stockCode);
                    model.MsgList.Add(stockName);
                }
            }
            return model;
        }
        /// <summary>
        /// 用户登录-传公司ID
        /// </summary>
        /// <param name="loginMethod">登录方式(0：用户名/密码 1:EAP-AD账号密码)</param>
        /// <param name="userCode">账号/AD账号</param>
        /// <param name="userPwd">密码</param>
        /// <param name="companyID">公司</param>
        /// <returns></returns>
        private static BaseModel LoginWithCompanyID(int loginMethod, string userCode, string userPwd, string companyID)
        {
            BaseModel model = new BaseModel();
            // The encoded form of the password is computed up front so the query can match a
            // stored value kept either as typed or encoded.
            string defaultUserPwd = EncryptAndUnEncrypt.EncodeStr(userPwd);

            string sql = string.Empty;
            IDbDataParameter[] parms = null;
            //用户名/密码登录
            if (loginMethod == 0)
            {
                // The two selects joined by Union All differ only in the password parameter: the
                // first compares the password as sent, the second its EncodeStr form. Both also
                // require an enabled company and the given CompanyID.
                sql = " Select Distinct a.CompanyID,a.CompanyCode,a.CompanyName,a.ParentID,a.FullParentID,c.AllowUsed ";
                sql += " From Bas_Company a ";
                sql += " Inner Join Sys_User_Role b On a.CompanyID=b.CompanyID ";
                sql += " Inner Join Sys_User c On b.UserID=c.UserID ";
                sql += " Where c.UserCode=@userCode And c.UserPassword=@userPwd And a.AllowUsed=1 And a.CompanyID=@companyID";
                sql += " Union All ";
                sql += " Select Distinct a.CompanyID,a.CompanyCode,a.CompanyName,a.ParentID,a.FullParentID,c.AllowUsed ";
                sql += " From Bas_Company a ";
                sql += " Inner Join Sys_User_Role b On a.CompanyID=b.CompanyID ";
                sql += " Inner Join Sys_User c On b.UserID=c.UserID ";
                sql += " Where c.UserCode=@userCode And c.UserPassword=@userPwd2 And a.AllowUsed=1 And a.CompanyID=@companyID";

                parms = new IDbDataParameter[]{
                                                 /*0*/ DataAccess.CreateInParam<string>("@userCode", DbType.String, 0, userCode),
                                                 /*1*/ DataAccess.CreateInParam<string>("@userPwd", DbType.String, 0, userPwd),
                                                 /*2*/ DataAccess.CreateInParam<string>("@userPwd2", DbType.String, 0, defaultUserPwd)
                                                 /*3*/ ,DataAccess.CreateInParam<string>("@companyID", DbType.String, 0, companyID)
                                              };
            }
            else//EAP-AD账号密码
            {
                // AD login matches on ADAccount and company only; userPwd plays no part in this
                // query.
                sql = " Select Distinct a.CompanyID,a.CompanyCode,a.CompanyName,a.ParentID,a.FullParentID,c.AllowUsed ";
                sql += " From Bas_Company a ";
                sql += " Inner Join Sys_User_Role b On a.CompanyID=b.CompanyID ";
                sql += " Inner Join Sys_User c On b.UserID=c.UserID ";
                sql += " Where c.ADAccount=@userCode And a.AllowUsed=1 And a.CompanyID=@companyID";

                parms = new IDbDataParameter[]{
                                                 /*0*/ DataAccess.CreateInParam<string>("@userCode", DbType.String, 0, userCode)
                                                 /*1*/ ,DataAccess.CreateInParam<string>("@companyID", DbType.String, 0, companyID)
                                              };
            }
            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, sql, parms);

            // Any returned row counts as success. The model carries only IsOK, with no company
            // data.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                model.IsOK = true;
                return model;
            }
            else
            {
                model.IsOK = false;
                model.Msg = "登录失败";//该用户没有登入公司的角色权限
                return model;
            }
        }
        #endregion
        #endregion

        #region 内部
        //获取可以登录的公司
        //UserPassword1, UserPassword2
        private static DataTable GetAccountCompany(int loginMethod, string userCode, string userPwd)
        {
            // The encoded password lets a stored value match in either form, the same way the
            // private LoginWithCompanyID does.
            string defaultUserPwd = EncryptAndUnEncrypt.EncodeStr(userPwd);
            string sql = string.Empty;
            IDbDataParameter[] parms = null;

            if (loginMethod == 0)
            {
                // This is the same dual-password Union All as in LoginWithCompanyID but without a
                // company filter, so every enabled company in which the user holds a role is
                // listed.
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
                parms = new IDbDataParameter[]{
                                         /*0*/ DataAccess.CreateInParam<string>("@userCode", DbType.String, 0, userCode)
                                         /*1*/ ,DataAccess.CreateInParam<string>("@userPwd", DbType.String, 0, userPwd)
                                         /*2*/ ,DataAccess.CreateInParam<string>("@userPwd2", DbType.String, 0, defaultUserPwd)
                                      };
            }
            else//EAP-AD账号密码
            {
                // With a non-zero loginMethod only the AD account is matched and no password is
                // checked; the only caller here passes 0.
                sql = " Select Distinct a.CompanyID,a.CompanyCode,a.CompanyName,a.ParentID,a.FullParentID,c.AllowUsed ";
                sql += " From Bas_Company a ";
                sql += " Inner Join Sys_User_Role b On a.CompanyID=b.CompanyID ";
                sql += " Inner Join Sys_User c On b.UserID=c.UserID ";
                sql += " Where c.ADAccount=@userCode And a.AllowUsed=1 ";
                parms = new IDbDataParameter[]{  
                                          /*0*/ DataAccess.CreateInParam<string>("@userCode", DbType.String, 0, userCode)
                                      };
            }

            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, sql, parms);
            // The result is null when isNull reports the DataSet empty, otherwise table 0;
            // LoginNoCompanyID tests it again with isNull.
            if (isNull(ds))
            {
                return null;
            }
            else return ds.Tables[0];
        }

        //获取用户表
        private static DataTable GetUser(string UserCode)
        {
            // Password and AllowUsed are selected so CheckUser can test both, and UserCode is
            // bound as a parameter.
            string strSql = "Select UserID,UserName,UserPassword,AllowUsed from sys_user where UserCode=@UserCode";
            IDbDataParameter[] paramDB = new IDbDataParameter[1];
            paramDB[0] = DataAccess.CreateInParam<string>("@UserCode", DbType.String, 0, UserCode);

            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, strSql, paramDB);
            DataTable dtUser = null;
            if (null != ds && ds.Tables.Count > 0)
            {
                dtUser = ds.Tables[0];
            }
            // The result is null when no table came back, but a returned table may still have zero
            // rows.
            return dtUser;
        }

        //校验用户是否有效
        private static TableModel CheckUser(DataTable dtUser, String requestPassword)
        {
            TableModel model = new TableModel();

            if (isNull(dtUser))//不存在
            {
                model.IsOK = false;
                model.Msg = "用户名不存在";
                return model;
            }

            // Only the first row is examined, so if several users shared a UserCode, the first row
            // returned decides.
            DataRow drUser = dtUser.Rows[0];
            // The password is checked before AllowUsed, so a wrong password on a disabled account
            // reports the password error.
            if (IsPasswordEqual(requestPassword, Convert.ToString(drUser["UserPassword"])))//密码正确
            {
                // AllowUsed is read through Convert.ToBoolean, so the column must hold a value
                // convertible to bool.
                if (Convert.ToBoolean(drUser["AllowUsed"]))//已启用
                {
                    model.IsOK = true;
                    return model;
                }
                else
                {
                    model.IsOK = false;
                    model.Msg = "本用户已停止使用";
                    return model;
                }
            }
            else
            {
                model.IsOK = false;
                model.Msg = "密码错误";
                return model;
            }
        }

        //校验密码是否一致
        private static Boolean IsPasswordEqual(String password1, String password2)
        {
            // The stored value matches when it equals the request either directly or after
            // EncodeStr; for example, a stored EncodeStr(p) matches a request of p through the
            // second test.
            if (password1 == password2) { return true; }
            else if (EncryptAndUnEncrypt.EncodeStr(password1) == password2) { return true; }
            else return false;
        }
        #endregion

        #region 登录日志
        /// <summary>
        /// 获取用户对应的人员信息
        /// </summary>
        /// <param name="UserID">用户ID</param>
        /// <returns></returns>
        public static DataTable GetPersonnelInfo(string UserID)
        {
            // Returns table 0 with the PersonnelID column, or null when no table came back.
            string strSql = "Select PersonnelID From Sys_User where UserID=@UserID ";
            IDbDataParameter[] paramDB = new IDbDataParameter[1];
            paramDB[0] = DataAccess.CreateInParam<string>("@UserID", DbType.String, 0, UserID);

            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, strSql, paramDB);
            DataTable dt = null;
            if (null != ds && ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }
        #endregion
        #region 获取模块权限
        /// <summary>
        /// 获取模块权限
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="UserID">用户ID</param>
        /// <returns></returns>
        public static BaseModel GetModuleRight(string CompanyID, string UserID)
        {
            BaseModel model = new BaseModel();
            // The module code is fixed here and sent as @ModuleCode, and the returned rows are
            // then split by FuncItemID.
            string ModuleCode = "SD_INV_SalOut";
            IDbDataParameter[] paramDB = new IDbDataParameter[]{ 
                /*0*/GetDBParamString("@CompanyID", 50, CompanyID),
                /*1*/GetDBParamString("@UserID", 50, UserID),
                /*2*/GetDBParamString("@ModuleCode", 1000, ModuleCode)                             
            };
            DataSet ds = DataAccess.RunProc(ConnString, paramDB, "spWMS_GetModuleRight");
            DataTable dt = null;
            if (null != ds && ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }

            //有浏览权限的模块
            DataRow[] drBrowse = dt.Select("FuncItemID = 'Browse'");
            string BrowserModuleCode = "";
            // Each Browse row appends its ModuleCode and a comma; for example, two rows A and B
            // give "A,B," before trimming.
            foreach (DataRow dr in drBrowse)
            {
                BrowserModuleCode += dr["ModuleCode"] + ",";
            }
            //有新增权限的模块
            DataRow[] drInsert = dt.Select("FuncItemID = 'Insert'");
            string InsertModuleCode = "";
            // Insert rows are joined into a second list in the same way.
            foreach (DataRow dr in drInsert)
            {
                InsertModuleCode += dr["ModuleCode"] + ",";
            }
            // Trim removes commas at both ends, leaving "A,B"; with no matching rows the list
            // stays empty.
            BrowserModuleCode = BrowserModuleCode.Trim(new char[] { ',' });
            InsertModuleCode = InsertModuleCode.Trim(new char[] { ',' });

            // MsgList[0] holds the browse list and MsgList[1] the insert list, so callers read
            // them by position.
            model.MsgList.Add(BrowserModuleCode);
            model.MsgList.Add(InsertModuleCode);
            return model;
        }
        #endregion
        #region 验证修改密码
        /// <summary>
        /// 验证修改密码
        /// </summary>
        /// <param name="UserCode"></param>
        /// <param name="Password"></param>
        /// <returns></returns>
        public static BaseModel PasswordCheck(string UserCode, string Password)
        {
            // Reuses GetUser and CheckUser, so the messages match those of login; no device or
            // company check is made here.
            DataTable dtUser = GetUser(UserCode);
            TableModel model = CheckUser(dtUser, Password);//校验用户名及密码
            // The TableModel from CheckUser is returned as a BaseModel, with only IsOK and Msg
            // set.
            return model;
        }
        #endregion
    }
}
