/*
 * Serves a warehouse picking scan flow: it fetches pick task data, validates and submits confirmed
 * pick rows, checks whether box sowing is done, and closes pick and box tasks. The submission
 * paths turn client rows, given as lists of string arrays, into a DataTable whose column order
 * must match each array's value order. They check storer stock, then hand the table to a named
 * operation through Lgc_WMS_ScanPublic.ExecEspecialOperate2, where any returned message means
 * failure. The list entry points that take a CompanyID group rows by ExpStorerID and submit each
 * group through the DataTable overloads, which choose a standard or _Cust operation from the
 * label. The box and finish methods read arrays by fixed position and run SQL built with
 * string.Format, passing each value through SqlText first.
 */
using DBACCESS;
using LgcWMS;
using BrivoVio.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Utility;

namespace BrivoVio
{
    public class Lgc_WMS_Pick : LgcBase
    {
        /// <summary>
        /// Module code sent as the third search argument by GetMaterialPickData; the _Cust field
        /// below fills the same slot for GetMaterialPickData_Cust.
        /// </summary>
        private static string billModuleCode = "WMS_MaterialPick";
        private static string billModuleCode_Cust = "WMS_MaterialPick_Cust";

        /// <summary>
        /// The search array is positional and does not follow the parameter order: company, bill,
        /// module code, source bill, source bill type, personnel, an empty slot, then stock.
        /// </summary>
        public static DataSet GetMaterialPickData(string CompanyID, string _BillNo, string _StockID, string _PersonnelID, string _SourceBillNo, string _SourceBillTypeID)
        {
            DataSet ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_GetScanTaskSearchData", new string[] { CompanyID, _BillNo, billModuleCode, _SourceBillNo, _SourceBillTypeID, _PersonnelID, "", _StockID });
            return ds;
        }

