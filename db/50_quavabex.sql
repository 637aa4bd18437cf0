-- Tables of the shop/warehouse app (api/QUAVABEX, logic 007 FenbeRel) read and written by the plain
-- SQL of its labels: bill sign-off, stock checks, stock queries, receiving.
-- Materials and sizes: db/25_lgcwms.sql; users, shops, warehouses: db/11_login.sql.

-- 单据签收：一张单据签收一行，SignID 由数据库产生（未签收的单据没有 SignID）
CREATE TABLE SD_Inv_BillSign (
    SignID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    SignTime datetime NOT NULL,
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    BillTypeID nvarchar(50) NULL,
    ShopID nvarchar(50) NULL,
    StockID nvarchar(50) NULL,
    BoxCount int NULL,
    Operator nvarchar(50) NULL,
    PersonnelID nvarchar(50) NULL,
    Remark nvarchar(200) NULL,
    IsAutoCreateInBill bit NOT NULL DEFAULT 0
);

-- 签收的箱号
CREATE TABLE SD_Inv_BillSignDetail (
    SignID int NOT NULL,
    BoxCode nvarchar(50) NOT NULL,
    PRIMARY KEY (SignID, BoxCode)
);

-- 调拨单：BillTypeID Inv_MovOut 为调出单，OutBillStatus 4 为已出库（待调入仓签收）；调入审核后
-- InBillStatus 4、BillTypeID 变为 Inv_MovIn。SourceBillNo 为来源调拨申请单
CREATE TABLE SD_Inv_MoveMaster (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    BillTypeID nvarchar(50) NOT NULL,
    ManualBillNo nvarchar(99) NULL,
    BillDate datetime NULL,
    OutDate datetime NULL,
    OutStockID nvarchar(50) NULL,
    InStockID nvarchar(50) NULL,
    OutBillStatus nvarchar(20) NULL,
    InBillStatus nvarchar(20) NULL,
    OutQty int NULL,
    InQty int NULL,
    SourceBillNo nvarchar(50) NULL,
    SourcebtID nvarchar(50) NULL,
    OutOperator nvarchar(50) NULL,
    OutChecker nvarchar(50) NULL,
    OutCheckDate datetime NULL,
    InOperator nvarchar(50) NULL,
    InChecker nvarchar(50) NULL,
    InCheckDate datetime NULL,
    InDate datetime NULL,
    PersonnelID nvarchar(50) NULL,
    BusinessStatus nvarchar(10) NULL,
    MoveModeID nvarchar(50) NULL,
    LogisticsCompany nvarchar(50) NULL,
    OutRemark nvarchar(500) NULL,
    LogisticsBillNo nvarchar(50) NULL,
    BoxQty int NULL,
    FollowState int NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (CompanyID, BillNo)
);

-- 调拨单货品明细、尺码明细（OutQty 调出数量，InQty 调入数量）
CREATE TABLE SD_Inv_MoveDetail (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    MaterialCode nvarchar(50) NULL,
    MaterialShortName nvarchar(100) NULL,
    OutQty int NULL,
    InQty int NULL,
    PRIMARY KEY (CompanyID, BillNo, Sequence)
);

CREATE TABLE SD_Inv_MoveSize (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    SizeID nvarchar(50) NOT NULL,
    OutQty int NULL,
    InQty int NULL,
    PRIMARY KEY (CompanyID, BillNo, Sequence, SizeID)
);

-- 调拨申请单（门店订单）：BillStatus 4 已生效，6 已调拨；尺码明细的 OutQty 为已调出数量
CREATE TABLE SD_Inv_MoveReqMaster (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    BillTypeID nvarchar(50) NOT NULL,
    ManualBillNo nvarchar(99) NULL,
    BillDate datetime NULL,
    OutStockID nvarchar(50) NULL,
    InStockID nvarchar(50) NULL,
    BillStatus nvarchar(20) NULL,
    Qty int NULL,
    Operator nvarchar(50) NULL,
    Checker nvarchar(50) NULL,
    CheckDate datetime NULL,
    BusinessStatus nvarchar(10) NULL,
    MoveModeID nvarchar(50) NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (CompanyID, BillNo)
);

