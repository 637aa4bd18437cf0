/*
 * Reads inventory and packing-bill data for one company through parameterized SQL run by the
 * inherited ExecuteQuery, and wraps each result in a TableModel whose IsOK and Msg report
 * failures. QueryStockInv chooses one of two queries from a checkType string, QueryBoxWork lists
 * packing bills in a date range, and QueryBoxWorkDetial returns one bill's lines together with a
 * per-barcode total. PrintBoxWorkDetial runs a grouped material query and a full detail query,
 * then merges them in memory into a one-column table of print lines: a box header, then for each
 * material a summary line followed by its size and quantity lines.
 */
using System;
using System.Data;
using System.Linq;

using DBACCESS;
using FenbeRel.Model;

namespace FenbeRel
{
    public class LgcInvQuery : LgcBase
    {
        /*
         * @Description 查询库存
         * @CompanyID   法人ID
         * @StockID     仓库ID
         * @BarCode     当前条码
         */
        public static TableModel QueryStockInv(string CompanyID, string StockID, String BarCode, String checkType)
        {
            TableModel ret = new TableModel();
            // CompanyID, StockID and BarCode are required for both query types, while checkType is
            // not checked here and falls through to the unknown-type branch when it matches
            // neither string.
            if (false == CheckArrIsNull(new string[] { CompanyID, StockID, BarCode }))
            {
                ret.IsOK = false;
                ret.Msg = "必填参数不能为空";
                return ret;
            }
            string query_sql = "";
            // Inv_Query reads stock holdings in one stock: a row matches the material owning the
            // exact barcode (TOP 1 picks one when the barcode repeats) or any material whose
            // MaterialCode starts with the scanned text, so a code prefix returns all its sizes
            // held there. The inner join on AllowUsed = 1 drops materials without an enabled price
            // row for the company.
            if ("Inv_Query".Equals(checkType))
            {
                query_sql = @"
SELECT a.MaterialID, a.SizeID, b.BarCode, c.MaterialCode, c.MaterialShortName, c.ColorID, mc.ColorName, d.SizeName, a.ActualQty,
       mp.RetailPrice
FROM   SD_Inv_MaterialDetailSize a
       INNER JOIN SD_Mat_Material c ON a.MaterialID = c.MaterialID
       INNER JOIN SD_Mat_Size d ON a.SizeID = d.SizeID
       INNER JOIN SD_Mat_MaterialSize b
         ON a.MaterialID = b.MaterialID
         AND a.SizeID = b.SizeID
       INNER JOIN SD_Mat_Color mc ON c.ColorID = mc.ColorID
       INNER JOIN SD_Mat_MaterialParam mp
         ON a.CompanyID = mp.CompanyID
         AND a.MaterialID = mp.MaterialID
         AND mp.AllowUsed = 1
WHERE  a.CompanyID = @CompanyID
AND    a.StockID = @StockID
AND    (a.MaterialID = (SELECT TOP 1 MaterialID
                       FROM   SD_Mat_MaterialSize
                       WHERE  BarCode = @BarCode)
        or a.MaterialID in (SELECT  MaterialID 
                       FROM SD_Mat_Material
                       WHERE  MaterialCode Like @BarCode + '%'))";
            // @BarCode is bound once and serves both the exact-barcode subquery and the prefix
            // match.
            IDbDataParameter[] parameters = new IDbDataParameter[] {
                GetDBParamString("@CompanyID",0,CompanyID),
                GetDBParamString("@StockID",0,StockID),
                GetDBParamString("@BarCode", 0, BarCode),
            };
            System.Data.DataTable dtb = ExecuteQuery(query_sql, parameters);
            ret.table = dtb;
            return ret;
            }
            else if ("Printe_Query".Equals(checkType))
            {
                // Printe_Query ignores stock holdings and reads catalog data for the exact barcode
                // only; colour is a left join, so a material without a colour row still returns,
                // while a missing size or enabled price row drops it.
                query_sql = @"
SELECT b.MaterialID, b.SizeID, b.BarCode, c.MaterialCode, c.MaterialShortName, d.SizeName, col.ColorName, mp.RetailPrice
FROM   SD_Mat_MaterialSize b
       INNER JOIN SD_Mat_Size d ON b.SizeID = d.SizeID
       INNER JOIN SD_Mat_Material c ON b.MaterialID = c.MaterialID
       LEFT JOIN SD_Mat_Color col ON c.ColorID = col.ColorID
       INNER JOIN SD_Mat_MaterialParam mp
         ON mp.CompanyID = @CompanyID
         AND b.MaterialID = mp.MaterialID
         AND mp.AllowUsed = 1
WHERE  b.BarCode = @BarCode
";
                // StockID is not bound here, although the check above required it.
                IDbDataParameter[] parameters = new IDbDataParameter[] {
                GetDBParamString("@CompanyID",0,CompanyID),
                GetDBParamString("@BarCode", 0, BarCode),
            };
                System.Data.DataTable dtb = ExecuteQuery(query_sql, parameters);
                ret.table = dtb;
                return ret;
            }

            else {
                // Any other checkType, including null, returns a failure without touching the
                // database.
                ret.Msg = "未知类型null";
                ret.IsOK = false;
                return ret;
            }
        }

