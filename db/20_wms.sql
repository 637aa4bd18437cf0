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
    ProjectStatus int NULL,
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

-- Picking lines of a wave (ExpStorerID/ExpStorerCode the location to pick from, PickQty picked, SowingQty sown);
-- OutStatus '0' until shipped
CREATE TABLE Wms_PickTaskPickDetail (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    SourceBillNo nvarchar(50) NULL,
    SourceBillTypeID nvarchar(50) NULL,
    PersonnelID nvarchar(50) NULL,
    StorerID nvarchar(50) NULL,
    SowingStorerID nvarchar(50) NULL,
    VendCustID nvarchar(50) NULL,
    ExpStorerID nvarchar(50) NULL,
    ExpStorerCode nvarchar(50) NULL,
    MaterialID nvarchar(50) NULL,
    MaterialCode nvarchar(50) NULL,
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

-- Cross-stock adjustment lines of a wave (TaskType 13): ConfirmQty adjusted of Qty; OutStatus '0' until confirmed
CREATE TABLE Wms_PickTaskCrStockDetail (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    SourceBillNo nvarchar(50) NULL,
    SourceBillTypeID nvarchar(50) NULL,
    Qty decimal(18,2) NULL,
    ConfirmQty decimal(18,2) NULL,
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

-- Box code prefixes of a warehouse (BoxPrefixType 2, 4: receiving boxes; IsTransfer 1: its boxes may go to another
-- stock) and the registered box codes
CREATE TABLE Wms_Bas_BoxPrefix (
    CompanyID nvarchar(50) NOT NULL,
    StockID nvarchar(50) NOT NULL,
    BoxPrefixCode nvarchar(20) NOT NULL,
    BoxPrefixType int NOT NULL,
    AllowUsed bit NOT NULL DEFAULT 1,
    IsTransfer bit NOT NULL DEFAULT 0,
    PRIMARY KEY (CompanyID, StockID, BoxPrefixCode)
);

-- Stocks of the box prefix settings (Bas_GetOtherSDStock lists those not kept by location)
CREATE TABLE Wms_Bas_BoxPrefixDetailStock (
    CompanyID nvarchar(50) NOT NULL,
    StockID nvarchar(50) NOT NULL,
    PRIMARY KEY (CompanyID, StockID)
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

-- Carts the weighed boxes go on
CREATE TABLE Wms_Bas_Cart (
    CompanyID nvarchar(50) NOT NULL,
    CartID nvarchar(50) NOT NULL,
    CartCode nvarchar(50) NULL,
    AllowUsed bit NOT NULL DEFAULT 1,
    PRIMARY KEY (CompanyID, CartID)
);


-- Source bills of a wave: Direction 0 in (receiving), 1 out (picking and shipping)
CREATE TABLE Wms_PickTaskContainBillList (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    SourceBillNo nvarchar(50) NOT NULL,
    SourceBillTypeID nvarchar(50) NOT NULL,
    Direction int NOT NULL DEFAULT 0,
    PRIMARY KEY (CompanyID, BillNo, SourceBillNo, SourceBillTypeID)
);

-- Purchase arrival bills (the in-bills of vwWMS_InBill); Chooser holds the supplier's own delivery number
CREATE TABLE SD_Pur_ReceiptMaster (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    BillTypeID nvarchar(50) NOT NULL,
    StockID nvarchar(50) NULL,
    Chooser nvarchar(50) NULL,
    BillStatus int NULL,
    WmsStatus nvarchar(10) NULL,
    -- read by the shop app's receiving list (007 LgcReceipt); BusinessStatus 1: received into stock
    ManualBillNo nvarchar(99) NULL,
    BillDate datetime NULL,
    ReceiptDate datetime NULL,
    VendCustID nvarchar(50) NULL,
    Qty int NULL,
    BusinessStatus nvarchar(10) NULL,
    Operator nvarchar(50) NULL,
    Checker nvarchar(50) NULL,
    CheckDate datetime NULL,
    PRIMARY KEY (CompanyID, BillNo)
);

-- Boxes received into a by-goods wave (Lgc_WMS_URRFID.RecToWaveBillNo): one row per box
CREATE TABLE WMS_Log_UR_RecToWaveBillNo_BoxCode (
    CompanyID nvarchar(50) NOT NULL,
    StockID nvarchar(50) NULL,
    WaveBillNo nvarchar(50) NOT NULL,
    BoxCode nvarchar(50) NOT NULL,
    PersonnelID nvarchar(50) NULL,
    PRIMARY KEY (CompanyID, WaveBillNo, BoxCode)
);

-- Loading of handed-over boxes onto cars (Lgc_WMS_LoadCar)
CREATE TABLE Wms_MaterialLoadCardTranMaster (
    CompanyID nvarchar(50) NOT NULL,
    LogID nvarchar(50) NOT NULL,
    StockID nvarchar(50) NULL,
    PersonnelID nvarchar(50) NULL,
    Operator nvarchar(50) NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (CompanyID, LogID)
);

CREATE TABLE Wms_MaterialLoadCardTranDetail (
    CompanyID nvarchar(50) NOT NULL,
    LogID nvarchar(50) NOT NULL,
    BoxID nvarchar(50) NOT NULL,
    BoxCode nvarchar(50) NULL,
    WaveBillNo nvarchar(50) NULL,
    SourceBillNo nvarchar(50) NULL,
    SourceBillTypeID nvarchar(50) NULL,
    BillTypeName nvarchar(50) NULL,
    VendCustName nvarchar(100) NULL,
    Qty decimal(18,2) NULL,
    Driver nvarchar(50) NULL,
    CarCode nvarchar(50) NULL,
    TransPers nvarchar(50) NULL,
    PRIMARY KEY (CompanyID, LogID, BoxID)
);

-- Number counters of spCRM_GetMaxNum (LogIDs of WMS_OutTranLog, WMS_StoreCheckLog): MaxNum is the last number given
CREATE TABLE Sys_MaxNum (
    CompanyID nvarchar(50) NOT NULL,
    ObjID nvarchar(50) NOT NULL,
    MaxNum int NOT NULL DEFAULT 0,
    PRIMARY KEY (CompanyID, ObjID)
);

-- Modules of the data interface (LgcComm GetBaseData, GetBillMaster/Detail/Grandson): the table or view each
-- module reads and the field its rows are ordered by
CREATE TABLE DI_Bas_Module (
    ModuleCode nvarchar(50) NOT NULL PRIMARY KEY,
    TableName nvarchar(100) NOT NULL,
    OrderField nvarchar(50) NOT NULL
);

-- Member cards (LgcComm.GetVipInfo)
CREATE TABLE CRM_VipCard (
    CompanyID nvarchar(50) NOT NULL,
    CardCode nvarchar(50) NOT NULL,
    CustomerName nvarchar(100) NULL,
    Tel nvarchar(50) NULL,
    ShopID nvarchar(50) NULL,
    Points int NULL,
    PRIMARY KEY (CompanyID, CardCode)
);

-- Box codes given to the sowing positions of a wave when packing without boxes (Lgc_WMS_Comm.CheckBoxPrefix);
-- IsFlag '1' once the box is checked
CREATE TABLE Wms_LogPackPickBox (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    SowingNo nvarchar(50) NOT NULL,
    BoxCode nvarchar(50) NULL,
    PersonnelID nvarchar(50) NULL,
    IsFlag nvarchar(10) NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (CompanyID, BillNo, SowingNo)
);

-- Print points (printers) of a warehouse, and what is queued to print there (PrintType WMS_PickPack: the box
-- label of PrintData, a checked box code); PrintState '0' until printed
CREATE TABLE Wms_Bas_PrintPoint (
    CompanyID nvarchar(50) NOT NULL,
    PrintPointID nvarchar(50) NOT NULL,
    StockID nvarchar(50) NOT NULL,
    PrintPointCode nvarchar(50) NOT NULL,
    AllowUsed bit NOT NULL DEFAULT 1,
    PRIMARY KEY (CompanyID, PrintPointID)
);

CREATE TABLE Wms_Print_Order (
    PrintID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CompanyID nvarchar(50) NOT NULL,
    StockID nvarchar(50) NULL,
    PrintPointID nvarchar(50) NULL,
    PrintType nvarchar(50) NULL,
    PrintData nvarchar(max) NULL,
    PrintState nvarchar(10) NULL,
    PrintTime datetime NULL,
    CreateTime datetime NULL,
    ModifyDTM datetime NULL
);

-- The stocks (Bas_Stock) whose goods each warehouse keeps, the warehouse's own among them (vwWMS_StockDetail)
CREATE TABLE Wms_Bas_StockDetail (
    CompanyID nvarchar(50) NOT NULL,
    StockID nvarchar(50) NOT NULL,
    SDStockID nvarchar(50) NOT NULL,
    PRIMARY KEY (CompanyID, StockID, SDStockID)
);

-- Picked quantities of the waves that sow into location stock (CheckType 4, 5), per material and size
-- (SQLStr.sqlOutMatCheck)
CREATE TABLE Wms_PickDetailLog (
    CompanyID nvarchar(50) NOT NULL,
    WaveBillNo nvarchar(50) NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    SizeID nvarchar(50) NOT NULL,
    Qty decimal(18,2) NULL,
    PickQty decimal(18,2) NULL,
    PRIMARY KEY (CompanyID, WaveBillNo, MaterialID, SizeID)
);