CREATE TABLE SD_Inv_MoveReqDetail (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    MaterialCode nvarchar(50) NULL,
    MaterialShortName nvarchar(100) NULL,
    Qty int NULL,
    PRIMARY KEY (CompanyID, BillNo, Sequence)
);

CREATE TABLE SD_Inv_MoveReqSize (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    SizeID nvarchar(50) NOT NULL,
    Qty int NULL,
    OutQty int NOT NULL DEFAULT 0,
    PRIMARY KEY (CompanyID, BillNo, Sequence, SizeID)
);

-- 盘点单：BillStatus 4 已生效；FirstAuditBillStatus 初盘、CallbackAuditBillStatus 复盘的送审状态（0 未送审，3 退回，4 已审）
CREATE TABLE SD_Inv_CheckMaster (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    ManualBillNo nvarchar(50) NULL,
    SourceBillNo nvarchar(50) NULL,
    StockID nvarchar(50) NULL,
    BillDate datetime NULL,
    BillStatus nvarchar(20) NULL,
    FirstAuditBillStatus nvarchar(20) NULL,
    CallbackAuditBillStatus nvarchar(20) NULL,
    Operator nvarchar(50) NULL,
    Checker nvarchar(50) NULL,
    CheckDate datetime NULL,
    PRIMARY KEY (CompanyID, BillNo)
);

-- 盘点单货品明细
CREATE TABLE SD_Inv_CheckDetail (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    MaterialCode nvarchar(50) NULL,
    MaterialShortName nvarchar(100) NULL,
    FirstQty int NULL,
    CurrentQty int NULL,
    PRIMARY KEY (CompanyID, BillNo, Sequence)
);

-- 盘点单尺码明细
CREATE TABLE SD_Inv_CheckSize (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    SizeID nvarchar(50) NOT NULL,
    FirstQty int NULL,
    CurrentQty int NULL,
    PRIMARY KEY (CompanyID, BillNo, Sequence, SizeID)
);

-- 初盘分区明细：RecordStatus 1 为已冻结
CREATE TABLE SD_Inv_CheckFirstRegionSize (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    RegionID nvarchar(50) NOT NULL,
    MaterialID nvarchar(50) NULL,
    SizeID nvarchar(50) NULL,
    BarCode nvarchar(50) NULL,
    Qty int NULL,
    RecordStatus int NOT NULL DEFAULT 0,
    Operator nvarchar(50) NULL,
    OpDate datetime NULL,
    ModifyDTM datetime NULL,
    SourcebtID nvarchar(50) NULL
);

-- 复盘分区明细：RecordStatus 大于 1 为已冻结
CREATE TABLE SD_Inv_CheckSecondRegionSize (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    RegionID nvarchar(50) NOT NULL,
    MaterialID nvarchar(50) NULL,
    SizeID nvarchar(50) NULL,
    BarCode nvarchar(50) NULL,
    Qty int NULL,
    RecordStatus int NOT NULL DEFAULT 0,
    Operator nvarchar(50) NULL,
    OpDate datetime NULL,
    ModifyDTM datetime NULL,
    SourcebtID nvarchar(50) NULL
);

-- 仓库库存（货品、尺码）
CREATE TABLE SD_Inv_MaterialDetailSize (
    CompanyID nvarchar(50) NOT NULL,
    StockID nvarchar(50) NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    SizeID nvarchar(50) NOT NULL,
    ActualQty int NOT NULL DEFAULT 0,
    PRIMARY KEY (CompanyID, StockID, MaterialID, SizeID)
);

-- 颜色
CREATE TABLE SD_Mat_Color (
    ColorID nvarchar(50) NOT NULL PRIMARY KEY,
    Lan int NOT NULL DEFAULT 0,
    ColorCode nvarchar(50) NULL,
    ColorName nvarchar(50) NULL
);

-- 公司的货品价格：AllowUsed 1 为启用
CREATE TABLE SD_Mat_MaterialParam (
    CompanyID nvarchar(50) NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    RetailPrice decimal(18,2) NULL,
    AllowUsed bit NOT NULL DEFAULT 1,
    PRIMARY KEY (CompanyID, MaterialID)
);

