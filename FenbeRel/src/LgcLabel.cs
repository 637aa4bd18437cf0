/*
 * Routes requests named by a string label to static methods of the Lgc classes. Each of the five
 * entry points switches on the label with exact, case-sensitive matching. It picks positional
 * strings out of list, passes table rows where the entry point takes them, and returns the
 * handler's BaseModel or TableModel. An unknown label returns a model with IsOK false and a
 * message naming the entry point and the label. If list has fewer entries than a case reads, the
 * List indexer throws ArgumentOutOfRangeException before the handler runs; extra entries are
 * ignored.
 */
using FenbeRel.Lgc;
using FenbeRel.Model;
using System.Collections.Generic;
using System.Linq;

namespace FenbeRel
{
    /// <summary>
    /// Every dispatch member is static and keeps no state between calls; it inherits LgcBase's
    /// static helpers.
    /// </summary>
    public class LgcLabel : LgcBase
    {
        public static BaseModel ExcuteByLabel(string Label, List<string> list, List<string> listDetail)
        {
            // The result for any label whose case does not replace it; such a label returns
            // whatever BaseModel's constructor sets.
            BaseModel msg = new BaseModel();
            // ToArray runs before the switch, so a null list throws NullReferenceException for
            // every label, including unknown ones.
            string[] strs = list.ToArray();
            switch (Label)
            {
                // User_PasswordCheck and User_GetModuleRight each need two entries, list[0] and
                // list[1], passed in order.
                case "User_PasswordCheck":
                    msg = LgcUser.PasswordCheck(list[0], list[1]);
                    break;
                case "User_GetModuleRight":
                    msg = LgcUser.GetModuleRight(list[0], list[1]);
                    break;

                // Needs nine entries, list[0] to list[8].
                case "BillSign_Save":
                    msg = LgcBillSign.SaveBillSign(list[0], list[1], list[2], list[3], list[4], list[5], list[6], list[7], list[8]);
                    break;
                // BillSign_MovOut and BillSign_QuerySignStatus need four and three entries
                // respectively.
                case "BillSign_MovOut":
                    msg = LgcBillSign.SignMovOutBill(list[0], list[1], list[2], list[3]);
                    break;
                case "BillSign_QuerySignStatus":
                    msg = LgcBillSign.QuerySignStatus(list[0], list[1], list[2]);
                    break;
                case "Check_CheckRegionID":
                    msg = LgcCheck.CheckRegionID(list[0], list[1], list[2], list[3]);
                    break;
                // The only case in ExcuteByLabel that uses listDetail, which goes to the handler
                // as a whole list.
                case "Check_SubmitCheckRegionDetailCheck":
                    msg = LgcCheck.SubmitCheckRegionDetailCheck(list[0], list[1], list[2], listDetail);
                    break;


                // Reads nothing from list, so an empty list is accepted for this label.
                case "Base_CurrentTime":
                    msg = LgcBaseMatInfo.GetCurrentTime();
                    break;


                // Takes the same four entries as MovOut_LockSourceBill below, in the same order,
                // but calls IsSourceBillOccupied.
                case "MovOut_IsOccupySourceBill":
                    msg = LgcComm.IsSourceBillOccupied(list[0], list[1], list[2], list[3]);
                    break;

                case "MovOut_LockSourceBill":
                    msg = LgcComm.OccupySourceBill(list[0], list[1], list[2], list[3]);
                    break;

                case "AuditBill":
                    // AuditBillAuto returns a string, not a model. Exactly "1" leaves msg as the
                    // default model. Any other value, including null or empty, becomes the failure
                    // message with IsOK set to false.
                    string str = LgcComm.AuditBillAuto(list[0], list[1], list[2], list[3]);
                    if (str == "1") { }
                    else { msg.IsOK = false; msg.Msg = str; }
                    break;
                // Unlike AuditBill, this label returns the handler's model as is.
                case "MovOutInAuditBill":
                    msg = LgcMoveOut.MovOutInAuditBill(list[0], list[1], list[2], list[3]);
                    break;
                // The message is prefixed with the method name, so the caller can tell which
                // dispatcher rejected the label.
                default:
                    msg.IsOK = false;
                    msg.Msg = "ExcuteByLabel:标签不存在:" + Label;
                    break;

            }
            return msg;
        }

