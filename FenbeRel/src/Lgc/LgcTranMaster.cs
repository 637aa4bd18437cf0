/*
 * Looks up approved purchase reject bills as sources for stock transfers, and the material and
 * size lines of one such bill, returning each result in a TableModel. GetTranMasterBill lists bill
 * headers filtered by company, vendor, warehouse, date range, bill number text and whether a
 * transfer master already cites the bill. GetTranMasterBillDetail loads one bill's material lines
 * and a per-size barcode grid into a two-table DataSet. Both methods are static, share no state,
 * and run parameterised SQL through the inherited ExecuteQuery.
 */
using System;

using System.Data;
using DBACCESS;

using FenbeRel;
using Utility;
using FenbeRel.Model;
using System.Xml.Xsl;

namespace FenbeRel.Lgc
{
    internal class LgcTranMaster : LgcBase
    {

        /// <summary>
        /// 查询采购退料调拨单
        /// </summary>
        /// <param name="CompanyID">公司Id</param>
        /// <param name="BillNo">原因退料单单号</param>
        /// <param name="VendCustID">供应商Id</param>
        /// <param name="StockID">仓库Id</param>
        /// <param name="BeginTime">开始时间</param>
        /// <param name="EndTime">结束时间</param>
        /// <param name="BusinessStatus">业务状态 0：未调拨 1：已调拨</param>
        /// <returns></returns>
        public static TableModel GetTranMasterBill(string CompanyID, string BillNo, string VendCustID, string StockID, string BeginTime, string EndTime, string BusinessStatus)
        {
            TableModel tableModel = new TableModel();

            // Nulls become empty strings so every parameter carries a value; for VendCustID and
            // StockID an empty value turns that filter off in the SQL, while an empty CompanyID
            // matches only rows whose company is empty.
            if (CompanyID == null)
            {
                CompanyID = "";
            }
            if (BillNo == null)
            {
                BillNo = "";
            }
            if (StockID == null)
            {
                StockID = "";
            }
            if (VendCustID == null)
            {
                VendCustID = "";
            }
            if (BeginTime == null)
            {
                BeginTime = "";
            }
            if (EndTime == null)
            {
                EndTime = "";
            }

            string Datagsql = "";
            // BusinessStatus is compared with Equals, so it must not be null; "0" keeps bills that
            // no SD_Inv_TransMaster row cites as its source bill, "1" keeps bills that one does,
            // and any other value adds no transfer filter.
            if (BusinessStatus.Equals("0"))
            {
                Datagsql = "And  sd.SourceBillNo is null";
            }
            else if (BusinessStatus.Equals("1"))
            {
                Datagsql = "And  sd.SourceBillNo is not null";
            }

            // Only bills with BillStatus '4' from warehouses whose IsStorer is not '1' are listed;
            // because the transfer master is left joined, a reject bill cited by two transfer
            // masters comes back as two rows.
            string sql = @"
SELECT a.BillNo, a.StockID, a.VendCustID, a.BillStatus, b.StockName, b.StockCode, c.CNStateName, d.ShortName AS VendcustName,
       e.UserName AS OperatorName, a.RejectDate, f.UserName AS CheckerName, a.CheckDate, a.Qty, n.StateName AS WmsStatusName,
       o.StateName AS BusinessStatusName,a.BusinessStatus
FROM   SD_Pur_RejectMaster a
       INNER JOIN Bas_Stock b
         ON a.CompanyID = b.CompanyID
         AND a.StockID = b.StockID
         AND b.IsStorer <> '1' --出库仓库不能启用储位管理
       LEFT JOIN Sys_User AS e ON a.Operator = e.UserID
       LEFT JOIN Sys_User AS f ON a.Checker = f.UserID
       LEFT JOIN (SELECT StateId, StateType, CNStateName AS StateName
                  FROM   Sys_State
                  WHERE  StateFixFlag = 'WmsStatus') AS n
         ON a.WmsStatus = n.StateType
       LEFT JOIN Sys_State c
         ON a.BillStatus = c.StateId
         AND c.StateFixFlag = 'BillState'
       LEFT JOIN vwSD_VendorManerage d
         ON a.CompanyID = d.CompanyID
         AND a.VendCustID = d.VendCustID
LEFT JOIN (SELECT StateId, StateType, CNStateName AS StateName
                          FROM   Sys_State
                          WHERE  StateFixFlag = 'PurBusinessStatus') AS o
                 ON a.BusinessStatus = o.StateType
LEFT JOIN SD_Inv_TransMaster sd on a.CompanyID = sd.CompanyID and a.BillNo = sd.SourceBillNo
WHERE  a.CompanyID = @CompanyID
AND    (isnull(@VendCustID, '') = ''
OR      a.VendCustID = @VendCustID)
AND    (isnull(@StockID, '') = ''
OR      a.StockID = @StockID)
AND    a.BillDate >= @BeginTime
AND    a.BillDate <= @EndTime
AND    a.BillStatus = '4'
AND    (isNull(@BillNo, '') = ''
OR      a.BillNo LIKE @BillNo
OR      a.ManualBillNo LIKE @BillNo)
--AND IsNull(a.BusinessStatus, 0) =@BusinessStatus
--AND sd.SourceBillNo is null
";
            // The status clause is appended after the last WHERE condition, so each of its two
            // fixed strings starts with And.
            sql += Datagsql;

            // BillNo is wrapped in wildcards, so "123" becomes "%123%" and matches any bill or
            // manual bill number containing 123; an empty BillNo becomes "%%", which is not empty,
            // so the isnull guard in the SQL does not apply and LIKE matches every non-null bill
            // number instead.
            IDbDataParameter[] para = {
                                      GetDBParamString("@CompanyID",0,CompanyID),
                                      GetDBParamString("@VendCustID",0,VendCustID),
                                      GetDBParamString("@BillNo",0,"%"+BillNo+"%"),
                                      GetDBParamString("@StockID",0,StockID),
                                      GetDBParamString("@BeginTime",0,BeginTime),
                                      GetDBParamString("@EndTime",0,EndTime),
                                      GetDBParamString("@BusinessStatus",0,BusinessStatus)
                                  };

            DataTable dtTemp = ExecuteQuery(sql, para);
            tableModel.table = dtTemp;

            return tableModel;

        }