-- 采购入库单货品明细
CREATE TABLE SD_Pur_ReceiptDetail (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    MaterialCode nvarchar(50) NULL,
    MaterialShortName nvarchar(100) NULL,
    Qty int NULL,
    PRIMARY KEY (CompanyID, BillNo, Sequence)
);

-- 采购入库单尺码明细
CREATE TABLE SD_Pur_ReceiptSize (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    SizeID nvarchar(50) NOT NULL,
    Qty int NULL,
    PRIMARY KEY (CompanyID, BillNo, Sequence, SizeID)
);

-- 仓库：IsStorer 1 为启用储位管理（门店程序不处理这些仓库）；StockType 0 门店仓、1 总仓（参数 H0031 按它决定出库是否检查库存）
ALTER TABLE Bas_Stock ADD IsStorer bit NOT NULL DEFAULT 0;
ALTER TABLE Bas_Stock ADD StockType int NOT NULL DEFAULT 0;

-- 出入库单（由采购入库单、退货单、发货单一键产生）：BillTypeID Inv_TransIn 入库、Inv_TransOut 出库
CREATE TABLE SD_Inv_TransMaster (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    BillTypeID nvarchar(50) NOT NULL,
    ManualBillNo nvarchar(99) NULL,
    BillDate datetime NULL,
    StockID nvarchar(50) NULL,
    SourceBillNo nvarchar(50) NULL,
    SourcebtID nvarchar(50) NULL,
    Qty int NULL,
    BillStatus nvarchar(20) NULL,
    Operator nvarchar(50) NULL,
    PRIMARY KEY (CompanyID, BillNo)
);

CREATE TABLE SD_Inv_TransSize (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    SizeID nvarchar(50) NOT NULL,
    Qty int NULL,
    PRIMARY KEY (CompanyID, BillNo, MaterialID, SizeID)
);

-- 采购退货单：BusinessStatus 1 为已产生出库单
CREATE TABLE SD_Pur_RejectMaster (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    BillTypeID nvarchar(50) NOT NULL,
    StockID nvarchar(50) NULL,
    BillStatus nvarchar(20) NULL,
    BusinessStatus nvarchar(10) NULL,
    PRIMARY KEY (CompanyID, BillNo)
);

-- 发货单（表见 db/26_wms_outtran.sql）：门店程序查询的其余栏位，及货品明细
ALTER TABLE SD_Sal_ShipMaster ADD ManualBillNo nvarchar(99) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD CheckDate datetime NULL;
ALTER TABLE SD_Sal_ShipMaster ADD Operator nvarchar(50) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD Qty int NULL;
ALTER TABLE SD_Sal_ShipMaster ADD PayAmount decimal(18,2) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD RetailAmount decimal(18,2) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD PrintDegree int NULL;
ALTER TABLE SD_Sal_ShipMaster ADD SourceBillNo nvarchar(50) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD SourcebtID nvarchar(50) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD CurrencyID nvarchar(20) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD ShipDate datetime NULL;
ALTER TABLE SD_Sal_ShipMaster ADD ExchangeRate decimal(18,6) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD SettleTypeID nvarchar(50) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD Finished bit NULL;
ALTER TABLE SD_Sal_ShipMaster ADD PersonnelID nvarchar(50) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD CreditID nvarchar(50) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD [Decimal] int NULL;
ALTER TABLE SD_Sal_ShipMaster ADD AmtCalcModeID nvarchar(50) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD Checker nvarchar(50) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD ShipAddress nvarchar(200) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD AreaID nvarchar(50) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD PickUpTypeID nvarchar(50) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD Remark nvarchar(200) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD ModifyDTM datetime NULL;
ALTER TABLE SD_Sal_ShipMaster ADD CurrencyOperator nvarchar(10) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD Signature nvarchar(50) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD FinanceRole nvarchar(10) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD SourceBillType nvarchar(50) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD BusinessStatus nvarchar(10) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD OccupyStatus nvarchar(10) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD IsDisuseCredit bit NULL;
ALTER TABLE SD_Sal_ShipMaster ADD LinkMan nvarchar(50) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD Telephone nvarchar(50) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD Province nvarchar(50) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD City nvarchar(50) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD AddressLevel nvarchar(10) NULL;
ALTER TABLE SD_Sal_ShipMaster ADD ShipTypeID nvarchar(50) NULL;

