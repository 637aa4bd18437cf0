/*
 * Receives outbound delivery-order requests on a WCF endpoint that runs with ASP.NET
 * compatibility, checks the caller by the customerId and app_key query parameters, and then either
 * cancels an existing order or stores a new one. Query parameters come from GetQueryString, which
 * splits the raw query and decodes each part through MyUrlDeCode. Values are passed through
 * SqlText before they are formatted into SQL text. A new order is copied into in-memory
 * DataTables, written into session temp tables on one transaction, and handed to
 * spEWS_CreateOrder, whose result decides between commit and failure. AddLog and AddMsgLog record
 * the raw body and each rejection, SignTopRequest builds a hex signature over sorted parameters,
 * and ApplyDispatchBehavior attaches an error handler to every channel dispatcher.
 */
using ZenleRix.apibase;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Data;
using System.IO;
using System.Web;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Collections.Specialized;
using System.Web.Security;
using System.ServiceModel.Activation;
using System.ServiceModel.Dispatcher;
using DBACCESS;
using System.ServiceModel.Description;
using System.Collections.ObjectModel;
using System.ServiceModel.Channels;
using ZenleRix.request;
using ZenleRix.response;

namespace ZenleRix.api
{
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public partial class EWS : IServiceBehavior, IEWSService
    {
        /// <summary>
        /// Handles one request from start to finish. It authenticates the caller from the URL
        /// query, logs and deserializes the message body, and then takes one of two paths: the
        /// cancel path when method names the cancel operation, otherwise the create path. Every
        /// outcome is returned as a response whose flag is "success" or "failure".
        /// </summary>
        public response.response ExcuteCreateOutBill()
        {
            // Set from the delivery order before the transaction opens, so the catch block can tag
            // its log entry with the order code.
            string deliveryOrderCode = "";
            response.response resp = new response.response();

            #region 请求方法、Token验证
            string url = HttpContext.Current.Request.Url.AbsolutePath.ToString();    // 是指站点根目录后的虚拟目录及文件名，如：/app/s.asp
            string Ip = HttpContext.Current.Request.Url.Host.ToString();    //IP是指IP，如：127.0.0.1：
            string host = "http://" + Ip + url;    //host的值由"http://" + Url.Ip + Url.path得到

            // The query part of the full request URL is parsed with GetQueryString. Its keys
            // compare without regard to case, and each value is decoded by MyUrlDeCode using an
            // encoding chosen per value.
            var baseUrl = System.Web.HttpContext.Current.Request.Url.ToString();
            Uri uri = new Uri(baseUrl);
            string query = uri.Query;
            NameValueCollection nvc = GetQueryString(query);
            // A parameter that is absent comes back as null.
            string method = nvc["method"];
            string format = nvc["format"];
            string appKey = nvc["app_key"];
            string version = nvc["v"];
            string sign = nvc["sign"];
            string signMethod = nvc["sign_method"];
            string timestamp = nvc["timestamp"];
            string customerId = nvc["customerId"];//用户名

            var StockID = "";  //仓库ID
            var CompanyID = "";   //公司ID

            // Authentication is a row lookup: the caller passes when at least one sd_edi_stock row
            // pairs AppUser with customerId and AppKey with app_key. A null parameter is formatted
            // as an empty literal ''.
            var sql_StockID = @"
SELECT * from sd_edi_stock WHERE  AppUser = '{0}' and AppKey ='{1}' ";
            var dt_StockID = DataAccess.ExecDataTableQuery(LgcSDI.ConnString, String.Format(sql_StockID, SqlText(customerId), SqlText(appKey)));
            if (dt_StockID.Rows.Count > 0)
            {

            }
            else
            {
                // This rejection logs both submitted values and answers with code "false", unlike
                // the "0" used by the cancel failures.
                AddMsgLog("访问权限受限！用户：" + customerId + " key:" + appKey, "0", "0", "edi error");
                resp.flag = "failure";
                resp.message = "访问权限受限！";
                resp.code = "false";
                return resp;
            }
            #endregion

            // The message is turned back into its XML text and logged before it is deserialized,
            // so the log keeps the body even when it cannot be parsed. AddLog cuts the text to
            // 1999 characters.
            string requestXml = OperationContext.Current.RequestContext.RequestMessage.ToString();
            AddLog(requestXml);
            // The body is first read as a create request whatever the method is, and a null result
            // stops both paths. The cancel path below parses the same text again as a cancel
            // request.
            OutBillCreateRequest request = XmlHelper.XmlDeserialize<OutBillCreateRequest>(requestXml, Encoding.UTF8);
            if (request == null)
            {
                AddMsgLog("请求数据为空，请求失败！", "0", "0", "request error");
                resp.flag = "failure";
                resp.message = "请求数据为空，请求失败！";
                return resp;
            }
            else if (method.Equals("taobao.qimen.order.cancel"))
            {
                //判断是不是取消单据
                OutBillCancelRequest requests = XmlHelper.XmlDeserialize<OutBillCancelRequest>(requestXml, Encoding.UTF8);
                //判断仓库
                string sql_stock = @"Select a.CompanyID, a.OSStockID, a.StockID, c.StockCode as StockCode, c.StockName as StockName, a.BelongsCompanyID, b.CompanyName as BelongsCompanyName From SD_EDI_StockDetail a 
                  Left Join Bas_Stock as c On c.Lan = 0 And a.StockID = c.StockID 
                  Left Join Bas_Company as b On b.Lan = 0 And a.BelongsCompanyID = b.CompanyID 
                    where StockCode= '{0}'";
                // Warehouse codes map to a company and a stock through SD_EDI_StockDetail joined
                // to Bas_Stock. Only the first matching row is read, taking BelongsCompanyID as
                // the company and OSStockID, not StockID, as the stock.
                var dtsql = DataAccess.ExecDataTableQuery(LgcSDI.ConnString, string.Format(sql_stock, SqlText(requests.warehouseCode)));
                if (dtsql.Rows.Count > 0)
                {
                    CompanyID = dtsql.Rows[0]["BelongsCompanyID"].ToString();
                    StockID = dtsql.Rows[0]["OSStockID"].ToString();
                }
                else
                {
                    AddMsgLog("获取仓库失败，仓库代码错误！", "0", "0", "GetStockID error");
                    resp.flag = "failure";
                    resp.message = "获取仓库失败，仓库代码错误！";
                    resp.code = "0";
                    return resp;
                }
                // The cancel request names the order by the code the create path stored as
                // OrderBillNo. The lookup is limited to the mapped company and stock, and the
                // first OutBillID found is used.
                string OrderBillNo = requests.orderCode;//原单号
                var OutBillIDsql = @"Select OutBillID From EWS_Out_OrderMaster where CompanyID = '{0}' and StockID = '{1}' and orderBillNo = '{2}' ";
                var OutBillIDdt = DataAccess.ExecDataTableQuery(LgcSDI.ConnString, String.Format(OutBillIDsql, SqlText(CompanyID), SqlText(StockID), SqlText(OrderBillNo)));
                string outBillID = "";
                if (OutBillIDdt.Rows.Count > 0)
                {
                    outBillID = OutBillIDdt.Rows[0][0].ToString();
                }
                else
                {
                    AddMsgLog("发货单号不存在，取消单据失败！", "0", "0", "cancel bill error");
                    resp.flag = "failure";
                    resp.message = "发货单号不存在，取消单据失败！";
                    resp.code = "0";
                    return resp;
                }

                // Cancellation is refused once WmsStatus has reached 5 or more. For example, a
                // bill at status 4 passes this check, while one at 5 or 7 is rejected.
                string StatusIDsql = "Select Top 1 1 from EWS_Out_OrderMaster where OutBillID = '{0}' and WmsStatus >= 5";
                var StatusIDdt = DataAccess.ExecDataTableQuery(LgcSDI.ConnString, string.Format(StatusIDsql, SqlText(outBillID)));
                if (StatusIDdt.Rows.Count > 0)
                {
                    AddMsgLog("该单已出库，不允许取消！", "0", "0", "cancel bill error");
                    resp.flag = "failure";
                    resp.message = "该单已出库，不允许取消！";
                    resp.code = "0";
                    return resp;
                }
                // -2 is the status this path writes below, so a bill already at -2 is reported as
                // cancelled and is not updated again.
                string StatusIDsql1 = "Select Top 1 1 from EWS_Out_OrderMaster where OutBillID = '{0}' and WmsStatus = -2";
                var StatusIDdt1 = DataAccess.ExecDataTableQuery(LgcSDI.ConnString, string.Format(StatusIDsql1, SqlText(outBillID)));
                if (StatusIDdt1.Rows.Count > 0)
                {
                    AddMsgLog("该单已取消，不能重复取消！", "0", "0", "cancel bill error");
                    resp.flag = "failure";
                    resp.message = "该单已取消，不能重复取消！";
                    resp.code = "0";
                    return resp;
                }
                // One batch does three things. It marks the bill's pick-bill detail lines with
                // OutStatus -1 and sets the master to WmsStatus -2. It then sets PickStatus -1 on
                // the company's pick-bill size rows that match the PickBillNo and orderOutNo of
                // the bill's detail row, changing only rows still at PickStatus 0. {0} is the
                // company and {1} the OutBillID throughout.
                string editsql = @"
update EWS_Out_PickBillDetail set OutStatus = -1 where CompanyID = '{0}' and OutBillID = '{1}'
Update EWS_Out_OrderMaster set WmsStatus = -2 where OutBillID = '{1}'
update EWS_Out_PickBillSize set PickStatus = -1 where CompanyID = '{0}'
and PickBillNo = (select PickBillNo from EWS_Out_PickBillDetail where OutBillID = '{1}')
and orderOutNo = (select orderOutNo from EWS_Out_PickBillDetail where OutBillID = '{1}')
and PickStatus = 0";
                DataAccess.ExecuteNonQuery(LgcSDI.ConnString, string.Format(editsql, SqlText(CompanyID), SqlText(outBillID)));
                // A successful cancel uses code "1", while a successful create uses "success".
                resp.flag = "success";
                resp.message = "单据撤销成功";
                resp.code = "1";
                return resp;
            }
            else
            {
                //OutBillCreateRequest
                #region Master
                DataTable MasterTable = DataAccess.ExecDataTableQuery(LgcSDI.ConnString, " Select * From EWS_Out_OrderMaster Where 1=2");
                DataRow MasterRow = MasterTable.NewRow();


                var DeliveryOrder = request.deliveryOrder;
                if (DeliveryOrder == null)
                {
                    // Failures before the transaction set only flag and message; code is left
                    // unset.
                    AddMsgLog("发货单主表获取失败！001", "0", "0", "create table error");
                    resp.flag = "failure";
                    resp.message = "发货单主表获取失败！001";
                    return resp;
                }
                //判断仓库
                string sql_stock = @"Select a.CompanyID, a.OSStockID, a.StockID, c.StockCode as StockCode, c.StockName as StockName, a.BelongsCompanyID, b.CompanyName as BelongsCompanyName From SD_EDI_StockDetail a 
                  Left Join Bas_Stock as c On c.Lan = 0 And a.StockID = c.StockID 
                  Left Join Bas_Company as b On b.Lan = 0 And a.BelongsCompanyID = b.CompanyID 
                    where StockCode= '{0}'";
                // Same warehouse mapping as the cancel path, here keyed by the delivery order's
                // warehouseCode.
                var dtsql = DataAccess.ExecDataTableQuery(LgcSDI.ConnString, string.Format(sql_stock, SqlText(DeliveryOrder.warehouseCode)));
                if (dtsql.Rows.Count > 0)
                {
                    CompanyID = dtsql.Rows[0]["BelongsCompanyID"].ToString();
                    StockID = dtsql.Rows[0]["OSStockID"].ToString();
                }
                else
                {
                    AddMsgLog("获取仓库失败，仓库代码错误！", "0", "0", "GetStockID error");
                    resp.flag = "failure";
                    resp.message = "获取仓库失败，仓库代码错误！";
                    return resp;
                }
                // A null or empty order code is rejected before any field is copied. From here on,
                // the code tags the log entries.
                if (DeliveryOrder.deliveryOrderCode == null || DeliveryOrder.deliveryOrderCode.Equals(""))
                {
                    AddMsgLog("出库单号不能为空！", "0", "0", "deliveryOrderCode is null");
                    resp.flag = "failure";
                    resp.message = "出库单号不能为空！";
                    return resp;
                }

                deliveryOrderCode = DeliveryOrder.deliveryOrderCode;
                MasterRow["OrderBillNo"] = DeliveryOrder.deliveryOrderCode;
                MasterRow["WarehouseCode"] = DeliveryOrder.warehouseCode;
                MasterRow["OrderType"] = DeliveryOrder.orderType;
                MasterRow["OrderFlag"] = DeliveryOrder.orderFlag;
                MasterRow["SourcePlatformCode"] = DeliveryOrder.sourcePlatformCode;
                MasterRow["SourcePlatformName"] = DeliveryOrder.sourcePlatformName;
                // createTime and placeOrderTime are required: a null value ends the request with a
                // failure.
                if (DeliveryOrder.createTime != null)
                {
                    MasterRow["CreateTime"] = DeliveryOrder.createTime;
                }
                else
                {
                    AddMsgLog("发货单创建时间不能为空！", "0", DeliveryOrder.deliveryOrderCode, "createTime is null");
                    resp.flag = "failure";
                    resp.message = "发货单创建时间不能为空！";
                    return resp;
                }
                if (DeliveryOrder.placeOrderTime != null)
                {
                    MasterRow["PlaceOrderTime"] = DeliveryOrder.placeOrderTime;
                }
                else
                {
                    AddMsgLog("下单时间不能为空！", "0", DeliveryOrder.deliveryOrderCode, "placeOrderTime is null");
                    resp.flag = "failure";
                    resp.message = "下单时间不能为空！";
                    return resp;
                }

                var time = "";
                // payTime is optional. A null value, or the exact string 1900/01/01, is replaced
                // by the current local time; any other value is stored as sent.
                if (DeliveryOrder.payTime != null)
                {
                    MasterRow["PayTime"] = DeliveryOrder.payTime;

                    if (DeliveryOrder.payTime.Equals("1900/01/01"))
                    {
                        // Formatting to whole seconds and converting back drops the fraction of a
                        // second, so 10:15:30.742 is stored as 10:15:30.
                        time = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
                        MasterRow["PayTime"] = Convert.ToDateTime(time);
                    }
                }
                else
                {
                    time = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
                    MasterRow["PayTime"] = Convert.ToDateTime(time);
                }

                // time is reassigned here and reused below as the fallback schedule start and end,
                // so those defaults equal DownloadTime and ModifyDTM.
                time = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
                MasterRow["DownloadTime"] = Convert.ToDateTime(time);
                MasterRow["ModifyDTM"] = Convert.ToDateTime(time);
                MasterRow["LogisticsCode"] = DeliveryOrder.logisticsCode;
                MasterRow["LogisticsName"] = DeliveryOrder.logisticsName;
                MasterRow["LogisticsAreaCode"] = DeliveryOrder.logisticsAreaCode;
                MasterRow["ExpressCode"] = DeliveryOrder.expressCode;
                MasterRow["ShopNick"] = DeliveryOrder.shopNick;

                // A null isUrgency is stored as false instead of being left as DBNull.
                if (DeliveryOrder.isUrgency != null)
                {
                    MasterRow["IsUrgency"] = DeliveryOrder.isUrgency;
                }
                else
                {
                    MasterRow["IsUrgency"] = false;
                }

                MasterRow["BuyerMessage"] = DeliveryOrder.buyerMessage;

                // The row is added only after every required check has passed, so the early
                // returns above never leave a partly filled master row in the table.
                MasterTable.Rows.Add(MasterRow);
                #endregion

                #region Detail
                DataTable DetailTable = DataAccess.ExecDataTableQuery(LgcSDI.ConnString, " Select * From EWS_Out_OrderLine Where 1=2");
                var orderLines = request.orderLines;
                // A null list and an empty list both end the request, so every stored order has at
                // least one line.
                if (orderLines == null)
                {
                    AddMsgLog("发货单明细表获取失败！", "0", DeliveryOrder.deliveryOrderCode, "orderLines is null");
                    resp.flag = "failure";
                    resp.message = "发货单明细表获取失败！";
                    return resp;
                }
                else if (orderLines.Count <= 0)
                {
                    AddMsgLog("发货单明细表获取失败！", "0", DeliveryOrder.deliveryOrderCode, "orderLines is null");
                    resp.flag = "failure";
                    resp.message = "发货单明细表获取失败！";
                    return resp;
                }


                for (int i = 0; i < orderLines.Count; i++)
                {
                    DataRow DetailRow = DetailTable.NewRow();
                    // Seq is the zero-based position of the line in the request; for example, the
                    // third line gets "2".
                    DetailRow["Seq"] = i.ToString();
                    DetailRow["OrderLineNo"] = orderLines[i].orderLineNo;
                    DetailRow["SourceOrderCode"] = orderLines[i].sourceOrderCode;
                    DetailRow["SubSourceOrderCode"] = orderLines[i].subSourceOrderCode;
                    DetailRow["PayNo"] = orderLines[i].payNo;
                    DetailRow["OwnerCode"] = orderLines[i].ownerCode;
                    DetailRow["ItemCode"] = orderLines[i].itemCode;
                    DetailRow["ItemId"] = orderLines[i].itemId;
                    DetailRow["InventoryType"] = orderLines[i].inventoryType;
                    DetailRow["ItemName"] = orderLines[i].itemName;
                    DetailRow["ExtCode"] = orderLines[i].extCode;
                    DetailRow["PlanQty"] = orderLines[i].planQty;
                    DetailRow["RetailPrice"] = orderLines[i].retailPrice;
                    DetailRow["ActualPrice"] = orderLines[i].actualPrice;
                    DetailRow["DiscountAmount"] = orderLines[i].discountAmount;
                    DetailRow["BatchCode"] = orderLines[i].batchCode;
                    DetailRow["ProduceCode"] = orderLines[i].produceCode;
                    DetailRow["ProductDate"] = orderLines[i].productDate;
                    DetailRow["ExpireDate"] = orderLines[i].expireDate;
                    DetailTable.Rows.Add(DetailRow);
                }
                #endregion

                #region DeliveryRequirements
                DataTable DeliveryRequirementsTable = DataAccess.ExecDataTableQuery(LgcSDI.ConnString, " Select * From EWS_Out_OrderDeliveryRequirement Where 1=2");
                // Delivery requirements are optional; when they are absent, no row is added and
                // the table stays empty.
                var DeliveryRequirements = request.deliveryOrder.deliveryRequirements;
                if (DeliveryRequirements != null)
                {
                    DataRow DeliveryRequirementsRow = DeliveryRequirementsTable.NewRow();
                    DeliveryRequirementsRow["ScheduleType"] = DeliveryRequirements.scheduleType;
                    DeliveryRequirementsRow["ScheduleDay"] = DeliveryRequirements.scheduleDay;
                    // A missing schedule start or end falls back to the download time computed
                    // above, not to null.
                    if (DeliveryRequirements.scheduleStartTime != null)
                    {
                        DeliveryRequirementsRow["ScheduleStartTime"] = DeliveryRequirements.scheduleStartTime;
                    }
                    else
                    {
                        DeliveryRequirementsRow["ScheduleStartTime"] = Convert.ToDateTime(time);
                    }

                    if (DeliveryRequirements.scheduleEndTime != null)
                    {
                        DeliveryRequirementsRow["ScheduleEndTime"] = DeliveryRequirements.scheduleEndTime;
                    }
                    else
                    {
                        DeliveryRequirementsRow["ScheduleEndTime"] = Convert.ToDateTime(time);
                    }

                    DeliveryRequirementsRow["DeliveryType"] = DeliveryRequirements.deliveryType;
                    DeliveryRequirementsTable.Rows.Add(DeliveryRequirementsRow);
                }
                #endregion

                #region MasterOtherInfo
                // The other-info row is added in every case, even when all of the copied fields
                // are null.
                DataTable MasterOtherInfoTable = DataAccess.ExecDataTableQuery(LgcSDI.ConnString, " Select * From EWS_Out_OrderMasterOtherInfo Where 1=2");
                DataRow MasterOtherInfoRow = MasterOtherInfoTable.NewRow();
                MasterOtherInfoRow["PayNo"] = DeliveryOrder.payNo;
                MasterOtherInfoRow["OperatorCode"] = DeliveryOrder.operatorCode;
                MasterOtherInfoRow["OperatorName"] = DeliveryOrder.operatorName;
                MasterOtherInfoRow["SellerNick"] = DeliveryOrder.sellerNick;
                MasterOtherInfoRow["BuyerNick"] = DeliveryOrder.buyerNick;
                MasterOtherInfoRow["TotalAmount"] = DeliveryOrder.totalAmount;
                MasterOtherInfoRow["ItemAmount"] = DeliveryOrder.itemAmount;
                MasterOtherInfoRow["DiscountAmount"] = DeliveryOrder.discountAmount;
                MasterOtherInfoRow["Freight"] = DeliveryOrder.freight;
                MasterOtherInfoRow["ArAmount"] = DeliveryOrder.arAmount;
                MasterOtherInfoRow["GotAmount"] = DeliveryOrder.gotAmount;
                MasterOtherInfoRow["ServiceFee"] = DeliveryOrder.serviceFee;
                MasterOtherInfoRow["SellerMessage"] = DeliveryOrder.sellerMessage;
                MasterOtherInfoTable.Rows.Add(MasterOtherInfoRow);
                #endregion

                #region ReceiverInfo
                DataTable ReceiverInfoTable = DataAccess.ExecDataTableQuery(LgcSDI.ConnString, " Select * From EWS_Out_OrderReceiverInfo Where 1=2");
                DataRow ReceiverInfoRow = ReceiverInfoTable.NewRow();
                // The receiver row is created in every case but is added to its table only when
                // receiverInfo is present; the sender row below follows the same rule.
                var ReceiverInfo = DeliveryOrder.receiverInfo;
                if (ReceiverInfo != null)
                {
                    ReceiverInfoRow["Company"] = ReceiverInfo.company;
                    ReceiverInfoRow["Email"] = ReceiverInfo.email;
                    ReceiverInfoRow["CountryCode"] = ReceiverInfo.countryCode;
                    ReceiverInfoRow["BuyerName"] = ReceiverInfo.name;
                    ReceiverInfoRow["Tel"] = ReceiverInfo.tel;
                    ReceiverInfoRow["Mobile"] = ReceiverInfo.mobile;
                    ReceiverInfoRow["IdType"] = ReceiverInfo.idType;
                    ReceiverInfoRow["IdNumber"] = ReceiverInfo.idNumber;
                    ReceiverInfoRow["Province"] = ReceiverInfo.province;
                    ReceiverInfoRow["City"] = ReceiverInfo.city;
                    ReceiverInfoRow["Area"] = ReceiverInfo.area;
                    ReceiverInfoRow["Town"] = ReceiverInfo.town;
                    ReceiverInfoRow["ZipCode"] = ReceiverInfo.zipCode;
                    ReceiverInfoRow["DetailAddress"] = ReceiverInfo.detailAddress;
                    ReceiverInfoTable.Rows.Add(ReceiverInfoRow);
                }
                #endregion

                #region SenderInfo
                DataTable SenderInfoTable = DataAccess.ExecDataTableQuery(LgcSDI.ConnString, " Select * From EWS_Out_OrderSenderInfo Where 1=2");
                DataRow SenderInfoRow = SenderInfoTable.NewRow();
                var SenderInfo = DeliveryOrder.senderInfo;
                if (SenderInfo != null)
                {
                    SenderInfoRow["Company"] = SenderInfo.company;
                    SenderInfoRow["SenderName"] = SenderInfo.name;
                    SenderInfoRow["Tel"] = SenderInfo.tel;
                    SenderInfoRow["Mobile"] = SenderInfo.mobile;
                    SenderInfoRow["Email"] = SenderInfo.email;
                    SenderInfoRow["CountryCode"] = SenderInfo.countryCode;
                    SenderInfoRow["Province"] = SenderInfo.province;
                    SenderInfoRow["City"] = SenderInfo.city;
                    SenderInfoRow["Area"] = SenderInfo.area;
                    SenderInfoRow["Town"] = SenderInfo.town;
                    SenderInfoRow["ZipCode"] = SenderInfo.zipCode;
                    SenderInfoRow["DetailAddress"] = SenderInfo.detailAddress;
                    SenderInfoTable.Rows.Add(SenderInfoRow);
                }



                #endregion

                // From here on, everything runs on one connection and transaction. The # temp
                // tables exist only in that session, so creating them, filling them and calling
                // the procedure all go through trans.
                var conn = DataAccess.GetConn(LgcSDI.ConnString);
                var trans = DataAccess.OpenTrans(conn);
                try
                {
                    // SELECT INTO with 1=2 creates each temp table empty, with the same columns as
                    // its real table, matching the DataTables built above.
                    string sql = @"Select * into #EWS_Out_OrderMaster From EWS_Out_OrderMaster Where 1=2;
            Select * into #EWS_Out_OrderLine From EWS_Out_OrderLine Where 1=2;
            Select * into #EWS_Out_OrderDeliveryRequirement From EWS_Out_OrderDeliveryRequirement Where 1=2;
            Select * into #EWS_Out_OrderMasterOtherInfo From EWS_Out_OrderMasterOtherInfo Where 1=2;
            Select * into #EWS_Out_OrderReceiverInfo From EWS_Out_OrderReceiverInfo Where 1=2;
            Select * into #EWS_Out_OrderSenderInfo From EWS_Out_OrderSenderInfo Where 1=2";

                    // Each DataTable becomes a list of SQL strings aimed at its temp table, and
                    // every list is built before anything runs on the transaction.
                    List<string> Out_OrderMaster_Sql = LgcPUB.LgcCommon.GetAllRowSaveSql("#EWS_Out_OrderMaster", MasterTable);
                    List<string> Out_OrderDetail_Sql = LgcPUB.LgcCommon.GetAllRowSaveSql("#EWS_Out_OrderLine", DetailTable);
                    List<string> Out_OrderDeliveryRequirements_Sql = LgcPUB.LgcCommon.GetAllRowSaveSql("#EWS_Out_OrderDeliveryRequirement", DeliveryRequirementsTable);
                    List<string> Out_OrderMasterOtherInfo_Sql = LgcPUB.LgcCommon.GetAllRowSaveSql("#EWS_Out_OrderMasterOtherInfo", MasterOtherInfoTable);
                    List<string> Out_OrderReceiverInfo_Sql = LgcPUB.LgcCommon.GetAllRowSaveSql("#EWS_Out_OrderReceiverInfo", ReceiverInfoTable);
                    List<string> Out_OrderSenderInfo_Sql = LgcPUB.LgcCommon.GetAllRowSaveSql("#EWS_Out_OrderSenderInfo", SenderInfoTable);

                    DataAccess.TranExecuteNonQuery(trans, sql);
                    // An empty master or detail list ends the request inside the try, before the
                    // procedure is called; the finally block still closes the connection.
                    if (Out_OrderMaster_Sql.Count > 0)
                    {
                        DataAccess.TranExecuteNonQuery(trans, Out_OrderMaster_Sql);
                    }
                    else
                    {
                        AddMsgLog("发货单主表获取失败！", "0", DeliveryOrder.deliveryOrderCode, "create MasterTable error");
                        resp.flag = "failure";
                        resp.message = "发货单主表获取失败！";
                        return resp;
                    }

                    if (Out_OrderDetail_Sql.Count > 0)
                    {
                        DataAccess.TranExecuteNonQuery(trans, Out_OrderDetail_Sql);
                    }
                    else
                    {
                        AddMsgLog("发货单明细表获取失败！", "0", DeliveryOrder.deliveryOrderCode, "create DetailTable error");
                        resp.flag = "failure";
                        resp.message = "发货单明细表获取失败！";
                        return resp;
                    }

                    // The delivery-requirement, other-info and receiver lists are executed here
                    // without the count check that the sender list gets below.
                    DataAccess.TranExecuteNonQuery(trans, Out_OrderDeliveryRequirements_Sql);
                    DataAccess.TranExecuteNonQuery(trans, Out_OrderMasterOtherInfo_Sql);
                    DataAccess.TranExecuteNonQuery(trans, Out_OrderReceiverInfo_Sql);
                    // Sender info is optional, so its list runs only when it holds statements.
                    if (Out_OrderSenderInfo_Sql.Count > 0)
                    {
                        DataAccess.TranExecuteNonQuery(trans, Out_OrderSenderInfo_Sql);
                    }

                    //4、调用存储过程spEWS_CreateOrder
                    //4.1参数
                    String[] procOutNames = new String[1] { "@OutBillID" };
                    // @OutBillID goes in as 0 and is read back into procOuts through procOutNames.
                    // The company and stock come from the warehouse mapping, and the bill number
                    // is the delivery order code.
                    IDbDataParameter[] procParams = new IDbDataParameter[] {
                        DataAccess.CreateInOutParam("@OutBillID",DbType.Int32,0,0),
                        DataAccess.CreateInParam("@CompanyID",DbType.String,0,CompanyID),
                        DataAccess.CreateInParam("@StockID",DbType.String,0,StockID),
                        DataAccess.CreateInParam("@OutBillNo",DbType.String,0,DeliveryOrder.deliveryOrderCode),
                    };
                    String[] procOuts = null;
                    DataSet ds = DataAccess.TranRunProc("spEWS_CreateOrder", procParams, trans, procOutNames, 0, out procOuts);
                    // The first cell of the procedure's first result row is a status code; the
                    // next columns hold a message or identifiers.
                    var Code = ds.Tables[0].Rows[0][0].ToString();
                    // A code of -1 means the procedure refused the order: the message in column 1
                    // is returned with failure and nothing is committed.
                    if (Code == "-1")
                    {
                        resp.message = ds.Tables[0].Rows[0][1].ToString();
                        resp.flag = "failure";
                    }
                    else
                    {
                        // The commit happens only when the output @OutBillID converts to a number
                        // above zero. A missing output array is answered as a procedure failure.
                        if (procOuts != null && procOuts.Length >= 1)
                        {
                            if (Convert.ToInt32(procOuts[0]) > 0)
                            {
                                trans.Commit();
                                var procOutID = ds.Tables[0].Rows[0][1].ToString();
                                var BasOutID = ds.Tables[0].Rows[0][2].ToString();
                                resp.message = "调用成功！";
                                resp.code = "success";
                                resp.flag = "success";
                            }
                        }
                        else
                        {
                            AddMsgLog("存储过程spEWS_CreateOrder调用失败!", "0", "0", "exec spEWS_CreateOrde error");
                            var s_message = "存储过程spEWS_CreateOrder调用失败!";
                            resp.flag = "failure";
                            resp.message = s_message;
                            return resp;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is logged with the order code, the transaction is rolled back,
                    // and the exception is thrown on to the WCF pipeline.
                    AddMsgLog(ex.Message, "0", deliveryOrderCode, "exec spEWS_CreateOrde error");
                    trans.Rollback();
                    throw ex;
                }
                finally
                {
                    DataAccess.Close(conn);
                }
                // Reached after the procedure call; resp holds whatever the code and output checks
                // set.
                return resp;
            }

        }

        /// <summary>
        /// Required by IServiceBehavior; the body changes only a local counter, so nothing is
        /// validated here.
        /// </summary>
        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            var n = 1;
            n += 1;

        }

        /// <summary>
        /// Required by IServiceBehavior; like Validate, it adds no binding parameters.
        /// </summary>
        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
            var n = 1;
            n += 1;
        }

        /// <summary>
        /// A single ErrorHandler instance is shared by every channel dispatcher of the host, so all
        /// endpoints of the service report errors through the same object.
        /// </summary>
        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            IErrorHandler errorHandler = new ErrorHandler();
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
            {
                dispatcher.ErrorHandlers.Add(errorHandler);
            }
        }

