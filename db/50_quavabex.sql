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

-- 出库箱（签收时按箱号找到出库单）：一箱可装多张出库单
CREATE TABLE Wms_OutBoxMaster (
    CompanyID nvarchar(50) NOT NULL,
    BoxCode nvarchar(50) NOT NULL,
    OutBillNo nvarchar(50) NOT NULL,
    OutBillType nvarchar(50) NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (CompanyID, BoxCode, OutBillNo)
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

-- 装箱单（BillTypeID Inv_PackNo）及其明细：每行一箱（PackBoxNo 箱号，PackBoxNoCode 箱条码）的一个货品尺码，
-- CargoQty 装箱数量，ReqQty 要求数量；Object* 为明细所属的对象（如门店）
CREATE TABLE SD_Inv_PackNoMaster (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    BillTypeID nvarchar(50) NOT NULL,
    BillDate datetime NULL,
    StockID nvarchar(50) NULL,
    ReceiptBillNo nvarchar(50) NULL,
    BillStatus nvarchar(20) NULL,
    Operator nvarchar(50) NULL,
    Checker nvarchar(50) NULL,
    CheckDate datetime NULL,
    Remark nvarchar(200) NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (CompanyID, BillNo)
);

CREATE TABLE SD_Inv_PackNoDetail (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    PackBoxNo nvarchar(50) NULL,
    PackBoxNoCode nvarchar(50) NULL,
    MaterialID nvarchar(50) NOT NULL,
    MaterialCode nvarchar(50) NULL,
    SizeID nvarchar(50) NOT NULL,
    ObjectID nvarchar(50) NULL,
    ObjectCode nvarchar(50) NULL,
    ObjectName nvarchar(100) NULL,
    Qty decimal(18,2) NULL,
    CargoQty decimal(18,2) NULL,
    ReqQty decimal(18,2) NULL,
    SourceBillNo nvarchar(50) NULL,
    SourcebtID nvarchar(50) NULL,
    TypeID nvarchar(50) NULL,
    Remark nvarchar(200) NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (CompanyID, BillNo, Sequence)
);

-- 颜色
CREATE TABLE SD_Mat_Color (
    ColorID nvarchar(50) NOT NULL PRIMARY KEY,
    Lan int NOT NULL DEFAULT 0,
    ColorCode nvarchar(50) NULL,
    ColorName nvarchar(50) NULL
);

-- 尺码（表见 db/25_lgcwms.sql）按语言读取
ALTER TABLE SD_Mat_Size ADD Lan int NOT NULL DEFAULT 0;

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
    ManualBillNo nvarchar(99) NULL,
    BillDate datetime NULL,
    RejectDate datetime NULL,
    StockID nvarchar(50) NULL,
    VendCustID nvarchar(50) NULL,
    Qty int NULL,
    BillStatus nvarchar(20) NULL,
    BusinessStatus nvarchar(10) NULL,
    WmsStatus nvarchar(10) NULL,
    Operator nvarchar(50) NULL,
    Checker nvarchar(50) NULL,
    CheckDate datetime NULL,
    PRIMARY KEY (CompanyID, BillNo)
);

-- 采购退货单货品明细、尺码明细
CREATE TABLE SD_Pur_RejectDetail (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    MaterialCode nvarchar(50) NULL,
    MaterialShortName nvarchar(100) NULL,
    Qty int NULL,
    PRIMARY KEY (CompanyID, BillNo, Sequence)
);