CREATE TABLE SD_Sal_ShipDetail (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    MaterialCode nvarchar(50) NULL,
    MaterialShortName nvarchar(100) NULL,
    Qty int NULL,
    RetailPrice decimal(18,2) NULL,
    PRIMARY KEY (CompanyID, BillNo, Sequence)
);

-- 销售订单（门店程序产生的 BillTypeID 由调用者给出）
CREATE TABLE SD_Sal_OrderMaster (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    BillTypeID nvarchar(50) NOT NULL,
    ManualBillNo nvarchar(99) NULL,
    BillDate datetime NULL,
    StockID nvarchar(50) NULL,
    VendCustID nvarchar(50) NULL,
    AmtCalcModeID nvarchar(50) NULL,
    PersonnelID nvarchar(50) NULL,
    AccountID nvarchar(50) NULL,
    YearNo nvarchar(10) NULL,
    SeasonID nvarchar(50) NULL,
    BillStatus nvarchar(20) NULL,
    BusinessStatus nvarchar(10) NULL,
    Qty int NULL,
    Operator nvarchar(50) NULL,
    Checker nvarchar(50) NULL,
    CheckDate datetime NULL,
    PRIMARY KEY (CompanyID, BillNo)
);

CREATE TABLE SD_Sal_OrderDetail (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    MaterialCode nvarchar(50) NULL,
    MaterialShortName nvarchar(100) NULL,
    Qty int NULL,
    PRIMARY KEY (CompanyID, BillNo, Sequence)
);

CREATE TABLE SD_Sal_OrderSize (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    SizeID nvarchar(50) NOT NULL,
    Qty int NULL,
    PRIMARY KEY (CompanyID, BillNo, Sequence, SizeID)
);

-- 来源单据被哪个操作员占用（SignType 1）
CREATE TABLE QUAVABEX_BillSign (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    BillTypeID nvarchar(50) NOT NULL,
    SignType nvarchar(10) NULL,
    Operator nvarchar(50) NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (CompanyID, BillNo, BillTypeID)
);

-- 手持机提交产生的单据：APPID（出货仓 + 手持机提交号）当天只产生一张单据，SourceBillNo 为产生的单号
CREATE TABLE QUAVABEX_BillCreateLog (
    CompanyID nvarchar(50) NOT NULL,
    APPID nvarchar(100) NOT NULL,
    SourceBillNo nvarchar(50) NOT NULL,
    BillTypeID nvarchar(50) NULL,
    CreateTime datetime NOT NULL
);

-- 出库检查库存的货品（CurGUID 为一次检查）
CREATE TABLE Sys_CalcProjectData (
    CompanyID nvarchar(50) NOT NULL,
    CurRow int NOT NULL,
    CurGUID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NULL,
    MaterialID nvarchar(50) NULL,
    MaterialCode nvarchar(50) NULL,
    SizeID nvarchar(50) NULL,
    Qty int NULL
);

-- 出库拣货单：BillStatus 0 未送审、3 退回；ScanQty 为已装箱数量
CREATE TABLE SD_Inv_PickUpMaster (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    ManualBillNo nvarchar(99) NULL,
    BillDate datetime NULL,
    StockID nvarchar(50) NULL,
    InStockID nvarchar(50) NULL,
    VendCustID nvarchar(50) NULL,
    BillStatus nvarchar(20) NULL,
    BusinessStatus nvarchar(10) NULL,
    Qty int NULL,
    ScanQty int NULL,
    Operator nvarchar(50) NULL,
    Checker nvarchar(50) NULL,
    CheckDate datetime NULL,
    SourceBillNo nvarchar(50) NULL,
    SourcebtID nvarchar(50) NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (CompanyID, BillNo)
);

