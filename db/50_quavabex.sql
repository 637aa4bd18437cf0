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

-- 调拨单：BillTypeID Inv_MovOut 为调出单，OutBillStatus 4 为已出库（待调入仓签收）
CREATE TABLE SD_Inv_MoveMaster (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    BillTypeID nvarchar(50) NOT NULL,
    OutDate datetime NULL,
    OutStockID nvarchar(50) NULL,
    InStockID nvarchar(50) NULL,
    OutBillStatus nvarchar(20) NULL,
    SourceBillNo nvarchar(50) NULL,
    PRIMARY KEY (CompanyID, BillNo)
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
