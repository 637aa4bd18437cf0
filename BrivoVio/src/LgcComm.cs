/*
 * Reads business data from the database and writes error log rows, mostly by building typed
 * parameter arrays and running stored procedures or parameterized SQL over the shared ConnString.
 * The list queries return a BaseDataTable. Its list holds a header row of column names and then
 * one string array per data row, and its totalCount comes from a second result table. Those
 * queries fill a missing IndexEnd from Config.PageCount. The paging methods return a TableModel
 * holding the raw page table plus whatever GetFirst yields from the second result table, and most
 * of them go through GetPaginationTable and spPub_Pagination2. Argument checks report failure by
 * setting IsOK false and filling Msg instead of throwing.
 */
using System;
using System.Linq;
using System.Data;
using BrivoVio.Model;
using DBACCESS;

namespace BrivoVio
{
    /// <summary>
    /// LgcComm 的摘要说明
    /// </summary>
    public class LgcComm : LgcBase
    {
        #region 系统参数
        /// <summary>
        /// 获取系统设置参数
        /// </summary>
        public static String GetParameter(String companyID, String sysParaCode)
        {
            // Builds two input parameters and two output parameters, sized 4000, for
            // spSys_GetParameter, which takes a company and a parameter code.
            IDbDataParameter[] arParms = new IDbDataParameter[4];
            arParms[0] = DataAccess.CreateInParam<String>("@CompanyID", DbType.String, 0, companyID);
            arParms[1] = DataAccess.CreateInParam<String>("@SysParaCode", DbType.String, 0, sysParaCode);
            arParms[2] = DataAccess.CreateOutParam<String>("@SysParaValue", DbType.String, 4000);
            arParms[3] = DataAccess.CreateOutParam<String>("@ShowValue", DbType.String, 4000);

            // The order of this array fixes the order of the values RunProc returns. Index 0 is
            // therefore @SysParaValue, and that is the only value this method returns; @ShowValue
            // is requested but dropped.
            String[] outputParamNames = { "@SysParaValue", "@ShowValue" };
            //连接数据库
            String[] returnValue = DataAccess.RunProc(ConnString, "spSys_GetParameter", arParms, outputParamNames);
            return returnValue[0];
        }
        #endregion

        #region   获取出入库台账
        /// <summary>
        /// 获取出入库台账
        /// </summary>
        public BaseDataTable GetBaseData(String CompanyID, String FormModuleCode, String UserID, String DataModuleCode, int IndexStart, int IndexEnd)
        {
            // Gets one page of ledger rows from spDI_Bas_GetBaseData and flattens it into string
            // arrays. All four text arguments are required. When any of them fails isNull, the
            // method returns at once with IsOK false and no database call.
            BaseDataTable obj = new BaseDataTable();
            if (isNull(CompanyID) || isNull(FormModuleCode) || isNull(UserID) || isNull(DataModuleCode))
            {
                obj.IsOK = false;
                obj.Msg = "必填参数不能为空";
                return obj;
            }

            // A non-positive IndexEnd means "one default page". For example, IndexStart 40 with
            // IndexEnd 0 asks for rows 40 through 40 + Config.PageCount. A caller-supplied
            // positive IndexEnd is passed through untouched.
            if (IndexEnd <= 0)
            {
                IndexEnd = IndexStart + Config.PageCount;
            }

            IDbDataParameter[] arParms = new IDbDataParameter[6];
            arParms[0] = DataAccess.CreateInParam<String>("@CompanyID", DbType.String, 0, CompanyID);
            arParms[1] = DataAccess.CreateInParam<String>("@FormModuleCode", DbType.String, 0, FormModuleCode);
            arParms[2] = DataAccess.CreateInParam<String>("@UserID", DbType.String, 0, UserID);
            arParms[3] = DataAccess.CreateInParam<String>("@DataModuleCode", DbType.String, 0, DataModuleCode);
            arParms[4] = DataAccess.CreateInParam<int>("@IndexStart", DbType.Int32, 0, IndexStart);
            arParms[5] = DataAccess.CreateInParam<int>("@IndexEnd", DbType.Int32, 0, IndexEnd);

            // This RunProc overload takes the parameters before the procedure name and returns the
            // result sets as a DataSet. The GetParameter overload takes the name first and returns
            // output values instead.
            DataSet ds = DataAccess.RunProc(ConnString, arParms, "spDI_Bas_GetBaseData");

            if (isNull(ds))
            {
                obj.IsOK = false;
                obj.Msg = "没有查询到数据";
                return obj;
            }

            // The procedure is expected to return the page first and a one-cell total second. The
            // (int) cast unboxes, so it succeeds only when the cell holds an Int32. A wider
            // numeric type, or an empty second table, throws inside the try, and totalCount keeps
            // its initial value.
            if (!isNull(ds.Tables[1]))
            {
                try
                {
                    obj.totalCount = (int)ds.Tables[1].Rows[0][0];
                }
                catch (Exception)
                {
                }
            }
            DataTable dt = ds.Tables[0];

            // The first entry added to list is the header: one column name per column, in table
            // order. Readers of list must skip index 0 to reach data.
            String[] strColumn = new String[dt.Columns.Count];
            int m = 0;
            foreach (DataColumn dc in dt.Columns)
            {
                strColumn[m] = dc.ColumnName;
                m++;
            }
            obj.list.Add(strColumn);

            foreach (DataRow dr in dt.Rows)
            {
                String[] strRow = new String[dt.Columns.Count];
                int n = 0;
                foreach (Object o in dr.ItemArray)
                {
                    // ItemArray yields values in column order, so position n in each row lines up
                    // with the header entry at the same position. FormatDBdata turns each raw
                    // value, DBNull included, into the string that is stored.
                    strRow[n] = FormatDBdata(o);
                    n++;
                }
                obj.list.Add(strRow);
            }
            return obj;
        }
        #endregion