        public static TableModel GetTableByLabel(string Label, List<string> list)
        {
            // Same pattern as ExcuteByLabel: a fresh TableModel is replaced by the handler's
            // result, or marked failed for an unknown label.
            TableModel table = new TableModel();
            string[] strs = list.ToArray();
            switch (Label)
            {
                case "SalShip_GetCustomerList":
                    table = LgcComm.GetCustomerList(list[0]);
                    break;
                // Calls the same handler as spotsSaleGetCustomer further down, with the same three
                // entries.
                case "SalShip_GetCustomerListByState":
                    table = LgcComm.GetCustomerListByState(list[0], list[1], list[2]);
                    break;
                // Uses the one-argument GetStockList; QUAVABEX_GetStockList calls the
                // three-argument form.
                case "SalShip_GetStockList":
                    table = LgcComm.GetStockList(list[0]);
                    break;

                case "Base_GetSysPara":
                    table = LgcComm.GetSysPara(list[0]);
                    break;
                case "SalOrder_GetAmtCalcModeList":
                    table = LgcComm.GetAmtCalcModeList(list[0]);
                    break;
                case "SalOrder_GetPersonnelList":
                    table = LgcComm.GetPersonnelList(list[0]);
                    break;
                case "SalOrder_GetAccountType":
                    table = LgcComm.GetAccountType(list[0]);
                    break;
                // Reads nothing from list, so an empty list works here.
                case "SalOrder_GetSeasonList":
                    table = LgcComm.GetSeasonList();
                    break;
                case "Receipt_GetVendorList":
                    table = LgcComm.GetVendorList(list[0]);
                    break;

                case "Base_GetPackageList":
                    table = LgcComm.GetPackageList(list[0]);
                    break;


                // Needs two entries, list[0] and list[1].
                case "Base_GetMatSizeInfoByBarcode":
                    table = LgcComm.GetMatSizeInfoByBarcode(list[0], list[1]);
                    break;



                case "GetBillMsg":
                    table = LgcPrintSendBills.GetBills(list[0], list[1], list[2]);
                    break;
                case "GetPrintDetail":
                    table = LgcPrintSendBills.GetPrintDetail(list[0], list[1]);
                    break;
                // GrabOrder takes five entries, and GetSurBill takes six; both call LgcGrabOrder.
                case "GrabOrder":
                    table = LgcGrabOrder.GetAllBills(list[0], list[1], list[2], list[3], list[4]);
                    break;
                case "GetSurBill":
                    table = LgcGrabOrder.GetBills(list[0], list[1], list[2], list[3], list[4], list[5]);
                    break;
                case "GrabDetail":
                    table = LgcGrabOrder.GetDetails(list[0], list[1], list[2]);
                    break;
                case "GetPostCompany":
                    table = LgcGrabOrder.GetPostCmmpany(list[0], list[1], list[2]);
                    break;
                // Matches but calls nothing, so it returns the fresh TableModel unchanged instead
                // of the not-found message.
                case "printEms":
                    break;
                case "getPostType":
                    table = LgcGrabOrder.GetPostType(list[0]);
                    break;
                case "GetSurplus":
                    table = LgcGrabOrder.GetSurplus(list[0], list[1], list[2]);
                    break;
                // Base_MatSize and Base_MatInfo both take six entries in the same positions.
                case "Base_MatSize":
                    table = LgcBaseMatInfo.GetMatSizeInfo(list[0], list[1], list[2], list[3], list[4], list[5]);
                    break;
                case "Base_MatInfo":
                    table = LgcBaseMatInfo.GetMatInfo(list[0], list[1], list[2], list[3], list[4], list[5]);
                    break;
                case "Base_SizeInfo":
                    table = LgcBaseMatInfo.GetSizeInfo(list[0], list[1], list[2]);
                    break;
                case "Base_CardInfo":
                    table = LgcBaseMatInfo.GetCardInfo(list[0], list[1], list[2]);
                    break;
                case "Base_StockInfo":
                    table = LgcBaseMatInfo.GetStockInfo(list[0], list[1], list[2]);
                    break;
                case "Base_BillCheckMaster":
                    table = LgcBaseMatInfo.GetBillCheckMaster(list[0], list[1], list[2]);
                    break;
                case "Base_BillCheckCondition":
                    table = LgcBaseMatInfo.GetBillCheckCondition(list[0], list[1], list[2]);
                    break;
                // Here Base_BillMaster calls GetBillMaster with three entries; GetTablesByLabel
                // maps the same label to GetBillSizeInfo with six.
                case "Base_BillMaster":
                    table = LgcBaseMatInfo.GetBillMaster(list[0], list[1], list[2]);
                    break;
                case "Base_BillSize":
                    table = LgcBaseMatInfo.GetBillSize(list[0], list[1], list[2]);
                    break;
                case "Base_BillSign":
                    table = LgcBaseMatInfo.GetBillSign(list[0], list[1], list[2]);
                    break;

                case "Check_CheckMatInCheckBill":
                    table = LgcCheck.CheckMatInCheckBill(list[0], list[1], list[2]);
                    break;

                // Needs eight entries, list[0] to list[7].
                case "SalShip_GetBillMaster":
                    table = LgcSalShip.GetBillMaster(list[0], list[1], list[2], list[3], list[4], list[5], list[6], list[7]);
                    break;

                // Passes every entry as strs, so this dispatcher checks no count for this label.
                case "MoveOut_GetBillList":
                    table = LgcMoveOut.GetBillList(strs);
                    break;

                case "Receipt_GetReceiptBill":
                    table = FenbeRel.Lgc.LgcReceipt.GetReceiptBill(list[0], list[1], list[2], list[3], list[4], list[5], list[6]);
                    break;

                case "TranMaster_GetBillMaster":
                    table = FenbeRel.Lgc.LgcTranMaster.GetTranMasterBill(list[0], list[1], list[2], list[3], list[4], list[5], list[6]);
                    break;

                case "FirstCheck_GetCheckBill":
                    table = LgcCheck.GetFirstCheckBill(list[0], list[1], list[2], list[3], list[4], list[5]);
                    break;

                // Needs nine entries; PickUp_GetBillMaster below needs eight.
                case "MoveReq_GetMoveReqBill":
                    table = LgcMoveReq.GetMoveReqBill(list[0], list[1], list[2], list[3], list[4], list[5], list[6], list[7], list[8]);
                    break;
                case "PickUp_GetBillMaster":
                    table = LgcPickUp.GetBillMaster(list[0], list[1], list[2], list[3], list[4], list[5], list[6], list[7]);
                    break;
                // PickUp_GetBoxList and PickUp_GetBoxDetail also receive the whole array.
                case "PickUp_GetBoxList":
                    table = LgcPickUp.GetBoxList(strs);
                    break;
                case "PickUp_GetBoxDetail":
                    table = LgcPickUp.GetBoxDetail(strs);
                    break;


                case "QueryStockInv":
                    table = LgcInvQuery.QueryStockInv(list[0], list[1], list[2], list[3]);
                    break;
                // QueryBoxWork takes five entries; QueryBoxWorkDetail and PrintBoxWorkDetail take
                // three each.
                case "QueryBoxWork":
                    table = LgcInvQuery.QueryBoxWork(list[0], list[1], list[2], list[3], list[4]);
                    break;
                case "QueryBoxWorkDetail":
                    table = LgcInvQuery.QueryBoxWorkDetial(list[0], list[1], list[2]);
                    break;
                case "PrintBoxWorkDetail":
                    table = LgcInvQuery.PrintBoxWorkDetial(list[0], list[1], list[2]);
                    break;

                case "BillSign_QueryBill4Sign":
                    table = LgcBillSign.QueryBill4Sign(list[0], list[1], list[2], list[3]);
                    break;
                case "BillSign_QueryBillSignHistory":
                    table = LgcBillSign.QueryBillSignHistory(list[0], list[1], list[2], list[3]);
                    break;
                // Three-entry form of GetStockList, unlike SalShip_GetStockList's single entry.
                case "QUAVABEX_GetStockList":
                    table = LgcComm.GetStockList(list[0], list[1], list[2]);
                    break;

                case "QUAVABEX_GetShopList":
                    table = LgcComm.GetShopList(list[0], list[1]);
                    break;
                //添加输入客户和商品信息的方法重载
                case "spotsSaleGetCustomer":
                    // Same call and argument positions as SalShip_GetCustomerListByState.
                    table = LgcComm.GetCustomerListByState(list[0], list[1], list[2]);
                    break;

                case "spotsQueryByBarcode"://根据条码查询商品信息（条码，款号，颜色，尺码）
                    table = LgcspotsSales.getProByBarcode(list[0]);
                    break;

                case "aa"://获取符合条件的商品信息
                    // Needs six entries, list[0] to list[5].
                    table = LgcPosSale.GetBarcodeList(list[0], list[1], list[2], list[3], list[4], list[5]);
                    break;
                case "GetBillNo":
                    table = LgcPosSale.GetBillNo(list[0], list[1]);
                    break;
                case "GetShopList":
                    table = LgcPosGetData.GetShopList(list[0], list[1]);
                    break;
                case "GetCashierList":
                    table = LgcPosGetData.GetCashierList(list[0]);
                    break;
                case "GetSysShopParam":
                    table = LgcPosGetData.GetSysShopParam(list[0], list[1], list[2]);
                    break;
                case "GetClassList":
                    table = LgcPosGetData.GetClassList(list[0], list[1], list[2]);
                    break;
                case "GetOnDutyNo":
                    table = LgcPosGetData.GetOnDutyNo(list[0], list[1], list[2], list[3]);
                    break;
                case "GetCheckoutCounter":
                    table = LgcPosGetData.GetCheckoutCounter(list[0], list[1]);
                    break;
                case "GetAssistantList":
                    table = LgcPosGetData.GetAssistantList(list[0], list[1]);
                    break;
                // GetTime takes two entries; GetVIPInfo and GetVIPInfoTest take three each.
                case "GetTime":
                    table = LgcPosSale.GetTime(list[0], list[1]);
                    break;
                case "GetVIPInfo":
                    table = LgcPosSale.GetVIPInfo(list[0], list[1], list[2]);
                    break;
                case "GetVIPInfoTest":
                    table = LgcPosSale.GetVIPInfoTest(list[0], list[1], list[2]);
                    break;
                case "GetCheckCounter":  //根据营业员ID获取所在收银台
                    table = LgcPosGetData.GetCheckCounter(list[0], list[1]);
                    break;
                case "GetPayStyleList": //更改获取支付方式的逻辑为读取表获取
                    table = LgcPosGetData.GetPayStyleList(list[0], list[1]);
                    break;

                // Unknown labels leave the table empty, with only IsOK and Msg set.
                default:
                    table.IsOK = false;
                    table.Msg = "GetTableByLabel:标签不存在:" + Label;
                    break;
            }
            return table;
        }