CREATE TABLE SD_Pur_RejectSize (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    SizeID nvarchar(50) NOT NULL,
    Qty int NULL,
    PRIMARY KEY (CompanyID, BillNo, Sequence, SizeID)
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
    UnitID nvarchar(20) NULL,
    Qty int NULL,
    RetailPrice decimal(18,2) NULL,
    RetailAmount decimal(18,2) NULL,
    Price decimal(18,2) NULL,
    Discount decimal(18,6) NULL,
    Discount2 decimal(18,6) NULL,
    BalaPrice decimal(18,2) NULL,
    BalaAmount decimal(18,2) NULL,
    BalaQty int NULL,
    PayAmount decimal(18,2) NULL,
    TaxRate decimal(18,4) NULL,
    StockQty int NULL,
    StockAmount decimal(18,2) NULL,
    RejectQty int NULL,
    RejectAmount decimal(18,2) NULL,
    AccountID nvarchar(50) NULL,
    PersonnelID nvarchar(50) NULL,
    BatchNo nvarchar(50) NULL,
    SourceBillNo nvarchar(50) NULL,
    SourceBillSequence int NULL,
    SourceOrderType nvarchar(50) NULL,
    SourceYearNo nvarchar(10) NULL,
    SourceSeasonID nvarchar(50) NULL,
    Remark nvarchar(200) NULL,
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

-- 收款台：门店的收银台，CurCasherID 当前收银员，CurClassID 当前班次
CREATE TABLE Bas_CheckoutCounter (
    CompanyID nvarchar(50) NOT NULL,
    CheckCounterID nvarchar(50) NOT NULL,
    CheckCounterCode nvarchar(50) NULL,
    CheckCounterName nvarchar(100) NULL,
    ShopID nvarchar(50) NULL,
    SportCityID nvarchar(50) NULL,
    Address nvarchar(200) NULL,
    TerminalNum nvarchar(50) NULL,
    EnabledState nvarchar(10) NULL,
    OnlineState nvarchar(10) NULL,
    CurCasherID nvarchar(50) NULL,
    CurClassID nvarchar(50) NULL,
    AllowUsed bit NOT NULL DEFAULT 1,
    ModifyDTM datetime NULL,
    PRIMARY KEY (CompanyID, CheckCounterID)
);

-- 收银员在门店一个班次的当班号（零售单的 OnDutyNo）
CREATE TABLE SD_Pos_OnDuty (
    CompanyID nvarchar(50) NOT NULL,
    OnDutyNo nvarchar(60) NOT NULL,
    ShopID nvarchar(50) NOT NULL,
    ClassID nvarchar(50) NOT NULL,
    CashierID nvarchar(50) NOT NULL,
    PRIMARY KEY (CompanyID, OnDutyNo)
);

-- 收款方式：SystemDefID 为类别（2 卡券，3 支付公司），CompanyID 00000000 的行各公司通用
CREATE TABLE Bas_ReceiptType (
    ReceiptTypeID nvarchar(50) NOT NULL,
    Lan int NOT NULL DEFAULT 0,
    CompanyID nvarchar(50) NOT NULL,
    ReceiptTypeCode nvarchar(50) NULL,
    ReceiptTypeName nvarchar(100) NULL,
    SystemDefID nvarchar(10) NULL,
    IsSystem bit NOT NULL DEFAULT 0,
    AllowUsed bit NOT NULL DEFAULT 1,
    ModifyDTM datetime NULL,
    PRIMARY KEY (ReceiptTypeID, Lan)
);

-- 人员类别、商场（城市）
CREATE TABLE Bas_PersonnelType (
    PersonnelTypeID nvarchar(50) NOT NULL,
    Lan int NOT NULL DEFAULT 0,
    PersonnelTypeName nvarchar(100) NULL,
    PRIMARY KEY (PersonnelTypeID, Lan)
);

CREATE TABLE EM_Bas_SportCity (
    SportCityID nvarchar(50) NOT NULL,
    Lan int NOT NULL DEFAULT 0,
    SportCityCode nvarchar(50) NULL,
    SportCityName nvarchar(100) NULL,
    PRIMARY KEY (SportCityID, Lan)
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

-- 计量单位、往来单位（IsVendor 供应商，IsCustomer 客户；VendProperty 含 4 为快递公司，CustProperty 为客户性质）、
-- 核算方式、提货方式、运输方式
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
    IsVendor bit NOT NULL DEFAULT 0,
    IsCustomer bit NOT NULL DEFAULT 0,
    VendProperty nvarchar(50) NULL,
    CustProperty nvarchar(50) NULL,
    AllowUsed bit NOT NULL DEFAULT 1,
    PRIMARY KEY (VendCustID, Lan)
);

-- 各公司的往来单位性质（VendProperty 含 4 为快递公司）
CREATE TABLE Bas_InterCompanyParam (
    VendCustID nvarchar(50) NOT NULL,
    CompanyID nvarchar(50) NOT NULL,
    VendProperty nvarchar(50) NULL,
    PRIMARY KEY (VendCustID, CompanyID)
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

-- 结算账户（IsCredit 1 为挂账）、调拨方式、包装（CompanyID 00000000 的行各公司通用）
CREATE TABLE SD_Bas_Account (
    AccountID nvarchar(50) NOT NULL PRIMARY KEY,
    CompanyID nvarchar(50) NULL,
    AccountName nvarchar(100) NULL,
    IsCredit bit NOT NULL DEFAULT 0,
    BookAccountID nvarchar(50) NULL
);

CREATE TABLE SD_Bas_MoveMode (
    MoveModeID nvarchar(50) NOT NULL PRIMARY KEY,
    MoveModeName nvarchar(100) NULL
);

CREATE TABLE SD_Bas_Package (
    PackageID nvarchar(50) NOT NULL PRIMARY KEY,
    CompanyID nvarchar(50) NOT NULL,
    PackageCode nvarchar(50) NULL,
    PackageName nvarchar(100) NULL,
    AllowUsed bit NOT NULL DEFAULT 1
);
GO

CREATE VIEW vwBas_Personnel AS
SELECT CompanyID, Lan, PersonnelID, PersonnelCode, PersonnelName, ShopID, StockID
FROM   Bas_Personnel;
GO

-- 人员资料（营业员 IsAssistant 1，ShopID 为所属门店的列表）
CREATE VIEW vwBas_PersonnelInfo AS
SELECT CompanyID, Lan, PersonnelID, PersonnelCode, PersonnelName, PersonnelTypeID, DepartMentID, ShopID, StockID, Sex,
       Mobilephone, IsAssistant, IsSDCashier, AllowUsed
FROM   Bas_Personnel;
GO

-- 公司的货品（启用价格的货品）及颜色；vwMaterial 另带货品属性，供盘点方案的货品条件筛选
CREATE VIEW vwSD_Material AS
SELECT p.CompanyID, 0 AS Lan, m.MaterialID, m.MaterialCode, m.MaterialShortName, m.ColorID, c.ColorName
FROM   SD_Mat_MaterialParam p
       INNER JOIN SD_Mat_Material m ON p.MaterialID = m.MaterialID
       LEFT JOIN SD_Mat_Color c ON m.ColorID = c.ColorID;
GO

CREATE VIEW vwMaterial AS
SELECT p.CompanyID, m.MaterialID, m.MaterialCode, m.MaterialShortName, m.CardID, m.KindID, m.ModelID, m.ColorID, m.UnitID,
       m.AllowUsed
FROM   SD_Mat_MaterialParam p INNER JOIN SD_Mat_Material m ON p.MaterialID = m.MaterialID;
GO

-- 公司的供应商、客户（往来单位）：单位资料之外的栏位（地区、账户、审核等）本库没有，为 NULL
CREATE VIEW vwSD_VendorManerage AS
SELECT CompanyID, Lan, VendCustID, VendCustCode, VendCustName, ShortName, VendProperty, IsVendor, IsCustomer, AllowUsed,
       IsVendor AS ProIsVendor, IsCustomer AS ProIsCustomer, AllowUsed AS ProAllowUsed,
       NULL AS TempCompanyID, NULL AS ParentID, NULL AS OperationAreaFullParentID, NULL AS OperationAreaID,
       NULL AS OperationAreaName, NULL AS ForeignName, NULL AS OperationAreaFullName, NULL AS VendorTypeID,
       NULL AS VendorTypeName, NULL AS VendPropertyValue, NULL AS AreaID, NULL AS AreaFullParentID, NULL AS AreaName,
       NULL AS AreaFullName, NULL AS InsideCompanyID, NULL AS InsideCompanyName, NULL AS CheckState, NULL AS CheckDate,
       NULL AS Checker, NULL AS LockState, NULL AS SyncState, NULL AS DealInKind, NULL AS Address, NULL AS LinkMan,
       NULL AS Zip, NULL AS Telephone, NULL AS Fax, NULL AS Email, NULL AS VendCheckState, NULL AS Http,
       NULL AS FicPerson, NULL AS License, NULL AS TaxCode, NULL AS RegisterBank, NULL AS MobilePhone,
       NULL AS InvoiceAddress, NULL AS BankAccount, NULL AS Creator, NULL AS IsCalcPerformance, NULL AS OrganBookID,
       NULL AS OrganBookName, NULL AS OrganBookCode, NULL AS AccountID, NULL AS AccountName, NULL AS AccountCode,
       NULL AS CheckItemTypeID, NULL AS CheckItemTypeName, NULL AS InvoiceTypeID, NULL AS InvoiceTypeName,
       NULL AS InsRate, NULL AS Remark, NULL AS ModifyDTM, NULL AS FullParentID, NULL AS Level, NULL AS IsDetail,
       NULL AS FullName, NULL AS VendCustType, NULL AS DakID, NULL AS DakName, NULL AS VendChecker,
       NULL AS VendCheckDate
FROM   Bas_InterCompany;
GO

CREATE VIEW vwSD_CustomerManerage AS
SELECT CompanyID, Lan, VendCustID, VendCustCode, VendCustName, ShortName, CustProperty, IsVendor, IsCustomer, AllowUsed,
       IsVendor AS ProIsVendor, IsCustomer AS ProIsCustomer, AllowUsed AS ProAllowUsed,
       NULL AS CompanyName, NULL AS TempCompanyID, NULL AS ForeignName, NULL AS ParentID, NULL AS FullParentID,
       NULL AS IsDetail, NULL AS Level, NULL AS FullName, NULL AS AreaID, NULL AS AreaName, NULL AS AreaFullName,
       NULL AS CustPropertyValue, NULL AS LinkMan, NULL AS Zip, NULL AS Telephone, NULL AS Fax, NULL AS Email,
       NULL AS Http, NULL AS FicPerson, NULL AS License, NULL AS TaxCode, NULL AS RegisterBank, NULL AS BankAccount,
       NULL AS Remark, NULL AS ModifyDTM, NULL AS ShopCount, NULL AS OperationAreaFullName, NULL AS OperationAreaID,
       NULL AS OperationAreaName, NULL AS VendCustType, NULL AS OrderPriceMode, NULL AS OrderPriceModeName,
       NULL AS InsideCompanyID, NULL AS InsideCompanyName, NULL AS PersonnelID, NULL AS PersonnelName,
       NULL AS SettleTypeID, NULL AS SettleTypeName, NULL AS SalStruID, NULL AS SalStruName, NULL AS InvStruID,
       NULL AS InvStruName, NULL AS TransportMethodID, NULL AS TransportMethodName, NULL AS CustTypeID,
       NULL AS CustTypeInfoName, NULL AS CheckState, NULL AS CustStateID, NULL AS CustStateInfoName, NULL AS ChainNo,
       NULL AS CustomerTypeFullParentID, NULL AS CustomerTypeID, NULL AS CustomerTypeName,
       NULL AS CustomerTypeParentID, NULL AS LockState, NULL AS SyncState, NULL AS CustLevelID,
       NULL AS CustLevelInfoName, NULL AS GoodsAddress, NULL AS Flag, NULL AS DealInKind, NULL AS AmtCalcModeID,
       NULL AS AmtCalcModeName, NULL AS InvoiceDecimal, NULL AS PriceDecimalDigits, NULL AS AmtDecimalDigits,
       NULL AS Address, NULL AS StartDate, NULL AS SettleMentDate, NULL AS IsBuy, NULL AS IsQuality,
       NULL AS CustCheckState, NULL AS InvoiceTypeName, NULL AS Creator, NULL AS IsFinance, NULL AS InvoiceTypeID,
       NULL AS Checker, NULL AS CheckDate, NULL AS DepartMentID, NULL AS DepartMentCode, NULL AS DepartMentName,
       NULL AS TaxRate, NULL AS BankCode, NULL AS OrganBookID, NULL AS OrganBookName, NULL AS OrganBookCode,
       NULL AS AccountID, NULL AS AccountName, NULL AS AccountCode, NULL AS CheckItemTypeID, NULL AS CheckItemTypeName,
       NULL AS CustType, NULL AS CustTypeName, NULL AS IsDisuseCredit, NULL AS GoodsOrder, NULL AS GoodsRatio,
       NULL AS ThePriceRule
FROM   Bas_InterCompany;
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

-- 可一键出库的来源单据（调拨申请单、发货单、采购退货单），BillStatus 4 为已生效；发货单、采购退货单的
-- BusinessStatus 1 为已出库
CREATE VIEW vwQUAVABEX_OutBill AS
SELECT CompanyID, BillNo, BillTypeID, BillStatus, OutStockID AS StockID, InStockID, BusinessStatus
FROM   SD_Inv_MoveReqMaster
UNION ALL
SELECT CompanyID, BillNo, BillTypeID, BillStatus, StockID, NULL, BusinessStatus
FROM   SD_Sal_ShipMaster
UNION ALL
SELECT CompanyID, BillNo, BillTypeID, BillStatus, StockID, NULL, BusinessStatus
FROM   SD_Pur_RejectMaster;
GO
