/*
 * Reads point-of-sale lookup data (shops, checkout counters, cashiers, assistants, duty records,
 * receipt types, classes and ticket numbers) and hands each result back in a TableModel. Every
 * public method follows one shape: get a connection from ConnString, open a transaction on it, run
 * either a stored procedure through DataAccess.TranRunProc or parameterised SQL through
 * QueryTable, then set IsOK and IsAsk and store the rows in table or ds. An exception inside the
 * try is caught, the transaction rolled back and the message put in Msg with IsOK false, so
 * callers test IsOK instead of catching. GetClassList first calls GetSysShopParam to learn which
 * ClassProjectID to filter on.
 */
using DBACCESS;
using System;
using System.Data;
using FenbeRel.Model;
using Utility;

namespace FenbeRel
{
    public class LgcPosGetData : LgcBase
    {
        /// <summary>
        /// Returns null for null input; otherwise doubles every single quote so the value can sit
        /// inside a single-quoted SQL literal, e.g. a'b becomes a''b.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Runs a SELECT on the connection that owns the given transaction and returns every row it
        /// produces as a DataTable. Parameters are attached in the order passed, and passing none
        /// sends the SQL unparameterised.
        /// </summary>
        private static DataTable QueryTable(IDbTransaction tran, string sql, params IDbDataParameter[] pars)
        {
            using (IDbCommand cmd = tran.Connection.CreateCommand())
            {
                // Enlists the command in the open transaction; on a connection with a pending
                // local transaction, providers such as SqlClient refuse to execute a command that
                // is not enlisted.
                cmd.Transaction = tran;
                cmd.CommandText = sql;
                foreach (IDbDataParameter p in pars)
                {
                    cmd.Parameters.Add(p);
                }
                DataTable dt = new DataTable();
                // DataTable.Load reads the reader to its end, so the reader is disposed before the
                // table is returned and the connection is free for the next command.
                using (IDataReader reader = cmd.ExecuteReader())
                {
                    dt.Load(reader);
                }
                return dt;
            }
        }

        /// <summary>
        /// Runs the spQUAVABEX_GetPOSShop procedure for the company and user and returns its first
        /// result table. If the procedure returns no tables, Tables[0] throws and the catch turns
        /// that into a failed result with the exception message.
        /// </summary>
        public static TableModel GetShopList(string CompanyID,string UserID)
        {
            TableModel items = new TableModel();
            DataSet ds;
            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                // The transaction is opened outside the try, so a failure here leaves this method
                // through an exception rather than through a failed TableModel.
                IDbTransaction tran = DataAccess.OpenTrans(conn);
                try
                {
                    IDbDataParameter[] ParArrays =
                    {
                         DataAccess.CreateInParam<string>("@CompanyID",DbType.String,0,CompanyID),
                         DataAccess.CreateInParam<string>("@UserID",DbType.String,0,UserID),
                    };

                    ds = DataAccess.TranRunProc("spQUAVABEX_GetPOSShop", ParArrays, tran);
                    // IsOK and IsAsk are both set true on every success path in this class,
                    // including when the query returns zero rows.
                    items.IsOK = true;
                    items.IsAsk = true;
                    items.table = ds.Tables[0];
                }
                catch (Exception exc)
                {
                    // If Rollback itself throws, that exception leaves the method; the finally
                    // block still closes the connection.
                    tran.Rollback();
                    items.IsOK = false;
                    items.Msg = exc.Message;
                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }
            return items;
        }

        /// <summary>
        /// 获取收款台信息
        /// </summary>
        /// <returns></returns>
        public static TableModel GetCheckCounter(string CompanyID, string ShopId)
        {
            TableModel items = new TableModel();
            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);
                try
                {
                    // Returns only the ID and name of each counter for one company and shop;
                    // GetCheckoutCounter returns the full joined view of the same table.
                    string sql = @"select CheckCounterID,CheckCounterName 
                    from Bas_CheckoutCounter where CompanyID=@CompanyID and ShopID=@ShopID";
                    DataTable dt = QueryTable(tran, sql,
                        DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, CompanyID),
                        DataAccess.CreateInParam<string>("@ShopID", DbType.String, 0, ShopId));

