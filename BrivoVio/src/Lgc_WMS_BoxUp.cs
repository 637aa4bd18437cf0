/*
 * Submits box-packing scans and explains why a submission was rejected. The list overload of
 * SumConsignee loads string arrays into a 21-column table and passes it to the DataTable overload.
 * That overload runs the module's database operation through
 * Lgc_WMS_ScanPublic.ExecEspecialOperate2 and decides the outcome from which columns the first
 * returned table has. When that table reports a DifQty mismatch, GetMaterialBoxUpData reloads the
 * task lines so the outstanding quantity for the reported item and size can be summed into the
 * message. GetBoxCount and GetBoxCount_Cust read a box count from a scalar database function and
 * return it as text in Msg.
 */
using System;
using System.Collections.Generic;
using System.Data;

using System.Text;
using DBACCESS;
using BrivoVio.Model;

namespace BrivoVio
{
    /// <summary>
    /// All members are static and reach the database through ConnString and helpers inherited from
    /// LgcBase.
    /// </summary>
    public class Lgc_WMS_BoxUp : LgcBase
    {
        /// <summary>
        /// 商品箱装箱信息按扫码查改为按任务单查数据
        /// </summary>
        /// <param name="_CompanyID"></param>
        /// <param name="_UserID"></param>
        /// <param name="_PersonnelID"></param>
        /// <param name="billModuleCode">模块</param>
        /// <param name="_BillNo">波次单号</param>
        /// <param name="_StockID"></param>
        /// <param name="_SourceBillNo">来源单号</param>
        /// <param name="_SourceBillTypeID">来源单据类型ID</param>
        /// <returns></returns>
        public static DataTable GetMaterialBoxUpData(string _CompanyID, string _UserID, string _PersonnelID, string billModuleCode,
            string _BillNo, string _StockID, string _SourceBillNo, string _SourceBillTypeID)
        {
            // Returns null when the operation yields no DataSet, but an empty table when the
            // DataSet has no tables; SumConsignee treats only null as a failed lookup.
            DataTable dt = new DataTable();
            DataSet ds = null;
            // The array order is company, bill, module, source bill, source type, personnel, user,
            // stock, which differs from this method's parameter order, so a new argument has to be
            // placed by position in the array, not by its place in the signature.
            ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_GetScanTaskSearchData", new string[] { _CompanyID, _BillNo, billModuleCode, _SourceBillNo, _SourceBillTypeID, _PersonnelID, _UserID, _StockID });
            if (ds == null)
            {
                return null;
            }
            if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }


        #region ==装箱提交==

        /// <summary>
        /// 数据检查
        /// </summary>
        /// <returns></returns>
        public static BaseModel SumConsignee(string moduleCode, List<string[]> list)
        {
            // Every column is a string, and this column order is the layout the database operation
            // receives; the DataTable overload later reads CompanyID, Operator, PersonnelID,
            // StockID, WaveBillNo, SourceBillNo and SourceBillTypeID from the first row by name.
            DataTable stockFlowOperData = new DataTable();
            //插入空列名
            stockFlowOperData.Columns.Add("CompanyID", typeof(string));
            stockFlowOperData.Columns.Add("StockID", typeof(string));
            stockFlowOperData.Columns.Add("PersonnelID", typeof(string));
            stockFlowOperData.Columns.Add("Operator", typeof(string));
            stockFlowOperData.Columns.Add("WaveBillNo", typeof(string));
            stockFlowOperData.Columns.Add("MaterialID", typeof(string));
            stockFlowOperData.Columns.Add("MaterialCode", typeof(string));
            stockFlowOperData.Columns.Add("MaterialShortName", typeof(string));
            stockFlowOperData.Columns.Add("SizeID", typeof(string));
            stockFlowOperData.Columns.Add("BarCode", typeof(string));
            stockFlowOperData.Columns.Add("SizeName", typeof(string));
            stockFlowOperData.Columns.Add("UnitID", typeof(string));
            stockFlowOperData.Columns.Add("ConfirmQty", typeof(string));
            stockFlowOperData.Columns.Add("DifQty", typeof(string));
            stockFlowOperData.Columns.Add("VendCustID", typeof(string));
            stockFlowOperData.Columns.Add("SourceBillNo", typeof(string));
            stockFlowOperData.Columns.Add("SourceBillTypeID", typeof(string));

            stockFlowOperData.Columns.Add("VendCustAddress", typeof(string));
            stockFlowOperData.Columns.Add("SowingStorerID", typeof(string));
            stockFlowOperData.Columns.Add("BoxWeight", typeof(string));
            stockFlowOperData.Columns.Add("BoxSize", typeof(string));
            
            //转换DATATABLE
            string stl = LgcBase.Convert2TableOnlyValue(stockFlowOperData, list);
            // Convert2TableOnlyValue fills the table from list and returns "0" on success; any
            // other text is returned as the failure message, and the database is not called.
            if (!"0".Equals(stl)) 
            {
                BaseModel stBaseModel1 = new BaseModel();
                stBaseModel1.IsOK = false;
                stBaseModel1.Msg = stl;
                return stBaseModel1;
            }

            return SumConsignee(moduleCode, stockFlowOperData);
        }

