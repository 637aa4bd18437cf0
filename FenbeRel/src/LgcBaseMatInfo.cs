/*
 * Serves paged lookups of goods, sizes, bills, sign-offs, stock locations, cards and stock-take
 * data, and reports the server clock. Most methods return a TableModel: the rows go in table or
 * ds, and MsgList receives one value taken from a secondary result table, which the inline notes
 * call the total count. Rows come by two routes. Some methods call dedicated stored procedures
 * with typed parameters. Others use GetPaginationTable or GetPaginationTable2, which pass a view
 * name, page numbers and a caller-built filter string to a shared pagination procedure.
 * GetBillSize and GetBillCheckCondition work in two steps: they page the bill headers first, then
 * build SQL over the bills on that page.
 */
using System;
using System.Data;
using System.Text;
using DBACCESS;
using Utility;
using FenbeRel.Model;

namespace FenbeRel
{
    /// <summary>
    /// Every member is static, so the class keeps no instance state; ConnString, isNull, GetFirst
    /// and the GetDBParam builders come from LgcBase.
    /// </summary>
    public class LgcBaseMatInfo : LgcBase 
    {

        #region 获取货品基础信息
        /// <summary>
        /// 获取货品基础信息（支持分页）
        /// </summary>
        /// <param name="_PageIndex">页数</param>
        /// <param name="_PageSize">每夜数量</param>
        /// <param name="CompanyID">公司代码</param>
        /// <param name="StockIDList">多个仓库代码由分号隔开</param>
        /// <param name="BeginModifyDTM">起始修改日期，为null则不限制</param>
        /// <param name="EndModifyDTM">终止修改日期，为null则不限制</param>
        /// <returns></returns>
        public static TableModel GetMatSizeInfo(string _PageIndex, string _PageSize, string CompanyID, string StockIDList, string BeginModifyDTM, string EndModifyDTM)
        {
            // This model is returned even when the procedure yields too few tables, so callers
            // then get a model with no table and no count rather than null.
            TableModel model = new TableModel();

            // Page number and size arrive as strings and are converted with Util.ToInt before they
            // become integer parameters.
            Int32 PageIndex = Util.ToInt(_PageIndex);
            Int32 PageSize = Util.ToInt(_PageSize);
            // @QueryType 1 is what separates this call from GetMatInfo, which calls the same
            // procedure with 0 and is marked there as not querying sizes.
            IDbDataParameter[] parms = {GetDBParamInt("@PageIndex",PageIndex),
            GetDBParamInt("@PageSize",PageSize),
            GetDBParamString("@CompanyID",20,CompanyID),
            GetDBParamString("@StockIDList",20,StockIDList),
            GetDBParamString("@BeginModifyDTM",20,BeginModifyDTM),
            GetDBParamString("@EndModifyDTM",20,EndModifyDTM),
            GetDBParamInt("@QueryType",1),
            };
            // The expected result shape is table 0 holding the requested page and table 1 holding
            // the count.
            DataSet ds = DataAccess.RunProc(ConnString, parms, "spQUAVABEX_GetMatSizeInfo");
            if (!isNull(ds) && ds.Tables.Count >= 2)//全部数据
            {
                model.table = ds.Tables[0];//当前页数据：
                // GetFirst reduces table 1 to a single value, which becomes MsgList[0]; nothing
                // else from table 1 is kept.
                model.MsgList.Add(GetFirst(ds.Tables[1]));//总数量
            }
            return model;//全量数据
        }
        #endregion
        #region 获取单据尺码资料信息
        /// <summary>
        /// 获取单据尺码资料信息
        /// </summary>
        /// <param name="_PageIndex">页码</param>
        /// <param name="_PageSize">每页数量</param>
        /// <param name="CompanyID">公司代码</param>
        /// <param name="StockID">仓库代码</param>
        /// <param name="BeginModifyDTM">开始时间</param>
        /// <param name="EndModifyDTM">截至时间</param>
        /// <returns></returns>
        public static TableModel GetBillSizeInfo(string _PageIndex, string _PageSize, string CompanyID, string StockID, string BeginModifyDTM, string EndModifyDTM)
        {
            TableModel model = new TableModel();

            int PageIndex = Util.ToInt(_PageIndex);
            int PageSize = Util.ToInt(_PageSize);
            // Unlike GetMatSizeInfo, this takes a single StockID with size 40 and also sends
            // @QuerySys 0.
            IDbDataParameter[] param = { 
             GetDBParamInt("@PageIndex",PageIndex),
             GetDBParamInt("@PageSize",PageSize),
             GetDBParamString("@CompanyID",20,CompanyID),
             GetDBParamString("@StockID",40,StockID),
             GetDBParamString("@BeginModifyDTM",40,BeginModifyDTM),
             GetDBParamString("@EndModifyDTM",40,EndModifyDTM),
             GetDBParamInt("@QueryType",1),
             GetDBParamInt("@QuerySys",0)
            };
            DataSet ds = DataAccess.RunProc(ConnString, param, "spQUAVABEX_GetBillSizeInfo");

            // At least four result tables are required here, against two elsewhere. The whole
            // DataSet is handed on rather than one table, and the count is read from table 2, not
            // table 1.
            if (!isNull(ds) && ds.Tables.Count >= 4)
            {
                model.ds = ds;
                model.MsgList.Add(GetFirst(ds.Tables[2]));
            }
            else
            {
                // On a null or short result an empty DataSet is set, so model.ds is never left
                // unset by this method; the sibling methods leave table unset instead.
                model.ds = new DataSet();
            }
            return model;
        }
        #endregion