        /// <summary>
        /// Lists Inv_PackNo bills for one company and stock whose BillDate lies between BeginTime
        /// and EndTime inclusive, with operator, checker, stock and status names joined in.
        /// </summary>
        public static TableModel QueryBoxWork(string CompanyID, string BeginTime,string EndTime, string filter,string StockID)
        {
            TableModel ret = new TableModel();
            if (false == CheckArrIsNull(new string[] { CompanyID, BeginTime, EndTime,StockID }))
            {
                ret.IsOK = false;
                ret.Msg = "必填参数不能为空";
                return ret;
            }

            // The caller's text is kept for the @Filter parameter, because filter itself is then
            // reused to hold the SQL fragment appended to the WHERE clause.
            string filterValue = filter;
            // A non-empty filter becomes a BillNo prefix match, e.g. "PN01" matches every bill
            // number starting with PN01.
            if (false == isNull(filter)) {
                filter = " And BillNo like @Filter + '%'";
            }

            string query_sql = @"
Select * From (
Select a.CompanyID, a.BillNo, a.BillTypeID, a.BillDate, a.CheckDate, a.Operator, s.UserName as OperatorName, s.UserCode as OperatorCode, a.ReceiptBillNo, a.StockID, f.StockCode as StockCode, f.StockName as StockName, a.Checker, a.Remark, k.UserName as CheckerName, k.UserCode as CheckerCode, a.ModifyDTM, a.BillStatus, FF.StateName as BillStateName 
From SD_Inv_PackNoMaster a  
Left Join Sys_User as s On a.Operator = s.UserID  
Left Join Bas_Stock as f On f.Lan = 0 And a.StockID = f.StockID  
Left Join Sys_User as k On a.Checker = k.UserID  
Left Join (Select StateId, StateType, CNStateName as StateName From Sys_State Where StateFixFlag = 'SD_AdjustStatus') as FF 
On a.BillStatus = FF.StateType ) a 
Where CompanyID =@CompanyID  and BillTypeID ='Inv_PackNo' and StockID=@StockID and BillDate >=@BeginTime  and BillDate <= @EndTime" + filter;
            // @Filter is always bound, as an empty string when filter is null, so the parameter
            // list stays the same whether or not the fragment was appended.
            IDbDataParameter[] parameters = new IDbDataParameter[] {
                GetDBParamString("@CompanyID",0,CompanyID),
                GetDBParamString("@BeginTime",0,BeginTime),
                GetDBParamString("@EndTime",0,EndTime),
                GetDBParamString("@StockID", 0, StockID),
                GetDBParamString("@Filter", 0, filterValue ?? ""),
            };
            System.Data.DataTable dtb1 = ExecuteQuery(query_sql, parameters);
            // An empty result is reported as a failure with a null table, unlike
            // QueryBoxWorkDetial, which returns an empty table.
            if (dtb1.Rows.Count < 1)
            {
                ret.table = null;
                ret.IsOK = false;
                ret.Msg = "无法查询到相关数据";
                return ret;
            }
            ret.table = dtb1;
            return ret;
        }

