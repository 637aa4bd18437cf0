-- Delivery-order interface of the e-commerce platform (ZenleRix.api.EWS)

-- Platform customers allowed to call it: customerId and app_key of the request's query
CREATE TABLE sd_edi_stock (
    AppUser nvarchar(50) NOT NULL,
    AppKey nvarchar(100) NOT NULL
);

-- Warehouses of the platform: warehouseCode of a request = StockCode of StockID (Bas_Stock);
-- the order goes to company BelongsCompanyID, warehouse OSStockID
CREATE TABLE SD_EDI_StockDetail (
    CompanyID nvarchar(50) NOT NULL,
    StockID nvarchar(50) NOT NULL,
    OSStockID nvarchar(50) NOT NULL,
    BelongsCompanyID nvarchar(50) NOT NULL,
    PRIMARY KEY (CompanyID, StockID)
);

-- Delivery orders received (OutBillID given by spEWS_CreateOrder); IsUrgency as the platform sends it (Y/N,
-- '0' when left out); WmsStatus 0 received, 1 on a pick bill, 2 picking, 4 checked (spEWS_OutBillCheck),
-- >= 5 shipped, -2 cancelled
CREATE TABLE EWS_Out_OrderMaster (
    OutBillID int NOT NULL PRIMARY KEY,
    CompanyID nvarchar(50) NULL,
    StockID nvarchar(50) NULL,
    OrderBillNo nvarchar(50) NOT NULL,
    WarehouseCode nvarchar(50) NULL,
    OrderType nvarchar(50) NULL,
    OrderFlag nvarchar(100) NULL,
    SourcePlatformCode nvarchar(50) NULL,
    SourcePlatformName nvarchar(100) NULL,
    CreateTime datetime NULL,
    PlaceOrderTime datetime NULL,
    PayTime datetime NULL,
    DownloadTime datetime NULL,
    LogisticsCode nvarchar(50) NULL,
    LogisticsName nvarchar(100) NULL,
    LogisticsAreaCode nvarchar(50) NULL,
    ExpressCode nvarchar(50) NULL,
    ShopNick nvarchar(100) NULL,
    IsUrgency nvarchar(10) NULL,
    BuyerMessage nvarchar(500) NULL,
    WmsStatus int NOT NULL DEFAULT 0,
    IsCancel bit NULL DEFAULT 0,
    ModifyDTM datetime NULL
);

-- Lines of a delivery order; the values the platform may leave out are kept as it sends them (text)
CREATE TABLE EWS_Out_OrderLine (
    OutBillID int NULL,
    Seq int NOT NULL,
    OrderLineNo nvarchar(50) NULL,
    SourceOrderCode nvarchar(50) NULL,
    SubSourceOrderCode nvarchar(50) NULL,
    PayNo nvarchar(50) NULL,
    OwnerCode nvarchar(50) NULL,
    ItemCode nvarchar(50) NULL,
    ItemId nvarchar(50) NULL,
    InventoryType nvarchar(20) NULL,
    ItemName nvarchar(200) NULL,
    ExtCode nvarchar(50) NULL,
    PlanQty int NULL,
    RetailPrice nvarchar(50) NULL,
    ActualPrice nvarchar(50) NULL,
    DiscountAmount nvarchar(50) NULL,
    BatchCode nvarchar(50) NULL,
    ProduceCode nvarchar(50) NULL,
    ProductDate nvarchar(50) NULL,
    ExpireDate nvarchar(50) NULL
);

CREATE TABLE EWS_Out_OrderDeliveryRequirement (
    OutBillID int NULL,
    ScheduleType int NULL,
    ScheduleDay nvarchar(20) NULL,
    ScheduleStartTime datetime NULL,
    ScheduleEndTime datetime NULL,
    DeliveryType nvarchar(20) NULL
);

CREATE TABLE EWS_Out_OrderMasterOtherInfo (
    OutBillID int NULL,
    PayNo nvarchar(50) NULL,
    OperatorCode nvarchar(50) NULL,
    OperatorName nvarchar(100) NULL,
    SellerNick nvarchar(100) NULL,
    BuyerNick nvarchar(100) NULL,
    TotalAmount float NULL,
    ItemAmount float NULL,
    DiscountAmount float NULL,
    Freight float NULL,
    ArAmount float NULL,
    GotAmount float NULL,
    ServiceFee float NULL,
    SellerMessage nvarchar(500) NULL
);

CREATE TABLE EWS_Out_OrderReceiverInfo (
    OutBillID int NULL,
    Company nvarchar(200) NULL,
    BuyerName nvarchar(100) NULL,
    ZipCode nvarchar(20) NULL,
    Tel nvarchar(50) NULL,
    Mobile nvarchar(50) NULL,
    IdType nvarchar(20) NULL,
    IdNumber nvarchar(50) NULL,
    Email nvarchar(100) NULL,
    CountryCode nvarchar(20) NULL,
    Province nvarchar(50) NULL,
    City nvarchar(50) NULL,
    Area nvarchar(50) NULL,
    Town nvarchar(50) NULL,
    DetailAddress nvarchar(500) NULL
);

CREATE TABLE EWS_Out_OrderSenderInfo (
    OutBillID int NULL,
    Company nvarchar(200) NULL,
    SenderName nvarchar(100) NULL,
    ZipCode nvarchar(20) NULL,
    Tel nvarchar(50) NULL,
    Mobile nvarchar(50) NULL,
    Email nvarchar(100) NULL,
    CountryCode nvarchar(20) NULL,
    Province nvarchar(50) NULL,
    City nvarchar(50) NULL,
    Area nvarchar(50) NULL,
    Town nvarchar(50) NULL,
    DetailAddress nvarchar(500) NULL
);