        #region 获取货品资料信息
        /// <summary>
        /// 获取货品基础信息（支持分页）
        /// </summary>
        /// <param name="_PageIndex">页数</param>
        /// <param name="_PageSize">每夜数量</param>
        /// <param name="CompanyID">公司代码</param>
        /// <param name="StockIDList">多个仓库代码由分号隔开</param>
        /// <param name="BeginModifyDTM">起始修改日期，为null则不限制</param>
        /// <param name="EndModifyDTM">终止修改日期，为null则不限制</param>
        /// <returns></returns>
        public static TableModel GetMatInfo(string _PageIndex, string _PageSize, string CompanyID, string StockIDList, string BeginModifyDTM, string EndModifyDTM)
        {
            TableModel model = new TableModel();

            Int32 PageIndex = Util.ToInt(_PageIndex);
            Int32 PageSize = Util.ToInt(_PageSize);
            IDbDataParameter[] parms = { GetDBParamInt("@PageIndex",PageIndex),
            GetDBParamInt("@PageSize",PageSize),
            GetDBParamString("@CompanyID",20,CompanyID),
            GetDBParamString("@StockIDList",20,StockIDList),
            GetDBParamString("@BeginModifyDTM",20,BeginModifyDTM),
            GetDBParamString("@EndModifyDTM",20,EndModifyDTM),
            GetDBParamInt("@QueryType",0)
            }; //不查尺码
            // This uses the same procedure and result handling as GetMatSizeInfo and differs only
            // in @QueryType, so a change to the procedure's table order affects both methods.
            DataSet ds = DataAccess.RunProc(ConnString, parms, "spQUAVABEX_GetMatSizeInfo");
            if (!isNull(ds) && ds.Tables.Count >= 2)//全部数据
            {
                model.table = ds.Tables[0];//当前页数据：
                model.MsgList.Add(GetFirst(ds.Tables[1]));//总数量
            }
            return model;//全量数据
        }

        #endregion

        #region 获取单据主表信息
        /// <summary>
        /// 获取单据主表信息
        /// </summary>
        /// <param name="_PageIndex">页码</param>
        /// <param name="_PageSize">每页数量</param>
        /// <param name="_Filter">查询条件：公司ID,单据编号,单据模块,单据类型,往来单位ID,创建日期从,创建日期至,单据状态,单据标识,查询类型,单据日期从,单据日期至,备注,验收仓,发货仓,验收商铺,验收人员,发货商铺,发货人员,制单人员,审核人员,作废人员</param>
        /// <returns></returns>
        public static TableModel GetBillMaster(string _PageIndex, string _PageSize, string _Filter)
        {
            TableModel model = new TableModel();
            // The header view and the size view are passed together to spPub_Pagination3. The full
            // DataSet goes to model.ds, and table 1 supplies the count.
            DataSet ds = GetPaginationTable2("vwPub_BillMaster4RowNum", "vwPub_BillSize4RowNum", _PageIndex, _PageSize, _Filter);
            // The empty true branch means a null or short result leaves the model with neither ds
            // nor count.
            if (isNull(ds) || ds.Tables.Count < 2) { }
            else
            {
                model.ds = ds;
                model.MsgList.Add(GetFirst(ds.Tables[1]));
            }
            return model;
        }
        #endregion