        /// <summary>
        /// 获取单据表信息
        /// </summary>
        public static TableModel GetTablesByLabel(string Label, List<string> list)
        {
            // Each case here reads two entries, except Base_BillMaster, which reads six, and
            // GetSmallTicket, which reads four.
            TableModel table = new TableModel();
            switch (Label)
            {
                case "SalShip_GetBillDetail":
                    table = LgcSalShip.GetBillDetail(list[0], list[1]);
                    break;

                case "MoveOut_GetBillDetail":
                    table = LgcMoveOut.GetBillDetail(list[0], list[1]);
                    break;

                case "FirstCheckBillDetail":
                    table = LgcCheck.GetFirstCheckBillDetail(list[0], list[1]);
                    break;


                case "MoveReq_GetBillDetail":
                    table = LgcMoveReq.GetMoveReqBillDetail(list[0], list[1]);
                    break;
                case "PickUp_GetBillDetail":
                    table = LgcPickUp.GetBillDetail(list[0], list[1]);
                    break;
                case "Pur_GetBillDetail":
                    table = FenbeRel.Lgc.LgcReceipt.GetReceiptBillDetail(list[0], list[1]);
                    break;
                case "TranMaster_GetBillDetail":
                    table = FenbeRel.Lgc.LgcTranMaster.GetTranMasterBillDetail(list[0], list[1]);
                    break;

                // Same label as in GetTableByLabel but a different handler, so the entry point the
                // caller picks decides which query runs.
                case "Base_BillMaster":
                    table = LgcBaseMatInfo.GetBillSizeInfo(list[0], list[1], list[2], list[3], list[4], list[5]);
                    break;
                //明细实要求打印小票
                case "GetSmallTicket":
                    // Needs four entries, list[0] to list[3].
                    table = LgcPosGetData.GetSmallTicket(list[0], list[1], list[2], list[3]);
                    break;
                default:
                    table.IsOK = false;
                    table.Msg = "GetTablesByLabel:标签不存在:" + Label;
                    break;
            }
            return table;
        }

