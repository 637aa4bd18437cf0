/*
 * Supplies the data for loading scanned boxes onto a vehicle: it looks up a box, builds
 * recent-value lists for the driver, car and carrier fields, and submits a batch. GetDetail checks
 * a scanned box code through a stored procedure and turns its negative status codes into localized
 * messages. Submit packs one master row and one detail row per box into a two-table DataSet and
 * passes it to the load-car transaction routine. RefreshMenory runs three queries of the same
 * shape against the load-card tables and flattens each result into a comma-joined string.
 * GetMaterialBoxUpData returns the first table of a named special operation, or an empty table.
 */
namespace BrivoVio
{
    using DBACCESS;
    using LgcWMS;
    using BrivoVio.Model;
    using LanguageResource;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Resources;

    public class Lgc_WMS_LoadCar : LgcBase
    {
        /// <summary>
        ///  获取单据箱码
        /// </summary>
        /// <param name="_CompanyID">公司ID</param>
        /// <param name="_UserID">用户 - 账套内</param>
        /// <param name="_PersonnelID">人员</param>
        /// <param name="_BillNo">单据No</param>
        /// <param name="_StockID">仓库ID</param>
        /// <param name="_SourceBillNo">来源单据编号</param>
        public static DataTable GetMaterialBoxUpData(string _CompanyID, string _UserID, string _PersonnelID, string billModuleCode, string _BillNo, string _StockID, string _SourceBillNo, string _SourceBillTypeID)
        {

            // Starts as an empty table, so a caller gets zero rows instead of null when the
            // operation returns no tables.
            DataTable dt = new DataTable();
            // The values go in a plain string array with no names, so their position alone ties
            // each one to an input of WMS_GetScanTaskSearchData.
            DataSet ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_GetScanTaskSearchData", new string[] { _CompanyID, _BillNo, billModuleCode, _SourceBillNo, _SourceBillTypeID, _PersonnelID, _UserID, _StockID });
            if (ds.Tables.Count > 0)
                dt = ds.Tables[0];
            return dt;
        }
        /// <summary>
        /// 刷新本地 司机 车牌 送货人
        /// </summary>
        public static List<string> RefreshMenory(string _CompanyID, string _StockID)
        {
            // Lists distinct non-blank drivers for the company and warehouse, sorted by each
            // name's earliest ModifyDTM with the latest first. A name first used last week comes
            // ahead of one first used last year, even if the older one was used again today.
            string sql1 = @"
SELECT DISTINCT a.Driver str, min (b.ModifyDTM) AS minTime
  FROM Wms_MaterialLoadCardTranDetail a
       INNER JOIN Wms_MaterialLoadCardTranMaster b
          ON a.LogID = b.LogID AND a.CompanyID = b.CompanyID
 WHERE     a.CompanyID =@CompanyID
       AND b.StockID =@StockID
       AND isnull (a.Driver, '') <> ''
GROUP BY a.Driver
ORDER BY minTime DESC ";

            // Same query shape as sql1, keyed on CarCode.
            string sql2 = @"
SELECT DISTINCT a.CarCode str, min (b.ModifyDTM) AS minTime
  FROM Wms_MaterialLoadCardTranDetail a
       INNER JOIN Wms_MaterialLoadCardTranMaster b
          ON a.LogID = b.LogID AND a.CompanyID = b.CompanyID
 WHERE     a.CompanyID =@CompanyID
       AND b.StockID = @StockID
       AND isnull (a.CarCode, '') <> ''
GROUP BY a.CarCode
ORDER BY minTime DESC ";

            // Same query shape as sql1, keyed on TransPers.
            string sql3 = @"
SELECT DISTINCT a.TransPers str, min (b.ModifyDTM) AS minTime
  FROM Wms_MaterialLoadCardTranDetail a
       INNER JOIN Wms_MaterialLoadCardTranMaster b
          ON a.LogID = b.LogID AND a.CompanyID = b.CompanyID
 WHERE     a.CompanyID =@CompanyID
       AND b.StockID = @StockID
       AND isnull (a.TransPers, '') <> ''
GROUP BY a.TransPers
ORDER BY minTime DESC ";

            DataSet ds = null;

            IDbDataParameter[] ParamArr = null;

            ParamArr = new IDbDataParameter[2];

            ParamArr[0] = DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, _CompanyID);
            ParamArr[1] = DataAccess.CreateInParam<string>("@StockID", DbType.String, 0, _StockID);