        #region 获取单据尺码信息
        /// <summary>
        /// 获取单据尺码信息
        /// </summary>
        /// <param name="_PageIndex">页码</param>
        /// <param name="_PageSize">每页数量</param>
        /// <param name="_Filter">查询条件：公司ID,单据编号,单据模块,单据类型,往来单位ID,创建日期从,创建日期至,单据状态,单据标识,查询类型,单据日期从,单据日期至,备注,验收仓,发货仓,验收商铺,验收人员,发货商铺,发货人员,制单人员,审核人员,作废人员</param>
        /// <returns></returns>
        public static TableModel GetBillSize(string _PageIndex, string _PageSize, string _Filter)
        {
            TableModel model = new TableModel();

            //先获取分页的单据
            DataSet first = GetPaginationTable("vwPub_BillMaster4RowNum", _PageIndex, _PageSize, _Filter);

            // If the header page is missing or short, no line query is run. Otherwise the line
            // rows from SD_Inv_MoveSize are fetched only for the bill numbers on this page, so the
            // page size bounds how many bills the second query covers.
            if (isNull(first) || first.Tables.Count < 2)
            { }
            else
            {
                DataTable dt = first.Tables[0];
                String strJoin = "";
                String strWhere = "";
                //拼接查询语句
                strJoin = @"
SELECT a.CompanyID,a.BillNo,b.BillTypeID,a.Sequence,a.MaterialID,a.SizeID,c.BarCode,b.InStockID AS StockID,a.OutQty AS Qty,b.ModifyDTM
FROM  SD_Inv_MoveSize a INNER JOIN SD_Inv_MoveMaster b 
ON a.CompanyID = b.CompanyID AND a.BillNo = b.BillNo
LEFT JOIN SD_Mat_MaterialSize c ON a.MaterialID = c.MaterialID AND a.SizeID = c.SizeID
WHERE a.CompanyID = {0} AND a.BillNo IN ({1})
";
                // The loop builds the IN list. For two rows it produces SPF(A) + "," + SPF(B) +
                // ",", and TrimEnd on the next line reduces that to SPF(A),SPF(B).
                foreach (DataRow row in dt.Rows)
                {
                    strWhere = strWhere + SPF(row["BillNo"].ToString()) + ",";
                }
                strWhere = strWhere.TrimEnd(new char[] { ',' });
                // {0} takes the CompanyID of the first row only, and {1} takes the comma list of
                // bill numbers.
                strJoin = string.Format(strJoin, SPF(dt.Rows[0]["CompanyID"].ToString()), strWhere);

                //执行查询获取单据尺码信息
                DataTable temp = DataAccess.ExecDataTableQuery(ConnString, strJoin);
                // The line-level rows become model.table, but the count still comes from the
                // header paging (first.Tables[1]), so it counts bills, not lines.
                model.table = temp;
                model.MsgList.Add(GetFirst(first.Tables[1]));
            }
            return model;
        }
        #endregion

        #region 获取单据过账信息
        /// <summary>
        /// 获取单据过账信息
        /// </summary>
        /// <param name="_PageIndex">页码</param>
        /// <param name="_PageSize">每页数量</param>
        /// <param name="_Filter">查询条件：公司ID,单据号码,签核人员类型,签核人员,签核状态</param>
        /// <returns></returns>
        public static TableModel GetBillSign(string _PageIndex, string _PageSize, string _Filter)
        {
            TableModel model = new TableModel();

            // _Filter is passed straight to the pagination procedure; the summary lists the fields
            // callers filter on.
            DataSet ds = GetPaginationTable("vwPub_BillSign4RowNum", _PageIndex, _PageSize, _Filter);
            if (isNull(ds) || ds.Tables.Count < 2) { }
            else
            {
                model.table = ds.Tables[0];
                model.MsgList.Add(GetFirst(ds.Tables[1]));
            }
            return model;
        }
        #endregion