        /// <summary>
        /// Doubles every single quote so that a value can sit inside a '...' literal in the
        /// formatted SQL; for example, O'Neil becomes O''Neil. Null stays null, and String.Format
        /// prints it as nothing.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 将Query解析成NameValueCollection集合
        /// </summary>
        /// <param name="queryString">需要解析的Query</param>
        /// <returns>解析后的集合</returns>
        public static NameValueCollection GetQueryString(string queryString)
        {
            // Treats the query as URL-encoded and leaves MyUrlDeCode to choose the encoding for
            // each key and value.
            return GetQueryString(queryString, null, true);
        }

        /// <summary>
        /// 将Query解析成NameValueCollection集合
        /// </summary>
        /// <param name="queryString">Query字符串</param>
        /// <param name="encoding">编码格式</param>
        /// <param name="isEncoded">URL是否编码</param>
        /// <returns>包含Query的NameValueCollection集合</returns>
        public static NameValueCollection GetQueryString(string queryString, Encoding encoding, bool isEncoded)
        {
            // Every '?' is removed before splitting, not only the leading one.
            queryString = queryString.Replace("?", "");
            // Keys compare ordinally without regard to case, so customerId and CUSTOMERID reach
            // the same entry. A repeated key keeps only its last value, because the indexer
            // replaces the earlier one.
            NameValueCollection result = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
            if (!string.IsNullOrEmpty(queryString))
            {
                int count = queryString.Length;
                // Each outer pass reads one pair. The inner loop runs to the next '&' or to the
                // end, remembering only the first '=', and the outer i++ then steps past the '&'.
                // For a=1&b=x=y&c this gives a="1", b="x=y", and c with a null value.
                for (int i = 0; i < count; i++)
                {
                    int startIndex = i;
                    int index = -1;
                    while (i < count)
                    {
                        char item = queryString[i];
                        if (item == '=')
                        {
                            if (index < 0)
                            {
                                index = i;
                            }
                        }
                        else if (item == '&')
                        {
                            break;
                        }
                        i++;
                    }
                    string key = null;
                    string value = null;
                    if (index >= 0)
                    {
                        key = queryString.Substring(startIndex, index - startIndex);
                        // The value runs from just after the first '=' to the character before the
                        // stop position, so b=x=y keeps x=y whole.
                        value = queryString.Substring(index + 1, (i - index) - 1);
                    }
                    else
                    {
                        key = queryString.Substring(startIndex, i - startIndex);
                    }
                    if (isEncoded)
                    {
                        result[MyUrlDeCode(key, encoding)] = MyUrlDeCode(value, encoding);
                    }
                    else
                    {
                        result[key] = value;
                    }
                    if (((i == (count - 1)) && (queryString[i] == '&')))
                    {
                        result[key] = string.Empty;
                    }
                }
            }
            return result;
        }

