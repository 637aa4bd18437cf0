/*
 * Looks up boxes on a wave bill and validates scanned storers for sowing and put-away.
 * GetSowingDetail_Box rejects an empty box code, confirms through CheckBoxPutselfIsExists that the
 * box has lines on the wave bill, then loads those lines with GetExecSowingdata. GetExecSowingdata
 * also tags runs of rows with alternating ColorType bands by expected sowing storer.
 * CheckSowingCode validates a scanned storer code and returns its StorerID in Msg, and GetBoxList
 * and GetBillNoByBoxCode look up boxes and their pick task. The two SaveSowData overloads load
 * scanned lines into a 21-column table and submit it through
 * Lgc_WMS_ScanPublic.ExecEspecialOperate2, with results coming back as IsOK and a display message.
 */
using System;
using System.Collections.Generic;
using System.Data;

using System.Text;
using DBACCESS;
using BrivoVio.Model;

using System.Data.OleDb;
using System.Data.SqlClient;

namespace BrivoVio
{
    /// <summary>
    /// 上架理货扫描
    /// </summary>
    public class Lgc_WMS_SowPutShelf : LgcBase
    {
        /// <summary>
        /// 得到箱信息
        /// </summary>
        /// <returns></returns>
        public static TableModel GetSowingDetail_Box(string CompanyID, string PersonnelID, string ProBillNo, string BoxCode, string StockID, string type)
        {

            // Failures set IsOK to false. On success, IsOK is never assigned here, so it keeps
            // whatever TableModel sets by default.
            TableModel tableModel = new TableModel();


            // Only an exact empty string is rejected before any query is run.
            if (BoxCode == string.Empty)
            {
                tableModel.Msg = WMS_ScanParam.ShowAndPlayAsterisk(LgcBase.GetInfo("BoxCode") + FrmWMS_GetRes.GetInfo("IsNotExists"));
                tableModel.IsOK = false;
                return tableModel;
            }

            string TaskBoxCode = string.Empty;

            //检查输入的箱号是否存在  
            if (!(CheckBoxPutselfIsExists(CompanyID, ProBillNo, BoxCode, StockID)))
            {
                tableModel.Msg = WMS_ScanParam.ShowAndPlayAsterisk(LgcBase.GetInfo("BoxCode") + "[" + BoxCode + "]" + FrmWMS_GetRes.GetInfo("IsNotExists"));
                tableModel.IsOK = false;
                return tableModel;
            }

            // type is passed through unchanged as the last value of the sowing data operation.
            tableModel.table = GetExecSowingdata(CompanyID, PersonnelID, ProBillNo, BoxCode, StockID, type);

            // A null table and an empty table produce the same message, so the caller sees one
            // outcome for both.
            if (tableModel.table == null)
            {
                tableModel.Msg = WMS_ScanParam.ShowAndPlayAsterisk(FrmWMS_GetRes.GetInfo("WMS_MaterialSowScan3")
                    + "[" + BoxCode + "]" + FrmWMS_GetRes.GetInfo("WMS_MaterialSowScan12"));
                tableModel.IsOK = false;
                return tableModel;
            }

            if (tableModel.table.Rows.Count == 0)
            {
                tableModel.Msg = WMS_ScanParam.ShowAndPlayAsterisk(FrmWMS_GetRes.GetInfo("WMS_MaterialSowScan3")
                    + "[" + BoxCode + "]" + FrmWMS_GetRes.GetInfo("WMS_MaterialSowScan12"));
                tableModel.IsOK = false;
                return tableModel;
            }

            return tableModel;
        }

        /// <summary>
        /// 检测箱号是否存在
        /// </summary>
        /// <returns></returns>
        private static bool CheckBoxPutselfIsExists(string CompanyID, string _proBillNo, string _BoxCode, string _StockID)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Clear();