        # region 获取单据号码

        /// <summary>
        /// 获取单据号码
        /// </summary>
        /// <param name="TableName">单据表名</param>
        /// <param name="FieldName">单据号码字段名</param>
        /// <param name="Head">字母头</param>
        /// <param name="Operator">操作单位</param>
        /// <param name="len">取值长度，单据号字段长度</param>
        /// <returns>返回最大单据号码</returns>
        public BaseModel GetBillNo(String TableName, String FieldName, String Head, String Operator, int len)
        {
            // Asks spSys_GetBillNo for the next bill number. Only TableName and FieldName are
            // checked. Head, Operator and len go to the procedure as given, with len being the
            // field length the number must fit.
            BaseModel obj = new BaseModel();
            if (isNull(TableName) || isNull(FieldName))
            {
                obj.IsOK = false;
                obj.Msg = "必填参数不能为空";
                return obj;
            }

            String BillNo = "";
            String[] output = { "@BillNo" };

            IDbDataParameter[] arParms = new IDbDataParameter[6];
            arParms[0] = DataAccess.CreateInParam<String>("@TableName", DbType.String, 0, TableName);
            arParms[1] = DataAccess.CreateInParam<String>("@FieldName", DbType.String, 0, FieldName);
            arParms[2] = DataAccess.CreateInParam<String>("@Head", DbType.String, 0, Head);
            arParms[3] = DataAccess.CreateInParam<String>("@Operator", DbType.String, 0, Operator);
            arParms[4] = DataAccess.CreateInParam<int>("@len", DbType.Int32, 0, len);
            // @BillNo is in-out and starts as an empty string. The procedure writes the generated
            // number into it, and the value comes back through parmsValue.
            arParms[5] = DataAccess.CreateInOutParam<String>("@BillNo", DbType.String, 0, BillNo);

            Object[] parmsValue;
            DataSet ds = DataAccess.RunProc(ConnString, "spSys_GetBillNo", arParms, output, out parmsValue);

            // parmsValue follows the order of the output array, so index 0 is @BillNo. A blank
            // value leaves BillNo as the empty string it started with.
            if (!string.IsNullOrEmpty(parmsValue[0].ToString()))
            {
                BillNo = parmsValue[0].ToString();
            }
            // When no number came back, the result has IsOK false but no message text.
            if (isNull(BillNo))
            {
                obj.IsOK = false;
                return obj;
            }
            // On success the bill number is carried in Msg rather than in a dedicated field.
            obj.Msg = BillNo;
            return obj;
        }
        #endregion

        #region 获取会员信息
        /// <summary>
        /// 获取会员信息
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="UserID">用户ID</param>
        /// <param name="CardCode">会员卡号</param>
        /// <param name="CustomerName">姓名</param>
        /// <param name="Tel">手机号</param>
        /// <param name="IndexStart">查询起始位置</param>
        /// <param name="IndexEnd">查询结束位置</param>
        /// <returns>BaseDataTable类型</returns>
        public BaseDataTable GetVipInfo(String CompanyID, String UserID, String CardCode, String CustomerName, String Tel, int IndexStart, int IndexEnd)
        {
            // Queries member records through spDI_CRM_GetVipInfo. Only CompanyID and UserID are
            // required. CardCode, CustomerName and Tel are passed through unchecked and may be
            // null or empty.
            BaseDataTable obj = new BaseDataTable();
            if ( isNull(CompanyID) || isNull(UserID))
            {
                obj.IsOK = false;
                obj.Msg = "必填参数不能为空";
                return obj;
            }

            if (IndexEnd <= 0)
            {
                // Uses the same default page rule as GetBaseData: IndexEnd of zero or less becomes
                // IndexStart + Config.PageCount.
                IndexEnd = IndexStart + Config.PageCount;
            }

            IDbDataParameter[] arParms = new IDbDataParameter[7];
            arParms[0] = DataAccess.CreateInParam<String>("@CompanyID", DbType.String, 0, CompanyID);
            arParms[1] = DataAccess.CreateInParam<String>("@UserID", DbType.String, 0, UserID);
            arParms[2] = DataAccess.CreateInParam<String>("@CardCode", DbType.String, 0, CardCode);
            arParms[3] = DataAccess.CreateInParam<String>("@CustomerName", DbType.String, 0, CustomerName);
            arParms[4] = DataAccess.CreateInParam<String>("@Tel", DbType.String, 0, Tel);
            arParms[5] = DataAccess.CreateInParam<int>("@IndexStart", DbType.Int32, 0, IndexStart);
            arParms[6] = DataAccess.CreateInParam<int>("@IndexEnd", DbType.Int32, 0, IndexEnd);

            DataSet ds = DataAccess.RunProc(ConnString, arParms, "spDI_CRM_GetVipInfo");

            if (isNull(ds))
            {
                obj.IsOK = false;
                obj.Msg = "没有查询到数据";
                return obj;
            }

            // Reads the total from the second result table. An empty table or a non-Int32 value is
            // swallowed, leaving totalCount unchanged.
            if (!isNull(ds.Tables[1]))
            {
                try
                {
                    obj.totalCount = (int)ds.Tables[1].Rows[0][0];
                }
                catch (Exception)
                {
                }
            }
            DataTable dt = ds.Tables[0];

            // Uses the same header-then-rows flattening as GetBaseData. The header array comes
            // first in list, then one array per member row.
            String[] strColumn = new String[dt.Columns.Count];
            int m = 0;
            foreach (DataColumn dc in dt.Columns)
            {
                strColumn[m] = dc.ColumnName;
                m++;
            }
            obj.list.Add(strColumn);

            foreach (DataRow dr in dt.Rows)
            {
                String[] strRow = new String[dt.Columns.Count];
                int n = 0;
                foreach (Object o in dr.ItemArray)
                {
                    strRow[n] = FormatDBdata(o);
                    n++;
                }
                obj.list.Add(strRow);
            }
            return obj;
        }
        #endregion