        /// <summary>
        /// Runs billModuleCode as the operation key, with dtSum as its only table, and maps the
        /// first result table to a BaseModel by which column it contains, tested in this order:
        /// BoxID means success, DifQty a quantity mismatch, StorerQty a storer stock problem, and
        /// any other column holds a message in its first cell. If no result table comes back, the
        /// model is returned without IsOK or Msg being assigned here.
        /// </summary>
        public static BaseModel SumConsignee(string billModuleCode, DataTable dtSum)
        {
            BaseModel model = new BaseModel();
            if (dtSum != null && dtSum.Rows.Count > 0)
            {
                DataSet ds1 = new DataSet();
                // DataSet.Tables.Add throws if dtSum already belongs to another DataSet, and this
                // method catches no exceptions.
                ds1.Tables.Add(dtSum);
                DataSet ds2 = null;
                ds2 = Lgc_WMS_ScanPublic.ExecEspecialOperate2(billModuleCode, ds1);
                string s = string.Empty;
                if (ds2 != null && ds2.Tables.Count > 0)
                {
                    // BoxID is tested first, so a result that has both BoxID and DifQty counts as
                    // success.
                    if (ds2.Tables[0].Columns.Contains("BoxID"))
                    {
                        model.IsOK = true;
                        return model;
                    }
                    else if (ds2.Tables[0].Columns.Contains("DifQty"))
                    {
                        #region
                        // These four values are cast directly, so a DBNull in the first row throws
                        // InvalidCastException; the three below go through ToString, which turns
                        // DBNull into an empty string.
                        string CompanyID = (string)dtSum.Rows[0]["CompanyID"];
                        string Operator = (string)dtSum.Rows[0]["Operator"];
                        string PersonnelID = (string)dtSum.Rows[0]["PersonnelID"];
                        string StockID = (string)dtSum.Rows[0]["StockID"];

                        string WaveBillNo = dtSum.Rows[0]["WaveBillNo"].ToString();
                        string SourceBillNo = dtSum.Rows[0]["SourceBillNo"].ToString();
                        string SourceBillTypeID = dtSum.Rows[0]["SourceBillTypeID"].ToString();

                        // For the customer packing module, the source bill number and type are
                        // passed to the task lookup as empty strings.
                        if (billModuleCode.Equals("WMS_MaterialBoxUp_Cust"))
                        {
                            SourceBillNo = "";
                            SourceBillTypeID = "";
                        }


                        // The submitted row's Operator is passed in the user ID position.
                        DataTable dataTable = GetMaterialBoxUpData(CompanyID, Operator, PersonnelID, billModuleCode, WaveBillNo, StockID,
                          SourceBillNo, SourceBillTypeID);




                        if (dataTable == null)
                        {
                            model.IsOK = false;
                            model.Msg = "提交失败！请重新提交";
                            return model;
                        }

                        // Only the MaterialID and SizeID of the first result row are used, and
                        // both are embedded in quoted literals in the filter expression.
                        DataRow[] dataRows = dataTable.Select(" MaterialID = '" + ds2.Tables[0].Rows[0]["MaterialID"].ToString()
                            + "' and SizeID = '" + ds2.Tables[0].Rows[0]["SizeID"].ToString() + "' ");
                         decimal qty;
                         qty = 0;
                        if (dataRows.Length > 0)
                        {
                            qty = 0;
                            // Empty DifQty cells are skipped. For example, rows with DifQty "3",
                            // "" and "2" sum to 5, which takes the WMS_MaterialBoxUp7 branch and
                            // shows "5" through the "#0" format.
                            foreach (DataRow row in dataRows)
                            {
                                if (row["DifQty"].ToString() != string.Empty)
                                {
                                    qty =qty +Convert.ToDecimal(row["DifQty"].ToString());
                                }
                            }
                        }
                        // A positive sum reports item, size and quantity. A zero or negative sum,
                        // including the case where no task rows match, uses the WMS_MaterialBoxUp8
                        // text with item and size only. Both branches set IsOK to false.
                        if (qty > 0)
                        {
                            model.IsOK = false;
                            model.Msg = WMS_ScanParam.ShowAndPlayAsterisk(
                                string.Format(FrmWMS_GetRes.GetInfo("WMS_MaterialBoxUp7"),
                                ds2.Tables[0].Rows[0]["MaterialCode"].ToString(),
                                ds2.Tables[0].Rows[0]["SizeName"].ToString(),
                                qty.ToString("#0")));
                        }
                        else
                        {
                            model.IsOK = false;
                            model.Msg = WMS_ScanParam.ShowAndPlayAsterisk(
                                string.Format(FrmWMS_GetRes.GetInfo("WMS_MaterialBoxUp8"),
                                ds2.Tables[0].Rows[0]["MaterialCode"].ToString(),
                                ds2.Tables[0].Rows[0]["SizeName"].ToString()));
                        }

                        return model;
                        #endregion
                    }
                    #region==校验错误==
                    else if (ds2.Tables[0].Columns.Contains("StorerQty"))
                    {
                        decimal QTY;
                        QTY = 0;
                        // An empty StorerQty is shown as 0 instead of being converted.
                        if (!String.IsNullOrEmpty(ds2.Tables[0].Rows[0]["StorerQty"].ToString()))
                        {
                            QTY = Convert.ToDecimal(ds2.Tables[0].Rows[0]["StorerQty"].ToString());
                        }
                        model.IsOK = false;
                        model.Msg = WMS_ScanParam.ShowAndPlayAsterisk(
                            string.Format(FrmWMS_GetRes.GetInfo("WMS_MaterialBoxUp16"),
                            ds2.Tables[0].Rows[0]["MaterialCode"].ToString(),
                            ds2.Tables[0].Rows[0]["SizeName"].ToString(),
                            ds2.Tables[0].Rows[0]["StorerCode"].ToString(),
                            QTY.ToString("#0")));
                        return model;
                    }
                    #endregion
                    #region
                    else if (ds2.Tables[0].Columns.Count > 0)
                    {
                        // Fallback for any other result table: its first cell becomes the
                        // displayed message.
                        model.IsOK = false;
                        model.Msg = WMS_ScanParam.ShowAndPlayAsterisk(ds2.Tables[0].Rows[0][0].ToString());
                        return model;
                    }
                    #endregion
                }
            }
            else
            {
                // Reached for a null or empty dtSum; the database is not called.
                model.IsOK = false;
                model.Msg = "参数不能为空";
            }
            return model;
        }

