/*
 * Runs read-only queries for net sales orders (bill type BC_NetSalOrder) and wraps each first
 * result table in a TableModel. GetAllBills and GetBills list order headers through the stored
 * procedure spBC_SalMasterGetBillList, passing their whole filter as one quoted string argument.
 * GetDetails and GetSurplus return per-size order lines joined with stock for one warehouse.
 * GetBills chains two queries: it collects bill numbers from the header list, then keeps only
 * headers that have a size line whose stock is above the ordered quantity. Each method builds its
 * SQL text with LgcBase.SF around the inputs and runs it through DataAccess.ExecDataSetQuery on
 * LgcBase.ConnString; no state is kept between calls.
 */
using FenbeRel.Model;
using System;
using System.Linq;
using System.Data;
using DBACCESS;

namespace FenbeRel
{
    /// <summary>
    /// Holds only static methods; it derives from LgcBase for the SF helper and the ConnString that
    /// every method here uses.
    /// </summary>
    class LgcGrabOrder : LgcBase
    {
        /// <summary>
        /// 查询单据
        /// </summary>
        /// <param name="begin">开始日期</param>
        /// <param name="end">结束日期</param>
        /// <param name="companyID">公司ID</param>
        /// <param name="post">供应商ID</param>
        /// <param name="bill">单据号</param>
        /// <returns></returns>
        public static TableModel GetAllBills(string begin, string end, string companyID, string post, string bill)
        {
            TableModel result = new TableModel();
            string sql = "";
            // A null or empty post means no supplier filter; any other value adds a VendCustID
            // condition to the filter text.
            if (post == null || post.Equals(""))
            {
                // The filter travels inside one single-quoted procedure argument, so its own
                // quotes are doubled (''HK''), and each input passes through SF twice. The end
                // date gets " 23:59:59" and the begin date " 00:00:00", so equal begin and end
                // cover that whole day. Only status 4 bills match, and bill is a substring match,
                // so an empty bill matches every number.
                sql = "EXECUTE spBC_SalMasterGetBillList ' CompanyID =''HK''  and IsHide = 0   and BillTypeID =''BC_NetSalOrder'' and BillDate <=''" + LgcBase.SF(LgcBase.SF(end)) + " 23:59:59'' and BillDate >=''" + LgcBase.SF(LgcBase.SF(begin)) + " 00:00:00'' and CompanyID=''" + LgcBase.SF(LgcBase.SF(companyID)) + "'' and BillStatus = 4 and billNo like''%" + LgcBase.SF(LgcBase.SF(bill)) + "%''  ',0,2000";
            }
            else
            {
                sql = "EXECUTE spBC_SalMasterGetBillList ' CompanyID =''HK''  and IsHide = 0   and BillTypeID =''BC_NetSalOrder'' and BillDate <=''" + LgcBase.SF(LgcBase.SF(end)) + " 23:59:59'' and BillDate >=''" + LgcBase.SF(LgcBase.SF(begin)) + " 00:00:00'' and CompanyID=''" + LgcBase.SF(LgcBase.SF(companyID)) + "'' and BillStatus = 4 and billNo like''%" + LgcBase.SF(LgcBase.SF(bill)) + "%'' and VendCustID=''" + LgcBase.SF(LgcBase.SF(post)) + "'' ',0,2000";
            }
            // Tables[0] is read without a check, so the procedure must return at least one result
            // set.
            DataSet ds = DataAccess.ExecDataSetQuery(LgcBase.ConnString, sql);
            // Msg gets the same text whether or not rows came back, so the row count of table is
            // the only sign of an empty result.
            result.Msg = "没有数据";
            result.table = ds.Tables[0];
            return result;
        }

        /// <summary>
        /// 查询订单明细
        /// </summary>
        /// <param name="companyID">公司ID</param>
        /// <param name="billNo">订单号</param>
        /// <returns></returns>
        public static TableModel GetDetails(string companyID , string billNo,string stockid)
        {
            TableModel result = new TableModel();
            // Yields one row per order line and size. The LEFT JOINs keep lines that lack a color,
            // unit, size or barcode. Qty and StockQty default to 0 through ISNULL and are cast to
            // int. stockid limits only the stock join, so a size with no stock row in that
            // warehouse still appears, with StockQty 0.
            string sql = "  SELECT a.MaterialCode,a.MaterialShortName,colorName,c.UnitName,convert(int, ISNULL(d.Qty,0)) as Qty, e.SizeName,f.BarCode,convert(int,ISNULL( g.ActualQty,0)) as StockQty FROM vwBC_Sal_OrderDetail a LEFT JOIN   SD_Mat_Color b ON a.Lan = b.lan AND a.ColorID = b.ColorID LEFT JOIN Bas_Unit c ON a.lan = c.lan AND a.UnitID = c.UnitID  LEFT Join BC_Sal_OrderSize d ON d.BillNo = a.BillNo and a.MaterialID = d.MaterialID AND a.CompanyID = d.CompanyID  LEFT JOIN SD_Mat_Size e ON e.SizeID = d.SizeID LEFT JOIN SD_Mat_MaterialSize f ON f.MaterialID = a.MaterialID AND f.SizeID = d.SizeID  LEFT JOIN  SD_Inv_MaterialDetailSize g ON g.CompanyID = a.CompanyID AND g.SizeID = d.SizeID AND g.MaterialID = a.MaterialID and g.StockID='" + LgcBase.SF(stockid) + "'  WHERE a.CompanyID = '" + LgcBase.SF(companyID) + "' AND a.BillNo = '" + LgcBase.SF(billNo) + "' ";
            DataSet ds = DataAccess.ExecDataSetQuery(LgcBase.ConnString, sql);
            result.Msg = "没有数据";
            result.table = ds.Tables[0];
            return result;
        }