        /// <summary>
        /// Returns every line of one packing bill, optionally narrowed to a box by its number or
        /// box code, each joined with the total quantity for the same barcode.
        /// </summary>
        public static TableModel QueryBoxWorkDetial(string CompanyID, string BillNo, string BarCode)
        {
            TableModel ret = new TableModel();
            if (false == CheckArrIsNull(new string[] { CompanyID, BillNo}))
            {
                ret.IsOK = false;
                ret.Msg = "必填参数不能为空";
                return ret;
            }

            string filter = "";
            if (!isNull(BarCode)) {
                filter = filter +  "and ( PackBoxNoCode=@BarCode Or PackBoxNo=@BarCode)";
            }

            // The gc subquery groups SD_Inv_PackNoDetail by barcode over all bills and companies,
            // so AllQty sums Qty across every bill; lines whose material and size have no barcode
            // drop out, since a null BarCode never satisfies the inner join.
            string query_sql = @"
Select * From (
Select a.CompanyID, a.BillNo, a.Sequence, a.PackBoxNo,c.BarCode, a.PackBoxNoCode, a.MaterialID, a.MaterialCode, m.ColorName as ColorName, a.ObjectID, a.ObjectName, a.ObjectCode, a.SizeID, s.SizeName as SizeName, s.SizeCode as SizeCode, CONVERT(int,a.CargoQty) As Qty, a.ReqQty, a.SourceBillNo, a.Remark, a.ModifyDTM, a.TypeID, a.SourcebtID 
From SD_Inv_PackNoDetail a  Left Join vwSD_Material as m 
On m.Lan = 0 And a.MaterialID = m.MaterialID and a.CompanyID=m.CompanyID  Left Join SD_Mat_Size as s On s.Lan = 0 And a.SizeID = s.SizeID 
left join SD_Mat_MaterialSize c on c.SizeID=a.SizeID and c.MaterialID=a.MaterialID ) a 
inner join (
Select c.BarCode,CONVERT(int,sum(a.Qty)) As AllQty
From SD_Inv_PackNoDetail a  Left Join vwSD_Material as m 
On m.Lan = 0 And a.MaterialID = m.MaterialID and a.CompanyID=m.CompanyID  Left Join SD_Mat_Size as s On s.Lan = 0 And a.SizeID = s.SizeID 
left join SD_Mat_MaterialSize c on c.SizeID=a.SizeID and c.MaterialID=a.MaterialID Group by c.BarCode) gc on gc.BarCode=a.BarCode
Where CompanyID = @CompanyID and BillNo = @BillNo "+ filter+"";
            IDbDataParameter[] parameters = new IDbDataParameter[] {
                GetDBParamString("@CompanyID",0,CompanyID),
                GetDBParamString("@BillNo",0,BillNo),
                GetDBParamString("@BarCode",0,BarCode ?? ""),
            };
            System.Data.DataTable dtb1 = ExecuteQuery(query_sql, parameters);
            ret.table = dtb1;
            return ret;
        }

        /// <summary>
        /// Builds print text for a packing bill as a table with a single column named type, each
        /// row being one line that ends in a carriage return.
        /// </summary>
        public static TableModel PrintBoxWorkDetial(string CompanyID, string BillNo, string BarCode)
        {
            TableModel ret = new TableModel();
            if (false == CheckArrIsNull(new string[] { CompanyID, BillNo }))
            {
                ret.IsOK = false;
                ret.Msg = "必填参数不能为空";
                return ret;
            }

            string filter = "";
            if (!isNull(BarCode))
            {
                // The fragment opens with where because the grouped select it is appended to has
                // no WHERE clause of its own.
                filter = "where" + filter + " gc.PackBoxNoCode=@BarCode or PackBoxNo=@BarCode";
            }

            // The batch copies the bill's lines into a temporary table and then selects the
            // distinct MaterialID and ColorName pairs from it; that grouped select is the only
            // statement returning rows, and it drives the outer loop below.
            string query_sql = @"CREATE TABLE #BoxWorkDetail(CompanyID VARCHAR(60), BillNo VARCHAR(60), Sequence VARCHAR(60), PackBoxNo VARCHAR(60), PackBoxNoCode VARCHAR(60), MaterialID VARCHAR(60), ColorName VARCHAR(60), ObjectName VARCHAR(60), SizeName VARCHAR(60), Qty int);
INSERT INTO #BoxWorkDetail Select * From (
Select a.CompanyID, a.BillNo, a.Sequence,a.PackBoxNo, a.PackBoxNoCode, a.MaterialID, m.ColorName as ColorName, a.ObjectName, s.SizeName as SizeName, CONVERT(int,a.CargoQty) As Qty
From SD_Inv_PackNoDetail a  Left Join vwSD_Material as m 
On m.Lan = 0 And a.MaterialID = m.MaterialID and a.CompanyID=m.CompanyID  Left Join SD_Mat_Size as s On s.Lan = 0 And a.SizeID = s.SizeID ) a 
Where CompanyID = @CompanyID and BillNo = @BillNo ;
select gc.MaterialID ,gc.ColorName from #BoxWorkDetail gc " + filter  +" group by gc.MaterialID, gc.ColorName ";
            IDbDataParameter[] parameters = new IDbDataParameter[] {
                GetDBParamString("@CompanyID",0,CompanyID),
                GetDBParamString("@BillNo",0,BillNo),
                GetDBParamString("@BarCode",0,BarCode ?? ""),
            };
            System.Data.DataTable dtb1 = ExecuteQuery(query_sql, parameters);
            // With no materials there is nothing to print, so a failure is returned before the
            // second query runs.
            if (dtb1.Rows.Count < 1)
            {
                ret.table = null;
                ret.IsOK = false;
                ret.Msg = "无法查询到相关数据";
                return ret;
            }

            string filter2= "";
            if (!isNull(BarCode))
            {
                filter2 = filter2 + " and (PackBoxNoCode=@BarCode or PackBoxNo=@BarCode)";
            }

