/*
 * Handles storer moves. GetStorerMvData validates a scanned storer and loads its move-down rows,
 * spWMS_Inv_StorerMove2 submits confirmed material lines, and GetUpSubArea lists the sub-areas of
 * a stock. Calculate_Putshelf and GetStorerMvData both hand a material table to
 * BtnCalculate_Click, which passes a copy to LgcWMS_ProjectFirst.CalcPutShelf. Failed checks in
 * GetStorerMvData read their reason from WMS_ScanParam.Msg right after the failing call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DBACCESS;
using LanguageResource;
using LgcWMS;
using BrivoVio.Model;

namespace BrivoVio
{
    public class Lgc_WMS_StorerMv : LgcBase
    {
        /// <summary>
        /// 获取储位下架数据
        /// </summary>
        /// <returns></returns>
        public static TableModel GetStorerMvData(string _CompanyID, string _PersonnelID, string _UserID, string _StockID, string _StorerCode)
        {
            TableModel table = new TableModel();
            // An empty code stops before any database call, and the value returned by
            // ShowAndPlayAsterisk becomes the message.
            if (string.IsNullOrEmpty(_StorerCode)) { table.Msg = WMS_ScanParam.ShowAndPlayAsterisk("储位代码不能为空!"); table.IsOK = false; return table; }
            string storerCode = "";
            string storerID = "";
            #region 检验单号储位合法
            // Resolves the scanned code into the storerCode and storerID that every later call
            // uses; on failure the reason is read from the shared WMS_ScanParam.Msg.
            bool bsr = WMS_ScanParam.CheckMaterialStoreCode(_CompanyID, _StockID, "储位", _StorerCode, out storerCode, out storerID);
            if (!bsr) { table.Msg = WMS_ScanParam.Msg; table.IsOK = false; return table; }
            #endregion
            #region 检查储位任务类型是否是下架
            bsr = WMS_ScanParam.CheckIsTaskTypeStorer(_CompanyID, "0", storerID);
            if (!bsr) { table.Msg = WMS_ScanParam.Msg; table.IsOK = false; return table; }
            #endregion
            table.table = WMS_ScanParam.GetStoreMoveDownData(_CompanyID, _PersonnelID, _UserID, storerCode, _StockID, "3");
            if (table.table != null)
            {
                // The returned table must contain NewStorerID and DwUpQty: the column indexer
                // returns null for an unknown name, and the rename would then throw. Msg carries
                // the resolved storer code back to the caller.
                table.table.Columns["NewStorerID"].ColumnName = "ExpStorerID";
                table.table.Columns["DwUpQty"].ColumnName = "ConfirmQty";
                table.Msg = storerCode;
            }
            if (isNull(table.table))
            {
                // Here the message is taken from WMS_ScanParam.Msg after the call, not from the
                // return value as in the empty-code check.
                WMS_ScanParam.ShowAndPlayAsterisk(FrmWMS_GetRes.GetInfo("Wms_StoreMoveInvLog4"));
                table.Msg = WMS_ScanParam.Msg;
                table.IsOK = false;
                return table;
            }

            #region 计算上架储位
            // Only an exact, case-sensitive "OC" triggers the calculation, with no sub-area
            // filter. Its result replaces the whole model, so the Msg and table set above are not
            // kept.
            if (_StorerCode == "OC")
            {
                table = BtnCalculate_Click(_CompanyID, _StockID, "", "", table.table);
            }
            #endregion

            return table;
        }
        /// <summary>
        /// Builds a three-column table (MaterialID, SizeID, integer Qty) and gives it, together
        /// with the rows, to Convert2TableOnlyValue. The put-shelf calculation then receives that
        /// same dtMaster.
        /// </summary>
        public static TableModel Calculate_Putshelf(string CompanyID, string _StockID, string SubAreaIDs, string ExtendCode, List<string[]> list)
        {
            DataTable dtMaster = new DataTable();
            dtMaster.Columns.Add("MaterialID", typeof(string));
            dtMaster.Columns.Add("SizeID", typeof(string));
            dtMaster.Columns.Add("Qty", typeof(int));
            string tabStructStr = Convert2TableOnlyValue(dtMaster, list);
            return BtnCalculate_Click(CompanyID, _StockID, SubAreaIDs, ExtendCode, dtMaster);
        }
        public static DataTable GetUpSubArea(string CompanyID, string StockID)
        {
            // Nulls become empty strings so both parameters always carry a string value.
            if (CompanyID == null) { CompanyID = ""; }
            if (StockID == null) { StockID = ""; }
            System.Text.StringBuilder sbSql = new System.Text.StringBuilder();
            sbSql.Clear();
            sbSql.Append("SELECT *");
            sbSql.Append("  FROM   (SELECT a.SubAreaCode, a.SubAreaName, b.StockName AS StockName, b.StockCode AS StockCode, a.Remark, a.ModifyDTM,");
            sbSql.Append("  a.AllowUsed, a.CompanyID, a.SubAreaID, a.StockID, a.Lan");
            sbSql.Append("  FROM   Wms_Bas_SubArea a LEFT JOIN vwWMS_BasStock AS b ON a.StockID = b.StockID) a");
            // The filters apply to the outer alias, so CompanyID and StockID are the sub-area's
            // own columns, not the joined stock view's.
            sbSql.Append("  WHERE  Lan = 0 AND CompanyID = @CompanyID and StockID=@StockID");
            IDbDataParameter[] paras = new IDbDataParameter[]
            {
                GetDBParamString("@CompanyID", 100, CompanyID),
                GetDBParamString("@StockID", 100, StockID)
            };
            return LgcBase.ExecutQuery(sbSql.ToString(), paras);
        }
        public static TableModel BtnCalculate_Click(string CompanyID, string _StockID, string SubAreaIDs, string ExtendCode, DataTable dtMaster)
        {
            TableModel table = new TableModel();
            DataSet dsPut = new DataSet();
            // A DataTable can belong to only one DataSet, so a copy is added and the caller's
            // table stays untouched even if it already belongs to another DataSet.
            dsPut.Tables.Add(dtMaster.Copy());
            try
            {
                var ds2 = LgcWMS.LgcWMS_ProjectFirst.CalcPutShelf(ConnString, "CN", "CalcPutShelf", new string[] { CompanyID, _StockID, SubAreaIDs, "0" }, dsPut);
                if (ds2 != null && ds2.Tables.Count > 0)
                {
                    dtMaster = ds2.Tables[0];
                    // Columns.Add with only a name creates string columns, so IsSel and IsFin
                    // start empty on every row of the first result table.
                    dtMaster.Columns.Add("IsSel");
                    dtMaster.Columns.Add("IsFin");
                }
                else { dtMaster = null; }
            }
            catch (Exception ex)
            {
                // Any exception from the calculation returns IsOK false with the exception text,
                // and ds is left unset.
                table.Msg = ex.Message;
                table.IsOK = false;
                return table;
            }

            table.ds = new DataSet();

            // When the call returns no tables, ds is an empty DataSet rather than null, so callers
            // have to check its table count.
            if (dtMaster != null)
            {
                table.ds.Tables.Add(dtMaster.Copy());
            }
            return table;
        }
        /// <summary>
        /// 储位移动确认,
        /// </summary>
        /// <param name="list">参数值</param>
        /// <param name="tableParam">物料明细行</param>
        /// <returns></returns>
        public static BaseModel spWMS_Inv_StorerMove2(List<string> list, List<string[]> tableParam)
        {
            // Each string array becomes one row in the column order MaterialID, MaterialCode,
            // SizeID, SizeName, ConfirmQty. An array with more than five values makes Rows.Add
            // throw, and that happens before the try block.
            BaseModel table = new BaseModel();
            string[] p = list.ToArray();
            DataSet ds = new DataSet();
            #region 生成DataTable 及 插入数据
            DataTable DtableParamValue = new DataTable();
            DtableParamValue.Columns.Add("MaterialID");
            DtableParamValue.Columns.Add("MaterialCode");
            DtableParamValue.Columns.Add("SizeID");
            DtableParamValue.Columns.Add("SizeName");
            DtableParamValue.Columns.Add("ConfirmQty");
            foreach (var item in tableParam)
            {
                DtableParamValue.Rows.Add(item);
            }         
            #endregion
            ds.Tables.Add(DtableParamValue);
            try
            {
                // On success Msg holds the string the procedure call returns; only an exception
                // sets IsOK to false.
                table.Msg = LgcWms_ScanPublic.spWMS_Inv_StorerMove2(ConnString, "CN", p, ds);
            }
            catch (Exception ex)
            {
                table.Msg = ex.Message;
                table.IsOK = false;
                return table;
            }

            return table;
        }
    }
}