        /// <summary>
        /// Same search as GetMaterialPickData except that the module code slot carries
        /// billModuleCode_Cust.
        /// </summary>
        public static DataSet GetMaterialPickData_Cust(string CompanyID, string _BillNo, string _StockID, string _PersonnelID, string _SourceBillNo, string _SourceBillTypeID)
        {
            DataSet ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_GetScanTaskSearchData", new string[] { CompanyID, _BillNo, billModuleCode_Cust, _SourceBillNo, _SourceBillTypeID, _PersonnelID, "", _StockID });
            return ds;
        }
        /// <summary>
        /// Validates all rows against stock in one Comm_CheckStorerInv call, then submits them one
        /// storer group at a time through the DataTable overload of ConfirmFinStorerPick with label
        /// WMS_MaterialPickTask, so the standard operation is used.
        /// </summary>
        public static BaseModel ConfirmFinStorerPick_0(string Label, string CompanyID, List<string[]> list)
        {
            BaseModel b = new BaseModel();

            // Columns are filled by position from each string array, so this order must match the
            // client's value order; the table has 23 columns ending with StorerID and Qty.
            DataTable dt = new DataTable();
            dt.Columns.Add("CompanyID", typeof(string));
            dt.Columns.Add("StockID", typeof(string));
            dt.Columns.Add("PersonnelID", typeof(string));
            dt.Columns.Add("Operator", typeof(string));
            dt.Columns.Add("BillNo", typeof(string));
            dt.Columns.Add("Sequence", typeof(string));
            dt.Columns.Add("SourceBillNo", typeof(string));
            dt.Columns.Add("SourceBillTypeID", typeof(string));
            dt.Columns.Add("ExpStorerID", typeof(string));
            dt.Columns.Add("SowingStorerID", typeof(string));
            dt.Columns.Add("VendCustID", typeof(string));
            dt.Columns.Add("VendCustAddress", typeof(string));
            dt.Columns.Add("MaterialID", typeof(string));
            dt.Columns.Add("MaterialCode", typeof(string));
            dt.Columns.Add("MaterialShortName", typeof(string));
            dt.Columns.Add("UnitID", typeof(string));
            dt.Columns.Add("SizeID", typeof(string));
            dt.Columns.Add("SizeName", typeof(string));
            dt.Columns.Add("BarCode", typeof(string));
            dt.Columns.Add("ConfirmQty", typeof(int));
            dt.Columns.Add("ExpStorerCode", typeof(string));
            dt.Columns.Add("StorerID", typeof(string));
            dt.Columns.Add("Qty", typeof(int));

            // Only the first array's length is checked: with 24 values a BoxCode column is added
            // as the 24th, and with 23 or fewer it is not. An empty list throws here because
            // list[0] does not exist.
            if (dt.Columns.Count < list[0].Length)
                dt.Columns.Add("BoxCode", typeof(string));

            // A return value other than "0" means the conversion failed, and nothing is checked or
            // submitted.
            string isOK = Convert2TableOnlyValue(dt, list);
            if (!"0".Equals(isOK))
            {
                b.IsOK = false;
                b.Msg = "服务端List转Table失败";
                return b;
            }
            // Collects distinct ExpStorerID values, upper-cased, in order of first appearance;
            // each becomes one submission batch. Example: rows with a1, A1 and b2 give two
            // batches, A1 and B2.
            List<string> li = new List<string>();

            foreach (DataRow dr in dt.Rows)
            {
                string ExpStorerID = dr["ExpStorerID"].ToString().ToUpper();
                if (!li.Contains(ExpStorerID))
                {
                    li.Add(ExpStorerID);
                }
            }

            //检查库存
            DataSet detailqty = new DataSet();
            // Adding dt here makes detailqty its owner, which is why the loop below passes
            // DefaultView.ToTable() copies: the DataTable overload adds its table to a new
            // DataSet, and a table cannot belong to two.
            detailqty.Tables.Add(dt);

            // When the check returns data, the first row supplies the storer, item code and size
            // named in the shortage message, and no batch is submitted.
            DataSet ds = LgcWms_ScanPublic.Comm_CheckStorerInv(ConnString, sysLang, new string[] { CompanyID, "" }, detailqty);
            if (!isNull(ds))
            {
                DataRow dR = ds.Tables[0].Rows[0];
                string msgInfo = "货号[{0}]尺码[{1}]在储位[{2}]中库存不足!";
                string StorerCode = dR["StorerCode"].ToString();
                string MaterialCode = dR["MaterialCode"].ToString();
                string SizeName = dR["SizeName"].ToString();
                b.IsOK = false;
                b.Msg = string.Format(msgInfo, MaterialCode, SizeName, StorerCode);
                return b;
            }
            foreach (string storerId in li)
            {
                // The filter compares against the upper-cased ID; the DataSet's CaseSensitive
                // defaults to false, so rows stored in any case still match.
                dt.DefaultView.RowFilter = string.Format(" ExpStorerID = '{0}'", storerId);
                if (dt.DefaultView.Count > 0)
                {
                    // Batches run in list order and the loop stops at the first failure, so
                    // earlier storers stay submitted; on success b is the last batch's result.
                    b = ConfirmFinStorerPick("WMS_MaterialPickTask", dt.DefaultView.ToTable());
                    if (!b.IsOK)
                        break;
                }
            }
            return b;
        }
        /// <summary>
        /// Same flow as ConfirmFinStorerPick_0, but each batch goes to the DataTable overload of
        /// ConfirmFinStorerPick2 with label WMS_MaterialPickTask2, which selects the
        /// WMS_MaterialPickTask2 operation.
        /// </summary>
        public static BaseModel ConfirmFinStorerPick2(string Label, string CompanyID, List<string[]> list)
        {
            BaseModel b = new BaseModel();

            DataTable dt = new DataTable();
            dt.Columns.Add("CompanyID", typeof(string));
            dt.Columns.Add("StockID", typeof(string));
            dt.Columns.Add("PersonnelID", typeof(string));
            dt.Columns.Add("Operator", typeof(string));
            dt.Columns.Add("BillNo", typeof(string));
            dt.Columns.Add("Sequence", typeof(string));
            dt.Columns.Add("SourceBillNo", typeof(string));
            dt.Columns.Add("SourceBillTypeID", typeof(string));
            dt.Columns.Add("ExpStorerID", typeof(string));
            dt.Columns.Add("SowingStorerID", typeof(string));
            dt.Columns.Add("VendCustID", typeof(string));
            dt.Columns.Add("VendCustAddress", typeof(string));
            dt.Columns.Add("MaterialID", typeof(string));
            dt.Columns.Add("MaterialCode", typeof(string));
            dt.Columns.Add("MaterialShortName", typeof(string));
            dt.Columns.Add("UnitID", typeof(string));
            dt.Columns.Add("SizeID", typeof(string));
            dt.Columns.Add("SizeName", typeof(string));
            dt.Columns.Add("BarCode", typeof(string));
            dt.Columns.Add("ConfirmQty", typeof(int));
            dt.Columns.Add("ExpStorerCode", typeof(string));
            dt.Columns.Add("StorerID", typeof(string));
            dt.Columns.Add("Qty", typeof(int));

            // As in ConfirmFinStorerPick_0, a 24th value in the first array adds BoxCode, and an
            // empty list throws at list[0].
            if (dt.Columns.Count < list[0].Length)
                dt.Columns.Add("BoxCode", typeof(string));

            string isOK = Convert2TableOnlyValue(dt, list);
            if (!"0".Equals(isOK))
            {
                b.IsOK = false;
                b.Msg = "服务端List转Table失败";
                return b;
            }
            List<string> li = new List<string>();

            foreach (DataRow dr in dt.Rows)
            {
                string ExpStorerID = dr["ExpStorerID"].ToString().ToUpper();
                if (!li.Contains(ExpStorerID))
                {
                    li.Add(ExpStorerID);
                }
            }

            //检查库存

            DataSet detailqty = new DataSet();
            // detailqty owns dt from here on, so each batch below is a ToTable copy that the
            // DataTable overload can add to its own DataSet.
            detailqty.Tables.Add(dt);

            DataSet ds = LgcWms_ScanPublic.Comm_CheckStorerInv(ConnString, sysLang, new string[] { CompanyID, "" }, detailqty);
            if (!isNull(ds))
            {
                DataRow dR = ds.Tables[0].Rows[0];
                string msgInfo = "货号[{0}]尺码[{1}]在储位[{2}]中库存不足!";
                string StorerCode = dR["StorerCode"].ToString();
                string MaterialCode = dR["MaterialCode"].ToString();
                string SizeName = dR["SizeName"].ToString();
                b.IsOK = false;
                b.Msg = string.Format(msgInfo, MaterialCode, SizeName, StorerCode);
                return b;
            }
            foreach (string storerId in li)
            {
                dt.DefaultView.RowFilter = string.Format(" ExpStorerID = '{0}'", storerId);
                if (dt.DefaultView.Count > 0)
                {
                    // The argument is a DataTable, so this resolves to the DataTable overload
                    // rather than to the list method itself.
                    b = ConfirmFinStorerPick2("WMS_MaterialPickTask2", dt.DefaultView.ToTable());
                    // Stops at the first failing storer batch; batches already submitted are not
                    // undone here, and b holds the last result.
                    if (!b.IsOK)
                        break;
                }
            }
            return b;
        }
        /// <summary>
        /// Builds a 21-column table without StorerID and Qty, skips the Comm_CheckStorerInv check
        /// and the storer grouping, and submits all rows in one call; Label passes through
        /// unchanged and picks the operation in the DataTable overload.
        /// </summary>
        public static BaseModel ConfirmFinStorerPick(string Label, List<string[]> list)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("CompanyID", typeof(string));
            dt.Columns.Add("StockID", typeof(string));
            dt.Columns.Add("PersonnelID", typeof(string));
            dt.Columns.Add("Operator", typeof(string));
            dt.Columns.Add("BillNo", typeof(string));
            dt.Columns.Add("Sequence", typeof(string));
            dt.Columns.Add("SourceBillNo", typeof(string));
            dt.Columns.Add("SourceBillTypeID", typeof(string));
            dt.Columns.Add("ExpStorerID", typeof(string));
            dt.Columns.Add("SowingStorerID", typeof(string));
            dt.Columns.Add("VendCustID", typeof(string));
            dt.Columns.Add("VendCustAddress", typeof(string));
            dt.Columns.Add("MaterialID", typeof(string));
            dt.Columns.Add("MaterialCode", typeof(string));
            dt.Columns.Add("MaterialShortName", typeof(string));
            dt.Columns.Add("UnitID", typeof(string));
            dt.Columns.Add("SizeID", typeof(string));
            dt.Columns.Add("SizeName", typeof(string));
            dt.Columns.Add("BarCode", typeof(string));
            dt.Columns.Add("ConfirmQty", typeof(int));
            dt.Columns.Add("ExpStorerCode", typeof(string));
            // Here the optional BoxCode becomes the 22nd column when the first array has more than
            // 21 values.
            if (dt.Columns.Count < list[0].Length)
                dt.Columns.Add("BoxCode", typeof(string));