        /// 查询发货公司
        /// <param name="companyID">公司ID</param>
        /// <param name="name">名字</param>
        /// <param name="code">编码</param>
        /// <returns></returns>
        public static TableModel GetPostCmmpany(string companyID , string name,string code)
        {
            TableModel result = new TableModel();
            // CHARINDEX('4', VendProperty) > 0 keeps vendors whose property text contains the
            // character 4 anywhere. Code and name are substring matches, so empty values return
            // every such vendor of the company.
            string sql = "SELECT VendCustID,VendCustCode,VendCustName FROM vwSD_VendorManerage WHERE  CompanyID ='" + LgcBase.SF(companyID) + "' AND CHARINDEX('4',VendProperty)>0  AND VendCustCode LIKE '%" + LgcBase.SF(code) + "%' AND VendCustName LIKE '%" + LgcBase.SF(name) + "%';";
            DataSet ds = DataAccess.ExecDataSetQuery(LgcBase.ConnString, sql);
            result.Msg = "没有数据";
            result.table = ds.Tables[0];
            return result;
        }

        /// <summary>
        /// 查询快递公司
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static TableModel GetPostType(string type)
        {
            TableModel result = new TableModel();
            // Returns the names of Sys_State entries under the BC_ExpressType flag whose StateType
            // equals type; this can be zero, one or several rows.
            string sql = "SELECT CNStateName FROM Sys_State WHERE StateFixFlag = 'BC_ExpressType' AND StateType='" + LgcBase.SF(type) + "'";
            DataSet ds = DataAccess.ExecDataSetQuery(LgcBase.ConnString, sql);
            result.Msg="没有查到数据";
            result.table = ds.Tables[0];
            return result;
        }

        /// <summary>
        /// 检测商品库存
        /// </summary>
        /// <param name="companyID">公司ID</param>
        /// <param name="billNo">单据号</param>
        /// <param name="stockid">仓库ID</param>
        /// <returns></returns>
        public static TableModel GetSurplus(string companyID,string billNo,string stockid)
        {
            TableModel result = new TableModel();
            // The same line query as GetDetails, plus a condition that keeps only sizes whose
            // stock is below the ordered quantity. For example, Qty 5 with StockQty 3 is returned,
            // but Qty 5 with StockQty 5 is not. A missing stock row counts as 0, so any positive
            // quantity without stock is returned.
            string sql = "  SELECT a.MaterialCode,a.MaterialShortName,colorName,c.UnitName,convert(int, ISNULL(d.Qty,0)) as Qty, e.SizeName,f.BarCode,convert(int,ISNULL( g.ActualQty,0)) as StockQty FROM vwBC_Sal_OrderDetail a LEFT JOIN   SD_Mat_Color b ON a.Lan = b.lan AND a.ColorID = b.ColorID LEFT JOIN Bas_Unit c ON a.lan = c.lan AND a.UnitID = c.UnitID  LEFT Join BC_Sal_OrderSize d ON d.BillNo = a.BillNo and a.MaterialID = d.MaterialID AND a.CompanyID = d.CompanyID  LEFT JOIN SD_Mat_Size e ON e.SizeID = d.SizeID LEFT JOIN SD_Mat_MaterialSize f ON f.MaterialID = a.MaterialID AND f.SizeID = d.SizeID  LEFT JOIN  SD_Inv_MaterialDetailSize g ON g.CompanyID = a.CompanyID AND g.SizeID = d.SizeID AND g.MaterialID = a.MaterialID and g.StockID='" + LgcBase.SF(stockid) + "'  WHERE a.CompanyID = '" + LgcBase.SF(companyID) + "' AND a.BillNo = '" + LgcBase.SF(billNo) + "' AND convert(int,ISNULL( g.ActualQty,0)) < convert(int, ISNULL(d.Qty,0)); ";
            DataSet ds = DataAccess.ExecDataSetQuery(LgcBase.ConnString, sql);
            result.Msg = "没有数据";
            result.table = ds.Tables[0];
            return result;
        }

