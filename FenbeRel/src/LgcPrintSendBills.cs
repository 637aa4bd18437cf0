/*
 * Reads net sales orders for printing. GetBills lists qualifying bills for a company and date
 * range, and GetPrintDetail lists one bill's lines per size with barcodes. Both return the first
 * result table and put the executed SQL text in Msg.
 */
using System;
using System.Data;
using DBACCESS;
using Utility;
using FenbeRel.Model;


namespace FenbeRel
{
    class LgcPrintSendBills : FenbeRel.LgcBase
    {
        public static TableModel GetBills(string companyID, String beginTime, string endTime)
        {
            TableModel bm = new TableModel();
            // The whole filter is passed as one quoted string, so quotes inside it are written
            // doubled and user values are escaped twice: O'Neil becomes O''''Neil here and O''Neil
            // inside the argument. endTime gets 23:59:59 appended so the whole end day is
            // included.
            string sql = @" EXECUTE spBC_SalMasterGetBillList ' CompanyID =''" + LgcPosSale.SqlText(LgcPosSale.SqlText(companyID)) + "''  and IsHide = 0   and BillTypeID =''BC_NetSalOrder''    and CheckDate >=''" + LgcPosSale.SqlText(LgcPosSale.SqlText(beginTime)) + "''  and CheckDate <= ''" + LgcPosSale.SqlText(LgcPosSale.SqlText(endTime)) + " 23:59:59''  and BillStatus =''4''  and OperStatus in (''3'') and SaleType in (''0'') '" +
                ",0,2000";

            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, sql);

            bm.Msg = sql;
            bm.table = ds.Tables[0];

            return bm;
        }

        public static TableModel GetPrintDetail(string companyID, string billNo)
        {
            TableModel bm = new TableModel();

            // Left joins keep order lines that lack a color, unit, size or barcode match. PickQty
            // starts as 0 on every row and Qty is cast to int.
            string sql = @" SELECT '0' as PickQty,a.MaterialCode,a.MaterialShortName,colorName,c.UnitName,convert(int,d.Qty) as Qty,e.SizeName,f.BarCode FROM vwBC_Sal_OrderDetail a LEFT JOIN   SD_Mat_Color b ON a.Lan=b.lan AND a.ColorID=b.ColorID LEFT JOIN Bas_Unit c ON a.lan=c.lan AND a.UnitID=c.UnitID Left Join BC_Sal_OrderSize d ON d.BillNo = a.BillNo and a.MaterialID = d.MaterialID AND a.CompanyID = d.CompanyID LEFT JOIN SD_Mat_Size e ON e.SizeID = d.SizeID LEFT JOIN SD_Mat_MaterialSize f ON f.MaterialID = a.MaterialID AND f.SizeID = d.SizeID WHERE a.CompanyID = '"+LgcPosSale.SqlText(companyID)+"' AND a.BillNo = '" + LgcPosSale.SqlText(billNo)+"'";
            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, sql);

            bm.Msg = sql;
            bm.table = ds.Tables[0];

            return bm;
        }




    }
}
