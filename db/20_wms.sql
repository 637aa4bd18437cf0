-- Warehouse tables read and written by the plain SQL of api/WMS and api/RFID (BrivoVio: LgcLabel's
-- labels, WMS_ScanParam's task checks, Lgc_WMS_URRFID, Lgc_WMS_Weight, Lgc_WMS_Receipt)

-- Waves (task bills): ProjectType 1 by goods, 2 production; PickType, Classify, InRule, SowingType
-- and CheckType are the wave's working rules
CREATE TABLE Wms_PickTaskMaster (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    StockID nvarchar(50) NULL,
    BillDate datetime NULL,
    ProjectType nvarchar(10) NULL,
    PickType nvarchar(10) NULL,
    Classify nvarchar(10) NULL,
    InRule nvarchar(10) NULL,
    SowingType nvarchar(10) NULL,
    CheckType nvarchar(10) NULL,
    Operator nvarchar(50) NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (CompanyID, BillNo)
);

-- Receiving lines of a wave: ReceiptStatus '0' open, '1'/'2' confirmed; CreateType '0' from the source bill
CREATE TABLE Wms_PickTaskReceiptDetail (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    SourceBillNo nvarchar(50) NULL,
    SourceBillTypeID nvarchar(50) NULL,
    MaterialID nvarchar(50) NULL,
    SizeID nvarchar(50) NULL,
    UnitID nvarchar(20) NULL,
    Qty decimal(18,2) NULL,
    InQty decimal(18,2) NULL,
    ReceiptStatus nvarchar(10) NULL,
    CreateType nvarchar(10) NULL,
    PersonnelID nvarchar(50) NULL,
    PRIMARY KEY (CompanyID, BillNo, Sequence)
);

-- Picking lines of a wave (PickQty picked, SowingQty sown); OutStatus '0' until shipped
CREATE TABLE Wms_PickTaskPickDetail (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    SourceBillNo nvarchar(50) NULL,
    SourceBillTypeID nvarchar(50) NULL,
    PersonnelID nvarchar(50) NULL,
    StorerID nvarchar(50) NULL,
    SowingStorerID nvarchar(50) NULL,
    MaterialID nvarchar(50) NULL,
    SizeID nvarchar(50) NULL,
    Qty decimal(18,2) NULL,
    PickQty decimal(18,2) NULL,
    SowingQty decimal(18,2) NULL,
    OutStatus nvarchar(10) NULL,
    PRIMARY KEY (CompanyID, BillNo, Sequence)
);

-- Outbound lines of a wave; OutStatus '0' until shipped
CREATE TABLE Wms_PickTaskOutDetail (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    SourceBillNo nvarchar(50) NULL,
    SourceBillTypeID nvarchar(50) NULL,
    SowingStorerID nvarchar(50) NULL,
    MaterialID nvarchar(50) NULL,
    SizeID nvarchar(50) NULL,
    Qty decimal(18,2) NULL,
    OutQty decimal(18,2) NULL,
    OutStatus nvarchar(10) NULL,
    PRIMARY KEY (CompanyID, BillNo, Sequence)
);

-- Work log of the scanners (LgcComm.SaveErrorLog, the timing rows of LgcLabel)
CREATE TABLE Wms_Log (
    LogID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CompanyID nvarchar(50) NULL,
    StockID nvarchar(50) NULL,
    LogFlag nvarchar(100) NULL,
    ErrorCode nvarchar(200) NULL,
    ErrorMsg nvarchar(1000) NULL,
    ModifyDTM datetime NOT NULL
);

-- Barcodes replaced during receiving: one row per wave, material and size
CREATE TABLE Wms_MaterialSizeBarDetail (
    CompanyID nvarchar(50) NOT NULL,
    WaveBillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    SizeID nvarchar(50) NOT NULL,
    BarCode nvarchar(50) NULL,
    NewBarCode nvarchar(50) NULL,
    PersonnelID nvarchar(50) NULL,
    Operator nvarchar(50) NULL,
    ModifyDTM datetime NULL,
    AllowUsed bit NOT NULL DEFAULT 1,
    PRIMARY KEY (CompanyID, Sequence)
);

-- Box code prefixes of a warehouse (BoxPrefixType 2, 4: receiving boxes) and the registered box codes
CREATE TABLE Wms_Bas_BoxPrefix (
    CompanyID nvarchar(50) NOT NULL,
    StockID nvarchar(50) NOT NULL,
    BoxPrefixCode nvarchar(20) NOT NULL,
    BoxPrefixType int NOT NULL,
    AllowUsed bit NOT NULL DEFAULT 1,
    PRIMARY KEY (CompanyID, StockID, BoxPrefixCode)
);

CREATE TABLE Wms_Bas_BoxDetail (
    CompanyID nvarchar(50) NOT NULL,
    BoxCode nvarchar(50) NOT NULL,
    StockID nvarchar(50) NULL,
    PrintStatus int NULL,
    PrintCount int NULL,
    BoxStatus int NULL,
    BoxType int NULL,
    Operator nvarchar(50) NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (CompanyID, BoxCode)
);

-- Weighing of the shipped boxes per wave and consignee, one detail row per weighing
CREATE TABLE Wms_MaterialWeightMaster (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    StockID nvarchar(50) NULL,
    WaveBillNo nvarchar(50) NULL,
    ConsigneeID nvarchar(50) NULL,
    ConsigneeType nvarchar(10) NULL,
    OperatorID nvarchar(50) NULL,
    IsPrint bit NULL,
    PrintTime datetime NULL,
    SourceBoxSum int NULL,
    PRIMARY KEY (CompanyID, BillNo)
);

CREATE TABLE Wms_MaterialWeightDetail (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    Weight decimal(18,2) NULL,
    BoxCount int NULL,
    CartID nvarchar(50) NULL,
    CreateTime datetime NULL DEFAULT (GETDATE()),
    PRIMARY KEY (CompanyID, BillNo, Sequence)
);