            // Reads the same bill's lines in full with the same optional box condition, ordered by
            // ObjectID so the detail lines print in that order.
            string query_sql1 = @"
Select * From (
Select a.CompanyID, a.BillNo, a.Sequence, a.PackBoxNo, a.PackBoxNoCode, a.MaterialID, a.MaterialCode, m.ColorName as ColorName, a.ObjectID, a.ObjectName, a.ObjectCode, a.SizeID, s.SizeName as SizeName, s.SizeCode as SizeCode, CONVERT(int,a.CargoQty) As Qty, a.ReqQty, a.SourceBillNo, a.Remark, a.ModifyDTM, a.TypeID, a.SourcebtID 
From SD_Inv_PackNoDetail a  Left Join vwSD_Material as m 
On m.Lan = 0 And a.MaterialID = m.MaterialID and a.CompanyID=m.CompanyID  Left Join SD_Mat_Size as s On s.Lan = 0 And a.SizeID = s.SizeID ) a 
Where CompanyID = @CompanyID and BillNo = @BillNo " + filter2 + " ORDER BY ObjectID"; 
            IDbDataParameter[] parameters2 = new IDbDataParameter[] {
                GetDBParamString("@CompanyID",0,CompanyID),
                GetDBParamString("@BillNo",0,BillNo),
                GetDBParamString("@BarCode",0,BarCode ?? ""),
            };

            System.Data.DataTable dtb2 = ExecuteQuery(query_sql1, parameters2);
            if (dtb2.Rows.Count < 1)
            {
                ret.table = null;
                ret.IsOK = false;
                ret.Msg = "无法查询到相关数据";
                return ret;
            }

            // qty totals every selected line for the header, e.g. lines of 3, 2 and 5 give 10.
            int qty = 0;
            for(int i=0;i<dtb2.Rows.Count;i++)
            {
                qty += int.Parse((dtb2.Rows[i])["Qty"].ToString());
            }

            System.Data.DataTable dtb = new System.Data.DataTable();
            DataColumnCollection columns = dtb.Columns;
            columns.Add("type", typeof(String));
            DataRow dtbRow = dtb.NewRow();
            // The header takes PackBoxNo from the first row, the lowest ObjectID, and pairs it
            // with the total over all selected rows.
            dtbRow["type"] = "箱号:" + dtb2.Rows[0]["PackBoxNo"].ToString() + "   数量:"+ qty+"\r";
            dtb.Rows.Add(dtbRow);
            

            for (int j=0;j< dtb1.Rows.Count;j++) {
                int num = 0;
                string no = dtb1.Rows[j]["MaterialID"].ToString();
                string color = dtb1.Rows[j]["ColorName"].ToString();

                // num sums by MaterialID alone, so a material grouped under two colours shows the
                // same combined count on both summary lines.
                for(int k=0;k< dtb2.Rows.Count; k++)
                {
                    if (no.Equals(dtb2.Rows[k]["MaterialID"].ToString()))
                    {
                        num += int.Parse((dtb2.Rows[k])["Qty"].ToString());
                    }
                }
                //第一行
                dtbRow = dtb.NewRow();
                dtbRow["type"] = "货号:" + no + " 颜色:" + color + "\r数量:" + num+"\r";
                dtb.Rows.Add(dtbRow);

                //从总表里查询明细
                DataRow[] dtb2Arr = null;
                // The DataTable filter is built by quoting the values into the expression text,
                // and repeats the box condition already applied in SQL.
                if (!isNull(BarCode))
                {
                    dtb2Arr = dtb2.Select("MaterialID='" + no + "' and ( PackBoxNoCode='" + BarCode + "' Or PackBoxNo='" + BarCode + "')");
                }
                else
                {
                    dtb2Arr = dtb2.Select("MaterialID='" + no + "'");
                }
                for (int l = 0; l < dtb2Arr.Length; l++) {
                    dtbRow = dtb.NewRow();
                    // Lines with both ObjectCode and ObjectName print them before size and
                    // quantity, e.g. "C01  (Shop)  M/2"; otherwise size and quantity are indented
                    // with spaces.
                    if (!isNull(dtb2Arr[l]["ObjectName"].ToString()) && !isNull(dtb2Arr[l]["ObjectCode"].ToString())){
                        dtbRow["type"] = dtb2Arr[l]["ObjectCode"] + "  (" + dtb2Arr[l]["ObjectName"] + ")  " + dtb2Arr[l]["SizeName"] + "/" + dtb2Arr[l]["Qty"] + "\r";
                    }
                    else {
                        dtbRow["type"] =  "             " + dtb2Arr[l]["SizeName"] + "/" + dtb2Arr[l]["Qty"] + "\r";
                    }
                    dtb.Rows.Add(dtbRow);
                }
            }
            ret.table = dtb;
            return ret;
        }
    }
}