        #region 获取货柜基础资料
        /// <summary>
        /// 获取货柜基础资料
        /// </summary>
        /// <param name="_PageIndex">第几页</param>
        /// <param name="_PageSize">每页数量</param>
        /// <param name="_Filter">查询条件</param>
        /// <returns></returns>
        public static TableModel GetStockInfo(string _PageIndex, string _PageSize, string _Filter)
        {
            TableModel model = new TableModel();
            // This follows the shared pattern: a page of vwPub_StockInfo4RowNum goes in table and
            // the count comes from table 1.
            DataSet ds = GetPaginationTable("vwPub_StockInfo4RowNum", _PageIndex, _PageSize, _Filter);
            if (isNull(ds) || ds.Tables.Count < 2) { }
            else
            {
                model.table = ds.Tables[0];
                model.MsgList.Add(GetFirst(ds.Tables[1]));
            }
            return model;
        }
        #endregion

        #region 尺码信息
        /// <summary>
        /// 获取商品尺寸信息
        /// </summary>
        /// <param name="_PageIndex">第几页</param>
        /// <param name="_PageSize">每页数量</param>
        /// <param name="_Filter">查询条件</param>
        /// <returns></returns>
        public static TableModel GetSizeInfo(string _PageIndex, string _PageSize, string _Filter)
        {
            TableModel model = new TableModel();
            // This follows the same shared pattern over vwPub_SizeInfo4RowNum.
            DataSet ds = GetPaginationTable("vwPub_SizeInfo4RowNum", _PageIndex, _PageSize, _Filter);
            if (isNull(ds) || ds.Tables.Count < 2) { }
            else
            {
                model.table = ds.Tables[0];
                model.MsgList.Add(GetFirst(ds.Tables[1]));
            }
            return model;
        }
        #endregion

        #region 卡信息
        /// <summary>
        /// 获取卡信息
        /// </summary>
        /// <param name="_PageIndex">第几页</param>
        /// <param name="_PageSize">每页数量</param>
        /// <param name="_Filter">查询条件</param>
        /// <returns></returns>
        public static TableModel GetCardInfo(string _PageIndex, string _PageSize, string _Filter)
        {
            TableModel model = new TableModel();
            // This follows the same shared pattern over vwPub_CardInfo4RowNum.
            DataSet ds = GetPaginationTable("vwPub_CardInfo4RowNum", _PageIndex, _PageSize, _Filter);
            if (isNull(ds) || ds.Tables.Count < 2) { }
            else
            {
                model.table = ds.Tables[0];
                model.MsgList.Add(GetFirst(ds.Tables[1]));
            }
            return model;
        }
        #endregion

        #region 检查盘点货品信息
        /// <summary>
        /// 获取盘点货品信息
        /// </summary>
        /// <param name="_PageIndex">第几页</param>
        /// <param name="_PageSize">每页数量</param>
        /// <param name="_Filter">查询条件</param>
        /// <returns></returns>
        public static TableModel GetBillCheckCondition(string _PageIndex, string _PageSize, string _Filter)
        {
            TableModel model = new TableModel();
            //先获取盘点单
            DataSet first = GetPaginationTable("vwPub_BillCheckMster4RowNum", _PageIndex, _PageSize, _Filter);
            // The stock-take headers are paged first. Only when that page exists is a per-bill
            // material query assembled and run.
            if (isNull(first) || first.Tables.Count < 2) { }
            else
            {
                DataTable firstTable = first.Tables[0];
                StringBuilder sb = new StringBuilder();
                // This template is filled once per bill: {0} and {1} are the SPF-wrapped company
                // and bill number. They appear both as output columns and in the filter, and each
                // size row's MaterialID is replaced by the BarCode of SD_Mat_MaterialSize under
                // the alias MaterialID.
                string strSql = @"
SELECT DISTINCT {0} CompanyID, {1} BillNo ,b.BarCode MaterialID From ( 
SELECT MaterialID FROM SD_Inv_CheckSize a WHERE a.CompanyID = {0} AND a.BillNo = {1} 
) a INNER JOIN SD_Mat_MaterialSize b ON a.MaterialID = b.MaterialID 
";
                //遍历每个单据
                for (int i = 0; i < firstTable.Rows.Count; i++)
                {
                    DataRow w = firstTable.Rows[i];
                    string CompanyID = w["CompanyID"].ToString();
                    string BillNo = w["BillNo"].ToString();
                    string strTemp = string.Format(strSql, SPF(CompanyID), SPF(BillNo));
                    sb.Append(strTemp);
                    // Union All goes between the per-bill selects, never after the last one. For
                    // example, three bills give S1 Union All S2 Union All S3.
                    if (i < firstTable.Rows.Count - 1)
                    {
                        sb.Append(" Union All ");
                    }
                }
                // The whole page is covered in one round trip. DISTINCT removes repeats within
                // each bill's select, while Union All keeps the rows of different bills apart.
                model.table = DataAccess.ExecDataTableQuery(ConnString, sb.ToString());
                model.MsgList.Add(GetFirst(first.Tables[1]));
            }
            return model;
        }