CREATE TABLE SD_Inv_PickUpDetail (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    MaterialCode nvarchar(50) NULL,
    MaterialShortName nvarchar(100) NULL,
    Qty int NULL,
    ScanQty int NULL,
    RetailPrice decimal(18,2) NULL,
    RetailAmount decimal(18,2) NULL,
    PRIMARY KEY (CompanyID, BillNo, Sequence)
);

CREATE TABLE SD_Inv_PickUpSize (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    SizeID nvarchar(50) NOT NULL,
    Qty int NULL,
    ScanQty int NULL,
    PRIMARY KEY (CompanyID, BillNo, Sequence, SizeID)
);

-- 拣货单的箱及箱内明细
CREATE TABLE SD_Inv_PickUpBoxUp (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    PackageNo nvarchar(50) NOT NULL,
    PackageID nvarchar(50) NULL,
    UserID nvarchar(50) NULL,
    PNRuleID nvarchar(50) NULL,
    CurRuleSequence nvarchar(50) NULL,
    IsBoxing bit NULL,
    PickUserID nvarchar(50) NULL,
    PRIMARY KEY (CompanyID, BillNo, PackageNo)
);

CREATE TABLE SD_Inv_PickUpBoxUpSub (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    PackageNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    MaterialID nvarchar(50) NULL,
    MaterialCode nvarchar(50) NULL,
    SizeID nvarchar(50) NULL,
    Qty int NULL
);

-- 零售单（栏位顺序即 UpdateTable_MP_POS_SaleMaster 插入的顺序）、明细、收款明细
CREATE TABLE MP_POS_SaleMaster (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    ShopID nvarchar(50) NULL,
    StockID nvarchar(50) NULL,
    BillTime datetime NULL,
    CashierID nvarchar(50) NULL,
    PersonnelID nvarchar(50) NULL,
    VipID nvarchar(50) NULL,
    PayAmount decimal(18,2) NULL,
    CashAmount decimal(18,2) NULL,
    VIPIntegral decimal(18,2) NULL,
    SmallTicketNo nvarchar(50) NULL,
    BillStatus int NULL,
    Checker nvarchar(50) NULL,
    CheckDate datetime NULL,
    ModifyDTM datetime NULL,
    OnDutyNo nvarchar(60) NULL,
    Remark nvarchar(250) NULL,
    PRIMARY KEY (CompanyID, BillNo)
);

CREATE TABLE MP_POS_SaleDetail (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    MaterialID nvarchar(50) NULL,
    MaterialCode nvarchar(50) NULL,
    MaterialShortName nvarchar(100) NULL,
    SizeID nvarchar(50) NULL,
    BarCode nvarchar(50) NULL,
    Qty int NULL,
    Discount decimal(18,6) NULL,
    Price decimal(18,2) NULL,
    BalaPrice decimal(18,2) NULL,
    PRIMARY KEY (CompanyID, BillNo, Sequence)
);

CREATE TABLE MP_POS_SaleReceiptDetail (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    PayMethod nvarchar(20) NULL,
    Amount decimal(18,2) NULL,
    Remark nvarchar(250) NULL
);

-- 门店收银参数（ClassProjectID 为班次方案）与班次
CREATE TABLE MP_POS_ShopParam (
    CompanyID nvarchar(50) NOT NULL,
    ShopID nvarchar(50) NOT NULL,
    ClassProjectID nvarchar(50) NULL,
    PRIMARY KEY (CompanyID, ShopID)
);

CREATE TABLE Bas_Class (
    CompanyID nvarchar(50) NOT NULL,
    ClassProjectID nvarchar(50) NOT NULL,
    ClassID nvarchar(50) NOT NULL,
    ClassName nvarchar(50) NULL,
    PRIMARY KEY (CompanyID, ClassProjectID, ClassID)
);

-- 网销订单（BillTypeID BC_NetSalOrder；IsHide 1 为隐藏；OperStatus 3 为待发货）及明细
CREATE TABLE BC_Sal_OrderMaster (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    BillTypeID nvarchar(50) NOT NULL,
    BillDate datetime NULL,
    CheckDate datetime NULL,
    VendCustID nvarchar(50) NULL,
    BillStatus nvarchar(20) NULL,
    OperStatus nvarchar(10) NULL,
    SaleType nvarchar(10) NULL,
    IsHide bit NOT NULL DEFAULT 0,
    Receiver nvarchar(50) NULL,
    Qty int NULL,
    Amount decimal(18,2) NULL,
    PRIMARY KEY (CompanyID, BillNo)
);