        /// <summary>
        /// 查询采购退料调拨单明细
        /// </summary>
        /// <param name="CompanyID">公司主键</param>
        /// <param name="BillNo">退料单单号</param>
        /// <returns></returns>
        public static TableModel GetTranMasterBillDetail(string CompanyID, string BillNo)
        {
            TableModel tableModel = new TableModel();

            // Both keys are required; if either is missing the method returns IsOK false with a
            // message and runs no query.
            if (isNull(CompanyID))
            {
                tableModel.IsOK = false;
                tableModel.Msg = "param CompanyID is null";
                return tableModel;
            }

            if (isNull(BillNo))
            {
                tableModel.IsOK = false;
                tableModel.Msg = "param BillNo is null";
                return tableModel;
            }

            string sql = @"
SELECT MaterialID, MaterialCode, MaterialShortName, Qty, Sequence
FROM   SD_Pur_RejectDetail
WHERE  1 = 1 
AND CompanyID = @CompanyID 
AND BillNo = @BillNo";



            IDbDataParameter[] para = {
                                      GetDBParamString("@CompanyID",0,CompanyID),
                                      GetDBParamString("@BillNo",0,BillNo)
                                  };

            DataTable dtTemp = ExecuteQuery(sql, para);
            // When isNull reports no material lines, the method returns IsOK false and the barcode
            // query is skipped.
            if (isNull(dtTemp))
            {
                tableModel.IsOK = false;
                tableModel.Msg = "没有查询到单据明细!";
                return tableModel;
            }
            // The line table is named dtMat so callers can look it up by name in the returned
            // DataSet.
            dtTemp.TableName = "dtMat";

            // Every size of each material on the bill is listed, not only the returned sizes: if a
            // material on sequence 1 has sizes S, M and L but the bill returns only S and M, three
            // rows come back and L gets ReqQty 0; Qty always starts at 0.
            string barCodelsql = @"
SELECT a.MaterialID, a.Sequence, a.SizeID, a.BarCode, isnull(c.Qty, 0) AS ReqQty, 0 AS Qty, e.MaterialCode, e.MaterialShortName,
       d.SizeCode, d.SizeName
FROM   (SELECT DISTINCT b.Sequence, a.MaterialID, a.SizeID, a.BarCode
        FROM   SD_Mat_MaterialSize a INNER JOIN SD_Pur_RejectSize b ON b.MaterialID = a.MaterialID
        WHERE  b.CompanyID = @CompanyID
        AND    b.BillNo = @BillNo) a
       LEFT JOIN SD_Pur_RejectSize c
         ON a.Sequence = c.Sequence
         AND a.MaterialID = c.MaterialID
         AND a.SizeID = c.SizeID
         AND c.CompanyID = @CompanyID
         AND c.BillNo = @BillNo
       LEFT JOIN SD_Mat_Size AS d ON a.SizeID = d.SizeID
       LEFT JOIN SD_Mat_Material e ON a.MaterialID = e.MaterialID
";

            IDbDataParameter[] barCodelpara = {
                                      GetDBParamString("@CompanyID",0,CompanyID),
                                      GetDBParamString("@BillNo",0,BillNo)
                                  };
            DataTable barCodedtTemp = ExecuteQuery(barCodelsql, barCodelpara);

            // Copies are added in a fixed order, so the material lines sit at index 0 and the size
            // grid at index 1.
            tableModel.ds = new DataSet();
            tableModel.ds.Tables.Add(dtTemp.Copy());
            tableModel.ds.Tables.Add(barCodedtTemp.Copy());

            return tableModel;
        }
    }

    internal class Data
    {
        private string CompanyID;
        private string BarCode;
        private string IsFormat;
        private string Sequence;
        private string CardList;
    }
}