            // Top 1 1 returns at most one row, so the query only answers whether any matching
            // detail row exists.
            strSql.Append(" Select Top 1 1 ");
            strSql.Append(" From Wms_MaterialBoxDetail a ");
            strSql.Append(" Inner Join Wms_MaterialBoxMaster f On a.CompanyID = f.CompanyID and a.BoxID = f.BoxID ");
            strSql.Append(" Where f.CompanyID = '" + LgcBase.SF(CompanyID) + "' and f.BoxCode = '" + LgcBase.SF(_BoxCode) + "' and  f.StockID = '" + LgcBase.SF(_StockID) + "' ");
            strSql.Append(" and a.WaveBillNo = '" + LgcBase.SF(_proBillNo) + "' ");
            // Only detail rows with BoxType '0' or '1' count. GetBoxList and GetBillNoByBoxCode
            // use the same filter, so all three lookups see the same set of boxes.
            strSql.Append(" and a.BoxType in ('0','1') ");

            DataTable dt = LgcBase.ExecutQuery(strSql.ToString());

            if (dt.Rows.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 商品箱号信息列表
        /// </summary>
        /// <returns></returns>
        public static DataTable GetBoxList(string _CompanyID, string _proBillNo,  string _StockID)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Clear();

            // distinct collapses the many detail rows of one box into a single BoxID and BoxCode
            // pair.
            strSql.Append(" SELECT distinct f.BoxID,f.BoxCode");
            strSql.Append(" From Wms_MaterialBoxDetail a ");
            strSql.Append(" Inner Join Wms_MaterialBoxMaster f On a.CompanyID = f.CompanyID and a.BoxID = f.BoxID ");
            strSql.Append(" Where f.CompanyID =@CompanyID and  f.StockID =@StockID ");
            strSql.Append(" and a.WaveBillNo =@WaveBillNo ");
            strSql.Append(" and a.BoxType in ('0','1') ");

            // Unlike the other lookups in this class, these values are bound as named parameters
            // instead of being placed in the SQL text.
            IDbDataParameter[] parms ={
                                   DataAccess.CreateInParam<String>("@CompanyID", DbType.String, 0, _CompanyID),         
                                   DataAccess.CreateInParam<string>("@WaveBillNo", DbType.String, 0, _proBillNo),
                                   DataAccess.CreateInParam<string>("@StockID", DbType.String, 0, _StockID)
       };

            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, strSql.ToString(), parms);
            // Returns null when the query yields no DataSet or no tables.
            DataTable dt = null;
            if (ds != null && ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }

            return dt;
        }
        /// <summary>
        /// 根据波次单号和箱号查询明细数据
        /// </summary>
        /// <param name="_CompanyID"></param>
        /// <param name="_PersonnelID"></param>
        /// <param name="_ProBillNo"></param>
        /// <param name="_BoxCode"></param>
        /// <param name="_StockID"></param>
        /// <returns></returns>
        public static DataTable GetExecSowingdata(string _CompanyID, string _PersonnelID, string _ProBillNo, string _BoxCode, string _StockID,string type)
        {
            DataTable dataTable = null;
            DataSet ds = null;

            // The WMS_GetMaterialSowingData operation receives company, wave bill, box code,
            // stock, personnel and type, in this order.
            ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_GetMaterialSowingData", new string[] { _CompanyID, _ProBillNo, _BoxCode, _StockID, _PersonnelID ,type});

            

            // Only a result with exactly one table is accepted. No tables or several tables return
            // null, which GetSowingDetail_Box reports as missing box data.
            if (ds != null && ds.Tables.Count == 1)
            {
                dataTable = ds.Tables[0];
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    // The banding writes to ColorType and reads ExpSowingStorerID, so the result
                    // must already contain both columns.
                    string OldSowingStorerID = string.Empty;
                    int ColorCont = 1;
                    string ColorType = "0";

                    foreach (DataRow dr in dataTable.Rows)
                    {
                        // Rows are banded by runs of equal ExpSowingStorerID, compared
                        // case-insensitively. Example: storers A, a, B, C get ColorType 0, 0, 1,
                        // 0, because ColorCont counts 1, 2, 3 as each new run starts. A storer
                        // that reappears after another one starts a new run, so the bands depend
                        // on the order in which the operation returns rows.
                        if (OldSowingStorerID.ToUpper() != dr["ExpSowingStorerID"].ToString().ToUpper())
                        {
                            if (IsOdd(ColorCont))
                            {
                                ColorType = "0";
                                dr["ColorType"] = "0";
                            }
                            else
                            {
                                ColorType = "1";
                                dr["ColorType"] = "1";
                            }

                            OldSowingStorerID = dr["ExpSowingStorerID"].ToString();
                            ColorCont = ColorCont + 1;
                        }
                        else
                        {
                            dr["ColorType"] = ColorType;
                        }
                    }
                }

                return dataTable;
            }