        #region 单据通用查询功能
        #region BillMaster
        /// <summary>
        /// 获取单据信息(主档)
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="UserID">用户ID</param>
        /// <param name="ModuleCode">对应模块</param>
        /// <param name="SqlFilter">查询条件</param>
        /// <param name="IndexStart">查询起始位置</param>
        /// <param name="IndexEnd">查询结束位置</param>
        /// <returns>BaseDataTable类型</returns>
        public BaseDataTable GetBillMaster(String CompanyID, String UserID, String ModuleCode, String SqlFilter, int IndexStart, int IndexEnd)
        {
            // Fetches bill header rows for a module. SqlFilter is sent to spDI_Bas_GetBillMaster
            // as an ordinary string parameter, and any use of it is left to the procedure; this
            // method does not splice it into SQL text.
            BaseDataTable obj = new BaseDataTable();
            if ( isNull(CompanyID) || isNull(UserID) || isNull(ModuleCode))
            {
                obj.IsOK = false;
                obj.Msg = "必填参数不能为空";
                return obj;
            }

            if (IndexEnd <= 0)
            {
                IndexEnd = IndexStart + Config.PageCount;
            }

            IDbDataParameter[] arParms = new IDbDataParameter[6];
            arParms[0] = DataAccess.CreateInParam<String>("@CompanyID", DbType.String, 0, CompanyID);
            arParms[1] = DataAccess.CreateInParam<String>("@UserID", DbType.String, 0, UserID);
            arParms[2] = DataAccess.CreateInParam<String>("@ModuleCode", DbType.String, 0, ModuleCode);
            arParms[3] = DataAccess.CreateInParam<String>("@SqlFilter", DbType.String, 0, SqlFilter);
            arParms[4] = DataAccess.CreateInParam<int>("@IndexStart", DbType.Int32, 0, IndexStart);
            arParms[5] = DataAccess.CreateInParam<int>("@IndexEnd", DbType.Int32, 0, IndexEnd);

            DataSet ds = DataAccess.RunProc(ConnString, arParms, "spDI_Bas_GetBillMaster");

            if (isNull(ds))
            {
                obj.IsOK = false;
                obj.Msg = "没有查询到数据";
                return obj;
            }

            if (!isNull(ds.Tables[1]))
            {
                try
                {
                    obj.totalCount = (int)ds.Tables[1].Rows[0][0];
                }
                catch (Exception)
                {
                }
            }
            // Flattening is delegated here. If the first table is null, the helper marks the
            // result as failed, while totalCount may already have been set above.
            DataTable2BasTabelList(obj, ds.Tables[0]);

            return obj;
        }
        #endregion

        #region BillDetail
        /// <summary>
        /// 获取单据信息(明档)
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="UserID">用户ID</param>
        /// <param name="ModuleCode">对应模块</param>
        /// <param name="BillNo">单据号码</param>
        /// <param name="IndexStart">查询起始位置</param>
        /// <param name="IndexEnd">查询结束位置</param>
        /// <returns>BaseDataTable类型</returns>
        public BaseDataTable GetBillDetail(String CompanyID, String UserID, String ModuleCode, String ModuleDetail, String BillNo, int IndexStart, int IndexEnd)
        {
            // Fetches the detail lines of one bill. ModuleCode, ModuleDetail and BillNo together
            // name which detail set to read, and all five text arguments must be present.
            BaseDataTable obj = new BaseDataTable();
            if (isNull(CompanyID) || isNull(UserID) || isNull(ModuleCode) || isNull(ModuleDetail) || isNull(BillNo))
            {
                obj.IsOK = false;
                obj.Msg = "必填参数不能为空";
                return obj;
            }

            if (IndexEnd <= 0)
            {
                IndexEnd = IndexStart + Config.PageCount;
            }

            IDbDataParameter[] arParms = new IDbDataParameter[7];
            arParms[0] = DataAccess.CreateInParam<String>("@CompanyID", DbType.String, 0, CompanyID);
            arParms[1] = DataAccess.CreateInParam<String>("@UserID", DbType.String, 0, UserID);
            arParms[2] = DataAccess.CreateInParam<String>("@ModuleCode", DbType.String, 0, ModuleCode);
            arParms[3] = DataAccess.CreateInParam<String>("@ModuleDetail", DbType.String, 0, ModuleDetail);
            arParms[4] = DataAccess.CreateInParam<String>("@BillNo", DbType.String, 0, BillNo);
            arParms[5] = DataAccess.CreateInParam<int>("@IndexStart", DbType.Int32, 0, IndexStart);
            arParms[6] = DataAccess.CreateInParam<int>("@IndexEnd", DbType.Int32, 0, IndexEnd);

            DataSet ds = DataAccess.RunProc(ConnString, arParms, "spDI_Bas_GetBillDetail");

            if (isNull(ds))
            {
                obj.IsOK = false;
                obj.Msg = "没有查询到数据";
                return obj;
            }

            // Reads the total count from the second table, swallowing any read or cast error.
            if (!isNull(ds.Tables[1]))
            {
                try
                {
                    obj.totalCount = (int)ds.Tables[1].Rows[0][0];
                }
                catch (Exception)
                {
                }
            }
            DataTable2BasTabelList(obj, ds.Tables[0]);

            return obj;
        }
        #endregion