        /// <summary>
        /// 检测虚过订单
        /// </summary>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <param name="companyID"></param>
        /// <param name="post"></param>
        /// <param name="bill"></param>
        /// <param name="stockid"></param>
        /// <returns></returns>
        public static TableModel GetBills(string begin, string end, string companyID, string post, string bill,string stockid)
        {
            TableModel result = new TableModel();
            string sql = "";
            // The same header query as GetAllBills but without BillStatus = 4, so orders in any
            // status are listed.
            if (post == null || post.Equals(""))
            {
                sql = "EXECUTE spBC_SalMasterGetBillList ' CompanyID =''HK''  and IsHide = 0   and BillTypeID =''BC_NetSalOrder'' and BillDate <=''" + LgcBase.SF(LgcBase.SF(end)) + " 23:59:59'' and BillDate >=''" + LgcBase.SF(LgcBase.SF(begin)) + " 00:00:00'' and CompanyID=''" + LgcBase.SF(LgcBase.SF(companyID)) + "'' and billNo like''%" + LgcBase.SF(LgcBase.SF(bill)) + "%''  ',0,2000";
            }
            else
            {
                sql = "EXECUTE spBC_SalMasterGetBillList ' CompanyID =''HK''  and IsHide = 0   and BillTypeID =''BC_NetSalOrder'' and BillDate <=''" + LgcBase.SF(LgcBase.SF(end)) + " 23:59:59'' and BillDate >=''" + LgcBase.SF(LgcBase.SF(begin)) + " 00:00:00'' and CompanyID=''" + LgcBase.SF(LgcBase.SF(companyID)) + "'' and billNo like''%" + LgcBase.SF(LgcBase.SF(bill)) + "%'' and VendCustID=''" + LgcBase.SF(LgcBase.SF(post)) + "'' ',0,2000";
            }
            DataSet ds = DataAccess.ExecDataSetQuery(LgcBase.ConnString, sql);
            DataTable dt = ds.Tables[0];

            string str = "";
            // Builds a quoted, comma-separated list of bill numbers; rows A1 and A2 give
            // 'A1','A2', and the trailing comma is cut at the Substring below.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                str += "'" + LgcBase.SF(dt.Rows[i]["BillNo"].ToString()) + "',";
            }
            // With no headers the empty header table is returned at once, which skips the detail
            // query that would otherwise get an empty IN ().
            if (str.Length == 0)
            {
                result.Msg = "没有数据";
                result.table = dt;
                return result;
            }
            str = str.Substring(0, str.Length - 1);
           
            // Unlike GetSurplus, this keeps size lines whose stock is strictly greater than the
            // ordered quantity, across all collected bills. It also selects a.BillNo so each row
            // can be matched to its header.
            string sql1 = " SELECT  a.BillNo, a.MaterialCode,a.MaterialShortName,colorName,c.UnitName,convert(int, ISNULL(d.Qty,0)) as Qty, e.SizeName,f.BarCode,convert(int,ISNULL( g.ActualQty,0)) as StockQty FROM vwBC_Sal_OrderDetail a LEFT JOIN   SD_Mat_Color b ON a.Lan = b.lan AND a.ColorID = b.ColorID LEFT JOIN Bas_Unit c ON a.lan = c.lan AND a.UnitID = c.UnitID  LEFT Join BC_Sal_OrderSize d ON d.BillNo = a.BillNo and a.MaterialID = d.MaterialID AND a.CompanyID = d.CompanyID  LEFT JOIN SD_Mat_Size e ON e.SizeID = d.SizeID LEFT JOIN SD_Mat_MaterialSize f ON f.MaterialID = a.MaterialID AND f.SizeID = d.SizeID  LEFT JOIN  SD_Inv_MaterialDetailSize g ON g.CompanyID = a.CompanyID AND g.SizeID = d.SizeID AND g.MaterialID = a.MaterialID and g.StockID='" + LgcBase.SF(stockid) + "'   WHERE a.CompanyID = '" + LgcBase.SF(companyID) + "'  AND convert(int,ISNULL( g.ActualQty,0)) > convert(int, ISNULL(d.Qty,0)) AND a.BillNo in (" + str + "); ";
            DataSet ds1 = DataAccess.ExecDataSetQuery(LgcBase.ConnString, sql1);
            DataTable dt1 = ds1.Tables[0];
            // Copy and then Clear give an empty table with the header schema, so the result has
            // the same columns as the header list.
            DataTable dt2 = dt.Copy();
            dt2.Clear();
            // A key on BillNo lets Rows.Contains find a bill that was already added, so each
            // header appears once even when several of its lines match.
            dt2.PrimaryKey = new DataColumn[] {dt2.Columns["BillNo"] };
            // Compares every header with every detail row, so the cost is headers times detail
            // rows; kept headers stay in header-list order.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                for (int j = 0; j < dt1.Rows.Count; j++)
                {

                    // Equals compares the two cell values as objects, so a match needs the same
                    // type and value in both BillNo columns.
                    if (dt.Rows[i]["BillNo"].Equals(dt1.Rows[j]["BillNo"]))
                    {
                        if (!dt2.Rows.Contains(dt.Rows[i]["BillNo"]))
                        {
                            dt2.Rows.Add(dt.Rows[i].ItemArray);
                        }
                    }
                }
            }
            result.Msg = "没有数据";
            result.table = dt2;
            return result;
        }

    }
}