        #region== 获取箱数 ==
        /// <summary>
        /// 获取箱数
        /// </summary>
        /// <returns>TargetSum</returns>
        public static BaseModel GetBoxCount(string _CompanyID, string _BillNo, string _SourceBillNo, string _SourceBillTypeID)
        {
            BaseModel bm = new BaseModel();

            StringBuilder strSql = new StringBuilder();

            strSql.Clear();
            // The four values are placed inside quoted literals in the SQL text that calls the
            // scalar function fnWms_GetBoxCount.
            strSql.Append(" Select [dbo].[fnWms_GetBoxCount]('" + LgcBase.SF(_CompanyID) + "','" + LgcBase.SF(_BillNo) + "','" + LgcBase.SF(_SourceBillNo) + "','" + LgcBase.SF(_SourceBillTypeID) + "') cou ");
            string BoxCont = DataAccess.ExecuteScalar<string>(ConnString, strSql.ToString());
            // A null scalar becomes "0". IsOK is always true, so callers read the count from Msg
            // as text.
            if (BoxCont == null)
            {
                BoxCont = "0";
            }

            bm.IsOK = true;
            bm.Msg = BoxCont;
            return bm;
        }

        /// <summary>
        /// Same flow as GetBoxCount, but it passes VendCustID and SowingStorerID to
        /// fnWms_GetBoxCount_Cust instead of the source bill fields; a null result is likewise
        /// reported as "0".
        /// </summary>
        public static BaseModel GetBoxCount_Cust(string _CompanyID, string _BillNo, string _VendCustID, string _SowingStorerID)
        {
            BaseModel bm = new BaseModel();

            StringBuilder strSql = new StringBuilder();

            strSql.Clear();
            strSql.Append(" Select [dbo].[fnWms_GetBoxCount_Cust]('" + LgcBase.SF(_CompanyID) + "','" + LgcBase.SF(_BillNo) + "','" + LgcBase.SF(_VendCustID) + "','" + LgcBase.SF(_SowingStorerID) + "') cou ");
            string BoxCont = DataAccess.ExecuteScalar<string>(ConnString, strSql.ToString());
            if (BoxCont == null)
            {
                BoxCont = "0";
            }

            bm.IsOK = true;
            bm.Msg = BoxCont;
            return bm;
        }
        #endregion
        #endregion
    }
}