        #region BillGrandson
        /// <summary>
        /// 获取单据信息(孙档)
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="UserID">用户ID</param>
        /// <param name="ModuleCode">对应模块</param>
        /// <param name="BillNo">单据号码</param>
        /// <param name="IndexStart">查询起始位置</param>
        /// <param name="IndexEnd">查询结束位置</param>
        /// <returns>BaseDataTable类型</returns>
        public BaseDataTable GetBillGrandson(String CompanyID, String UserID, String ModuleCode, String ModuleDetail, String ModuleGrandson, String BillNo, int IndexStart, int IndexEnd)
        {
            // Fetches the third level below a bill: master module, detail module, grandson module,
            // plus the bill number. All six text arguments are required before
            // spDI_Bas_GetBillGrandson runs.
            BaseDataTable obj = new BaseDataTable();
            if (isNull(CompanyID) || isNull(UserID) || isNull(ModuleCode) || isNull(ModuleDetail) || isNull(ModuleGrandson) || isNull(BillNo))
            {
                obj.IsOK = false;
                obj.Msg = "必填参数不能为空";
                return obj;
            }

            if (IndexEnd <= 0)
            {
                IndexEnd = IndexStart + Config.PageCount;
            }

            IDbDataParameter[] arParms = new IDbDataParameter[8];
            arParms[0] = DataAccess.CreateInParam<String>("@CompanyID", DbType.String, 0, CompanyID);
            arParms[1] = DataAccess.CreateInParam<String>("@UserID", DbType.String, 0, UserID);
            arParms[2] = DataAccess.CreateInParam<String>("@ModuleCode", DbType.String, 0, ModuleCode);
            arParms[3] = DataAccess.CreateInParam<String>("@ModuleDetail", DbType.String, 0, ModuleDetail);
            arParms[4] = DataAccess.CreateInParam<String>("@ModuleGrandson", DbType.String, 0, ModuleGrandson);
            arParms[5] = DataAccess.CreateInParam<String>("@BillNo", DbType.String, 0, BillNo);
            arParms[6] = DataAccess.CreateInParam<int>("@IndexStart", DbType.Int32, 0, IndexStart);
            arParms[7] = DataAccess.CreateInParam<int>("@IndexEnd", DbType.Int32, 0, IndexEnd);

            DataSet ds = DataAccess.RunProc(ConnString, arParms, "spDI_Bas_GetBillGrandson");

            if (isNull(ds))
            {
                obj.IsOK = false;
                obj.Msg = "没有查询到数据";
                return obj;
            }

            // Reads the total count from the second table, swallowing any read or cast error.
            if (!isNull(ds.Tables[1]))
            {
                try
                {
                    obj.totalCount = (int)ds.Tables[1].Rows[0][0];
                }
                catch (Exception)
                {
                }
            }
            DataTable2BasTabelList(obj, ds.Tables[0]);

            return obj;
        }
        #endregion

