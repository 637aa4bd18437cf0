/*
 * Routes client requests to business handlers by a Label string. Each public entry point first
 * rejects a blank CompanyID or Label and, where it needs one, turns the argument list into an
 * array. It then switches on the label, and each case calls a handler either with fixed positions
 * or with the whole array. An unknown label gives a failed result that names it. Fetched
 * DataTables and DataSets are flattened into lists of string arrays, header row first, by
 * DataTable2StringList and DataSet2BaseDataSetList, and a few large fetches are first trimmed to
 * MaxTableFields cells. ConnString and sysLang come from the static state inherited from LgcBase.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LanguageResource;
using BrivoVio.Model;
using LgcWMS;
using DBACCESS;
using System.Linq; 
using NLog;

namespace BrivoVio
{
    /// <summary>
    /// 扫描入库的业务类
    /// </summary>
    public class LgcLabel : LgcBase
    {
        /// <summary>
        /// Upper bound on cells (columns × rows) sent back for the labels that call
        /// CheckTableIsTooBig or CheckTableIsTooBigNoMsg. Every other label returns its table
        /// untrimmed.
        /// </summary>
        private static int MaxTableFields = 3000;

        #region 数据访问
        /// <summary>
        /// 数据查询
        /// </summary>
        /// <param name="CompanyID">公司编号</param>
        /// <param name="Label">标签</param>
        /// <param name="list">参数</param>
        /// <returns></returns>
        public static BaseModel ExcuteByLabel(string CompanyID, string Label, List<string> list)
        {
            // Cases either replace result with the handler's BaseModel or set single fields on
            // this instance. Fields a case leaves alone keep whatever the BaseModel constructor
            // gave them.
            var result = new BaseModel();

            #region 检查
            // CompanyID and Label are checked before the parameter array is built, so an empty
            // request never reaches a handler.
            if (isNull(CompanyID) || isNull(Label))
            {
                result.IsOK = false;
                result.Msg = "必填参数不能为空";
                return result;
            }
            #endregion

            #region 获取实参
            // ToArray throws if list is null. Each case indexes param directly, so a shorter list
            // than the handler expects throws IndexOutOfRangeException instead of returning a
            // failed result.
            string[] param = (list).ToArray();
            #endregion

            // Label matching is exact and case-sensitive, so clients must send names exactly as
            // written here; for example, "WMS_checkBoxUp1" has a lower-case c and a trailing 1.
            switch (Label)
            {
                #region 出货交接
                // Handlers that receive the whole param array read their own positions, so any
                // length check for these labels lives in the handler, not here.
                case "CreateSpringlogistics":
                    result = Lgc_WMS_Receipt.CreateSpringlogistics(param);
                    break;
                #endregion

                #region 公用
                // Passes the whole array to the shared box-prefix check.
                case "WMS_CheckBoxPrefix":
                    result = Lgc_WMS_Comm.CheckBoxPrefix(param);
                    break;
                #endregion

                #region 发料出库装箱

                // All three box-up labels go to Lgc_WMS_Pick with the whole array. WMS_checkBoxUp1
                // maps to WMS_checkBoxUp, without the suffix.
                case "WMS_FinishBoxUp":
                    result = Lgc_WMS_Pick.WMS_FinishBoxUp(param);
                    break;
                case "WMS_checkBoxUp1":
                    result = Lgc_WMS_Pick.WMS_checkBoxUp(param);
                    break;
                case "WMS_FinishPickAndBoxUp":
                    result = Lgc_WMS_Pick.WMS_FinishPickAndBoxUp(param);
                    break;
                #endregion
                #region 生成任务
                // Despite the CreateTask_ prefix, this calls Lgc_WMS_Comm.GetWMSStorer with the
                // whole array and returns its BaseModel unchanged.
                case "CreateTask_GetStorer":
                    result = Lgc_WMS_Comm.GetWMSStorer(param);
                    break;
                #endregion

                #region 备料上架
                // The whole array goes to the storer check, which returns the complete BaseModel.
                case "WMS_CheckWmsStorer":
                    result = Lgc_WMS_StorerCheck.CheckWmsStorer(param);
                    break;
                #endregion

                #region 备料上架
                // Needs at least five elements. decimal.ToString formats the quantity with the
                // current culture's number format.
                case "WMS_GetStorerQty":
                    // This query returns its quantity as text in Msg, and IsOK keeps its BaseModel
                    // default.
                    decimal d2 = WMS_ScanParam.GetStorerQty(param[0], param[1], param[2], param[3], param[4]);
                    result.Msg = d2.ToString();
                    break;
                #endregion

                #region 备料上架
                // Needs two elements, passed to GetModuleRight2; that handler's BaseModel replaces
                // result.
                case "WMS_GetModuleRight":
                    result = Lgc_WMS_Comm.GetModuleRight2(param[0], param[1]);
                    break;
                #endregion

                #region 备料上架
                case "WMS_CheckProjectBillIsExists":
                    // Msg is read from WMS_ScanParam.Msg, a static member, right after the call.
                    // The two lines must stay together and in this order.
                    result.IsOK = WMS_ScanParam.CheckProjectBillIsExists(param[0], param[1], param[2], param[3], param[4]);
                    result.Msg = WMS_ScanParam.Msg;
                    break;
                #endregion 

                #region 下架
                // Needs four elements. The down and up labels call separate StoreMove methods with
                // the same argument layout.
                case "WMS_StoreDown_CheckStoreCodeGetStoreID":
                    result = Lgc_WMS_StoreMove.CheckStoreCodeGetStoreID4Down(param[0], param[1], param[2], param[3]);
                    break;
                #endregion 

                #region 上架
                // The same four-element layout as the down-shelf label, routed to the up-shelf
                // variant.
                case "WMS_StoreUp_CheckStoreCodeGetStoreID":
                    result = Lgc_WMS_StoreMove.CheckStoreCodeGetStoreID4Up(param[0], param[1], param[2], param[3]);
                    break;
                #endregion 

                #region 箱子收货界面获取第一步已入数量


                case "WMS_Receipt_GetSumBoxQty":
                    // Only MsgList is set here, so IsOK and Msg keep their BaseModel defaults.
                    result.MsgList = Lgc_WMS_Receipt.GetSumBoxQty(param[0], param[1], param[2], param[3]);
                    break;

                #endregion

                #region 入库登记查询单据类型


                // Needs two elements; the handler's BaseModel replaces result.
                case "WMS_Receipt_IsProBillType":

                    result = Lgc_WMS_Receipt.SetSelProBillType(param[0], param[1]);
                    break;

                #endregion 

                #region 新增没有打印的barcode


                // Needs eleven elements, param[0] through param[10], passed in order. The
                // arguments are evaluated before the call, so a shorter list throws before the
                // handler runs.
                case "WMS_Receipt_NewBarcode":
                    result = Lgc_WMS_Receipt.InsertMaterialSizeBarDetail(param[0], param[1], param[2], param[3], param[4], param[5], param[6], param[7], param[8], param[9], param[10]);
                    break;

                #endregion 
                #region 删除验收结果


                // Needs five elements.
                case "WMS_Receipt_DeleteBoxResult":
                    result = Lgc_WMS_Receipt.DeleteBoxResult(param[0], param[1], param[2], param[3], param[4]);
                    break;


                #endregion 

                #region WMS_Receipt_CheckBoxCodeIsExists

                // Needs four elements.
                case "WMS_Receipt_CheckBoxCodeIsExists":
                    result = Lgc_WMS_Receipt.CheckBoxCodeIsExists(param[0], param[1], param[2], param[3]);
                    break;
                #endregion 
                #region 播种数量


                case "WMS_Sow_GetSowingType":
                    // The sowing type comes back as a number in Msg, and IsOK keeps its default.
                    int item = WMS_ScanParam.GetSowingType(param[0], param[1]);
                    result.Msg = item.ToString();
                    break;

                #endregion 

                #region 播种上架界面播种方式


                // Needs five elements, for the five-argument CheckSowingCode overload.
                case "WMS_Sow_CheckSowingStoreCode":
                    result = Lgc_WMS_SowPutShelf.CheckSowingCode(param[0], param[1], param[2], param[3], param[4]);
                    break;
              
                #endregion 




                #region 待上架播种信息根据箱条码获取波次单号
                case "GetWaveBillNoByBoxCode":
                    // This is one of the few cases that passes the whole param array instead of
                    // fixed positions.
                    result.Msg = LgcWms_ScanPublic.GetWaveBillNoByBoxCode(ConnString, param);
                    break;
                #endregion


                #region WMS_Sow_CheckSowingStoreCode播种上架界面播种方式
                case "WMS_SowPutSelf_CheckSowingStoreCode":
                    // This uses the four-argument overload of CheckSowingCode.
                    // WMS_Sow_CheckSowingStoreCode above uses the five-argument one.
                    result = Lgc_WMS_SowPutShelf.CheckSowingCode(param[0], param[1], param[2], param[3]);
                    break;
               
                #endregion

                #region 移库交接撤消
                // Needs seven elements, param[0] through param[6], and calls WMS_BuildInvOutBill
                // rather than a Lgc_ class.
                case "WMS_OutTran_BillCancel":
                    result = WMS_BuildInvOutBill.OutTran_BillCancel(param[0], param[1], param[2], param[3], param[4], param[5], param[6]);
                    break;
                #endregion

                #region 出货装箱确认找召失败-直接清空


                // The whole array goes to the box-confirm cleanup handler, whose BaseModel
                // replaces result.
                case "OutBoxConfrim_Result_FinishFailed":
                    result = Lgc_WMS_OutTran.OutBoxConfrim_Result_FinishFailed(param);
                    break;


                #endregion 

                #region 装车缓存视图


                // Needs two elements. The returned list goes into MsgList, and IsOK and Msg are
                // left unset.
                case "WMS_LoadCar_Remember":
                    result.MsgList = Lgc_WMS_LoadCar.RefreshMenory(param[0], param[1]);
                    break;


                #endregion

                #region 删除备料检查物料

                // The whole array goes to the storer-material delete handler.
                case "WMS_DelStorerMaterialCheck":
                    result = Lgc_WMS_StorerCheck.DelStorerMaterialCheck(param);
                    break;

                #endregion

                #region 备料检查出库数量

                case "WMS_StoreCheck_CheckCheckMaterialCondition":
                    // Only IsOK is set, so Msg keeps its default.
                    result.IsOK = WMS_ScanParam.CheckCheckMaterialCondition(param[0], param[1], param[2]);
                    break;

                #endregion

                #region 删除备料检查物料日志

                // Handlers in the wms namespace are reached by qualified name; this one gets the
                // whole array.
                case "WMS_DelStorerMatLog":
                    result = wms.Lgc_WMS_PickTaskByStorer.DelStorerCheckLog(param);
                    break;

                #endregion

                #region 称重

                // Needs eleven elements, like WMS_Receipt_NewBarcode.
                case "Weight_PostWeight":
                    result = Lgc_WMS_Weight.PostWeight(param[0], param[1], param[2], param[3], param[4], param[5], param[6], param[7], param[8], param[9], param[10]);
                    break;

                // Needs four elements.
                case "Weight_DeleteWeightDetail":
                    result = Lgc_WMS_Weight.DeleteWeightDetail(param[0], param[1], param[2], param[3]);
                    break;


                #endregion 

                #region 可移动线边库上架

                case "RemovableStorerUp":
                    // Up and down shelving return their text in Msg and leave IsOK at its default.
                    result.Msg = Lgc_WMS_StoreMove.RemovableStorerUp(param[0], param[1], param[2], param[3], param[4]);
                    break;

                #endregion 

                #region 可移动线边库下架

                // Needs four elements, one fewer than RemovableStorerUp.
                case "RemovableStorerDown":
                    result.Msg = Lgc_WMS_StoreMove.RemovableStorerDown(param[0], param[1], param[2], param[3]);
                    break;

                #endregion 

                #region 服务器时间
                // param is not used here, but list must still be non-null because the ToArray call
                // above runs for every label.
                case "Base_CurrentTime":
                    // TableModel is copied field by field because BaseModel is returned. Its table
                    // is not forwarded.
                    TableModel tb = LgcComm.GetCurrentTime();
                    result.IsOK = tb.IsOK;
                    result.IsAsk = tb.IsAsk;
                    result.Msg = tb.Msg;
                    result.MsgList = tb.MsgList;
                    break;
                #endregion

                #region 备料明细校验
                // The whole array goes to SubmitUpdateCheck in the wms namespace.
                case "WMS_SubmitUpdateCheck":
                    result = wms.Lgc_WMS_PickTaskByStorer.SubmitUpdateCheck(param);
                    break;
                #endregion

                #region EWMS
                #region EWMS_CheckPickBillStatus
                // Needs six elements.
                case "EWS_CheckPickBillStatus":
                    result = Lgc_EWS_Pick.CheckPickBillStatus(param[0], param[1], param[2], param[3], param[4], param[5]);
                    break;
                #endregion

                #region EWMS_UpdatePickBillStatus
                // Needs eight elements and calls UpdatePickBillStatus1, while the label carries no
                // suffix.
                case "EWS_UpdatePickBillStatus":
                    result = Lgc_EWS_Pick.UpdatePickBillStatus1(param[0], param[1], param[2], param[3], param[4], param[5], param[6], param[7]);
                    break;
                #endregion

                #region EWMS_UpdatePickBillStatus
                // Needs five elements, for UpdatePickBillStatus2.
                case "EWS_UpdatePickBillStatus2":
                    result = Lgc_EWS_Pick.UpdatePickBillStatus2(param[0], param[1], param[2], param[3], param[4]);
                    break;
                #endregion

                #region 更新暂存拣货单状态
                // Needs seven elements.
                case "EWS_UpdateHotPickBillStatus":
                    result = Lgc_EWS_Pick.UpdateHotPickBillStatus1(param[0], param[1], param[2], param[3], param[4], param[5], param[6]);
                    break;
                #endregion

                #region EWMS_MarkFinishBill
                // Needs five elements.
                case "EWS_FinishBillNo":
                    result = Lgc_EWS_Pick.FinishBillNo(param[0], param[1], param[2], param[3], param[4]);
                    break;
                #endregion

                #region EWMS_UpExceptionMat-异常转拣
                // Needs nine elements, param[0] through param[8].
                case "EWMS_UpExceptionMat":
                    result = Lgc_EWS_Pick.UpExceptionMat1(param[0], param[1], param[2], param[3], param[4], param[5], param[6], param[7], param[8]);
                    break;
                #endregion
                #endregion

                #region 扫描新增批次
                // Both scan-add labels pass the whole array. The ByBig label goes to its own
                // method.
                case "Wms_addStorerForCheck":
                    result = Lgc_WMS_StorerCheck.addStorerForCheck(param);
                    break;
                case "Wms_addStorerForCheckByBig":
                    result = Lgc_WMS_StorerCheck.addStorerForCheckByBig(param);
                    break;
                #endregion


                #region EWMS_检查个人是否领取拣货单
                // Needs five elements, as do the cancel, sign, claim-cancel and out-bill-check
                // labels below.
                case "EWS_CheckPersonnel":
                    result = Lgc_EWS_Pick.CheckPersonnel(param[0], param[1], param[2], param[3], param[4]);
                    break;
                #endregion

                #region EWMS_通知OMS取消个人领取拣货单
                // Needs five elements.
                case "EWS_CancelPersonnel":
                    result = Lgc_EWS_Pick.CancelPersonnel(param[0], param[1], param[2], param[3], param[4]);
                    break;
                #endregion

                #region EWMS_通知OMS签收单据号
                // Needs five elements.
                case "EWS_SignClaimBill":
                    result = Lgc_EWS_Pick.SignClaimBill(param[0], param[1], param[2], param[3], param[4]);
                    break;
                #endregion

                #region EWMS_判断来源仓库是否拆分子区
                // Needs two elements.
                case "EWS_ChecktorerSubArea":
                    result = Lgc_EWS_Pick.ChecktorerSubArea(param[0], param[1]);
                    break;
                #endregion

                #region EWMS_通知OMS取消单据领取
                // Needs five elements.
                case "EWS_ClaimCancelPersonnel":
                    result = Lgc_EWS_Pick.ClaimCancelPersonnel(param[0], param[1], param[2], param[3], param[4]);
                    break;
                #endregion
                #region EWS_Exec_OutBillCheck
                // Needs five elements.
                case "EWS_Exec_OutBillCheck":
                    result = Lgc_EWS_Pick.Exec_OutBillCheck(param[0], param[1], param[2], param[3], param[4]);
                    break;
                #endregion

              
                // An unknown label is reported as a failure, and the label name is echoed back in
                // Msg.
                default:
                    result.IsOK = false;
                    result.Msg = "ExcuteByLabel:标签不存在:" + Label;
                    break;
            }

            return result;
        }
        #endregion

        #region Table数据提交
        /// <summary>
        /// 数据表提交
        /// </summary>
        /// <param name="CompanyID">公司编号</param>
        /// <param name="Label">标签</param>
        /// <param name="list">表数据集</param>
        /// <returns></returns>
        public static BaseModel SubmitTableByLabel(string CompanyID, string Label, List<string[]> list)
        {
            // Every case replaces result with the handler's BaseModel, except
            // CreateTask_CreateWaveBillOut, which fills this instance from the returned DataSet.
            var result = new BaseModel();

            #region 检查
            // This is the same required-field check as ExcuteByLabel. The list of row arrays
            // itself is not checked for null here.
            if (isNull(CompanyID) || isNull(Label))
            {
                result.IsOK = false;
                result.Msg = "必填参数不能为空";
                return result;
            }
            #endregion

            // Labels are matched exactly and case-sensitively, and list is passed through
            // unchanged.
            switch (Label)
            {
                #region 波次生成
                case "CreateTask_CreateWaveBillOut":

                    // The returned DataSet is expected to carry ErrorCode and ErrorMsg columns in
                    // the first row of its first table. That row is read without checking that any
                    // rows exist.
                    DataSet dsResult = LgcWms_ScanPublic.CreateWaveBillOut(ConnString, sysLang, list);
                    // isNull also counts a first table with zero rows as empty. So by the time
                    // Rows[0] is read below, the first table has at least one row.
                    if (isNull(dsResult))
                    {
                        result.IsOK = false;
                        result.Msg = "dsResult!NULL";
                    }
                    else
                    {
                        if (dsResult.Tables[0].Columns.Contains("ErrorCode"))
                        {
                            // Equals compares the cell object with the string "1", so it matches
                            // only when the column holds a string. On success IsOK keeps its
                            // default and Msg carries ErrorMsg.
                            if (dsResult.Tables[0].Rows[0]["ErrorCode"].Equals("1"))
                            {
                                result.Msg = dsResult.Tables[0].Rows[0]["ErrorMsg"].ToString();
                            }
                            else
                            {
                                result.IsOK = false;
                                result.Msg = dsResult.Tables[0].Rows[0]["ErrorMsg"].ToString();
                            }
                        }
                        else
                        {
                            // A result with no ErrorCode column is treated as a failure.
                            result.IsOK = false;
                            result.Msg = "ErrorCode!NULL";
                        }
                    }
                    break;
                #endregion

                #region WMS_SavePersGroupInfo
                // The whole list of row arrays goes to SaveGrpPerson.
                case "WMS_SavePersGroupInfo":
                    result = Lgc_WMS_Comm.SaveGrpPerson(list);
                    break;
                #endregion

                #region 箱子收货

                // This is Lgc_WMS_Receipt.SumConsignee, a different method from the
                // Lgc_WMS_BoxUp.SumConsignee used by the box-up labels, and it is not given the
                // label.
                case "WMS_Receipt_Save":


                    result = Lgc_WMS_Receipt.SumConsignee(list);
                    break;

                #endregion

                #region 播种上架

                case "WMS_MaterialSowTask":
                    result = Lgc_WMS_SowPutShelf.SaveSowData(list);
                    break;

                #endregion

                #region 发料出库码单确认

                case "WMS_MaterialPickTask":
                    // The label is passed on, so the same handler can tell this case apart from
                    // WMS_MaterialPickTask_Cust.
                    result = Lgc_WMS_Pick.ConfirmFinStorerPick(Label, list);
                    break;

                #endregion

                #region 发料出库码单确认_Cust


                // Same handler and arguments as WMS_MaterialPickTask; only the Label value
                // differs.
                case "WMS_MaterialPickTask_Cust":
                    result = Lgc_WMS_Pick.ConfirmFinStorerPick(Label, list);
                    break;


                #endregion

                #region 发料出库码单确认_0


                // This variant also receives CompanyID, as does ConfirmFinStorerPick2 below. The
                // other pick-confirm variants do not.
                case "WMS_MaterialPickTask_0":
                    result = Lgc_WMS_Pick.ConfirmFinStorerPick_0(Label,CompanyID, list);
                    break;

                #endregion

                #region 发料出库码单确认2


                case "WMS_MaterialPickTask2":
                    // The start and end rows in Wms_Log are written around ConfirmFinStorerPick2
                    // so its duration can be read from ModifyDTM. The values are fixed literals,
                    // not request data.
                    string updateLog = string.Format(@"INSERT dbo.Wms_Log( CompanyID ,StockID ,LogFlag ,ErrorCode ,ErrorMsg ,ModifyDTM)
                                              VALUES  ( '{0}' ,  '{1}' , 'WMS_MaterialPickTask2_START' ,  null ,'{2}' ,GETDATE() )", "UR", "", "波次");
                    // The START insert runs before the handler. If the insert itself throws, the
                    // pick confirmation never runs.
                    DataAccess.ExecuteNonQuery(ConnString, updateLog);
                    result = Lgc_WMS_Pick.ConfirmFinStorerPick2(Label, CompanyID, list);
                    string updateLogEnd = string.Format(@"INSERT dbo.Wms_Log( CompanyID ,StockID ,LogFlag ,ErrorCode ,ErrorMsg ,ModifyDTM)
                                              VALUES  ( '{0}' ,  '{1}' , 'WMS_MaterialPickTask2_END' ,  null ,'{2}' ,GETDATE() )", "UR", "", "波次");
                    // The end row is written only if ConfirmFinStorerPick2 returns. If it throws,
                    // only the START row remains.
                    DataAccess.ExecuteNonQuery(ConnString, updateLogEnd);
                    break;

                #endregion

                #region 发料出码单确认3
                case "WMS_MaterialPickTask3":
                    result = Lgc_WMS_Pick.ConfirmFinStorerPick3(Label, list);

                    break;
                #endregion

                #region 发料出码单确认3_Cust
                case "WMS_MaterialPickTask3_Cust":
                    // Both labels share ConfirmFinStorerPick3, and the label is passed on to tell
                    // them apart.
                    result = Lgc_WMS_Pick.ConfirmFinStorerPick3(Label, list);

                    break;
                #endregion

                #region 发料出装箱

                case "WMS_MaterialBoxUp":
                    // Both box-up labels share SumConsignee, which receives the label so it can
                    // tell them apart.
                    result = Lgc_WMS_BoxUp.SumConsignee(Label, list);
                    break;

                #endregion

                #region 发料出装箱(Cust)


                // Same call as WMS_MaterialBoxUp, differing only in the label passed.
                case "WMS_MaterialBoxUp_Cust":
                    result = Lgc_WMS_BoxUp.SumConsignee(Label, list);
                    break;

                #endregion

                #region WMS_UpdateStorerMove

                // The whole list goes to UpdateStorerMove.
                case "WMS_UpdateStorerMove":
                    result = Lgc_WMS_StoreMove.UpdateStorerMove(list);
                    break;

                #endregion

                #region 备料检查物料提交


                // The two storer-check submit labels have separate handlers, and both receive the
                // rows unchanged.
                case "StorerCheck_Submit4Mat":
                    result = Lgc_WMS_StorerCheck.StorerCheckSubmit4Mat(list);
                    break;


                #endregion 

                #region 备料检查物料提交-大小扫界面


                case "StorerCheck_Submit4MatByBig":
                    result = Lgc_WMS_StorerCheck.StorerCheckSubmit4MatByBig(list);
                    break;


                #endregion 


                #region 备料按成品
                // The whole list goes to SubmitPickStorer in the wms namespace.
                case "WMS_PickStorerSumbit":
                    result = wms.Lgc_WMS_PickTaskByStorer.SubmitPickStorer(list);
                    break;
                #endregion
                #region 备料按SKU
                // The SKU-based quantity update gets the whole list.
                case "CommitStroerQty_PickBySKU":
                    result = wms.Lgc_WMS_PickBySku.UpdateStorerQty(list);
                    break;
                #endregion
                default:
                    result.IsOK = false;
                    result.Msg = "SubmitTableByLabel:标签不存在:" + Label;
                    break;
            }

            return result;
        }
        #endregion

        #region Tables数据提交
        /// <summary>
        /// 数据表提交
        /// </summary>
        /// <param name="CompanyID">公司编号</param>
        /// <param name="Label">标签</param>
        /// <param name="list0">表数据集</param>
        /// <param name="list1">表数据集</param>
        /// <param name="list2">表数据集</param>
        /// <returns></returns>
        public static BaseModel SubmitTablesByLabel(string CompanyID, string Label, List<string[]> list0, List<string[]> list1, List<string[]> list2)
        {
            // Every case replaces result with the handler's BaseModel.
            var result = new BaseModel();

            #region 检查
            // Only CompanyID and Label are checked. list0, list1 and list2 are used unchecked, and
            // list2 is never read.
            if (isNull(CompanyID) || isNull(Label))
            {
                result.IsOK = false;
                result.Msg = "必填参数不能为空";
                return result;
            }
            #endregion

            switch (Label)
            {
                #region 装车提交

                case "WMS_OutTran_Save":
                    // Only the first row of list0 is passed as the header. An empty list0 throws
                    // ArgumentOutOfRangeException.
                    result = Lgc_WMS_OutTran.SaveBill_OutTran(list0[0], list1);
                    break;

                #endregion

                #region 装车提交二

                // The same header-plus-detail split as WMS_OutTran_Save: the first row of list0 is
                // the header and all of list1 is the detail.
                case "WMS_OutTran_Save_Wave":
                    result = Lgc_WMS_OutTran.SaveBill_OutTranByWave(list0[0], list1);
                    break;
                #endregion

                #region 出货装箱确认成功提交


                // The same split, list0[0] and list1; an empty list0 throws.
                case "OutTran_Submit4BoxOutTran":
                    result = Lgc_WMS_OutTran.OutTran_Submit4BoxOutTran(list0[0], list1);
                    break;


                #endregion 

                #region 装车归位
                // The same split for load-car return.
                case "WMS_LoadCarTran_Save":
                    result = Lgc_WMS_LoadCar.Submit(list0[0], list1);
                    break;


                #endregion

                #region 箱子收货

                // From here on most cases pass both lists whole instead of splitting off a header
                // row.
                case "WMS_SubmitBoxDetail":
                    result = Lgc_WMS_Receipt.SubmitBoxDetail(list0, list1);
                    break;

                #endregion




                #region 备料检查提交


                case "StorerCheck_Submit":
                    result = Lgc_WMS_StorerCheck.StorerCheckSubmit(list0, list1);
                    break;


               
                #endregion

                #region 备料检查提交-大小扫界面

                case "StorerCheckByBig_Submit":
                    result = Lgc_WMS_StorerCheck.StorerCheckSubmitByBig(list0, list1);
                    break;



                #endregion 

                #region 确认找召不足


                // Both lists go whole to the EWS handler, as in EWS_SubmitUpdata below.
                case "EWS_SubmitDowndata":
                    result = Lgc_EWS_Pick.SubmitDowndata(list0, list1);
                    break;
                #endregion 

                #region 确认找召有结果


                case "EWS_SubmitUpdata":
                    result = Lgc_EWS_Pick.SubmitUpdata(list0, list1);
                    break;
                #endregion 

                #region 装箱特别提交


                case "WMS_PackPick_MaterialBoxUp":
                    // Only list0 is used for this label.
                    result = Lgc_WMS_URRFID.TransURCheckBoxDetail(list0);
                    break;



                #endregion 

                #region 拣流箱装箱交接

                // Both lists go whole to WMS_SubmitBoxIsTransfer.
                case "WMS_SubmitBoxIsTransfer":
                    result = Lgc_WMS_OutTran.WMS_SubmitBoxIsTransfer(list0, list1);

                    break;
                #endregion
                // An unknown label returns failure with the label name echoed back.
                default:
                    result.IsOK = false;
                    result.Msg = "SubmitTablesByLabel:标签不存在:" + Label;
                    break;
            }

            return result;
        }
        #endregion

        #region Table数据获取
        /// <summary>
        /// Table数据获取
        /// </summary>
        /// <param name="CompanyID">公司编号</param>
        /// <param name="Label">标签</param>
        /// <param name="list">参数</param>
        /// <returns></returns>
        public static BaseDataTable GetTableByLabel(string CompanyID, string Label, List<string> list)
        {
            // Fields a case does not set keep the values BaseDataTable starts with; many cases set
            // only dt.
            var result = new BaseDataTable();

            #region 检查
            // A failed check returns before anything is added to result.list.
            if (isNull(CompanyID) || isNull(Label))
            {
                result.IsOK = false;
                result.Msg = "必填参数不能为空";
                return result;
            }
            #endregion

            // dt stays null when a case only sets a message, and DataTable2StringList then adds
            // nothing to result.list.
            DataTable dt = null;

            #region 获取实参
            // param and list hold the same values, and cases index either. A short list throws
            // IndexOutOfRangeException through param and ArgumentOutOfRangeException through list.
            string[] param = (list).ToArray();
            #endregion

            // Labels are matched exactly and case-sensitively. The default also falls through to
            // the flattening call with dt null.
            switch (Label)
            {
                #region Bas_GetWMSSDStock
                // The three stock lookups pass the whole array.
                case "Bas_GetWMSSDStock":
                    dt = Lgc_WMS_Comm.GetWMSSDStock(param);
                    break;
                #endregion

                #region Bas_GetWMSSDStock1
                case "Bas_GetWMSSDStock1":
                    dt = Lgc_WMS_Comm.GetWMSSDStock1(param);
                    break;
                #endregion

                #region Bas_GetOtherSDStock
                case "Bas_GetOtherSDStock":
                    dt = Lgc_WMS_Comm.GetOtherSDStock(param);
                    break;
                #endregion

                #region 生成任务
                // Takes no arguments; list is converted but not read.
                case "CreateTask_GetArea":
                    dt = Lgc_WMS_Comm.GetWMSArea();
                    break;

                case "CreateTask_GetZone":
                    dt = Lgc_WMS_Comm.GetWMSZone(param);
                    break;

                #endregion

                #region WOS_PersonnelNameCache
                // The two name caches are keyed by CompanyID alone and ignore list.
                case "WOS_PersonnelNameCache":
                    dt = LgcComm.GetPersonnelNameCache(CompanyID);
                    break;
                #endregion

                #region WOS_StockNameCache
                case "WOS_StockNameCache":
                    dt = LgcComm.GetStockNameCache(CompanyID);
                    break;
                #endregion

                #region LgcComm
                #region Base_GetCardList
                case "Base_GetCardList"://获取证件类型
                    dt = LgcComm.GetCardList();
                    break;
                // Needs two elements.
                case "Base_QueryMat3":
                    dt = LgcComm.QueryMat3(param[0], param[1]);
                    // Large material queries are trimmed to MaxTableFields cells, and IsCut is
                    // set.
                    CheckTableIsTooBig(result, dt);
                    break;
                // Needs one element.
                case "Base_GetSizeInfo5ByMat":
                    dt = LgcComm.Base_GetSizeInfo5ByMat(param[0]);
                    break;

                #endregion
                #endregion

                #region WMS_GetPersGroupInfo
                // Needs nine elements, param[0] through param[8].
                case "WMS_GetPersGroupInfo":
                    dt = Lgc_WMS_Comm.GetGrpPerson(param[0], param[1], param[2], param[3], param[4], param[5], param[6], param[7], param[8]);
                    break;

                #endregion

                #region Inv_GetStorerQtyData
                // Needs three elements.
                case "Inv_GetStorerQtyData":
                    dt = WMS_ScanParam.GetStorerQtyData(param[0], param[1], param[2]);
                    break;
                #endregion

                #region GetERPSysParam
                // Uses CompanyID only.
                case "GetERPSysParam":
                    dt = Lgc_WMS_Comm.GetERPSysParam(CompanyID);
                    break;
                #endregion

                #region GetERPConfig
                // Needs two elements.
                case "GetERPConfig":
                    dt = Lgc_WMS_Comm.GetERPConfig(param[0], param[1]);
                    break;
                #endregion

                #region Base_GetMatSizeInfoByBarcode
                case "Base_GetMatSizeInfoByBarcode":
                    // The barcode lookup takes an optional second argument. With only one element
                    // the single-argument overload is used, and an empty list throws.
                    if (list.Count > 1)
                    {
                        dt = Lgc_WMS_Comm.GetMatSizeInfoByBarcode(list[0], list[1]);
                    }
                    else
                    {
                        dt = Lgc_WMS_Comm.GetMatSizeInfoByBarcode(list[0]);
                    }
                    break;

                #endregion

                #region User_PersonnelInfo

                // The whole array goes to LgcUser.
                case "User_PersonnelInfo":
                    dt = LgcUser.GetPersonnelInfo(param);
                    break;

                #endregion

                #region 获取系统状态

                // Takes no arguments.
                case "WMS_SysState":
                    dt = Lgc_WMS_Comm.GetSysState_TaskType_WmsTaskStatus();
                    break;

                #endregion

                #region 获取物料规格信息


                // Needs three elements.
                case "WMS_GetMatSizeByBarcode":
                    dt = WMS_ScanParam.GetMatSizeByBarcode(param[0], param[1], param[2]);
                    break;
              

                #endregion

                #region 获取项目追溯单据


                case "WMS_GetProjectData":

                    // Passes the sysLang field directly, not GetSysLang, so a blank value is not
                    // replaced with the default here.
                    dt = Lgc_WMS_Comm.ExecWMS_GetTaskProjectData(ConnString,sysLang,param);
                    break;


                #endregion 

                #region 获取项目追溯下多少单据


                // The whole array goes to GetProjectBill.
                case "WMS_GetProjectBill":
                    dt = Lgc_WMS_Comm.GetProjectBill(param);
                    break;
                #endregion


                #region 获取仓库列表


                // Uses CompanyID only through Lgc_WMS_Comm. InvMove_GetStockList below uses
                // LgcComm.GetStockList instead.
                case "WMS_GetStockList":
                    dt = Lgc_WMS_Comm.GetStockList(CompanyID);
                    break;
                #endregion

                #region 根据机构获取打印机列表


                // Needs two elements, read through the list indexer.
                case "WMS_GetPrinterList":
                    dt = Lgc_WMS_Comm.GetPrinterList(list[0], list[1]);
                    break;
                #endregion

                #region WMS_GetSourceBillNo


                case "WMS_GetSourceBillNo":
                    dt = BrivoVio.Lgc_WMS_Comm.GetSourceBillNo(param);
                    break;


                #endregion 

                #region WMS_GetExpressList


                case "WMS_GetExpressList":
                    dt = BrivoVio.Lgc_WMS_Comm.GetExpressList(CompanyID);
                    break;


                #endregion 

                #region WMS_GetSubAreaList


                // Uses CompanyID plus the first element. WMS_GetPassWayList takes the same pair.
                case "WMS_GetSubAreaList":
                    dt = BrivoVio.Lgc_WMS_Comm.GetSubAreaList(CompanyID, list[0]);
                    break;


                #endregion 

                #region WMS_GetPassWayList-通道


                case "WMS_GetPassWayList":
                    dt = BrivoVio.Lgc_WMS_Comm.GetPassWayList(CompanyID, list[0]);
                    break;

                #endregion

                #region GetStorerCodeInfo

                // Needs eight elements.
                case "GetStorerCodeInfo":
                    dt = Lgc_WMS_RPT.StorerMoveLog(param[0], param[1], param[2], param[3], param[4],param[5],param[6],param[7]);
                    // The loop assumes StorerMoveLog never returns null and that both named
                    // columns exist. Util.ToIntStr rewrites the quantity strings before they are
                    // flattened.
                    foreach (DataRow dr in dt.Rows)
                    {
                       dr["调整数量"] =  Util.ToIntStr(dr["调整数量"].ToString());
                       dr["上架数量"] = Util.ToIntStr(dr["上架数量"].ToString());
                    }
                    break;
                #endregion


                #region GetSonStorerInfo
                // Needs three elements.
                case "GetSonStorerInfo":
                    dt = Lgc_WMS_RPT.SonStorerQuery(param[0], param[1], param[2]);
                    // The same rule applies to the qty column: it is rewritten before flattening,
                    // and a null table would throw.
                    foreach (DataRow dr in dt.Rows)
                    {
                        dr["qty"] = Util.ToIntStr(dr["qty"].ToString());
                    }
                    break;
                #endregion

                #region WMS_GetStoreCodeData


                // Needs three elements.
                case "WMS_GetStoreCodeData":
                    dt = WMS_ScanParam.GetStoreCodeData(param[0], param[1], param[2]);
                    break;


                #endregion 

                #region WMS_GetStorerQty


                case "WMS_GetStorerQty":
                    // Passes the whole array plus ConnString. isNull also treats a DataSet whose
                    // first table has no rows as empty, so that case returns no header row either.
                    DataSet ds = LgcWms_ScanPublic.StorerInvQuery(ConnString, param);
                    // A null DataSet leaves dt null, so no rows are returned. Otherwise only the
                    // first table is used.
                    if (LgcBase.isNull(ds))
                    {
                        dt = null;
                    }
                    else
                    {
                        dt = ds.Tables[0];
                    }
                    break;


                #endregion 
                #region 上架专用获取对应线还库的上一级库区

                // Uses CompanyID and the first element.
                case "WMS_GetUpSubArea":
                    dt = Lgc_WMS_StorerMv.GetUpSubArea(CompanyID, param[0]);
                    break;
                #endregion

                #region 上下架根据条码获取线边库

                // Needs five elements, read through the list indexer.
                case "WMS_GetStorerListByBarcode":
                    dt =Lgc_WMS_StoreMove.GetStroerCodeByBarcode(list[0], list[1], list[2],list[3],list[4]);
                    break;

                #endregion
                #region 根据线边库和物料获取调整详情

                // Needs three elements.
                case "WMS_GetStorerInv":
                    dt = Lgc_WMS_StoreMove.GetStorerInv(list[0], list[1], list[2]);
                    break;
                #endregion

                #region 根据线边库和物料 供应商获取调整详情

                // Needs four elements.
                case "WMS_GetStorerMatInfo":
                    dt = Lgc_WMS_StoreMove.GetStorerMatInfo(list[0], list[1],list[2],list[3]);
                    break;
                #endregion

                #region WMS_GetTaskListInfo

                case "WMS_GetTaskListInfo":
                    dt = Lgc_WMS_TaskList.GetTaskListInfo(param);
                    // The task list is trimmed and IsCut is set, so the client can show it is
                    // partial.
                    CheckTableIsTooBig(result, dt);
                    break;

                #endregion

                #region WMS_GetTaskListInfo

                case "WMS_GetTaskListInfoNoMsg":
                    dt = Lgc_WMS_TaskList.GetTaskListInfoGroup(param);
                    // This is trimmed with the NoMsg variant, so IsCut stays false while Msg still
                    // holds the original row count.
                    CheckTableIsTooBigNoMsg(result, dt);
                    break;

                #endregion

                #region WMS_GetTaskMonitorInfo

                // Trimmed like WMS_GetTaskListInfo, with IsCut set and Msg holding the row count
                // from before trimming.
                case "WMS_GetTaskMonitorInfo":
                    dt = Lgc_WMS_TaskList.GetTaskMonitorInfo(param);
                    CheckTableIsTooBig(result, dt);
                    break;

                #endregion

                #region 收货刷新箱数据条码详情

                // Needs three elements.
                case "WMS_GetReceiptResultData":
                    dt = Lgc_WMS_Receipt.RefreshBoxData(param[0], param[1], param[2]);
                    break;


                #endregion 

                #region 获取箱子收货任务数据


                case "WMS_ReceiptTaskDetail":
                    // param[2] is skipped for the check but passed to GetTaskDetail. The detail is
                    // loaded only when IsMoreRec succeeds, and its Msg is returned either way.
                    BaseModel r1= Lgc_WMS_Receipt.IsMoreRec(param[0], param[1], param[3]);
                    result.IsOK = r1.IsOK;
                    result.Msg = r1.Msg;
                    if (r1.IsOK)
                    {
                        // GetTaskDetail receives all four elements in order, including param[2],
                        // which the IsMoreRec check skipped.
                        dt = Lgc_WMS_Receipt.GetTaskDetail(param[0], param[1], param[2], param[3]);
                    
                    }
                    break;


                #endregion 

                #region 波次箱拣 根据箱子号获取波次信息

                // Passes the whole array with ConnString and sysLang. A null DataSet, or one whose
                // first table has no rows, leaves dt null, so nothing is flattened.
                case "OUT_GetWaveInfoByBoxCode":
                    DataSet dsOUT_GetWaveInfoByBoxCode = LgcWms_ScanPublic.OUT_GetWaveInfoByBoxCode(ConnString, sysLang, param);
                    if (LgcBase.isNull(dsOUT_GetWaveInfoByBoxCode))
                    {
                        dt = null;
                    }
                    else
                    {
                        dt = dsOUT_GetWaveInfoByBoxCode.Tables[0];
                    }
                    break;

                #endregion


                #region 获取出货装箱确认箱详情


                case "OutTran_GetBoxDetial4BoxOutTran":

                    // MsgList, IsOK and Msg from the TableModel are forwarded alongside its table.
                    TableModel r = Lgc_WMS_OutTran.GetBoxDetial4BoxOutTran(param);

                    dt = r.table;
                    result.MsgList = r.MsgList;

                    result.IsOK = r.IsOK;
                    result.Msg = r.Msg;
                   
                    break;


                #endregion 

                #region 获取出货装箱分配结果

                // The whole array goes to OutBoxConfrim_Result_Get, which returns a plain table.
                case "OutBoxConfrim_Result_Get":

                    dt = Lgc_WMS_OutTran.OutBoxConfrim_Result_Get(param);
                    break;


                #endregion 

                #region WMS_GetLoadCarDetail-获取待装车列表


                // Needs two elements. The table, IsOK and Msg are copied, but MsgList and IsAsk
                // are not.
                case "WMS_GetLoadCarDetail":
                    TableModel rLoadCarDetail = Lgc_WMS_LoadCar.GetDetail(param[0], param[1]);
                    result.Msg = rLoadCarDetail.Msg;
                    result.IsOK = rLoadCarDetail.IsOK;
                    dt = rLoadCarDetail.table;
                    break;


                #endregion

                #region 获取播种上架播种箱列表


                // Needs three elements.
                case "WMS_PutShelfLog_GetBoxList":
                    dt = Lgc_WMS_SowPutShelf.GetBoxList(param[0], param[1], param[2]);
                    break;


                #endregion 

                #region WMS_GetMaterialSowingData


                case "WMS_GetMaterialSowingData":
                    // param[5] chooses the source: "0" runs GetExecSowingdata, and any other value
                    // loads box detail through GetSowingDetail_Box.
                    string sowType = param[5];
                    //如果是标准播种则执行箱播
                    if ("0" == sowType)
                    {
                        // Both branches pass the same six elements, param[5] included.
                        dt = Lgc_WMS_SowPutShelf.GetExecSowingdata(param[0], param[1], param[2], param[3], param[4], param[5]);
                    }
                    else
                    {
                        TableModel tabl= Lgc_WMS_SowPutShelf.GetSowingDetail_Box(param[0], param[1], param[2], param[3], param[4], param[5]);
                        // On failure dt stays null and the TableModel status and message are
                        // returned instead of rows.
                        if (tabl.IsOK)
                        {
                            dt = tabl.table;
                        }
                        else
                        {
                            result.IsOK = tabl.IsOK;
                            result.Msg = tabl.Msg;
                        }
                    
                    }
                    break;


                #endregion 

                #region 获取备料检查物料基本信息


                // Needs five elements. WMS_QueryStorerCheckResultByBig below uses the same layout.
                case "WMS_QueryStorerCheckResult":
                    dt = WMS_ScanParam.GetStorerCheckDetail(param[0], param[1], param[2], param[3], param[4]);
                    break;


                #endregion 

                #region 获取备料检查物料基本信息-大小扫界面


                case "WMS_QueryStorerCheckResultByBig":
                    dt = WMS_ScanParam.GetStorerCheckDetailByBig(param[0], param[1], param[2], param[3], param[4]);
                    break;



                #endregion 

                #region WMS_StoreCheck_GetProjectCheckStorer//获取工程主单下需要检查的线边库

                case "WMS_StoreCheck_GetProjectCheckStorer":
                    // MsgList is filled from param[0] and param[5] before the table query runs
                    // with all six parameters.
                    result.MsgList = Lgc_WMS_StorerCheck.GetCheckBoundAndCondition(param[0], param[5]);

                    dt = WMS_ScanParam.GetProjectCheckStorer(param[0], param[1], param[2], param[3], param[4], param[5]);
                    break;


                #endregion 

                #region WMS_StoreCheck_GetProjectCheckStorer-大小扫界面//获取工程主单下需要检查的线边库
           
                // Mirrors the non-ByBig case: MsgList comes from param[0] and param[5], then the
                // table from all six elements.
                case "WMS_StoreCheck_GetProjectCheckStorerByBig":
                    result.MsgList = Lgc_WMS_StorerCheck.GetCheckBoundAndConditionByBig(param[0], param[5]);

                    dt = WMS_ScanParam.GetProjectCheckStorerByBig(param[0], param[1], param[2], param[3], param[4], param[5]);
                    break;



                #endregion 

                #region 箱子信息


                case "WMS_CheckBoxData":
                    dt = Lgc_WMS_Comm.CheckBoxData(param);
                    // IsOK reflects whether any box row was found. A null table here would throw.
                    if (dt.Rows.Count > 0)
                    {
                        result.IsOK = true;
                    }
                    else
                    {
                        result.IsOK = false;
                    }
                    break;


                #endregion 
              
                #region WMS_StoreDown_GetDetail


                // Needs five elements. The table, IsOK and Msg are copied, while IsAsk and MsgList
                // are not. WMS_StoreSizeMove_GetDetail, WMS_StoreInvMove_GetDetail and
                // WMS_GetStorerMvData follow the same pattern.
                case "WMS_StoreDown_GetDetail":
                    TableModel r2 = Lgc_WMS_StoreMove.GetStoreMoveDownData(param[0],param[1],param[2],param[3],param[4]);
                    dt = r2.table;

                    result.IsOK = r2.IsOK;
                    result.Msg = r2.Msg;
                    break;


                #endregion 

                #region WMS_StoreUp_GetDetail

                // Needs four elements and returns a plain table, unlike the down-shelf detail
                // above.
                case "WMS_StoreUp_GetDetail":
                    dt = WMS_ScanParam.GetStoreMoveUpData(param[0],param[1],param[2],param[3]);
                    break;
                #endregion 

                #region WMS_StoreSizeMove_GetDetail

                case "WMS_StoreSizeMove_GetDetail":
                    TableModel r3= Lgc_WMS_StoreMove.GetStoreSizeMoveData(param[0], param[1], param[2], param[3], param[4]);
                    dt = r3.table;

                    result.IsOK = r3.IsOK;
                    result.Msg = r3.Msg;
                    break;
                #endregion

                #region WMS_StoreInvMove_GetDetail
                case "WMS_StoreInvMove_GetDetail":
                    TableModel r4 = Lgc_WMS_StoreMove.GetStoreInvMoveData(param[0], param[1], param[2], param[3], param[4]);
                    dt = r4.table;

                    result.IsOK = r4.IsOK;
                    result.Msg = r4.Msg;
                    break;
                #endregion

                #region WMS_GetStorerMvData-上架拉料


                case "WMS_GetStorerMvData":
                    TableModel rGetStorerMvData = Lgc_WMS_StorerMv.GetStorerMvData(param[0], param[1], param[2], param[3], param[4]);
                    dt = rGetStorerMvData.table;
                    result.IsOK = rGetStorerMvData.IsOK;
                    result.Msg = rGetStorerMvData.Msg;
                    break;

                #endregion


                #region 获取称重来源波次单

                // Needs four elements.
                case "Weight_GetWaveBillNo4Weight":
                    dt = Lgc_WMS_Weight.GetWaveBillNo4Weight(param[0], param[1], param[2], param[3]);
                    break;

                #endregion

                #region 称重根据波次获取单据对象

                // Needs two elements.
                case "Weight_GetConsignee":
                    dt = Lgc_WMS_Weight.GetConsignee(param[0], param[1]);
                    break;

                #endregion

                #region 获取称重装车单

                // Needs five elements.
                case "Weight_GetCartList":
                    dt = Lgc_WMS_Weight.GetCartList(param[0], param[1], param[2], param[3], param[4]);
                    break;

                #endregion

                #region 获取称重信息

                // Needs five elements.
                case "Weight_GetWeightInfo":
                    dt = Lgc_WMS_Weight.GetWeightInfo(param[0], param[1], param[2], param[3], param[4]);
                    break;

                #endregion
                #region LgcWms_ScanPublic



                #region InvMove_GetStockList


                // Uses CompanyID only, through LgcComm rather than the Lgc_WMS_Comm used by
                // WMS_GetStockList.
                case "InvMove_GetStockList":
                    dt = LgcComm.GetStockList(CompanyID);
                    break;


                #endregion 
                #endregion

                #region 线边库通用方法
                #region 线边库存信息查询


                #region StorerQueryByID


                // Needs four elements. StorerQueryByCode below uses the same layout.
                case "StorerQueryByID":
                    dt = Lgc_WMS_StoreMove.StorerQueryByID(param[0],param[1],param[2],param[3]);
                    break;


                #endregion 

                #region StorerQueryByCode


                case "StorerQueryByCode":
                    dt = Lgc_WMS_StoreMove.StorerQueryByCode(param[0],param[1],param[2],param[3]);
                    break;


                #endregion
                #region StorerUp_CheckInv


                // Needs three elements.
                case "StorerUp_CheckInv":
                    dt = Lgc_WMS_StoreMove.StorerUp_CheckInv(param[0],param[1],param[2]);
                    break;
                #endregion 
                #region StorerQueryByCodeWithCheck
                // Needs four elements. The table, IsOK and Msg are copied.
                case "StorerQueryByCodeWithCheck"://包含盘点中的线边库
                    TableModel r5 = Lgc_WMS_StoreMove.StorerQueryByCodeWithCheck(param[0], param[1], param[2], param[3]);
                    dt = r5.table;
                    result.IsOK = r5.IsOK;
                    result.Msg = r5.Msg;
                    break;
                #endregion
                #region StorerPickBySku
                // Needs five elements. This group copies the table, IsOK, Msg and MsgList, though
                // not IsAsk.
                case "StorerPickBySku":
                    TableModel rPickBySku = BrivoVio.wms.Lgc_WMS_PickBySku.GetMatListByWaveBillNo(list[0], list[1], list[2], list[3], list[4]);
                    dt = rPickBySku.table;
                    result.IsOK = rPickBySku.IsOK;
                    result.Msg = rPickBySku.Msg;
                    result.MsgList = rPickBySku.MsgList;
                    break;
                // Needs seven elements, list[0] through list[6].
                case "GetStorerListByMatInfo":
                    TableModel r6 =  BrivoVio.wms.Lgc_WMS_PickBySku.GetStorerListByMatInfo(list[0], list[1], list[2], list[3], list[4],list[5],list[6]);
                    dt = r6.table;
                    result.IsOK = r6.IsOK;
                    result.Msg = r6.Msg;
                    result.MsgList = r6.MsgList;
                    break;



                // Needs two elements.
                case "GetPersonnerlListByBillNo":
                    TableModel r7 = BrivoVio.wms.Lgc_WMS_PickTaskByStorer.GetPersonnelList(list[0], list[1]);
                    dt = r7.table;
                    result.IsOK = r7.IsOK;
                    result.Msg = r7.Msg;
                    result.MsgList = r7.MsgList;
                    break;

                // Needs two elements.
                case "GetPickStorerListByBillNo":
                    TableModel r8 = BrivoVio.wms.Lgc_WMS_PickTaskByStorer.GetPickStorerList(list[0], list[1]);
                    dt = r8.table;
                    result.IsOK = r8.IsOK;
                    result.Msg = r8.Msg;
                    result.MsgList = r8.MsgList;
                    break;

                // Needs three elements.
                case "GetAllotedStorerList":
                    TableModel r9 = BrivoVio.wms.Lgc_WMS_PickTaskByStorer.GetAllotedStorer(list[0], list[1],list[2]);
                    dt = r9.table;
                    result.IsOK = r9.IsOK;
                    result.Msg = r9.Msg;
                    result.MsgList = r9.MsgList;
                    break;




                #endregion 
                #endregion 
            
            


                #endregion

                #region 生成任务

                #region CreateTask_GetTaskDetails

                // Passes the whole array with ConnString and sysLang. CreateTask_GetOutBillSize
                // below calls GetTaskDetail with the same arguments.
                case "CreateTask_GetTaskDetails":
                    dt = LgcWms_ScanPublic.OUT_GetTaskDetail(ConnString, sysLang, param);
                    break;


                #endregion
                case "CreateTask_GetOutBillSize":
                    dt = LgcWms_ScanPublic.GetTaskDetail(ConnString,sysLang, param);
                    break;
                #endregion

                #region 物料条码
                // Needs six elements. Like the master-data and bill lookups down to
                // WMS_GetBillNoByBoxCode, it copies the table, IsOK, Msg and MsgList.
                case "Base_MatSize":
                    TableModel r10=  LgcComm.GetMatSizeInfo(list[0],list[1],list[2],list[3],list[4],list[5]);
                    dt = r10.table;
                    result.IsOK = r10.IsOK;
                    result.Msg = r10.Msg;
                    result.MsgList = r10.MsgList;

                    break;
                #endregion

                #region 跟SKU
                // Needs six elements.
                case "Base_MatInfo":
                    TableModel r11= LgcComm.GetMatInfo(list[0],list[1],list[2],list[3],list[4],list[5]);
                    dt = r11.table;
                    result.IsOK = r11.IsOK;
                    result.Msg = r11.Msg;
                    result.MsgList = r11.MsgList;
                    break;
                #endregion
                #region 物料规格信息
                // Needs three elements, as do the barcode and bill lookups that follow.
                case "Base_SizeInfo":
                    TableModel r12= LgcComm.GetSizeInfo(list[0],list[1],list[2]);
                    dt = r12.table;
                    result.IsOK = r12.IsOK;
                    result.Msg = r12.Msg;
                    result.MsgList = r12.MsgList;
                    break;
                #endregion
                #region 按包装条码
                // Needs three elements.
                case "Base_PackageBarCodeInfo":
                    TableModel r13=  LgcComm.GetPackageBarcodeInfo(list[0],list[1],list[2]);
                    dt = r13.table;
                    result.IsOK = r13.IsOK;
                    result.Msg = r13.Msg;
                    result.MsgList = r13.MsgList;
                    break;
                #endregion

                #region 按成品条码
                case "Base_PickTaskBillNo":
                    TableModel r14=  LgcComm.GetBillPickBillNo(list[0],list[1],list[2]);
                    dt = r14.table;
                    result.IsOK = r14.IsOK;
                    result.Msg = r14.Msg;
                    result.MsgList = r14.MsgList;
                    break;
                #endregion

                #region 按出库来源条码
                case "Base_PickTaskSourceBill":
                    TableModel r15= LgcComm.GetBillPickSourceBill(list[0],list[1],list[2]);
                    dt = r15.table;
                    result.IsOK = r15.IsOK;
                    result.Msg = r15.Msg;
                    result.MsgList = r15.MsgList;
                    break;
                #endregion

                #region 入库来源单据详情
                case "GetInBillDetail":
                    TableModel r16= Lgc_WMS_Receipt.GetBillInfo(list[0],list[1],list[2]);
                    dt = r16.table;
                    result.IsOK = r16.IsOK;
                    result.Msg = r16.Msg;
                    result.MsgList = r16.MsgList;
                    break;
                #endregion


                #region 按箱条码获取单据

                // Needs three elements.
                case "WMS_GetBillNoByBoxCode":

                    TableModel r17 = Lgc_WMS_SowPutShelf.GetBillNoByBoxCode(list[0], list[1], list[2]);
                    dt = r17.table;
                    result.IsOK = r17.IsOK;
                    result.Msg = r17.Msg;
                    result.MsgList = r17.MsgList;
                    break;

                #endregion

                #region 拣货
                #region EWMS_GetPickBill
                // Needs eight elements. The EWMS pick and sowing lookups copy IsOK, IsAsk, Msg and
                // the table, but not MsgList.
                case "EWMS_GetPickBill":
                    TableModel r18 = Lgc_EWS_Pick.GetPickBillList(list[0], list[1], list[2], list[3], list[4], list[5], list[6], list[7]);
                    result.IsOK = r18.IsOK;
                    result.IsAsk = r18.IsAsk;
                    result.Msg = r18.Msg;
                    dt = r18.table;
                    break;
                #endregion

                #region EWMS_GetPickBillByBillNo
                // Needs five elements.
                case "EWMS_GetPickBillByBillNo":
                    TableModel r19 = Lgc_EWS_Pick.GetPickBillByBillNo(list[0], list[1], list[2], list[3], list[4]);
                    result.IsOK = r19.IsOK;
                    result.IsAsk = r19.IsAsk;
                    result.Msg = r19.Msg;
                    dt = r19.table;
                    break;
                #endregion
                #endregion

                #region 播种
                #region EWMS_GetSowingBillList
                // Needs eight elements.
                case "EWMS_GetSowingBillList":

                    TableModel r20 = Lgc_EWS_Pick.GetSowingBillList(list[0], list[1], list[2], list[3], list[4], list[5], list[6], list[7]);
                    result.IsOK = r20.IsOK;
                    result.IsAsk = r20.IsAsk;
                    result.Msg = r20.Msg;
                    dt = r20.table;
                    break;
                #endregion

                #region EWMS_GetSowBillDetailList
                // Needs four elements, as does EWMS_GetBillDetailList.
                case "EWMS_GetSowBillDetailList":
                    TableModel r21 = Lgc_EWS_Pick.GetSowBillDetailList(list[0], list[1], list[2], list[3]);
                    result.IsOK = r21.IsOK;
                    result.IsAsk = r21.IsAsk;
                    result.Msg = r21.Msg;
                    dt = r21.table;
                    break;
                #endregion

                #region EWMS_GetBillDetailList
                case "EWMS_GetBillDetailList":
                    TableModel r22 = Lgc_EWS_Pick.GetBillDetailList(list[0], list[1], list[2], list[3]);
                    result.IsOK = r22.IsOK;
                    result.IsAsk = r22.IsAsk;
                    result.Msg = r22.Msg;
                    dt = r22.table;
                    break;
                #endregion

                #region EWMS_GetPickStorerList
                // Needs five elements.
                case "EWMS_GetPickStorerList":
                    TableModel r23 = Lgc_EWS_Pick.GetPickStorerList(list[0], list[1], list[2], list[3], list[4]);
                    result.IsOK = r23.IsOK;
                    result.IsAsk = r23.IsAsk;
                    result.Msg = r23.Msg;
                    dt = r23.table;
                    break;
                #endregion

                #region EWMS_GetHotBillDetailList
                case "EWMS_GetHotBillDetailList":
                    TableModel r24 = Lgc_EWS_Pick.GetHotBillDetailList(list[0], list[1], list[2], list[3]);
                    result.IsOK = r24.IsOK;
                    result.IsAsk = r24.IsAsk;
                    result.Msg = r24.Msg;
                    dt = r24.table;
                    break;
                #endregion

                #region EWS_GetReplenishUpDetail
                // Passes the whole array with ConnString and sysLang, and copies the same fields
                // as the EWMS lookups above.
                case "EWS_GetReplenishUpDetail":
                    TableModel r25 = Lgc_EWS_Pick.GetReplenishUpDetail(ConnString, sysLang, param);
                    result.IsOK = r25.IsOK;
                    result.IsAsk = r25.IsAsk;
                    result.Msg = r25.Msg;
                    dt = r25.table;
                    break;
                #endregion
                #endregion

                #region EWMS_checkExceptionMat-二次分拣异常检查
                // Needs five elements. The handler returns a plain DataTable, so the status fields
                // keep their starting values.
                case "EWMS_checkExceptionMat":
                    DataTable dtEWS_checkExceptionMat = Lgc_EWS_Pick.checkExceptionMat(list[0], list[1], list[2], list[3], list[4]);
                    dt = dtEWS_checkExceptionMat;
                    break;
                #endregion

                #region EWMS_mytask-获取待办任务
                // Needs five elements.
                case "EWMS_selectMyTask":
                    dt = Lgc_EWS_Pick.selectMyTask(list[0], list[1], list[2], list[3], list[4]);
                    break;
                #endregion


                #region 异常补货-EWS_GetReplenishDetail

                // Passes the whole array with ConnString and sysLang.
                case "EWS_GetReplenishDetail":
                    dt = Lgc_EWS_Pick.GetReplenishDetail(ConnString, sysLang, param);
                    break;


                #endregion 

                #region EWMS_求领码单领取接口-EWS_GetClaimBill


                case "EWS_GetClaimBill":
                    // Msg is not copied for this label or for EWS_CheckOutBill, only IsOK and
                    // IsAsk.
                    TableModel rClaimBill = Lgc_EWS_Pick.GetClaimBill(list[0], list[1],list[2],list[3],list[4]);
                    result.IsOK = rClaimBill.IsOK;
                    result.IsAsk = rClaimBill.IsAsk;
                    dt = rClaimBill.table;
                    break;


                #endregion

                #region EWS_GetUpData-查询上架单据


                // Needs two elements.
                case "EWS_GetUpData":
                    dt = Lgc_EWS_Pick.GetUpData(list[0], list[1]);
                    break;


                #endregion 

                #region 分拣出库单据-EWS_CheckOutBill


                // Needs three elements.
                case "EWS_CheckOutBill":
                    TableModel rCheckOutBill = Lgc_EWS_Pick.CheckOutBill(list[0], list[1], list[2]);
                    result.IsOK = rCheckOutBill.IsOK;
                    result.IsAsk = rCheckOutBill.IsAsk;
                    dt = rCheckOutBill.table;
                    break;


                #endregion

                #region 物料出库装箱专用

                // Needs three elements.
                case "Wms_ScanPickBoxSelectByPack":
                    dt = Lgc_WMS_Pick.Wms_ScanPickBoxSelectByPack(list[0], list[1],list[2]);
                    
                    break;
                #endregion

                #region WMS_CheckBoxIsTransfer

                // Needs three elements. IsOK, IsAsk, Msg and the table are copied.
                case "WMS_CheckBoxIsTransfer":
                    TableModel rWMS_CheckBoxIsTransfer = Lgc_WMS_URRFID.CheckBoxIsTransfer(list[0], list[1],list[2]);
                    result.IsOK = rWMS_CheckBoxIsTransfer.IsOK;
                    result.IsAsk = rWMS_CheckBoxIsTransfer.IsAsk;
                    result.Msg = rWMS_CheckBoxIsTransfer.Msg;
                    dt = rWMS_CheckBoxIsTransfer.table;

                    break;
                #endregion

                #region 获取入库单据详情

              
                // Needs three elements.
                case "GetSignBillDetail":

                    dt = Lgc_WMS_Receipt.GetSignBillDetail(list[0], list[1], list[2]);

                    break;


                #endregion 

                // The failure still reaches the flattening call with dt null, which adds nothing
                // to result.list.
                default:
                    result.IsOK = false;
                    result.Msg = "GetTableByLabel:标签不存在:" + Label;
                    break;
            }

            // Any table set by the switch, trimmed or not, is flattened into result.list. The
            // header row comes first, then one array per data row.
            DataTable2StringList(result.list, dt);

            return result;
        }
        #endregion

        #region Tables数据获取
        /// <summary>
        /// Table数据获取
        /// </summary>
        /// <param name="CompanyID">公司编号</param>
        /// <param name="Label">标签</param>
        /// <param name="list">参数</param>
        /// <returns></returns>
        public static BaseDataSet GetTablesByLabel(string CompanyID, string Label, List<string> list)
        {
            // BaseDataSet carries up to ten string-array lists. DataSet2BaseDataSetList fills them
            // after the switch.
            var result = new BaseDataSet();

            #region 检查
            // This is the same required-field check. Cases below index list directly, so short
            // lists throw.
            if (isNull(CompanyID) || isNull(Label))
            {
                result.IsOK = false;
                result.Msg = "必填参数不能为空";
                return result;
            }
            #endregion
            // ds stays null unless a case assigns it.
            DataSet ds = null;

            #region 获取实参
            // Only WMS_GetMgPersTaskListTable reads param; the other cases index list directly.
            string[] param = (list).ToArray();
            #endregion

            switch (Label)
            {
                #region WMS_GetMgPersTaskListTable
                // The whole array goes to GetMgPersTaskListTable.
                case "WMS_GetMgPersTaskListTable":
                    ds = Lgc_WMS_TaskList.GetMgPersTaskListTable(param);
                    break;
                #endregion



                #region WMS_GetScanTaskSearchData

                case "WMS_GetScanTaskSearchData":
                    // list[1] to list[4] carry the user, operation, bill number and source bill,
                    // in that order. The whole first eight elements are also passed to
                    // ExecEspecialOperate2.
                    string USERID = list[1];
                    string WmsOperate = list[2];
                    string BillNo = list[3];
                    string SourceBill = list[4];

                    // Only three operations get extra work before the query. The operation name
                    // comes from list[2].
                    switch (WmsOperate)
                    {
                        case "WMS_MaterialOutTran":

                            // For out-transfer the three checks run in order, and the first one
                            // that fails returns immediately without running the data query.
                            if (!WMS_ScanParam.CheckOutSourceBillNoBillStatus(CompanyID, BillNo, SourceBill))
                            {
                                // The message is formatted with BillNo, list[3], and passed
                                // through ShowAndPlayAsterisk.
                                result.Msg = WMS_ScanParam.ShowAndPlayAsterisk
                                    (string.Format("出货来源单[{0}]未生效,不能出库交接!", BillNo));
                                result.IsOK = false;
                                return result;
                            }
                            if (!WMS_ScanParam.CheckProjectSourceBillIsFinished(CompanyID, USERID, BillNo, SourceBill, true))
                            {
                                result.Msg = "来源单已经完成!";
                                result.IsOK = false;
                                return result;
                            }
                            if (!WMS_ScanParam.CheckMaterialOutTranSourceBillNo(CompanyID, USERID, BillNo, SourceBill))
                            {
                                // The third failure message is the FrmWMS_GetRes text for the key
                                // WMS_MaterialOutTran6.
                                result.Msg = WMS_ScanParam.ShowAndPlayAsterisk(FrmWMS_GetRes.GetInfo("WMS_MaterialOutTran6"));
                                result.IsOK = false;
                                return result;
                            }
                            // On success Msg carries the WM0003 parameter value back to the client
                            // alongside the tables.
                            result.Msg = LgcComm.GetParameter(CompanyID, "WM0003");

                            break;
                        case "WMS_MaterialBoxUp":
                            // Only Msg from the box count is copied. IsOK is not, so a failed
                            // count does not stop the query below.
                            BaseModel r1 = Lgc_WMS_BoxUp.GetBoxCount(CompanyID, USERID, BillNo, SourceBill);
                            result.Msg = r1.Msg;

                            break;
                        case "WMS_MaterialBoxUp_Cust":
                            // The _Cust count is handled the same way: only its Msg is copied, and
                            // the query still runs.
                            BaseModel r2 = Lgc_WMS_BoxUp.GetBoxCount_Cust(CompanyID, USERID, BillNo, SourceBill);
                            result.Msg = r2.Msg;



                            break;
                        default:
                            break;
                    }
                    // This runs for every operation that did not return early, including
                    // operations that match no case. list must hold at least eight elements.
                    ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_GetScanTaskSearchData", new string[]
                    {
                        list[0],
                        list[1],
                        list[2],
                        list[3],
                        list[4],
                        list[5],
                        list[6],
                        list[7]
                    });
                    break;

                #endregion

                #region WMS_GetScanTaskSearchData
                //调查拉取表长时间&& WMS_GetScanTaskSearchData耗时相对较长 暂增加全网定位进行log记录
                case "WMS_GetScanTaskSearchData2":
                    // Same list layout as WMS_GetScanTaskSearchData: list[1] is the user, list[2]
                    // the operation, list[3] the bill and list[4] the source bill.
                    string USERID2 = list[1];
                    string WmsOperate2 = list[2];
                    string BillNo2 = list[3];
                    string SourceBill2 = list[4];
                    // Single quotes are doubled because the user id is formatted into the SQL text
                    // of the log insert.
                    string logUser2 = (USERID2 ?? string.Empty).Replace("'", "''");
                    string insertLog = string.Format(@"INSERT dbo.Wms_Log( CompanyID ,StockID ,LogFlag ,ErrorCode ,ErrorMsg ,ModifyDTM)
                                              VALUES  ( '{0}' ,  '{1}' , 'WMS_GetScanTaskSearchData2_START' ,  null ,'{2}' ,GETDATE() )", "UR", "", logUser2);
                    // The start and end rows in Wms_Log bracket the checks and the query. An early
                    // return skips the END row, as does an exception.
                    DataAccess.ExecuteNonQuery(ConnString, insertLog);
                    // The operation checks and messages match those of WMS_GetScanTaskSearchData.
                    switch (WmsOperate2)
                    {
                        case "WMS_MaterialOutTran":

                            if (!WMS_ScanParam.CheckOutSourceBillNoBillStatus(CompanyID, BillNo2, SourceBill2))
                            {
                                result.Msg = WMS_ScanParam.ShowAndPlayAsterisk
                                    (string.Format("出货来源单[{0}]未生效,不能出库交接!", BillNo2));
                                result.IsOK = false;
                                return result;
                            }
                            if (!WMS_ScanParam.CheckProjectSourceBillIsFinished(CompanyID, USERID2, BillNo2, SourceBill2, true))
                            {
                                result.Msg = "来源单已经完成!";
                                result.IsOK = false;
                                return result;
                            }
                            if (!WMS_ScanParam.CheckMaterialOutTranSourceBillNo(CompanyID, USERID2, BillNo2, SourceBill2))
                            {
                                result.Msg = WMS_ScanParam.ShowAndPlayAsterisk(FrmWMS_GetRes.GetInfo("WMS_MaterialOutTran6"));
                                result.IsOK = false;
                                return result;
                            }
                            result.Msg = LgcComm.GetParameter(CompanyID, "WM0003");

                            break;
                        case "WMS_MaterialBoxUp":
                            BaseModel r3 = Lgc_WMS_BoxUp.GetBoxCount(CompanyID, USERID2, BillNo2, SourceBill2);
                            result.Msg = r3.Msg;

                            break;
                        case "WMS_MaterialBoxUp_Cust":
                            BaseModel r4 = Lgc_WMS_BoxUp.GetBoxCount_Cust(CompanyID, USERID2, BillNo2, SourceBill2);
                            result.Msg = r4.Msg;

                            break;
                        default:
                            break;
                    }
                    // The operation name passed here is WMS_GetScanTaskSearchData2, followed by
                    // the same eight elements.
                    ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_GetScanTaskSearchData2", new string[]
                    {
                        list[0],
                        list[1],
                        list[2],
                        list[3],
                        list[4],
                        list[5],
                        list[6],
                        list[7]
                    });
                    // The END row reuses the quote-doubled user id, so both rows of one call carry
                    // the same ErrorMsg.
                    string insertLogEnd = string.Format(@"INSERT dbo.Wms_Log( CompanyID ,StockID ,LogFlag ,ErrorCode ,ErrorMsg ,ModifyDTM)
                                              VALUES  ( '{0}' ,  '{1}' , 'WMS_GetScanTaskSearchData2_END' ,  null ,'{2}' ,GETDATE() )", "UR", "", logUser2);
                    DataAccess.ExecuteNonQuery(ConnString, insertLogEnd);
                    break;

                #endregion





                #region WMS_GetPrintBoxLabelData
                // Needs seven elements, list[0] through list[6], passed under the operation name
                // WMS_GetPrintBoxLabelData.
                case "WMS_GetPrintBoxLabelData":
                    ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_GetPrintBoxLabelData", new string[] 
                {
                   
                       list[0], 
                        list[1], 
                       list[2],
                        list[3],
                        list[4],
                        list[5],
                       list[6]
                  
                    }); 
               
                    break;
                #endregion

                #region 称重查询

                // Needs five elements.
                case "Weight_GetWeightList":
                    ds = Lgc_WMS_Weight.GetWeightList(list[0], list[1], list[2],list[3], list[4]);
                    break;

                #endregion

                #region 获取出库复核数据

                // Needs three elements.
                case "EWS_GetOutCheckData":
                    ds = Lgc_EWS_Pick.GetOutCheckData(list[0],list[1], list[2]);
                    break;

                #endregion
                // Unlike the default in the other entry points, this returns at once, so the
                // flattening call is never reached.
                default:
                    result.IsOK = false;
                    result.Msg = "GetDataSetByLabel:标签不存在:" + Label;
                    return result;
            }

            // A null or empty DataSet marks the result as failed. Otherwise up to ten tables are
            // flattened into list0..list9.
            DataSet2BaseDataSetList(result, ds);

            return result;
        }
        #endregion

        #region DataSet数据获取
        /// <summary>
        /// DataSet数据获取
        /// </summary>
        /// <param name="CompanyID">公司编号</param>
        /// <param name="Label">标签</param>
        /// <param name="list">参数</param>
        /// <returns></returns>
        public static TableModel GetDataSetByDataSet(string CompanyID, string Label, List<string> list, List<string[]> list0, List<string[]> list1, List<string[]> list2)
        {
           // The TableModel is returned directly, so its DataSet travels as it is rather than
           // being flattened into string arrays.
           var result = new TableModel();

            #region 检查
            // On a failed check, result.ds is never created.
            if (isNull(CompanyID) || isNull(Label))
            {
                result.IsOK = false;
                result.Msg = "必填参数不能为空";
                return result;
            }
            #endregion
            // A case that assigns result replaces this object, together with its empty DataSet.
            result.ds = new DataSet();

            switch (Label)
            {
                #region 上架拉料计算
                // Needs four elements in list plus the row arrays in list0.
                case "StroerMv_Calculate_Putshelf":
                    // result is replaced by the TableModel that Calculate_Putshelf returns.
                    result = Lgc_WMS_StorerMv.Calculate_Putshelf(list[0], list[1], list[2], list[3], list0);
                    break;
                #endregion

                #region 线边库调整
                // Passes list and list0 whole.
                case "spWMS_Inv_StorerMove2":
                    // Only IsOK and Msg are copied, and ds stays the empty DataSet created above.
                    BaseModel r = Lgc_WMS_StorerMv.spWMS_Inv_StorerMove2(list, list0);
                    result.IsOK = r.IsOK;
                    result.Msg = r.Msg;
                    break;
                #endregion

                // An unknown label keeps the empty DataSet created above.
                default:
                    result.IsOK = false;
                    result.Msg = "GetDataSetByDataSet:标签不存在:" + Label;
                    break;
            }

            return result;
        }
        #endregion


        #region 将获取的数据表装入String List
        /// <summary>
        /// 将获取的数据表装入String List
        /// </summary>
        /// <param name="list">List</param>
        /// <param name="dt">源DataTable</param>
        public static void DataTable2StringList(List<string[]> list, DataTable dt)
        {
            // A null table returns without adding anything, so the caller's list stays as it was.
            if (dt == null || dt.Columns == null)
            {
                return;
            }
            if (list == null)
            {
                // A null target list also returns silently, so the table is not recorded anywhere.
                return;
            }

            // The header array is added first, so the client reads column names from element 0 and
            // data from element 1 onward.
            string[] cols = new string[dt.Columns.Count];
            // Example: a table with columns A and B and two rows adds three arrays, {A, B}
            // followed by one two-element array per row.
            int colsindex = 0;
            #region cols提取
            foreach (DataColumn dc in dt.Columns)
            {
                cols[colsindex] = dc.ColumnName;
                colsindex++;
            }
            #endregion
            list.Add(cols);

            #region rows提取
            foreach (DataRow dr in dt.Rows)
            {
                // ItemArray has one entry per column, so each row array is filled exactly with no
                // empty slots.
                string[] row = new string[dt.Columns.Count];
                int rowindex = 0;
                foreach (var item in dr.ItemArray)
                {
                    // Each cell is converted by FormatDBdata in column order, so row arrays line
                    // up with the header.
                    row[rowindex] = FormatDBdata(item);
                    rowindex++;
                }
                list.Add(row);
            }

            #endregion
        }
        #endregion


        #region sql返回的多个表装入BaseDataSet
        /// <summary>
        /// sql返回的多个表装入BaseDataSet
        /// </summary>
        /// <param name="obj">BaseDataSet</param>
        /// <param name="ds">源DataSet</param>
        private static void DataSet2BaseDataSetList(BaseDataSet obj, DataSet ds)
        {
            // A missing or empty DataSet marks failure, and list0 through list9 stay unset.
            if (ds == null || !(ds.Tables.Count > 0))
            {
                obj.IsOK = false;
                obj.Msg = @"查询数据失败:查询没有执行或执行失败";
                return;
            }
            // i is the index of the next table to flatten. Example: three tables fill list0, list1
            // and list2, and list3 through list9 are not assigned.
            int i = 0;

            // list0 is always created once at least one table exists. A first table with no rows
            // therefore yields only its header array.
            obj.list0 = new List<string[]>();
            DataTable2StringList(obj.list0, ds.Tables[i]);
            i++;

            // Tables beyond the first are optional. Only tables that exist get a list, and any
            // tables after the tenth are ignored.
            if (ds.Tables.Count > i)
            {
                obj.list1 = new List<string[]>();
                DataTable2StringList(obj.list1, ds.Tables[i]);
            }
            i++;

            if (ds.Tables.Count > i)
            {
                obj.list2 = new List<string[]>();
                DataTable2StringList(obj.list2, ds.Tables[i]);
            }
            i++;

            if (ds.Tables.Count > i)
            {
                obj.list3 = new List<string[]>();
                DataTable2StringList(obj.list3, ds.Tables[i]);
            }
            i++;
            if (ds.Tables.Count > i)
            {
                obj.list4 = new List<string[]>();
                DataTable2StringList(obj.list4, ds.Tables[i]);
            }
            i++;
            if (ds.Tables.Count > i)
            {
                obj.list5 = new List<string[]>();
                DataTable2StringList(obj.list5, ds.Tables[i]);
            }
            i++;
            if (ds.Tables.Count > i)
            {
                obj.list6 = new List<string[]>();
                DataTable2StringList(obj.list6, ds.Tables[i]);
            }
            i++;
            if (ds.Tables.Count > i)
            {
                obj.list7 = new List<string[]>();
                DataTable2StringList(obj.list7, ds.Tables[i]);
            }
            i++;
            if (ds.Tables.Count > i)
            {
                obj.list8 = new List<string[]>();
                DataTable2StringList(obj.list8, ds.Tables[i]);
            }
            i++;
            if (ds.Tables.Count > i)
            {
                obj.list9 = new List<string[]>();
                DataTable2StringList(obj.list9, ds.Tables[i]);
            }
        }
        #endregion



        /// <summary>
        /// Trims the table in place and records the trim on result; callers in this class ignore
        /// the return value. A null table leaves result unchanged.
        /// </summary>
        private static bool CheckTableIsTooBig(BaseDataTable result, DataTable table)
        {
            if (table == null)
            {
                return false;
            }

            // Rows are trimmed only when columns × rows exceeds MaxTableFields. Example: 20
            // columns × 200 rows = 4000 > 3000, so number = 3000 / 20 = 150 rows are kept and rows
            // 150..199 are removed.
            if (table.Columns.Count * table.Rows.Count > MaxTableFields)
            {
                result.IsCut = true;
                // Msg carries the row count from before trimming, so the client can report how
                // many rows existed. It must be captured before the removal loop runs.
                result.Msg = table.Rows.Count + "";
                // Integer division rounds down, so the kept rows × columns never exceeds
                // MaxTableFields. The divisor cannot be zero here, because zero columns gives a
                // product of 0, which fails the test above.
                int number = MaxTableFields / table.Columns.Count;
                // Rows are removed from the end backwards, so each RemoveAt leaves the indexes
                // still to be visited unchanged, and the first rows in query order are the ones
                // kept.
                for (int i = table.Rows.Count - 1; i >= number; i--)
                {
                    table.Rows.RemoveAt(i);
                }


                // true means rows were removed.
                return true;
            }
            else
            {
                return false;
            }
        }



        /// <summary>
        /// Used only by WMS_GetTaskListInfoNoMsg. A null table leaves result unchanged, and the
        /// return value is ignored there too.
        /// </summary>
        private static bool CheckTableIsTooBigNoMsg(BaseDataTable result, DataTable table)
        {
            if (table == null)
            {
                return false;
            }

            // This is the same trimming rule as CheckTableIsTooBig. Example: 10 columns × 400 rows
            // = 4000 > 3000 keeps 300 rows.
            if (table.Columns.Count * table.Rows.Count > MaxTableFields)
            {
                // Unlike CheckTableIsTooBig, IsCut stays false even though rows are dropped. Only
                // Msg (the pre-trim row count) tells the caller the table was shortened.
                result.IsCut = false;
                result.Msg = table.Rows.Count + "";
                // This rounds down for the same reason as in CheckTableIsTooBig, so the kept cells
                // stay within MaxTableFields.
                int number = MaxTableFields / table.Columns.Count;
                for (int i = table.Rows.Count - 1; i >= number; i--)
                {
                    table.Rows.RemoveAt(i);
                }


                return true;
            }
            else
            {
                return false;
            }
        }

       
    }
}