CREATE TABLE BC_Sal_OrderDetail (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    MaterialCode nvarchar(50) NULL,
    MaterialShortName nvarchar(100) NULL,
    ColorID nvarchar(50) NULL,
    UnitID nvarchar(20) NULL,
    Qty int NULL,
    PRIMARY KEY (CompanyID, BillNo, Sequence)
);

CREATE TABLE BC_Sal_OrderSize (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    SizeID nvarchar(50) NOT NULL,
    Qty int NULL,
    PRIMARY KEY (CompanyID, BillNo, MaterialID, SizeID)
);
GO

CREATE VIEW vwBC_Sal_OrderDetail AS
SELECT CompanyID, 0 AS Lan, BillNo, Sequence, MaterialID, MaterialCode, MaterialShortName, ColorID, UnitID, Qty
FROM   BC_Sal_OrderDetail;
GO

-- 计量单位、往来单位、核算方式、提货方式、运输方式
CREATE TABLE Bas_Unit (
    UnitID nvarchar(20) NOT NULL,
    Lan int NOT NULL DEFAULT 0,
    UnitName nvarchar(50) NULL,
    PRIMARY KEY (UnitID, Lan)
);

CREATE TABLE Bas_InterCompany (
    VendCustID nvarchar(50) NOT NULL,
    Lan int NOT NULL DEFAULT 0,
    CompanyID nvarchar(50) NULL,
    VendCustCode nvarchar(50) NULL,
    VendCustName nvarchar(200) NULL,
    ShortName nvarchar(100) NULL,
    PRIMARY KEY (VendCustID, Lan)
);

CREATE TABLE SD_Bas_AmtCalcMode (
    AmtCalcModeID nvarchar(50) NOT NULL PRIMARY KEY,
    CompanyID nvarchar(50) NULL,
    AmtCalcModeCode nvarchar(50) NULL,
    AmtCalcModeName nvarchar(100) NULL,
    AmtCalcMode nvarchar(10) NULL
);

CREATE TABLE SD_Bas_PickUpType (
    PickUpTypeID nvarchar(50) NOT NULL PRIMARY KEY,
    PickUpTypeCode nvarchar(50) NULL,
    PickUpTypeName nvarchar(100) NULL
);

CREATE TABLE SD_Bas_ShipType (
    ShipTypeID nvarchar(50) NOT NULL PRIMARY KEY,
    ShipTypeCode nvarchar(50) NULL,
    ShipTypeName nvarchar(100) NULL
);
GO

CREATE VIEW vwBas_Personnel AS
SELECT CompanyID, PersonnelID, PersonnelCode, PersonnelName, ShopID, StockID
FROM   Bas_Personnel;
GO

-- 可一键入库的来源单据（采购入库单、已出库的调出单），BillStatus 4 为已生效
CREATE VIEW vwQUAVABEX_InBill AS
SELECT CompanyID, BillNo, BillTypeID, CAST(BillStatus AS nvarchar(20)) AS BillStatus, StockID
FROM   SD_Pur_ReceiptMaster
UNION ALL
SELECT CompanyID, BillNo, BillTypeID, OutBillStatus AS BillStatus, InStockID AS StockID
FROM   SD_Inv_MoveMaster
WHERE  BillTypeID = 'Inv_MovOut';
GO

-- 可一键出库的来源单据（调拨申请单、发货单、采购退货单），BillStatus 4 为已生效
CREATE VIEW vwQUAVABEX_OutBill AS
SELECT CompanyID, BillNo, BillTypeID, BillStatus, OutStockID AS StockID, InStockID
FROM   SD_Inv_MoveReqMaster
UNION ALL
SELECT CompanyID, BillNo, BillTypeID, BillStatus, StockID, NULL
FROM   SD_Sal_ShipMaster
UNION ALL
SELECT CompanyID, BillNo, BillTypeID, BillStatus, StockID, NULL
FROM   SD_Pur_RejectMaster;
GO