            return null;
        }
        /// <summary>
        /// Convert.ToBoolean is true for any nonzero remainder, so odd numbers, including negatives
        /// whose remainder is -1, give true and even numbers give false.
        /// </summary>
        private static bool IsOdd(int n)
        {
            bool j = Convert.ToBoolean(n % 2);
            return j;

        }

        /// <summary>
        /// 保存理货数据
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static BaseModel SaveSowData(List<string[]> list)
        {
            // Every column is a string, and this order is the layout of the table sent to
            // WMS_MaterialSowTask.
            DataTable stockFlowOperData = new DataTable();
            //插入空列名
            stockFlowOperData.Columns.Add("CompanyID", typeof(string));
            stockFlowOperData.Columns.Add("WaveBillNo", typeof(string));
            stockFlowOperData.Columns.Add("OperType", typeof(string));
            stockFlowOperData.Columns.Add("WaveSequence", typeof(string));
            stockFlowOperData.Columns.Add("OldStorerID", typeof(string));
            stockFlowOperData.Columns.Add("ExpSowingStorerID", typeof(string));
            stockFlowOperData.Columns.Add("SowingStorerID", typeof(string));
            stockFlowOperData.Columns.Add("MaterialID", typeof(string));
            stockFlowOperData.Columns.Add("MaterialCode", typeof(string));
            stockFlowOperData.Columns.Add("MaterialShortName", typeof(string));
            stockFlowOperData.Columns.Add("UnitID", typeof(string));
            stockFlowOperData.Columns.Add("SizeID", typeof(string));
            stockFlowOperData.Columns.Add("SizeName", typeof(string));
            stockFlowOperData.Columns.Add("BarCode", typeof(string));
            stockFlowOperData.Columns.Add("BoxID", typeof(string));
            stockFlowOperData.Columns.Add("BoxSequence", typeof(string));
            stockFlowOperData.Columns.Add("ConfirmQty", typeof(string));
            stockFlowOperData.Columns.Add("BoxCode", typeof(string));
            stockFlowOperData.Columns.Add("StockID", typeof(string));
            stockFlowOperData.Columns.Add("PersonnelID", typeof(string));
            stockFlowOperData.Columns.Add("Operator", typeof(string));

            //转换DATATABLE
            string stl = LgcBase.Convert2TableOnlyValue(stockFlowOperData, list);
            // Any return other than "0" from Convert2TableOnlyValue is error text; it is returned
            // without calling the database.
            if (!"0".Equals(stl))
            {
                BaseModel stBaseModel1 = new BaseModel();
                stBaseModel1.IsOK = false;
                stBaseModel1.Msg = stl;
                return stBaseModel1;
            }
            return SaveSowData(stockFlowOperData);
        }

        /// <summary>
        /// 保存理货数据
        /// </summary>
        /// <returns></returns>
        public static BaseModel SaveSowData(DataTable dtSum)
        {
            // The result convention is the reverse of SumConsignee: getting no result table back
            // means success. Any returned table means failure, and if it has columns its first
            // cell is the message.
            BaseModel model = new BaseModel();
            if (dtSum != null && dtSum.Rows.Count > 0)
            {
                try
                {
                    DataSet ds1 = new DataSet();
                    // DataSet.Tables.Add throws if dtSum already belongs to another DataSet; that
                    // exception, like any database error, lands in the catch below.
                    ds1.Tables.Add(dtSum);
                    DataSet ds2 = null;
                    ds2 = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_MaterialSowTask", ds1);
                    if (ds2 != null && ds2.Tables.Count > 0)
                    {
                        if (ds2.Tables[0].Columns.Count > 0)
                        {
                            model.IsOK = false;
                            model.Msg = WMS_ScanParam.ShowAndPlayAsterisk(ds2.Tables[0].Rows[0][0].ToString());
                            return model;
                        }
                        else
                        {
                            model.IsOK = false;
                            model.Msg = WMS_ScanParam.ShowAndPlayAsterisk("保存失败!");
                            return model;
                        }
                    }
                    else
                    {
                        // A null DataSet or one with no tables is the only path that sets IsOK to
                        // true.
                        model.IsOK = true;
                        return model;
                    }
                }
                catch (Exception)
                {
                    // Every exception becomes the same fixed message, and the exception's own text
                    // is not returned.
                    model.IsOK = false;
                    model.Msg = "数据库执行失败";
                }
            }
            else
            {
                model.IsOK = false;
                model.Msg = "参数不能为空";
            }
            return model;
        }
        #region == 校验储位录入是否正确 ==

        /// <summary>
        /// 检示储位是否存在
        /// </summary>
        /// <param name="_CompanyID"></param>
        /// <param name="_sowingStorerCode"></param>
        /// <param name="_StockID"></param>
        /// <returns></returns>
        public static BaseModel CheckSowingCode(string _CompanyID, string billModuleCode,
            string _sowingStorerCode, string _StockID)
        {
            // ss1 and ss2 are labels chosen per module; ss1 is inserted into the wrong-kind
            // message. The defaults set here are overwritten by each branch below.
            String ss1 = FrmWMS_GetRes.GetInfo("WMS_MaterialSowPutSelfScan1");
            String ss2 = FrmWMS_GetRes.GetInfo("WMS_MaterialSowPutSelfScan4");

            // Module codes are compared case-insensitively by upper-casing both sides, and any
            // code other than the two named ones falls to the last branch.
            if(billModuleCode.ToUpper() == "WMS_MaterialSowScan".ToUpper())
            {
                ss1 = FrmWMS_GetRes.GetInfo("WMS_MaterialSowPutSelfScan1");
                ss2 = FrmWMS_GetRes.GetInfo("WMS_MaterialSowPutSelfScan4");
            }
            else if(billModuleCode.ToUpper() == "Wms_PutShelfLog".ToUpper())
            {
                ss1 = FrmWMS_GetRes.GetInfo("WMS_MaterialSowPutSelfScan2");
                ss2 = FrmWMS_GetRes.GetInfo("WMS_MaterialSowPutSelfScan5");
            }
            else
            {
                ss1 = FrmWMS_GetRes.GetInfo("WMS_MaterialSowPutSelfScan3");
                ss2 =  FrmWMS_GetRes.GetInfo("WMS_MaterialSowPutSelfScan6");
            }

            String ssInvalid = string.Format(FrmWMS_GetRes.GetInfo("WMS_MaterialSowPutSelfScan11"), ss2);

            String ss3 = FrmWMS_GetRes.GetInfo("GTStorer");
            BaseModel model = new BaseModel();

            // An empty code is rejected with a fixed message before any lookup.
            if (_sowingStorerCode == string.Empty)
            {
                model.Msg = WMS_ScanParam.ShowAndPlayAsterisk("储位不能为空");
                model.IsOK = false;
                return model;
            }

            //检查输入的储位是否存在   
            DataTable StorerDataTable = WMS_ScanParam.GetStoreCodeData(_CompanyID, _sowingStorerCode, _StockID);

            // Only the first row returned by GetStoreCodeData is checked.
            if (StorerDataTable.Rows.Count > 0)
            {
                // An empty AllowUsed blocks the storer the same way as the text False below.
                if (String.IsNullOrEmpty(StorerDataTable.Rows[0]["AllowUsed"].ToString()))
                {
                    model.Msg = WMS_ScanParam.ShowAndPlayAsterisk(
                        ss3 + "[" + _sowingStorerCode + "]" + FrmWMS_GetRes.GetInfo("IsNotAllowUsed"));
                    model.IsOK = false;
                    return model;
                }

                // Only the exact text False blocks here; any other non-empty value passes.
                if (StorerDataTable.Rows[0]["AllowUsed"].ToString() == "False")
                {
                    model.Msg = WMS_ScanParam.ShowAndPlayAsterisk(
                        ss3 + "[" + _sowingStorerCode + "]" + FrmWMS_GetRes.GetInfo("IsNotAllowUsed"));
                    model.IsOK = false;
                    return model;
                }
                // An empty StorerKind fails with the same wrong-kind message as a mismatch.
                if (String.IsNullOrEmpty(StorerDataTable.Rows[0]["StorerKind"].ToString()))
                {
                    model.Msg = WMS_ScanParam.ShowAndPlayAsterisk(
                        ss3 + "[" + _sowingStorerCode + "]"+ string.Format(FrmWMS_GetRes.GetInfo("WMS_MaterialSowPutSelfScan18"),ss1));
                    model.IsOK = false;
                    return model;
                }
                // Each module accepts one StorerKind: "3" for WMS_MaterialSowScan, "2" for
                // Wms_PutShelfLog and "1" for every other module code.
                if (billModuleCode.ToUpper() == "WMS_MaterialSowScan".ToUpper())
                {
                    if (StorerDataTable.Rows[0]["StorerKind"].ToString() != "3")
                    {
                        model.Msg = WMS_ScanParam.ShowAndPlayAsterisk(
                            ss3 + "[" + _sowingStorerCode + "]" + string.Format(FrmWMS_GetRes.GetInfo("WMS_MaterialSowPutSelfScan18"), ss1));
                        model.IsOK = false;
                        return model;
                    }
                }
                else if (billModuleCode.ToUpper() == "Wms_PutShelfLog".ToUpper())
                {
                    if (StorerDataTable.Rows[0]["StorerKind"].ToString() != "2")
                    {
                        model.Msg = WMS_ScanParam.ShowAndPlayAsterisk(
                            ss3 + "[" + _sowingStorerCode + "]" + string.Format(FrmWMS_GetRes.GetInfo("WMS_MaterialSowPutSelfScan18"), ss1));
                        model.IsOK = false;
                        return model;
                    }
                }
                else
                {
                    if (StorerDataTable.Rows[0]["StorerKind"].ToString() != "1")
                    {
                        model.Msg = WMS_ScanParam.ShowAndPlayAsterisk(
                            ss3 + "[" + _sowingStorerCode + "]" + string.Format(FrmWMS_GetRes.GetInfo("WMS_MaterialSowPutSelfScan18"), ss1));
                        model.IsOK = false;
                        return model;
                    }

                }
                // On success, Msg carries the StorerID rather than display text, and IsOK is set
                // to true below.
                model.Msg = StorerDataTable.Rows[0]["StorerID"].ToString();
            }
            else
            {
                model.Msg = WMS_ScanParam.ShowAndPlayAsterisk(ss3 + "[" + _sowingStorerCode + "]" + FrmWMS_GetRes.GetInfo("IsNotExists"));
                model.IsOK = false;
                return model;
            }

            model.IsOK = true;

            return model;
        }

        /// <summary>
        /// 调整单检示储位是否存在
        /// </summary>
        /// <param name="_CompanyID"></param>
        /// <param name="_sowingStorerCode"></param>
        /// <param name="_StockID"></param>
        /// <returns></returns>
        public static BaseModel CheckSowingCode(string _CompanyID, string _StockID, 
            string _materialID,string _sizeID, String _sowingStorerCode)
        {
            // This overload demands StorerKind "3" whatever the caller, reports a wrong or empty
            // kind with the WMS_MaterialSowScan17 text, and assigns IsOK only on failure.
            String ss3 = FrmWMS_GetRes.GetInfo("GTStorer");
            BaseModel model = new BaseModel();

            //检查输入的储位是否存在   
            DataTable StorerDataTable = WMS_ScanParam.GetStoreCodeData(_CompanyID, _sowingStorerCode, _StockID);

            // Only the first returned row is examined, as in the module overload.
            if (StorerDataTable.Rows.Count > 0)
            {
                if (String.IsNullOrEmpty(StorerDataTable.Rows[0]["AllowUsed"].ToString()))
                {
                    model.Msg = WMS_ScanParam.ShowAndPlayAsterisk(
                        ss3 + "[" + _sowingStorerCode + "]" + FrmWMS_GetRes.GetInfo("IsNotAllowUsed"));
                    model.IsOK = false;
                    return model;
                }

                if (StorerDataTable.Rows[0]["AllowUsed"].ToString() == "False")
                {
                    model.Msg = WMS_ScanParam.ShowAndPlayAsterisk(
                        ss3 + "[" + _sowingStorerCode + "]" + FrmWMS_GetRes.GetInfo("IsNotAllowUsed"));
                    model.IsOK = false;
                    return model;
                }
                if (String.IsNullOrEmpty(StorerDataTable.Rows[0]["StorerKind"].ToString()))
                {
                    model.Msg = WMS_ScanParam.ShowAndPlayAsterisk(
                        ss3 + "[" + _sowingStorerCode + "]" + FrmWMS_GetRes.GetInfo("WMS_MaterialSowScan17"));
                    model.IsOK = false;
                    return model;
                }
                if (StorerDataTable.Rows[0]["StorerKind"].ToString() != "3")
                {
                    model.Msg = WMS_ScanParam.ShowAndPlayAsterisk(
                        ss3 + "[" + _sowingStorerCode + "]" + FrmWMS_GetRes.GetInfo("WMS_MaterialSowScan17"));
                    model.IsOK = false;
                    return model;
                }
                string StorerID = StorerDataTable.Rows[0]["StorerID"].ToString();

                // On success, Msg holds the StorerID, the same as in the module overload.
                model.Msg = StorerDataTable.Rows[0]["StorerID"].ToString();
            }
            else
            {
                model.Msg = WMS_ScanParam.ShowAndPlayAsterisk(ss3 + "[" + _sowingStorerCode + "]" + FrmWMS_GetRes.GetInfo("IsNotExists"));
                model.IsOK = false;
                return model;
            }

            return model;
        }
        #endregion

        /// <summary>
        /// Returns the pick task header fields for the wave bill that a box belongs to. The query
        /// has no DISTINCT, so a box with several matching detail rows returns the same task row
        /// once per detail row.
        /// </summary>
        public static TableModel GetBillNoByBoxCode(string CompanyID,string BoxCode,string StockID)
        {
            TableModel resultTb = new TableModel();

            String mySql = @"
SELECT g.BillNo, g.BillTypeID, g.PickType, g.Classify, g.InRule, g.CheckType, g.SowingType, g.ProjectType
FROM   Wms_MaterialBoxDetail a
       INNER JOIN Wms_MaterialBoxMaster f
         ON a.CompanyID = f.CompanyID
         AND a.BoxID = f.BoxID
       INNER JOIN Wms_PickTaskMaster g
         ON a.CompanyID = g.CompanyID
         AND a.WaveBillNo = g.BillNo
WHERE  f.CompanyID = '{0}'
AND    f.BoxCode = '{1}'
AND    f.StockID = '{2}'
AND    a.BoxType IN ('0', '1')
";
            // {0}, {1} and {2} take company, box code and stock, in that order.
            mySql = string.Format(mySql,LgcBase.SF(CompanyID),LgcBase.SF(BoxCode),LgcBase.SF(StockID));

            try
            {
                DataTable dt = DataAccess.ExecDataTableQuery(LgcBase.ConnString, mySql);

                // When LgcBase.isNull(dt) holds, the box is reported as not existing, with IsOK
                // false.
                if (LgcBase.isNull(dt))
                {
                    resultTb.IsOK = false;
                    resultTb.Msg = "箱号[" + BoxCode + "]不存在!";
                    return resultTb;
                }

                resultTb.table = dt;
            }
            catch (Exception er)
            {
                // Any query exception is returned as its message with IsOK false; on success, IsOK
                // is left as TableModel sets it by default.
                resultTb.IsOK = false;
                resultTb.Msg = er.Message;
            }

            return resultTb;
        }

    }
}