            string isOK = Convert2TableOnlyValue(dt, list);
            if (!"0".Equals(isOK))
            {
                BaseModel back = new BaseModel();
                back.IsOK = false;
                back.Msg = "服务端List转Table失败";
                return back;
            }

            // The argument is a DataTable, so this resolves to the overload that checks each row's
            // stock and runs the operation.
            return ConfirmFinStorerPick(Label, dt);
        }

        /// <summary>
        /// Same table as ConfirmFinStorerPick but routed to the DataTable overload of
        /// ConfirmFinStorerPick2, where labels WMS_MaterialPickTask2 and WMS_MaterialPickTask3 run
        /// WMS_MaterialPickTask2 and any other label runs the _Cust operation.
        /// </summary>
        public static BaseModel ConfirmFinStorerPick3(string Label, List<string[]> list)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("CompanyID", typeof(string));
            dt.Columns.Add("StockID", typeof(string));
            dt.Columns.Add("PersonnelID", typeof(string));
            dt.Columns.Add("Operator", typeof(string));
            dt.Columns.Add("BillNo", typeof(string));
            dt.Columns.Add("Sequence", typeof(string));
            dt.Columns.Add("SourceBillNo", typeof(string));
            dt.Columns.Add("SourceBillTypeID", typeof(string));
            dt.Columns.Add("ExpStorerID", typeof(string));
            dt.Columns.Add("SowingStorerID", typeof(string));
            dt.Columns.Add("VendCustID", typeof(string));
            dt.Columns.Add("VendCustAddress", typeof(string));
            dt.Columns.Add("MaterialID", typeof(string));
            dt.Columns.Add("MaterialCode", typeof(string));
            dt.Columns.Add("MaterialShortName", typeof(string));
            dt.Columns.Add("UnitID", typeof(string));
            dt.Columns.Add("SizeID", typeof(string));
            dt.Columns.Add("SizeName", typeof(string));
            dt.Columns.Add("BarCode", typeof(string));
            dt.Columns.Add("ConfirmQty", typeof(int));
            dt.Columns.Add("ExpStorerCode", typeof(string));
            if (dt.Columns.Count < list[0].Length)
                dt.Columns.Add("BoxCode", typeof(string));