        public static TableModel GetTablesByLabels(string Label, List<string> list, List<string[]> table0
       , List<string[]> table1, List<string[]> table2)
        {
            // Only one label is recognised here; any other label gets the not-found message.
            TableModel table = new TableModel();
            string[] strs = list.ToArray();
            switch (Label)
            {
                // The same label is also handled in SubmitTableByLabel, where LgcPosSale.promotion
                // gets strs and that method's table, and its result is held as a BaseModel.
                case "promotion":
                    table = LgcPosSale.promotion(strs, table0);
                    break;
                default:
                    table.IsOK = false;
                    table.Msg = "GetTablesByLabels:标签不存在:" + Label;
                    break;
            }
            return table;
        }

        /// <summary>
        /// 提交数据
        /// </summary>
        public static BaseModel SubmitTableByLabel(string Label, List<string> list, List<string[]> table)
        {
            // Each handler gets the rows in table exactly as passed, together with either chosen
            // entries or the whole strs array.
            BaseModel msg = new BaseModel();
            string[] strs = list.ToArray();
            switch (Label)
            {
                // CreateBillNo and CreateInBill take four entries plus table.
                case "CreateBillNo":
                    msg = LgcComm.CreateBillNo(list[0], list[1], list[2], list[3], table);
                    break;

                // CreateOutBill and CreateOutInBill4LJ get every entry as strs, so no count is
                // checked here.
                case "CreateOutBill":
                    msg = LgcComm.CreateOutBill(strs, table);
                    break;

                case "CreateOutInBill4LJ":
                    msg = LgcMoveReq.CreateOutInBill4LJ(strs, table);
                    break;

                case "CreateInBill":
                    msg = LgcComm.CreateInBill(list[0], list[1], list[2], list[3], table);
                    break;

                // Needs six entries plus table.
                case "CreateMoveOutBill":
                    msg = LgcComm.CreateMoveOutBill(list[0], list[1], list[2], list[3], list[4], list[5], table);
                    break;

                // Check_SubmitCheckRegionDetail and BillSign_SaveByBoxCode each take five entries
                // plus table.
                case "Check_SubmitCheckRegionDetail":
                    msg = LgcCheck.SubmitCheckRegionDetail(list[0], list[1], list[2], list[3], list[4], table);
                    break;

                case "BillSign_SaveByBoxCode":
                    msg = LgcBillSign.SaveBillsSign(list[0], list[1], list[2], list[3], list[4], table);
                    break;

                case "PickUp_SubmitPickUpBoxDetail":
                    msg = LgcPickUp.SubmitPickUpBoxDetail(strs, table);
                    break;
                //添加提交收银单的方法
                case "SumitSpotsData":
                    msg = LgcspotsSales.doSubmit(strs, table);
                    break;

                case "UpdateTable_MP_POS_SaleReceiptDetail":  //数据更新到MP_POS_SaleReceiptDetail（零售流水表）
                    // Takes five entries and no rows from table.
                    msg = LgcPosSale.UpdateTable_MP_POS_SaleReceiptDetail(list[0], list[1], list[2], list[3], list[4]);
                    break;
                case "UpdateTable_MP_POS_SaleMaster":  //数据更新到MP_POS_SaleMaster
                    // Needs eighteen entries, list[0] to list[17]; a shorter list throws before
                    // any update is attempted.
                    msg = LgcPosSale.UpdateTable_MP_POS_SaleMaster(list[0], list[1], list[2], list[3], list[4], list[5], list[6], list[7], list[8], list[9], list[10], list[11], list[12], list[13], list[14], list[15], list[16], list[17]);
                    break;
                case "Cashier":  //数据更新到各个表
                    // Cashier and promotion get the whole strs array together with table.
                    msg = LgcPosSale.Cashier(strs, table);
                    break;
                case "promotion":
                    msg = LgcPosSale.promotion(strs, table);
                    break;

                default:
                    msg.IsOK = false;
                    msg.Msg = "SubmitTableByLabel:标签不存在:" + Label;
                    break;

            }

            return msg;
        }


        public static BaseModel SubmitTablesByLabel(string Label, List<string> list, List<string[]> table0
        , List<string[]> table1, List<string[]> table2)
        {
            BaseModel msg = new BaseModel();
            switch (Label)
            {
                // The only recognised label; it matches and does nothing, so it returns the
                // default BaseModel, while every other label gets the not-found message.
                case "aaa":
                    break;
                default:
                    msg.IsOK = false;
                    msg.Msg = "SubmitTablesByLabel:标签不存在:" + Label;
                    break;
            }

            return msg;
        }
    }
}