        /// <summary>
        /// Returns the same paged stock-take headers that GetBillCheckCondition expands, without
        /// the material lookup.
        /// </summary>
        public static TableModel GetBillCheckMaster(string _PageIndex, string _PageSize, string _Filter)
        {
            TableModel model = new TableModel();
            DataSet ds = GetPaginationTable("vwPub_BillCheckMster4RowNum", _PageIndex, _PageSize, _Filter);
            if (isNull(ds) || ds.Tables.Count < 2) { }
            else
            {
                model.table = ds.Tables[0];
                model.MsgList.Add(GetFirst(ds.Tables[1]));
            }
            return model;
        }
        #endregion

        #region 公用基础方法
        /// <summary>
        /// 通用分页获取数据
        /// </summary>
        /// <param name="_TableName">表名称</param>
        /// <param name="_PageIndex">第几页</param>
        /// <param name="_PageSize">每页数量</param>
        /// <param name="_Filter">自定义查询条件</param>
        /// <returns></returns>
        public static DataSet GetPaginationTable(string _TableName, string _PageIndex, string _PageSize, string _Filter)
        {
            int iPageIndex = Util.ToInt(_PageIndex);
            int iPageSize = Util.ToInt(_PageSize);
            // Primary key and sort are both fixed to RowNum, fields to * and grouping to empty, so
            // only the view name, page number, page size and filter vary between callers.
            IDbDataParameter[] param = { 
             GetDBParamString("@Tables",50,_TableName),
             GetDBParamString("@PrimaryKey",50,"RowNum"),
             GetDBParamString("@Sort",50,"RowNum"),
             GetDBParamInt("@PageIndex",iPageIndex),
             GetDBParamInt("@PageSize",iPageSize),
             GetDBParamString("@Fields",50,"*"),
             GetDBParamString("@Filter",0,_Filter),
             GetDBParamString("@Group",50,"")
            };
            // The raw DataSet is returned; each caller checks it for null and for at least two
            // tables itself.
            return DataAccess.RunProc(ConnString, param, "spPub_Pagination2");
        }

        public static DataSet GetPaginationTable2(string _TableName, string _TableName1, string _PageIndex, string _PageSize, string _Filter)
        {
            int iPageIndex = Util.ToInt(_PageIndex);
            int iPageSize = Util.ToInt(_PageSize);
            // This matches GetPaginationTable except that a second view goes in @Tables1 and
            // spPub_Pagination3 is called; GetBillMaster is its caller here.
            IDbDataParameter[] param = { 
             GetDBParamString("@Tables",50,_TableName),
             GetDBParamString("@Tables1",50,_TableName1),
             GetDBParamString("@PrimaryKey",50,"RowNum"),
             GetDBParamString("@Sort",50,"RowNum"),
             GetDBParamInt("@PageIndex",iPageIndex),
             GetDBParamInt("@PageSize",iPageSize),
             GetDBParamString("@Fields",50,"*"),
             GetDBParamString("@Filter",0,_Filter),
             GetDBParamString("@Group",50,"")
            };
            return DataAccess.RunProc(ConnString, param, "spPub_Pagination3");
        }

        /// <summary>
        /// 获取当前时间
        /// </summary>
        /// <returns></returns>
        public static TableModel GetCurrentTime()
        {
            TableModel model = new TableModel();
            // The time is local server time from DateTime.Now, not UTC.
            DateTime dt = DateTime.Now;
            string curTime = dt.ToString("yyyy-MM-dd HH:mm:ss");
            // The time string is the only MsgList entry, and table stays unset.
            model.MsgList.Add(curTime);
            return model;
        }

        #endregion
    }
}