-- Waves of the orders (WaveBillStatus 1 released to the warehouse) and their pick bills: PickBillType 0
-- picked by order, else picked in bulk then sown; PickBillStatus 0 unclaimed, 1 claimed, 2 picked
CREATE TABLE EWS_Out_WaveBillMaster (
    CompanyID nvarchar(50) NOT NULL,
    WaveBillNo nvarchar(50) NOT NULL,
    StockID nvarchar(50) NOT NULL,
    WaveBillDate datetime NULL,
    WaveBillStatus int NOT NULL DEFAULT 0,
    Remark nvarchar(200) NULL,
    PRIMARY KEY (CompanyID, WaveBillNo)
);

CREATE TABLE EWS_Out_PickBillMaster (
    CompanyID nvarchar(50) NOT NULL,
    PickBillNo nvarchar(50) NOT NULL,
    WaveBillNo nvarchar(50) NOT NULL,
    StockID nvarchar(50) NOT NULL,
    PickBillType int NOT NULL DEFAULT 0,
    PickBillStatus int NOT NULL DEFAULT 0,
    PickUserID nvarchar(50) NOT NULL DEFAULT '',
    PickPersonnelID nvarchar(50) NOT NULL DEFAULT '',
    PickBeginTime datetime NULL,
    PickEndTime datetime NULL,
    PRIMARY KEY (CompanyID, PickBillNo)
);

-- Picking of the orders: OutStatus / PickStatus -1 when the order is cancelled, PickStatus 0 not picked yet,
-- 2 picked; OutStatus 1 picking, 2 checked (spEWS_OutBillCheck); UpQty: picked quantity of a cancelled order
-- put back on the shelf
CREATE TABLE EWS_Out_PickBillDetail (
    CompanyID nvarchar(50) NOT NULL,
    PickBillNo nvarchar(50) NOT NULL,
    OutBillID int NOT NULL,
    orderOutNo nvarchar(50) NOT NULL,
    OutStatus int NOT NULL DEFAULT 0,
    SowingNo nvarchar(50) NULL,
    PickTime datetime NULL,
    CheckTime datetime NULL,
    CheckPersonnelID nvarchar(50) NULL,
    PRIMARY KEY (CompanyID, PickBillNo, OutBillID)
);

CREATE TABLE EWS_Out_PickBillSize (
    CompanyID nvarchar(50) NOT NULL,
    PickBillNo nvarchar(50) NOT NULL,
    orderOutNo nvarchar(50) NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    SizeID nvarchar(50) NOT NULL,
    Qty int NOT NULL DEFAULT 0,
    PickStatus int NOT NULL DEFAULT 0,
    PickStorerID nvarchar(50) NULL,
    PickTime datetime NULL,
    UpQty int NOT NULL DEFAULT 0,
    PRIMARY KEY (CompanyID, PickBillNo, orderOutNo, MaterialID, SizeID)
);

-- Replenishment bills of the pick locations: SignStatus 0 unclaimed, 1 claimed; PickQty taken down
-- (to location PL), UpQty put up
CREATE TABLE EWS_Bill_ReplenishMaster (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    StockID nvarchar(50) NOT NULL,
    BillDate datetime NULL,
    SignStatus int NOT NULL DEFAULT 0,
    SignUserID nvarchar(50) NULL,
    SignPersonnelID nvarchar(50) NULL,
    SignTime datetime NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (CompanyID, BillNo)
);

CREATE TABLE EWS_Bill_ReplenishDetail (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    SizeID nvarchar(50) NOT NULL,
    Qty int NOT NULL DEFAULT 0,
    PickQty int NOT NULL DEFAULT 0,
    UpQty int NOT NULL DEFAULT 0,
    PRIMARY KEY (CompanyID, BillNo, MaterialID, SizeID)
);

-- Stock moves between two locations (spWMS_Inv_StorerAdjust2): one MoveLogID per move, a row per size;
-- MoveType 7 replenishment, 27 picked to the out location, 28 put back from it
CREATE TABLE Wms_Inv_StorerMoveLog (
    MoveLogID int NOT NULL,
    CompanyID nvarchar(50) NOT NULL,
    StockID nvarchar(50) NOT NULL,
    StorerID nvarchar(50) NOT NULL,
    NewStorerID nvarchar(50) NOT NULL,
    MoveType nvarchar(10) NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    SizeID nvarchar(50) NOT NULL,
    Qty decimal(18,2) NOT NULL,
    PersonnelID nvarchar(50) NULL,
    Operator nvarchar(50) NULL,
    WaveBillNo nvarchar(50) NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (MoveLogID, MaterialID, SizeID)
);

-- Logs of the interface: request bodies, and refusals/errors per order
CREATE TABLE EWS_Log_OrderCreateBody (
    LogID int NOT NULL PRIMARY KEY,
    ErrorMsg nvarchar(2000) NULL,
    Flag nvarchar(50) NULL,
    modifyDTM datetime NULL
);

CREATE TABLE EWS_Log_OrderCreate (
    LogID int NOT NULL PRIMARY KEY,
    OutBillID nvarchar(50) NULL,
    OrderBillNo nvarchar(50) NULL,
    Flag nvarchar(50) NULL,
    ErrorMsg nvarchar(2000) NULL,
    modifyDTM datetime NULL
);