        public static string MyUrlDeCode(string str, Encoding encoding)
        {
            if (str == null)
            {
                return null;
            }
            // With no encoding given, the text is decoded as UTF-8, encoded again and upper-cased.
            // If that round trip reproduces str exactly, UTF-8 is chosen; otherwise GB2312 is
            // used. For example, %E4%B8%AD decodes to one character that encodes back to
            // %E4%B8%AD, so UTF-8 is used.
            if (encoding == null)
            {
                Encoding utf8 = Encoding.UTF8;
                //首先用utf-8进行解码                     
                string code = HttpUtility.UrlDecode(str.ToUpper(), utf8);
                //将已经解码的字符再次进行编码.
                string encode = HttpUtility.UrlEncode(code, utf8).ToUpper();
                if (str == encode)
                    encoding = Encoding.UTF8;
                else
                    encoding = Encoding.GetEncoding("gb2312");
            }
            // The final decode uses the chosen or supplied encoding on the original str, not on
            // the upper-cased copy used in the test.
            return HttpUtility.UrlDecode(str, encoding);
        }

        public static bool AddLog(String xml)
        {
            string time = DateTime.Now.ToString("yyyyMMddHHmmssfff", DateTimeFormatInfo.InvariantInfo);
            try
            {
                // Text of 2000 characters or more is cut to its first 1999; a 2500-character body,
                // for example, keeps 1999.
                if (xml.Length >= 2000)
                {
                    xml = xml.Substring(0, 1999);
                }

                // LogID is the current maximum plus one, computed in the same batch as the insert;
                // an empty log table starts at 1.
                string sql = @"
DECLARE @MaxID INT = 0;
 --获取最大
  SELECT @MaxID = max(LogID)
  FROM EWS_Log_OrderCreateBody

  IF (@MaxID IS NULL)
    BEGIN
      SET @MaxID = 0;
    END

  SET @MaxID = @MaxID + 1
Insert into EWS_Log_OrderCreateBody (LogID,ErrorMsg,Flag, modifyDTM) VALUES (@MaxID ,@Message,@Flag, GetDate())";

                IDbDataParameter[] spParam = new IDbDataParameter[] {
                    DataAccess.CreateInParam("@Message", DbType.String, 0, xml),
                    DataAccess.CreateInParam("@Flag", DbType.String, 0, "xml")
                };

                // Any failure, including in the insert, is caught and reported only as false, so
                // logging never throws into the caller. The callers in this class ignore the
                // result.
                int iResult = DataAccess.ExecuteNonQuery(LgcSDI.ConnString, sql, spParam);

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Uses the same numbering and truncation as AddLog but writes to EWS_Log_OrderCreate with
        /// a bill ID, an order number and a short flag. Callers in this class pass "0" for values
        /// they do not have.
        /// </summary>
        public static bool AddMsgLog(string msg, string OutBillID, string OrderBillNo, string Flag)
        {
            string time = DateTime.Now.ToString("yyyyMMddHHmmssfff", DateTimeFormatInfo.InvariantInfo);
            try
            {
                if (msg.Length >= 2000)
                {
                    msg = msg.Substring(0, 1999);
                }

                string sql = @"
 DECLARE @MaxID INT = 0;
 --获取最大
  SELECT @MaxID = max(LogID)
  FROM EWS_Log_OrderCreate

  IF (@MaxID IS NULL)
    BEGIN
      SET @MaxID = 0;
    END

  SET @MaxID = @MaxID + 1
INSERT INTO EWS_Log_OrderCreate (LogID, OutBillID, OrderBillNo, Flag, ErrorMsg, modifyDTM)
values (@MaxID, @OutBillID, @OrderBillNo, @Flag, @ErrorMsg, GetDate())
";
                IDbDataParameter[] spParam = new IDbDataParameter[] {
                    DataAccess.CreateInParam("@OutBillID", DbType.String, 0, OutBillID),
                    DataAccess.CreateInParam("@OrderBillNo", DbType.String, 0, OrderBillNo),
                    DataAccess.CreateInParam("@Flag", DbType.String, 0, Flag),
                    DataAccess.CreateInParam("@ErrorMsg", DbType.String, 0, msg)
                };

                int iResult = DataAccess.ExecuteNonQuery(LgcSDI.ConnString, sql, spParam);

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="body"></param>
        /// <param name="secret"></param>
        /// <param name="signMethod"></param>
        /// <returns></returns>
        public static string SignTopRequest(IDictionary<string, string> parameters, string body, string secret, string signMethod)
        {
            // Parameters are sorted by key using ordinal comparison, so uppercase keys come before
            // lowercase ones ("Z" before "a").
            IDictionary<string, string> sortedParams = new SortedDictionary<string, string>(parameters, StringComparer.Ordinal);
            StringBuilder query = new StringBuilder();
            // For md5, the secret is placed before the joined text and, through the final else
            // branch, again after it.
            if ("md5".Equals(signMethod))
            {
                query.Append(secret);
            }
            foreach (KeyValuePair<string, string> param in sortedParams)
            {
                // A pair with an empty key or value is skipped. Other pairs are appended as the
                // key directly followed by its value, with no separator, so a=1 and b=2 give a1b2.
                if (!string.IsNullOrEmpty(param.Key) && !string.IsNullOrEmpty(param.Value))
                {
                    query.Append(param.Key).Append(param.Value);
                }
            }
            if (!string.IsNullOrEmpty(body))
            {
                query.Append(body);
            }
            byte[] bytes;
            // The names are matched exactly as written: hamc selects HMAC-MD5 and hamc-sha256
            // selects HMAC-SHA256, both keyed by the UTF-8 bytes of the secret. Any other value
            // falls back to plain MD5 with the secret appended.
            if ("hamc".Equals(signMethod))
            {
                HMACMD5 hmac = new HMACMD5(Encoding.UTF8.GetBytes(secret));
                bytes = hmac.ComputeHash(Encoding.UTF8.GetBytes(query.ToString()));
            }
            else if ("hamc-sha256".Equals(signMethod))
            {
                HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret));
                bytes = hmac.ComputeHash(Encoding.UTF8.GetBytes(query.ToString()));
            }
            else
            {
                query.Append(secret);
                MD5 md5 = MD5.Create();
                bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(query.ToString()));
            }
            StringBuilder result = new StringBuilder();
            // Each byte becomes two uppercase hex digits (0x0A gives 0A), so MD5 and HMAC-MD5
            // yield 32 characters and HMAC-SHA256 yields 64.
            for (int i = 0; i < bytes.Length; i++)
            {
                result.Append(bytes[i].ToString("X2"));
            }
            return result.ToString();
        }

    }
}