            ds = DataAccess.ExecDataSetQuery(ConnString, sql1, ParamArr);
            DataTable dt1 = null;
            if (ds != null && ds.Tables.Count > 0)
                dt1 = ds.Tables[0];


            ParamArr = new IDbDataParameter[2];

            ParamArr[0] = DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, _CompanyID);
            ParamArr[1] = DataAccess.CreateInParam<string>("@StockID", DbType.String, 0, _StockID);
            ds = DataAccess.ExecDataSetQuery(ConnString, sql2, ParamArr);
            DataTable dt2 = null;
            if (ds != null && ds.Tables.Count > 0)
                dt2 = ds.Tables[0];


            ParamArr = new IDbDataParameter[2];

            ParamArr[0] = DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, _CompanyID);
            ParamArr[1] = DataAccess.CreateInParam<string>("@StockID", DbType.String, 0, _StockID);
            ds = DataAccess.ExecDataSetQuery(ConnString, sql3, ParamArr);
            DataTable dt3 = null;
            if (ds != null && ds.Tables.Count > 0)
                dt3 = ds.Tables[0];

            // Joins each table's str column with commas and strips the trailing comma: rows "A"
            // and "B" give "A,B", and no rows give "".
            string s1 = "";
            foreach (DataRow dr in dt1.Rows)
            {
                s1 += dr["str"] + ",";
            }
            s1 = s1.TrimEnd(',');
            string s2 = "";
            foreach (DataRow dr in dt2.Rows)
            {
                s2 += dr["str"] + ",";
            }
            s2 = s2.TrimEnd(',');
            string s3 = "";
            foreach (DataRow dr in dt3.Rows)
            {
                s3 += dr["str"] + ",";
            }
            s3 = s3.TrimEnd(',');
            // The result is read by position: index 0 holds drivers, 1 holds car codes and 2 holds
            // carriers.
            List<string> result = new List<string>();
            result.Add(s1);
            result.Add(s2);
            result.Add(s3);
            return result;
        }

        /// <summary>
        /// Looks up a box through spWMS_LoadCarTranGet, with the form language fixed to "CN". A
        /// one-column result is a status code, not data: -1 gives the not-exists message, -2 and -3
        /// give the LoadCar_BoxNotInOutTran and LoadCar_BoxLoadCarTranYet messages formatted with
        /// the box code, and any other value gives the generic failure. Only a result with more
        /// than one column counts as success.
        /// </summary>
        public static TableModel GetDetail(string _CompanyID, string BoxCode)
        {
            TableModel tm = new TableModel();
            // IsOK stays false on every early return; only the multi-column branch sets it to
            // true.
            tm.IsOK = false;
            IDbDataParameter[] ParamArr = new IDbDataParameter[3];

            ParamArr[0] = DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, _CompanyID);
            ParamArr[1] = DataAccess.CreateInParam<string>("@BoxCode", DbType.String, 0, BoxCode);
            ParamArr[2] = DataAccess.CreateInParam<string>("@FormLang", DbType.String, 0, "CN");

            DataSet ds = DataAccess.RunProc(ConnString, ParamArr, "spWMS_LoadCarTranGet");
            DataTable dt = null;
            if (ds != null && ds.Tables.Count > 0)
                dt = ds.Tables[0];
            if (dt == null)
            {
                tm.Msg = LgcBase.GetInfo("TheOperationFailure");
                return tm;
            }
            else if (dt.Columns.Count == 1)
            {
                // Appending to "" turns a DBNull cell into an empty string, which then falls to
                // the generic failure branch.
                string r = "" + dt.Rows[0][0] + "";
                if (r == "-1")
                {
                    tm.Msg = LgcBase.GetInfo("WMS_BoxCode") + LgcBase.GetInfo("IsNotExists");
                    return tm;
                }
                else if (r == "-2")
                {
                    tm.Msg = string.Format(LgcBase.GetInfo("LoadCar_BoxNotInOutTran"), BoxCode);
                    return tm;
                }
                else if (r == "-3")
                {
                    tm.Msg = string.Format(LgcBase.GetInfo("LoadCar_BoxLoadCarTranYet"), BoxCode);
                    return tm;
                }
                else
                {
                    tm.Msg = LgcBase.GetInfo("TheOperationFailure");
                    return tm;
                }
            }
            else
            {
                tm.IsOK = true;
                tm.table = dt;
                return tm;
            }
        }

        /// <summary>
        /// master needs at least seven entries: CompanyID, StockID, PersonnelID, Operator, driver,
        /// car code and carrier, in that order. Each detail array needs at least nine entries, and
        /// index 0 is never read. Success means the routine returned exactly "1", and Msg is left
        /// unset.
        /// </summary>
        public static BaseModel Submit(string[] master, List<string[]> detail)
        {
            BaseModel bm = new BaseModel();
            DataTable masterTable = new DataTable();
            masterTable.Columns.Add("CompanyID");
            masterTable.Columns.Add("StockID");
            masterTable.Columns.Add("PersonnelID");
            masterTable.Columns.Add("Operator");
            DataRow masterRow = masterTable.NewRow();
            masterRow["CompanyID"] = master[0];
            masterRow["StockID"] = master[1];
            masterRow["PersonnelID"] = master[2];
            masterRow["Operator"] = master[3];
            masterTable.Rows.Add(masterRow);


            // The driver, car and carrier are entered once in master and copied onto every detail
            // row.
            string driver = master[4];
            string carcode = master[5];
            string transpers = master[6];

            DataTable DetailTable = new DataTable();
            DetailTable.Columns.Add("BoxID");
            DetailTable.Columns.Add("BoxCode");
            DetailTable.Columns.Add("WaveBillNo");
            DetailTable.Columns.Add("SourceBillNo");
            DetailTable.Columns.Add("SourceBillTypeID");
            DetailTable.Columns.Add("BillTypeName");
            DetailTable.Columns.Add("VendCustName");
            DetailTable.Columns.Add("Qty");
            DetailTable.Columns.Add("Driver");
            DetailTable.Columns.Add("CarCode");
            DetailTable.Columns.Add("TransPers");

            foreach (string[] list1 in detail)
            {
                DataRow DetailRow = DetailTable.NewRow();
                DetailRow["BoxID"] = list1[1];
                DetailRow["BoxCode"] = list1[2];
                DetailRow["WaveBillNo"] = list1[3];
                DetailRow["SourceBillNo"] = list1[4];
                DetailRow["SourceBillTypeID"] = list1[5];
                // Index 8 is read here, before 6 and 7, so the input array order does not match
                // the column order.
                DetailRow["BillTypeName"] = list1[8];
                DetailRow["VendCustName"] = list1[6];
                DetailRow["Qty"] = list1[7];
                DetailRow["Driver"] = driver;
                DetailRow["CarCode"] = carcode;
                DetailRow["TransPers"] = transpers;
                DetailTable.Rows.Add(DetailRow);
             }

            // Master is added first and detail second, so they sit at Tables[0] and Tables[1].
            DataSet ds = new DataSet();
            ds.Tables.Add(masterTable);
            ds.Tables.Add(DetailTable);
            string result = LgcWMS.LgcWMS_LoadCarTran.spWMS_LoadCarTranSubmit(LgcBase.ConnString, ds);
            // Any other return value, including null, is treated as failure.
            if (result == "1")
            {
                bm.IsOK = true;
            }
            else
            {
                bm.IsOK = false;
            }
            return bm;
        }
    }
}