                    items.IsOK = true;
                    items.IsAsk = true;
                    items.table = dt;
                }
                catch (Exception exc)
                {
                    tran.Rollback();
                    items.IsOK = false;
                    items.Msg = exc.Message;
                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }
            return items;
        }

        /// <summary>
        /// 获取收款員
        /// </summary>
        /// <returns></returns>
        public static TableModel GetCashierList(string CompanyID)
        {
            TableModel items = new TableModel();
            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);
                try
                {
                    // The outer query keeps only personnel with Lan = 0, the given company,
                    // AllowUsed = 1 and IsSDCashier = 1. Every join is a LEFT JOIN, so a person
                    // with no matching company, type, department, stock, shop, sport city or state
                    // row is still returned, with that lookup name null. ShopCode1 and
                    // POSLimitNumsKKK are constant columns, an empty string and 0 for every row.
                    string sql = @"  Select * From (Select CAST(ISNULL('', '') as varchar) as ShopCode1 , 
                    a.CompanyID, c.CompanyName as CompanyName, a.PersonnelCode, a.PersonnelID, 
                    a.PersonnelName, a.PersonnelTypeID, d.PersonnelTypeName as PersonnelTypeName, 
                    a.DepartMentID, b.DepartMentName as DepartMentName, b.DepartMentCode as DepartMentCode, 
                    a.PersonnelDuty, a.Sex, e.StateName as SexName, a.Telphone, c.CompanyName 
                    as ComponentValueProperties, a.Mobilephone, a.Email, a.CardNo, a.ADAccount, a.BirthDate,
                    a.IsEmployee, a.IsRecipients, a.IsBuyer, a.IsPicker, a.IsStocker, a.StockID, h.StockName 
                    as StockName, a.IsSurveyor, a.IsAssistant, a.IsSDCashier, a.IsEMCashier, a.IsEMPerson,
                    a.IsPMOperator, a.IsCustSrvPerson, a.AllowUsed, a.ShopID, f.ShopCode as ShopCode,
                    a.AllShopName, a.SportCityID, g.SportCityCode as SportCityCode, g.SportCityName as SportCityName,
                    a.Remark, a.JobName, a.CheckState, a.CheckDate, a.Checker, a.LockState, p.StateName as LockStateName, 
                    a.SyncState, a.ModifyDTM, a.POSLimitNums, CAST(ISNULL(0, 0) as numeric) as POSLimitNumsKKK ,
                    a.POSLimitTimeRange, a.POSLimitType, a.Lan From Bas_Personnel a 
                    Left Join Bas_Company as c On a.Lan = c.Lan And a.CompanyID = c.CompanyID  
                    Left Join Bas_PersonnelType as d On a.Lan = d.Lan And a.PersonnelTypeID = d.PersonnelTypeID  
                    Left Join vwHR_Bas_AllDepartMent as b On a.Lan = b.Lan And a.DepartMentID = b.DepartMentID  
                    Left Join (Select StateId, StateType, CNStateName as StateName From Sys_State 
                    Where StateFixFlag = 'Sex') as e On a.Sex = e.StateType  
                    Left Join Bas_Stock as h On a.Lan = h.Lan And a.StockID = h.StockID  
                    Left Join Bas_Shop as f On a.Lan = f.Lan And a.ShopID = f.ShopID  
                    Left Join EM_Bas_SportCity as g On a.Lan = g.Lan And a.SportCityID = g.SportCityID  
                    Left Join (Select StateId, StateType, CNStateName as StateName From Sys_State 
                    Where StateFixFlag = 'LockState'  ) 
                    as p On a.LockState = p.StateType ) 
                    a Where Lan = 0  And CompanyID =@CompanyID and a.AllowUsed =1 and a.IsSDCashier=1 ";
                    // Only @CompanyID is bound; every other filter value is fixed in the SQL text.
                    DataTable dt = QueryTable(tran, sql,
                        DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, CompanyID));

                    items.IsOK = true;
                    items.IsAsk = true;
                    items.table = dt;
                }
                catch (Exception exc)
                {
                    tran.Rollback();
                    items.IsOK = false;
                    items.Msg = exc.Message;
                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }
            return items;
        }

        /// <summary>
        /// 获取門店參數
        /// </summary>
        /// <returns></returns>
        public static TableModel GetSysShopParam(string CompanyID, string UserID, string ShopID)
        {
            TableModel items = new TableModel();
            DataSet ds;
            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);
                try
                {
                    // ModuleCode and FormLang are fixed to SD_POS_PosSale and CN; only company,
                    // user and shop come from the caller.
                    IDbDataParameter[] ParArrays =
                    {
                         DataAccess.CreateInParam<string>("@CompanyID",DbType.String,0,CompanyID),
                          DataAccess.CreateInParam<string>("@ModuleCode",DbType.String,0,"SD_POS_PosSale"),
                         DataAccess.CreateInParam<string>("@UserID",DbType.String,0,UserID),
                         DataAccess.CreateInParam<string>("@ShopID",DbType.String,0,ShopID),
                         DataAccess.CreateInParam<string>("@FormLang",DbType.String,0,"CN"),
                    };

                    ds = DataAccess.TranRunProc("spSD_POS_GetShop", ParArrays, tran);
                    items.IsOK = true;
                    items.IsAsk = true;
                    // Only the first result table of spSD_POS_GetShop is kept; GetClassList reads
                    // its ClassProjectID column from the first row.
                    items.table = ds.Tables[0];
                }
                catch (Exception exc)
                {
                    tran.Rollback();
                    items.IsOK = false;
                    items.Msg = exc.Message;
                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }
            return items;

        }

        /// <summary>
        /// 獲取類型列表
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <returns></returns>
        public static TableModel GetClassList(string CompanyID, string UserID, string ShopID)
        {
            TableModel items = new TableModel();
            TableModel items2 = new TableModel();
            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);
                try
                {
                    // A failure inside GetSysShopParam does not throw here; it comes back as a
                    // TableModel, and only its table is checked below.
                    items2 = GetSysShopParam(CompanyID, UserID, ShopID);
                    // When isNull rejects the parameter table, the method rolls back and returns
                    // early with the fixed failure message; the finally block still closes the
                    // connection.
                    if (isNull(items2.table))
                    {
                        tran.Rollback();
                        items.IsOK = false;
                        items.Msg = "查询失败";
                        return items;
                    }
                    string sql = @" Select * from Bas_Class where CompanyID=@CompanyID and ClassProjectID=@ClassProjectID ";
                    // If the parameter table passes the isNull check but has no rows, Rows[0]
                    // throws and the catch turns that into a failed result. ToString on a DBNull
                    // value gives an empty string, so the query then matches only classes with an
                    // empty ClassProjectID.
                    DataTable dt = QueryTable(tran, sql,
                        DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, CompanyID),
                        DataAccess.CreateInParam<string>("@ClassProjectID", DbType.String, 0, items2.table.Rows[0]["ClassProjectID"].ToString()));
                    items.IsOK = true;
                    items.IsAsk = true;
                    items.table = dt;
                }
                catch (Exception exc)
                {
                    tran.Rollback();
                    items.IsOK = false;
                    items.Msg = exc.Message;
                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }
            return items;
        }

        /// <summary>
        /// 获取收款台信息
        /// </summary>
        /// <returns></returns>
        public static TableModel GetCheckoutCounter(string CompanyID, string ShopID)
        {
            TableModel items = new TableModel();
            TableModel items2 = new TableModel();
            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);
                try
                {
                    // Filters on CompanyID and ShopID after the joins, so every counter of the
                    // shop appears once per row of the inner select. Shop, sport city and
                    // personnel lookups join only their Lan = 0 rows, and state names come from
                    // Sys_State filtered by EnabledState or OnlineState. CurCasherName and
                    // CurClassName are null when no cashier or class is currently assigned.
                    string sql = @"Select * From (Select a.CompanyID, a.CheckCounterID, a.CheckCounterCode, a.CheckCounterName,
                    a.ShopID, b.ShopName as ShopName, b.ShopCode as ShopCode, a.SportCityID, c.SportCityName as 
                    SportCityName, c.SportCityCode as SportCityCode, a.Address, a.TerminalNum, a.EnabledState, 
                    d.StateName as EnabledStateName, a.OnlineState, e.StateName as OnlineStateName, a.CurCasherID, 
                    f.PersonnelName as CurCasherName, a.CurClassID, g.ClassName as CurClassName, a.AllowUsed, a.ModifyDTM 
                    From Bas_CheckoutCounter a  
                    Left Join Bas_Shop as b On b.Lan = 0 And a.ShopID = b.ShopID  
                    Left Join EM_Bas_SportCity as c On c.Lan = 0 And a.SportCityID = c.SportCityID  
                    Left Join (Select StateId, StateType, CNStateName as StateName 
                    From Sys_State Where StateFixFlag = 'EnabledState') as d On a.EnabledState = d.StateType  
                    Left Join (Select StateId, StateType, CNStateName as StateName 
                    From Sys_State Where StateFixFlag = 'OnlineState') as e On a.OnlineState = e.StateType  
                    Left Join vwBas_Personnel as f On f.Lan = 0 And a.CurCasherID = f.PersonnelID 
                    Left Join Bas_Class as g On a.CurClassID = g.ClassID ) a Where  CompanyID =@CompanyID and a.ShopID=@ShopID ";
                    DataTable dt = QueryTable(tran, sql,
                        DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, CompanyID),
                        DataAccess.CreateInParam<string>("@ShopID", DbType.String, 0, ShopID));
                    //获取当前日期
                    string sql2 = @"Select CONVERT(varchar(100), GETDATE(), 12) as date1 ";
                    // The date query goes through ExecDataTableQuery with ConnString rather than
                    // through tran, so it runs separately from the counter query. String.Format
                    // with no arguments returns the text unchanged because it contains no braces.
                    DataTable dt2 = DataAccess.ExecDataTableQuery(ConnString, String.Format(sql2));
                    // SQL Server style 12 formats GETDATE() as six-digit yymmdd, so the value
                    // reflects the database server's clock, not the client's.
                    string date = dt2.Rows[0][0].ToString();

                    items.IsOK = true;
                    items.IsAsk = true;
                    items.table = dt;
                    // The date travels in MsgList alongside the counter table, so the caller gets
                    // both from one call.
                    items.MsgList.Add(date);

                }
                catch (Exception exc)
                {
                    tran.Rollback();
                    items.IsOK = false;
                    items.Msg = exc.Message;
                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }
            return items;

        }

        /// <summary>
        /// 获取当班信息
        /// </summary>
        /// <returns></returns>
        public static TableModel GetOnDutyNo(string CompanyID, string ShopID, string ClassID, string CashierID)
        {
            TableModel items = new TableModel();
            TableModel items2 = new TableModel();
            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);
                try
                {
                    // Matches duty records on all four keys at once; when none match, the result
                    // is an empty table with IsOK still true.
                    string sql = @" select * from SD_Pos_OnDuty Where CompanyID=@CompanyID And ShopID=@ShopID and ClassID=@ClassID and CashierID=@CashierID ";
                    DataTable dt = QueryTable(tran, sql,
                        DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, CompanyID),
                        DataAccess.CreateInParam<string>("@ShopID", DbType.String, 0, ShopID),
                        DataAccess.CreateInParam<string>("@ClassID", DbType.String, 0, ClassID),
                        DataAccess.CreateInParam<string>("@CashierID", DbType.String, 0, CashierID));
                    items.IsOK = true;
                    items.IsAsk = true;
                    items.table = dt;

                }
                catch (Exception exc)
                {
                    tran.Rollback();
                    items.IsOK = false;
                    items.Msg = exc.Message;
                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }
            return items;

        }

        /// <summary>
        /// Returns enabled assistants assigned to the given shop of the given company.
        /// </summary>
        public static TableModel GetAssistantList(string CompanyID, string ShopID)
        {
            TableModel items = new TableModel();
            TableModel items2 = new TableModel();
            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);
                try
                {
                    // CHARINDEX(b.ShopID, a.ShopID) > 0 accepts a person when the shop's ID
                    // appears anywhere inside their ShopID text; for example, a person whose
                    // ShopID is S01,S02 is matched for shop S02. The empty and null checks exclude
                    // personnel without any shop.
                    string sql = @" SELECT a.* FROM dbo.vwBas_PersonnelInfo a 
                    INNER JOIN dbo.Bas_Shop b ON b.CompanyID = a.CompanyID 
                    WHERE  a.AllowUsed=1 AND b.AllowUsed=1 AND b.CompanyID=@CompanyID AND  b.ShopID =@ShopID AND CHARINDEX(b.ShopID,a.ShopID)>0 AND a.ShopID!='' AND a.ShopID IS NOT NULL AND a.IsAssistant=1";
                    DataTable dt = QueryTable(tran, sql,
                        DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, CompanyID),
                        DataAccess.CreateInParam<string>("@ShopID", DbType.String, 0, ShopID));
                    items.IsOK = true;
                    items.IsAsk = true;
                    items.table = dt;
                }
                catch (Exception exc)
                {
                    tran.Rollback();
                    items.IsOK = false;
                    items.Msg = exc.Message;
                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }
            return items;
        }

        /// <summary>
        /// 获取收款方式列表
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="PayStyle">PayStyle=2表示卡劵 3表示支付公司</param>
        /// <returns></returns>
        public static TableModel GetPayStyleList(string CompanyID, string PayStyle)
        {
            TableModel items = new TableModel();
            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);
                try
                {
                    // Returns enabled receipt types whose SystemDefID equals PayStyle and whose
                    // CompanyID is either the caller's company or the literal 00000000, so rows
                    // under that fixed ID are included for every company. SystemDefName stays null
                    // when Sys_State has no ReceiptType entry for the value.
                    string sql = @" Select * From (Select bc.CompanyName as CompanyName, a.CompanyID, a.ReceiptTypeID, 
                    a.ReceiptTypeCode,a.ReceiptTypeName, a.SystemDefID, d.StateName as SystemDefName, a.IsSystem,
                    a.AllowUsed, a.ModifyDTM, a.Lan From Bas_ReceiptType a Left Join Bas_Company as bc On a.Lan = bc.Lan
                    And a.CompanyID = bc.CompanyID Left Join (Select StateId, StateType, CNStateName as StateName From 
                    Sys_State Where StateFixFlag = 'ReceiptType') as d On a.SystemDefID = d.StateType) 
                    a Where Lan = 0 and a.SystemDefID=@PayStyle and a.AllowUsed=1 And(CompanyID='00000000' or CompanyID =@CompanyID)";
                    // Parameters are added in the order they appear in the SQL, which matters for
                    // providers that bind parameters by position rather than by name.
                    DataTable dt = QueryTable(tran, sql,
                        DataAccess.CreateInParam<string>("@PayStyle", DbType.String, 0, PayStyle),
                        DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, CompanyID));
                    items.IsOK = true;
                    items.IsAsk = true;
                    items.table = dt;
                }
                catch (Exception exc)
                {
                    tran.Rollback();
                    items.IsOK = false;
                    items.Msg = exc.Message;
                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }
            return items;
        }

        /// <summary>
        /// Runs spQUAVABEX_QuerySmallTicketNo with a bill number and a time range passed as
        /// strings, and returns the procedure's first two result tables in ds. table is left unset.
        /// </summary>
        public static TableModel GetSmallTicket(string CompanyID, string BillNo, string BeginTime, string EndTime)
        {
            TableModel items = new TableModel();
            DataSet ds;
            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);
                try
                {
                    IDbDataParameter[] ParArrays =
                    {
                         DataAccess.CreateInParam<string>("@CompanyID",DbType.String,0,CompanyID),
                         DataAccess.CreateInParam<string>("@BillNo",DbType.String,0,BillNo), 
                         DataAccess.CreateInParam<string>("@BeginTime",DbType.String,0,BeginTime),
                         DataAccess.CreateInParam<string>("@EndTime",DbType.String,0,EndTime)
                    };

                    ds = DataAccess.TranRunProc("spQUAVABEX_QuerySmallTicketNo", ParArrays, tran);
                    items.IsOK = true;
                    items.IsAsk = true;

                    // Each table is copied because a DataTable can belong to only one DataSet, and
                    // Tables.Add throws for a table still owned by ds. If the procedure returns
                    // fewer than two tables, Tables[1] throws and the catch reports it as a failed
                    // result.
                    items.ds = new DataSet();
                    items.ds.Tables.Add(ds.Tables[0].Copy());
                    items.ds.Tables.Add(ds.Tables[1].Copy());
                }
                catch (Exception exc)
                {
                    tran.Rollback();
                    items.IsOK = false;
                    items.Msg = exc.Message;
                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }
            return items;
        }
    }
}