            string isOK = Convert2TableOnlyValue(dt, list);
            if (!"0".Equals(isOK))
            {
                BaseModel back = new BaseModel();
                back.IsOK = false;
                back.Msg = "服务端List转Table失败";
                return back;
            }

            return ConfirmFinStorerPick2(Label, dt);
        }

        /// <summary>
        /// Company and stock come from the first row's first two columns by position, so those
        /// columns must stay first in every table built above; an empty table throws at Rows[0].
        /// </summary>
        public static BaseModel ConfirmFinStorerPick(string Label, DataTable dt)
        {
            BaseModel b = new BaseModel();
            string _CompanyID = string.Concat(dt.Rows[0][0]);
            string _StockID = string.Concat(dt.Rows[0][1]);
            string _PersonnelID = string.Concat(dt.Rows[0][2]);
            // Stock is checked row by row before anything is submitted; the first short row ends
            // the call with its message.
            b = CheckStorerQty(dt, _CompanyID, _StockID);
            if (!b.IsOK)
                return b;

            DataSet ds = new DataSet();
            // The table must not already belong to another DataSet, or Add throws; the list entry
            // points pass fresh tables for this reason.
            ds.Tables.Add(dt);
            DataSet msgt;
            // Only the exact label WMS_MaterialPickTask runs the standard operation; every other
            // label, including null, runs WMS_MaterialPickTask_Cust.
            if ("WMS_MaterialPickTask" == Label)
            {
                msgt = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_MaterialPickTask", ds);
            }
            else
            { 
                msgt = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_MaterialPickTask_Cust", ds);
            }

            // The operation reports problems as text: GetFirst takes the first value of the
            // result, and a non-empty value marks the call failed; otherwise the model returned by
            // CheckStorerQty is kept.
            b.Msg = GetFirst(msgt);
            if (!isNull(b.Msg))
                b.IsOK = false;

            return b;
        }

        /// <summary>
        /// Mirrors the DataTable overload of ConfirmFinStorerPick with the second operation pair,
        /// using the same positional reads of company and stock and the same ownership rule for dt.
        /// </summary>
        public static BaseModel ConfirmFinStorerPick2(string Label, DataTable dt)
        {
            BaseModel b = new BaseModel();
            string _CompanyID = string.Concat(dt.Rows[0][0]);
            string _StockID = string.Concat(dt.Rows[0][1]);
            string _PersonnelID = string.Concat(dt.Rows[0][2]);
            b = CheckStorerQty(dt, _CompanyID, _StockID);
            if (!b.IsOK)
                return b;

            DataSet ds = new DataSet();
            ds.Tables.Add(dt);
            DataSet msgt;
            // Two labels map to WMS_MaterialPickTask2; anything else, for example
            // WMS_MaterialPickTask_Cust, maps to WMS_MaterialPickTask2_Cust.
            if ("WMS_MaterialPickTask2" == Label || "WMS_MaterialPickTask3" == Label)
            {
                msgt = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_MaterialPickTask2", ds);
            }
            else
            {
                msgt = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_MaterialPickTask2_Cust", ds);
            }

            b.Msg = GetFirst(msgt);
            if (!isNull(b.Msg))
                b.IsOK = false;

            return b;
        }
        /// <summary>
        /// 校验储位库存是否小于拣货数量
        /// </summary>
        private static BaseModel CheckStorerQty(DataTable dtMaster, string _CompanyID, string _StockID)
        {
            BaseModel b = new BaseModel();
            // Each row is compared with the full storer quantity on its own, so two rows for the
            // same storer, item and size asking 3 each both pass against a stock of 4. The first
            // failing row returns at once.
            foreach (DataRow dr in dtMaster.Rows)
            {
                string _StorerID = string.Concat(dr["ExpStorerID"]);
                string _StorerCode = string.Concat(dr["ExpStorerCode"]);
                string _MaterialID = string.Concat(dr["MaterialID"]);
                string _SizeID = string.Concat(dr["SizeID"]);
                // ConfirmQty goes through Util.ToInt before widening to decimal, so the compared
                // request is a whole number.
                decimal _Qty = Util.ToInt(dr["ConfirmQty"]);
                decimal storerQty = WMS_ScanParam.GetStorerQty(_CompanyID, _StorerID, _StockID, _MaterialID, _SizeID);
                // Looks up the display code and size name from the first row with the same item
                // and size, which may be a different row from dr.
                DataRow[] rows = dtMaster.Select(" MaterialID = '" + _MaterialID + "' and  SizeID = '" + _SizeID + "' ");
                string _MaterialCode = string.Empty;
                string _SizeName = string.Empty;
                if (rows.Length > 0)
                {
                    _MaterialCode = rows[0]["MaterialCode"].ToString();
                    _SizeName = rows[0]["SizeName"].ToString();
                }
                // Zero stock gets the WMS_MaterialPick34 resource text; a stock below the request
                // gets WMS_MaterialPick35 with the available amount appended.
                if (storerQty == decimal.Zero)
                {
                    b.Msg = WMS_ScanParam.ShowAndPlayAsterisk("储位[" + _StorerCode + "]" + string.Format(FrmWMS_GetRes.GetInfo("WMS_MaterialPick34"), _MaterialCode, _SizeName));
                    b.IsOK = false;
                    return b;
                }
                else if (storerQty < _Qty)
                {
                    // Format #0 prints no decimals and rounds, so with a stock of 3 and ConfirmQty
                    // 5 the text ends in ": 3", and a stock of 2.6 would also show as ": 3".
                    b.Msg = WMS_ScanParam.ShowAndPlayAsterisk("储位[" + _StorerCode + "]" + string.Format(FrmWMS_GetRes.GetInfo("WMS_MaterialPick35"), _MaterialCode, _SizeName, ": " + storerQty.ToString("#0")));
                    b.IsOK = false;
                    return b;
                }
            }
            // Reached when every row has stock at least equal to its ConfirmQty; the new model is
            // returned as constructed.
            return b;
        }

        /// <summary>
        /// 检查是否有足够的箱子数，是否超出
        /// </summary>
        public static BaseModel WMS_checkBoxUp(string[] arr)
        {

            // arr holds seven values by position: company, bill, bill type, source bill, source
            // bill type, box code, personnel; fewer than seven throws IndexOutOfRangeException.
            string _CompanyID = arr[0];
            string _BillNo = arr[1];
            string _BillTypeID = arr[2];
            string _SourceBillNo = arr[3];
            string _SourceBillType = arr[4];
            string _BoxCode = arr[5];
            string _PersonnelID = arr[6];
            // The incoming bill type only selects the query mode: WMS_MaterialPick_Cust maps to
            // WMS_MaterialBoxUpPickMsg_Cust and any other value to WMS_MaterialPickMsg.
            if (_BillTypeID.Equals("WMS_MaterialPick_Cust"))
                _BillTypeID = "WMS_MaterialBoxUpPickMsg_Cust";
            else
                _BillTypeID = "WMS_MaterialPickMsg";
            BaseModel b = new BaseModel();
            #region  处理问清单

            // Values go in as named parameters of length 50, with MaterialID left empty and the
            // language fixed to cn.
            IDbDataParameter[] isp3 ={
                         LgcBase.GetDBParamString("@CompanyID",50,_CompanyID)
                             ,LgcBase.GetDBParamString("@BillNo",50,_BillNo)
                             ,LgcBase.GetDBParamString("@BillTypeID",50,_BillTypeID)
                             ,LgcBase.GetDBParamString("@SourceBillNo",50,_SourceBillNo)
                             ,LgcBase.GetDBParamString("@SourceBillType",50,_SourceBillType)
                             ,LgcBase.GetDBParamString("@BoxCode",50,_BoxCode)
                             ,LgcBase.GetDBParamString("@MaterialID",50,"")
                             ,LgcBase.GetDBParamString("@PersonnelID",50,_PersonnelID)
                             ,LgcBase.GetDBParamString("@FormLang",50,"cn")
                     };

            DataSet ds1 = DataAccess.RunProc(ConnString, isp3, "spWMS_GetScanTaskSearchData");

            // IsOK is true on every returned path, and only IsAsk carries the answer. It is false
            // only when the first table has a row, a DifQty column, and a DifQty above zero; an
            // empty result, a missing column or a DifQty of 0 or less gives true.
            if (ds1.Tables.Count > 0)
            {
                if (ds1.Tables[0].Rows.Count > 0)
                {
                    if (ds1.Tables[0].Columns.Contains("DifQty"))
                    {
                        string DifQty = ds1.Tables[0].Rows[0]["DifQty"].ToString();

                        if (Convert.ToDouble(DifQty) > 0)
                        {
                            b.IsOK = true;
                            b.IsAsk = false;
                            return b;

                        }
                        else
                        {
                            b.IsOK = true;
                            b.IsAsk = true;
                            return b;

                        }
                    }
                    else
                    {
                        b.IsOK = true;
                        b.IsAsk = true;
                        return b;

                    }
                }
                else
                {
                    b.IsOK = true;
                    b.IsAsk = true;
                    return b;

                }
            }
            else
            {
                b.IsOK = true;
                b.IsAsk = true;
                return b;

            }
            #endregion
        }

        /// <summary>
        /// 完成拣货
        /// </summary>
        public static BaseModel WMS_FinishBoxUp(string[] arr)
        {
            // arr holds company, wave bill, sowing number, box code and personnel, in that order.
            string CompanyID = arr[0];
            string BillNo = arr[1];
            string SowingNo = arr[2];
            string BoxCode = arr[3];
            string PersonnelID = arr[4];

            BaseModel b = new BaseModel();
            // Returns a row only when the bill's boxType 5 detail lines exist and their SowingQty
            // total equals their SowBoxQty total, e.g. 10 and 10. With no such lines, or totals of
            // 10 and 7, nothing comes back, and a NULL total also fails the comparison.
            string chksql = @"
select top 1 1 from Wms_MaterialBoxDetail where CompanyID = '{0}' and WaveBillNo = '{1}' and boxType = '5'
group by WaveBillNo
having  sum(SowingQty) - sum(SowBoxQty) =0
";
            // SqlText doubles single quotes in each value before it is placed inside the quoted
            // literals of the query text.
            DataTable dt = DataAccess.ExecDataTableQuery(ConnString, string.Format(chksql, SqlText(CompanyID), SqlText(BillNo)));
            if (dt.Rows.Count > 0)
            {

                //更新任务为已完成
                string upstatus = @"
update Wms_PickTaskPerson set TaskStatus = 2, EndDate = GetDate()  where CompanyID = '{0}' and BillNo = '{1}' and TaskType = '5'";
                // The task-status and box-flag updates run as two separate statements after the
                // check; nothing here groups them together.
                DataAccess.ExecuteNonQuery(ConnString, string.Format(upstatus, SqlText(CompanyID), SqlText(BillNo)));

                //更新装箱
                string updsql = @"update Wms_LogPackPickBox set IsFlag = '1' where CompanyID = '{0}' and Billno = '{1}' and SowingNo = '{2}' and BoxCode = '{3}' and PersonnelID = '{4}'";
                // Only log rows matching all five values are flagged, so rows for other persons,
                // boxes or sowing numbers are left as they are.
                DataAccess.ExecuteNonQuery(ConnString, string.Format(updsql, SqlText(CompanyID), SqlText(BillNo), SqlText(SowingNo), SqlText(BoxCode), SqlText(PersonnelID)));


                b.IsOK = true;
                b.IsAsk = true;
                b.Msg = "复核完成";

            }
            else
            {
                // Both outcomes report IsOK true; IsAsk false with this message tells the caller
                // that boxes are still unfilled.
                b.IsOK = true;
                b.IsAsk = false;
                b.Msg = "已完成拣货,尚有箱号没装箱";
            }

            return b;
        }

        /// <summary>
        /// Lists a box's contents by storer for the given company, stock and box code. The inner
        /// joins drop detail lines whose storer is not found under the box's stock, and the left
        /// joins keep lines whose material or size is missing, leaving those columns null.
        /// </summary>
        public static DataTable Wms_ScanPickBoxSelectByPack(string CompanyID, string StockID, string BoxCode)
        {
            string sql = @"
Select c.StorerID, c.StorerCode, c.StorerName, d.MaterialCode, d.MaterialShortName, e.SIzeName, b.BarCode, b.Qty From Wms_MaterialBoxMaster a
INNER JOIN Wms_MaterialBoxDetail b 
ON a.CompanyID = b.CompanyID and a.BoxID = b.BoxID 
INNER JOIN Wms_bas_storer c on a.CompanyID = c.CompanyID and a.StockID = c.StockID and b.StorerID = c.StorerID
LEFT JOIN SD_Mat_Material d on b.MaterialID = d.MaterialID
LEFT JOIN SD_Mat_Size e on b.SizeID = e.SizeID
where a.CompanyID = '{0}' and a.StockID = '{1}' and a.BoxCode = '{2}'
";

            DataTable dt = DataAccess.ExecDataTableQuery(ConnString, string.Format(sql, SqlText(CompanyID), SqlText(StockID), SqlText(BoxCode)));
            return dt;
        }

        /// <summary>
        /// 完成拣货
        /// </summary>
        public static BaseModel WMS_FinishPickAndBoxUp(string[] arr)
        {

            BaseModel b = new BaseModel();
            // arr holds eleven positional values, company through sequence, and the finishing
            // operation receives the whole array rather than the unpacked locals.
            string _CompanyID = arr[0];
            string _StockID = arr[1];
            string _BillNo = arr[2];
            string _BillTypeID = arr[3];
            string _SourceBillNo = arr[4];
            string _SourceBillTypeID = arr[5];
            string _PersonnelID = arr[6];
            string _MaterialID = arr[7];
            string _SizeID = arr[8];
            string _BarCode = arr[9];
            string _Sequence = arr[10];

            // Task type "5" is fixed for this check; when it fails, the reason comes from the
            // static WMS_ScanParam.Msg.
            bool flag = WMS_ScanParam.CheckFinishProjectTask(_CompanyID, _SizeID, _SourceBillNo, _BarCode, "5", _StockID, _BillNo, _BillTypeID, _Sequence);
            if (flag)
            {
                DataSet dataSet = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_SetFinishedTask", arr);
                // Overwrites the caller's array in place, so the second WMS_SetFinishedTask call
                // gets task type "5" in position 5 instead of the task type the client sent; the
                // first call has already run with the original value and its result is not read.
                arr[5] = "5";
                DataSet ds2 = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_SetFinishedTask", arr);
                // Any row in the second call's first table means failure: a single-column row
                // supplies the message, and a wider row gets the generic text.
                if (ds2 != null && ds2.Tables.Count > 0 && ds2.Tables[0].Rows.Count > 0)
                {
                    b.IsOK = false;
                    if (ds2.Tables[0].Columns.Count == 1)
                    {
                        b.Msg = ds2.Tables[0].Rows[0][0].ToString();
                    }
                    else
                    {
                        b.Msg = "操作失败";
                    }
                }
                else
                {
                    b.IsOK = true;
                    b.Msg = "拣货完成";

                    // Only Inv_MovReq and Sal_Ship bills get their master WmsStatus set to 8;
                    // other bill types finish without a status update here.
                    if (_BillTypeID.Equals("Inv_MovReq"))
                    {
                        string up = "Update SD_Inv_MoveReqMaster set WmsStatus = 8 where CompanyID = '{0}' and BillNo = '{1}'";
                        DataAccess.ExecuteNonQuery(ConnString, string.Format(up, SqlText(_CompanyID), SqlText(_BillNo)));
                    }
                    else if (_BillTypeID.Equals("Sal_Ship"))
                    {
                        string up = "Update SD_Sal_ShipMaster set WmsStatus = 8 where CompanyID = '{0}' and BillNo = '{1}'";
                        DataAccess.ExecuteNonQuery(ConnString, string.Format(up, SqlText(_CompanyID), SqlText(_BillNo)));
                    }
                }
            }
            else
            {
                b.IsOK = false;
                b.IsAsk = false;
                b.Msg = WMS_ScanParam.Msg;
            }
            return b;
        }

        /// <summary>
        /// Doubles each single quote, so a'b becomes a''b inside a quoted SQL literal; null stays
        /// null, and string.Format then renders it as an empty value between the quotes.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