        #region BillBySql
        /// <summary>
        /// 检查sql语句是否允许执行
        /// </summary>
        private bool CheckSqlSafe(String sql)
        {

            // Rejects the text if it contains any of the four words drop, delete, update or alter
            // anywhere, including inside longer identifiers.
            if (sql.Contains("drop") || sql.Contains("delete") || sql.Contains("update") || sql.Contains("alter"))
            {
                return false;
            }
            // The first seven characters, lower-cased, must equal "select " including the trailing
            // space. "SELECT * FROM T" passes, while "select*from T" fails because its seventh
            // character is not a space.
            String strTemp = sql.Substring(0, 7);
            if (!strTemp.ToLower().Equals("select "))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 通过sql语句获取数据
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <returns>DataTabl</returns>
        private BaseDataTable QueryBySql(String CompanyID, String sql)
        {
            // Runs caller-supplied query text. It requires CompanyID and sql to be present, then
            // requires CheckSqlSafe to accept the text. Either failure returns IsOK false with a
            // message and no query.
            BaseDataTable obj = new BaseDataTable();
            if ( isNull(CompanyID) || isNull(sql))
            {
                obj.IsOK = false;
                obj.Msg = "必填参数不能为空";
                return obj;
            }

            if (!CheckSqlSafe(sql))
            {
                obj.IsOK = false;
                obj.Msg = "语句不允许执行";
                return obj;
            }

            // The text runs as is on the base connection string with no parameters. The resulting
            // table then goes through the same flattening as the procedure-based queries.
            DataTable dt = DataAccess.ExecDataTableQuery(LgcBase.ConnString, sql);

            DataTable2BasTabelList(obj, dt);
            return obj;
        }
        #endregion
        #endregion

        #region  获取缓存信息
        /// <summary>
        /// 获取人员名称
        /// </summary>
        public static DataTable GetPersonnelNameCache(String CompanyID)
        {
            // Returns personnel ID-to-name pairs for one company. The result is null rather than
            // empty when the query yields no DataSet or no tables.
            String sql = "Select PersonnelID,PersonnelName From Bas_Personnel where CompanyID=@CompanyID";
            IDbDataParameter[] arParms = new IDbDataParameter[1];
            arParms[0] = DataAccess.CreateInParam<String>("@CompanyID", DbType.String, 0, CompanyID);

            DataSet ds = DataAccess.ExecDataSetQuery(LgcBase.ConnString, sql, arParms);
            DataTable dt = null;

            if (ds != null && ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// 获取仓库名称
        /// </summary>
        public static DataTable GetStockNameCache(String CompanyID)
        {
            // Returns only stocks flagged AllowUsed=1, as ID and name pairs. It returns null when
            // nothing comes back from the database.
            String sql = "Select StockID,StockName From Bas_Stock where CompanyID=@CompanyID and AllowUsed=1";
            IDbDataParameter[] arParms = new IDbDataParameter[1];
            arParms[0] = DataAccess.CreateInParam<String>("@CompanyID", DbType.String, 0, CompanyID);

            DataSet ds = DataAccess.ExecDataSetQuery(LgcBase.ConnString, sql, arParms);
            DataTable dt = null;

            if (ds != null && ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// 获取商品和条形码的缓存
        /// </summary>
        public static BaseDataTable GetMatSizeBarcodeCache(String CompanyID)
        {
            // Loads the material, size and barcode list for a company in two steps. First it
            // counts rows, then it fetches them only if the count is small enough. The count is
            // always stored in totalCount, so callers can tell a large set from a failed read.
            BaseDataTable obj = new BaseDataTable();
            if (isNull(CompanyID))
            {
                obj.IsOK = false;
                obj.Msg = "必填参数不能为空";
                return obj;
            }
            DataTable dtMaterial = null;

            String sql = "Select count(CompanyID) as count From vwSD_MaterialSize where CompanyID =@CompanyID And AllowUsed = 1";
            IDbDataParameter[] arParms = null;
            arParms = new IDbDataParameter[1];
            arParms[0] = DataAccess.CreateInParam<String>("@CompanyID", DbType.String, 0, CompanyID);
            // ExecuteScalar<int> returns the single count cell as an int. This count decides
            // whether the full row query runs at all.
            int count = DataAccess.ExecuteScalar<int>(ConnString, sql, arParms);
            obj.totalCount = count;
            // More than 10000 rows skips the detail query. At 15000, for example, dtMaterial stays
            // null and only totalCount tells the caller how many rows exist.
            if (count > 10000)
            {
                dtMaterial = null;
            }
            else
            {
                String sql1 = "Select MaterialID,MaterialCode,MaterialShortName as MaterialName,CardID,CardName,SizeID,SizeName,Barcode From vwSD_MaterialSize where CompanyID =@CompanyID And AllowUsed = 1";
                arParms = new IDbDataParameter[1];
                arParms[0] = DataAccess.CreateInParam<String>("@CompanyID", DbType.String, 0, CompanyID);

                DataSet ds = DataAccess.ExecDataSetQuery(ConnString, sql1, arParms);

                dtMaterial = null;
                if (ds != null && ds.Tables.Count > 0)
                {
                    dtMaterial = ds.Tables[0];
                }
            }
            // Fails only when there is no table and the count is zero. A count of 0 with a
            // successful empty query still yields a non-null table and continues. A count of 15000
            // skips this branch even though the table is null.
            if (dtMaterial == null && !(count > 0))
            {
                obj.IsOK = false;
                obj.Msg = "查询数据失败:查询没有执行或执行失败";
                return obj;
            }
            // Fills obj.list from the table. On the large-count path the table passed in is null.
            LgcLabel.DataTable2StringList(obj.list, dtMaterial);

            return obj;
        }
        /// <summary>
        /// 获取货品大类缓存
        /// </summary>
        /// <returns>DataTable类型</returns>
        public static DataTable GetCardList()
        {
            // Lists active material cards. The query has no CompanyID filter, so rows from every
            // company are returned.
            String sql = "Select CardID,CardCode,CardName From SD_Mat_Card where AllowUsed = 1";
            return DataAccess.ExecDataTableQuery(LgcBase.ConnString, sql);
        }

        /// <summary>
        /// 资材查询3
        /// </summary>
        public static DataTable QueryMat3(String CardID, String matLike)
        {
            String sql = "Select MaterialID,MaterialCode,MaterialShortName From SD_Mat_Material ";
            // Matches materials whose ID or code contains matLike anywhere. A null matLike becomes
            // "", which turns the pattern into '%%' and matches every material in the card. A null
            // CardID becomes "" and matches only rows whose CardID is the empty string.
            sql += " Where CardID =@CardID and (MaterialID like '%' + @MatLike + '%' or MaterialCode like '%' + @MatLike + '%')";
            IDbDataParameter[] arParms = new IDbDataParameter[2];
            arParms[0] = DataAccess.CreateInParam<String>("@CardID", DbType.String, 0, CardID ?? "");
            arParms[1] = DataAccess.CreateInParam<String>("@MatLike", DbType.String, 0, matLike ?? "");

            DataSet ds = DataAccess.ExecDataSetQuery(LgcBase.ConnString, sql, arParms);
            DataTable dt = null;

            if (ds != null && ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// 资材查询7
        /// </summary>
        public static DataTable Base_GetSizeInfo5ByMat(String MaterialID)
        {
            // The inner join keeps only sizes that exist in SD_Mat_Size with AllowUsed=1. A
            // material with no active sizes therefore returns an empty table, not null.
            String sql = "Select a.MaterialID,b.SizeID,b.SizeCode,b.SizeName,a.BarCode From SD_Mat_MaterialSize a Inner join SD_Mat_Size b on a.SizeID = b.SizeID and b.AllowUsed =1 ";
            sql += " Where a.MaterialID=@MaterialID";
            IDbDataParameter[] arParms = new IDbDataParameter[1];
            arParms[0] = DataAccess.CreateInParam<String>("@MaterialID", DbType.String, 0, MaterialID ?? "");

            DataSet ds = DataAccess.ExecDataSetQuery(LgcBase.ConnString, sql, arParms);
            DataTable dt = null;

            if (ds != null && ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// 仓库列表，供选择
        /// </summary>
        /// <param name="CompanyID"></param>
        public static DataTable GetStockList(String CompanyID)
        {
            // Like GetStockNameCache but also returns StockCode, for selection lists. It returns
            // null when no DataSet comes back.
            String sql = "SELECT StockID,StockCode,StockName FROM Bas_Stock where AllowUsed=1 and CompanyID=@CompanyID";
            IDbDataParameter[] arParms = new IDbDataParameter[1];
            arParms[0] = DataAccess.CreateInParam<String>("@CompanyID", DbType.String, 0, CompanyID);

            DataSet ds = DataAccess.ExecDataSetQuery(LgcBase.ConnString, sql, arParms);
            DataTable dt = null;

            if (ds != null && ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }
        #endregion

        #region  Lib server 3

        /// <summary>
        /// 获取商品信息
        /// </summary>
        public static TableModel GetMatSizeInfo(String _PageIndex, String _PageSize, String CompanyID, String StockIDList, String BeginModifyDTM, String EndModifyDTM)
        {
            // Reads one page of material-by-size data from spQUAVABEX_GetMatSizeInfo. Paging
            // strings are converted with Util.ToInt, and text filters are sized to 20 characters.
            TableModel obj = new TableModel();

            int PageIndex = Util.ToInt(_PageIndex);
            int PageSize = Util.ToInt(_PageSize);

            IDbDataParameter[] arParms = new IDbDataParameter[8];
            arParms[0] = GetDBParamInt("@PageIndex", PageIndex);
            arParms[1] = GetDBParamInt("@PageSize", PageSize);
            arParms[2] = GetDBParamString("@CompanyID", 20, CompanyID);
            arParms[3] = GetDBParamString("@StockIDList", 20, StockIDList);
            arParms[4] = GetDBParamString("@BeginModifyDTM", 20, BeginModifyDTM);
            arParms[5] = GetDBParamString("@EndModifyDTM", 20, EndModifyDTM);
            // QueryType 1 asks for the per-size variant, while GetMatInfo sends 0 to the same
            // procedure. QuerySys is 1 in both methods.
            arParms[6] = GetDBParamInt("@QueryType", 1);
            arParms[7] = GetDBParamInt("@QuerySys", 1);

            DataSet ds = DataAccess.RunProc(ConnString, arParms, "spQUAVABEX_GetMatSizeInfo");

            // With no DataSet or fewer than two tables, the returned model is left with no table
            // and an empty MsgList, and the caller gets no error text.
            if (ds == null || ds.Tables.Count < 2)
            {
            }
            else
            {
                obj.table = ds.Tables[0];
                obj.MsgList.Add(GetFirst(ds.Tables[1]));
            }


            return obj;
        }

        /// <summary>
        /// 获取商品信息
        /// </summary>
        public static TableModel GetMatInfo(String _PageIndex, String _PageSize, String CompanyID, String StockIDList, String BeginModifyDTM, String EndModifyDTM)
        {
            // Same call as GetMatSizeInfo except QueryType 0, so the procedure returns
            // material-level rather than size-level data.
            TableModel obj = new TableModel();

            int PageIndex = Util.ToInt(_PageIndex);
            int PageSize = Util.ToInt(_PageSize);

            IDbDataParameter[] arParms = new IDbDataParameter[8];
            arParms[0] = GetDBParamInt("@PageIndex", PageIndex);
            arParms[1] = GetDBParamInt("@PageSize", PageSize);
            arParms[2] = GetDBParamString("@CompanyID", 20, CompanyID);
            arParms[3] = GetDBParamString("@StockIDList", 20, StockIDList);
            arParms[4] = GetDBParamString("@BeginModifyDTM", 20, BeginModifyDTM);
            arParms[5] = GetDBParamString("@EndModifyDTM", 20, EndModifyDTM);
            arParms[6] = GetDBParamInt("@QueryType", 0);
            arParms[7] = GetDBParamInt("@QuerySys", 1);

            DataSet ds = DataAccess.RunProc(ConnString, arParms, "spQUAVABEX_GetMatSizeInfo");

            // With no DataSet or fewer than two tables, the returned model stays without a table
            // and with an empty MsgList.
            if (ds == null || ds.Tables.Count < 2)
            {
            }
            else
            {
                obj.table = ds.Tables[0];
                obj.MsgList.Add(GetFirst(ds.Tables[1]));
            }


            return obj;
        }

        /// <summary>
        /// 获取资材尺码
        /// </summary>
        public static TableModel GetSizeInfo(String _PageIndex, String _PageSize, String _Filter)
        {
            // Pages through vwPub_SizeInfo4RowNum. That view supplies the RowNum column
            // GetPaginationTable uses as key and sort.
            TableModel obj = new TableModel();

            DataSet ds = GetPaginationTable("vwPub_SizeInfo4RowNum", _PageIndex, _PageSize, _Filter);

            if (ds == null || ds.Tables.Count < 2)
            {
            }
            else
            {
                obj.table = ds.Tables[0];
                obj.MsgList.Add(GetFirst(ds.Tables[1]));
            }


            return obj;
        }

        /// <summary>
        /// 获取箱条码
        /// </summary>
        public static TableModel GetPackageBarcodeInfo(String _PageIndex, String _PageSize, String _Filter)
        {
            TableModel obj = new TableModel();

            // Runs its steps on one connection inside one transaction because the temporary table
            // created below exists only on that connection's session.
            System.Data.IDbConnection conn = DataAccess.GetConn(ConnString);
            System.Data.IDbTransaction tran = DataAccess.OpenTrans(conn);
            try
            {
                // Copies Wms_Bas_Package into a session temp table and adds a RowNum ordered by
                // Companyid. This gives spPub_Pagination2 the RowNum key and sort column it is
                // told to use.
                String sql = "select row_number() OVER (ORDER BY Companyid) RowNum,* into #Wms_Bas_Package from Wms_Bas_Package";
                DataAccess.TranExecuteNonQuery(tran, sql);

                int PageIndex = Util.ToInt(_PageIndex);
                int PageSize = Util.ToInt(_PageSize);

                IDbDataParameter[] arParms = new IDbDataParameter[8];
                arParms[0] = GetDBParamString("@Tables", 50, "#Wms_Bas_Package");
                arParms[1] = GetDBParamString("@PrimaryKey", 50, "RowNum");
                arParms[2] = GetDBParamString("@Sort", 50, "RowNum");
                arParms[3] = GetDBParamInt("@PageIndex", PageIndex);
                arParms[4] = GetDBParamInt("@PageSize", PageSize);
                arParms[5] = GetDBParamString("@Fields", 50, "CompanyID,PackageID,PackageBarCode,BarCode,RuleNum,Remark,ModifyDTM");
                arParms[6] = GetDBParamString("@Filter", 0, _Filter);
                arParms[7] = GetDBParamString("@Group", 50, "");

                // The procedure must run on the same transaction, and so on the same connection,
                // or it could not see #Wms_Bas_Package.
                DataSet ds = DataAccess.TranRunProc("spPub_Pagination2", arParms, tran);

                if (isNull(ds) || ds.Tables.Count < 2)
                {
                }
                else
                {
                    obj.table = ds.Tables[0];
                    obj.MsgList.Add(GetFirst(ds.Tables[1]));
                }
                // The commit is reached only if both the temp-table insert and the pagination call
                // completed without throwing.
                tran.Commit();
            }
            catch (Exception)
            {
                // Any exception rolls the work back and is swallowed. The caller then receives the
                // model as it stood, usually without a table and with no error message.
                tran.Rollback();
            }
            finally
            {
                // The connection is closed whatever the outcome, and the session's temp table goes
                // with it.
                DataAccess.Close(conn);
            }

            return obj;
        }
        /// <summary>
        /// 获取拣货单单据号
        /// </summary>
        public static TableModel GetBillPickBillNo(String _PageIndex, String _PageSize, String _Filter)
        {
            TableModel obj = new TableModel();

            // _Filter is appended verbatim after "Where", so it must be a complete SQL condition.
            // Paging arguments play no part in the query.
            String strSql = "Select * From vwWMS_CheckBillInfo Where " + _Filter;

            DataTable tbData = ExecutQuery(strSql);
            obj.table = tbData;
            // MsgList gets the string "1" in the slot where the paging methods place the GetFirst
            // value of their second table.
            obj.MsgList.Add(1 + "");
            return obj;
        }
        /// <summary>
        /// 获取拣货源单
        /// </summary>
        public static TableModel GetBillPickSourceBill(String _PageIndex, String _PageSize, String _Filter)
        {
            TableModel obj = new TableModel();

            // Pages through vwPub_PickTaskSourceBill4RowNum with the shared pagination helper.
            DataSet ds = GetPaginationTable("vwPub_PickTaskSourceBill4RowNum", _PageIndex, _PageSize, _Filter);

            if (ds == null || ds.Tables.Count < 2)
            {
            }
            else
            {
                obj.table = ds.Tables[0];
                obj.MsgList.Add(GetFirst(ds.Tables[1]));
            }


            return obj;
        }
        #endregion 

        #region 记录
        /// <summary>
        /// Delegates to the string overload with ex.ToString(), which includes the exception type,
        /// message and stack trace.
        /// </summary>
        public static void SaveErrorLog(String connString, String CompanyID, String StockID, String LogFlag, String ErrorCode, Exception ex)
        {
            SaveErrorLog(connString, CompanyID, StockID, LogFlag, ErrorCode, ex.ToString());
        }

        public static void SaveErrorLog(String connString, String CompanyID, String StockID, String LogFlag, String ErrorCode, String ErrorMsg)
        {
            // The row values are formatted into quoted literals in the SQL text, after each one
            // passes through SF. ModifyDTM is set to the database server's clock by getdate().
            String sql = " INSERT INTO Wms_Log(CompanyID, StockID, LogFlag, ErrorCode, ErrorMsg, ModifyDTM) VALUES ('{0}', '{1}', '{2}', '{3}', '{4}', getdate()) ";
            if (ErrorCode == null) ErrorCode = "";
            // Codes of 200 characters or more are cut to 198. A 250-character code, for example,
            // is stored as its first 198 characters, while a 199-character code is kept whole.
            if (ErrorCode.Length >= 200)
            {
                ErrorCode = ErrorCode.Substring(0, 198);
            }
            if (ErrorMsg == null) ErrorMsg = "";
            // Messages of 999 characters or more keep their first 999. A 1500-character stack
            // trace is stored as its first 999 characters.
            if (ErrorMsg.Length >= 999)
            {
                ErrorMsg = ErrorMsg.Substring(0, 999);
            }
            // Null CompanyID and StockID become empty strings before formatting, and the statement
            // runs on the connection string passed in, not on ConnString.
            DataAccess.ExecuteNonQuery(connString, String.Format(sql, SF(CompanyID ?? ""), SF(StockID ?? ""), SF(LogFlag), SF(ErrorCode), SF(ErrorMsg)));
        }
        #endregion

        #region 辅助函数
        /// <summary>
        /// Fills obj.list with one header array of column names followed by one string array per
        /// row. It is the shared version of the conversion that GetBaseData and GetVipInfo write
        /// out inline.
        /// </summary>
        private void DataTable2BasTabelList(BaseDataTable obj, DataTable dt)
        {
            // A null table marks the result failed with a message. An empty but non-null table
            // still adds the header and returns no data rows.
            if (dt == null)
            {
                obj.IsOK = false;
                obj.Msg = "查询数据失败:查询没有执行或执行失败";
                return;
            }
            String[] strColumn = new String[dt.Columns.Count];
            int m = 0;
            foreach (DataColumn dc in dt.Columns)
            {
                strColumn[m] = dc.ColumnName;
                m++;
            }
            obj.list.Add(strColumn);

            foreach (DataRow dr in dt.Rows)
            {
                String[] strRow = new String[dt.Columns.Count];
                int n = 0;
                foreach (Object o in dr.ItemArray)
                {
                    // Cells are converted in ItemArray order, which keeps each value under its
                    // matching header entry.
                    strRow[n] = FormatDBdata(o);
                    n++;
                }
                obj.list.Add(strRow);
            }
        }

        /// <summary>
        /// 测试
        /// </summary>
        public static TableModel GetCurrentTime()
        {
            // Returns the server's local time formatted as a string, for checking that calls reach
            // the service.
            TableModel obj = new TableModel();
            DateTime endTime = System.DateTime.Now;
            // The custom format uses a 24-hour clock, and the same string is placed in both Msg
            // and MsgList.
            String msg = endTime.ToString("yyyy-MM-dd HH:mm:ss");
            obj.Msg = msg;
            obj.MsgList.Add(msg);
            return obj;
        }

        #region 分页
        public static DataSet GetPaginationTable(String _TableName, String _PageIndex, String _PageSize, String _Filter)
        {
            // Calls spPub_Pagination2 for any table or view that carries a RowNum column,
            // returning whatever DataSet it produces. The callers above expect the page in the
            // first table and a second table for GetFirst.
            int PageIndex = Util.ToInt(_PageIndex);
            int PageSize = Util.ToInt(_PageSize);

            IDbDataParameter[] arParms = new IDbDataParameter[8];
            // The table name is sized to 50 characters, and RowNum is used as both primary key and
            // sort order.
            arParms[0] = GetDBParamString("@Tables", 50, _TableName);
            arParms[1] = GetDBParamString("@PrimaryKey", 50, "RowNum");
            arParms[2] = GetDBParamString("@Sort", 50, "RowNum");
            arParms[3] = GetDBParamInt("@PageIndex", PageIndex);
            arParms[4] = GetDBParamInt("@PageSize", PageSize);
            // All fields are selected, the filter is unsized, and an empty group means no
            // grouping.
            arParms[5] = GetDBParamString("@Fields", 50, "*");
            arParms[6] = GetDBParamString("@Filter", 0, _Filter);
            arParms[7] = GetDBParamString("@Group", 50, "");

            return DataAccess.RunProc(ConnString, arParms, "spPub_Pagination2");
        }
        #endregion 分页
        #endregion  辅助函数

        #region  重写
        public static String Table2String(DataSet ds)
        {
            // A null DataSet gives "". Otherwise each table's text is followed by six spaces, so
            // two tables give "A      B      ".
            if (ds == null) return "";
            String str = "";
            foreach (DataTable dt in ds.Tables)
            {
                str += Table2String(dt) + "      ";
            }
            return str;
        }
        public static String Table2String(DataTable dt)
        {
            String str = "";
            // A null table or one with no rows returns the literal text "null", not an empty
            // string.
            if (dt == null || dt.Rows.Count <= 0) return "null";
            foreach (DataRow dr in dt.Rows)
            {
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    // Every cell is followed by "; " and rows are not separated. A table with rows
                    // (A, B) and (C, D) yields "A; B; C; D; ".
                    str += dr[i].ToString() + "; ";
                }
            }
            return str;
        }
        #endregion
    }
}
