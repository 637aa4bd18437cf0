-- Warehouse tables read and written by the plain SQL of the LgcWMS library
-- (person tasks, storage locations and their stock, boxes, materials)

-- Warehouses in use; DBID names this database to the remote bill service
CREATE TABLE Wms_UseStock (
    CompanyID nvarchar(50) NOT NULL,
    StockID nvarchar(50) NOT NULL,
    ManagerUserID nvarchar(50) NULL,
    DBID nvarchar(50) NULL,
    PRIMARY KEY (CompanyID, StockID)
);

-- Storage locations; a removable location (pallet, cart) hangs under ParentStorerID
CREATE TABLE Wms_Bas_Storer (
    CompanyID nvarchar(50) NOT NULL,
    StorerID nvarchar(50) NOT NULL,
    StockID nvarchar(50) NOT NULL,
    StorerCode nvarchar(50) NOT NULL,
    StorerName nvarchar(100) NULL,
    ParentStorerID nvarchar(50) NULL,
    SubAreaID nvarchar(50) NULL,
    PassagewayID nvarchar(50) NULL,
    StorerKind nvarchar(10) NULL,
    ExtentCode nvarchar(50) NULL,
    AllowUsed bit NOT NULL DEFAULT 1,
    IsFrozen bit NOT NULL DEFAULT 0,
    PRIMARY KEY (CompanyID, StorerID)
);

-- Sub areas (one row per language, Lan 0 the first; AllowEPick 1: its locations take part in the e-commerce
-- pick calculation) and passageways of a warehouse, that locations lie in
CREATE TABLE Wms_Bas_SubArea (
    CompanyID nvarchar(50) NOT NULL,
    SubAreaID nvarchar(50) NOT NULL,
    Lan int NOT NULL DEFAULT 0,
    StockID nvarchar(50) NOT NULL,
    SubAreaCode nvarchar(50) NOT NULL,
    SubAreaName nvarchar(100) NULL,
    Remark nvarchar(200) NULL,
    AllowUsed bit NOT NULL DEFAULT 1,
    AllowEPick bit NOT NULL DEFAULT 0,
    ModifyDTM datetime NULL,
    PRIMARY KEY (CompanyID, SubAreaID, Lan)
);

CREATE TABLE Wms_Bas_Passway (
    CompanyID nvarchar(50) NOT NULL,
    PasswayID nvarchar(50) NOT NULL,
    StockID nvarchar(50) NOT NULL,
    PasswayCode nvarchar(50) NOT NULL,
    PRIMARY KEY (CompanyID, PasswayID)
);

-- Stock per location, material and size
CREATE TABLE Wms_Inv_MaterialStorer (
    CompanyID nvarchar(50) NOT NULL,
    StockID nvarchar(50) NOT NULL,
    StorerID nvarchar(50) NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    SizeID nvarchar(50) NOT NULL,
    StorerQty decimal(18,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (CompanyID, StockID, StorerID, MaterialID, SizeID)
);

-- People on a wave's tasks: TaskStatus 0 waiting, 1 started, 2 finished
CREATE TABLE Wms_PickTaskPerson (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    TaskType nvarchar(10) NOT NULL,
    SourceBillNo nvarchar(50) NOT NULL DEFAULT '',
    SourceBillTypeID nvarchar(50) NOT NULL DEFAULT '',
    PersonnelID nvarchar(50) NOT NULL,
    InQty decimal(18,2) NULL,
    OutQty decimal(18,2) NULL,
    TaskStatus nvarchar(10) NULL,
    SyncStatus nvarchar(10) NULL,
    BegDate datetime NULL,
    EndDate datetime NULL,
    PRIMARY KEY (CompanyID, BillNo, Sequence)
);

-- Boxes and their lines
CREATE TABLE Wms_MaterialBoxMaster (
    CompanyID nvarchar(50) NOT NULL,
    BoxID nvarchar(50) NOT NULL,
    BoxCode nvarchar(50) NOT NULL,
    StockID nvarchar(50) NULL,
    StorerID nvarchar(50) NULL,
    BillNo nvarchar(50) NULL,
    BillDate datetime NULL,
    CreateBoxType nvarchar(10) NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (CompanyID, BoxID)
);

CREATE TABLE Wms_MaterialBoxDetail (
    CompanyID nvarchar(50) NOT NULL,
    BoxID nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    WaveBillNo nvarchar(50) NULL,
    BoxType nvarchar(10) NULL,
    SourceBillNo nvarchar(50) NULL,
    SourceBillTypeID nvarchar(50) NULL,
    VendCustID nvarchar(50) NULL,
    MaterialID nvarchar(50) NOT NULL,
    SizeID nvarchar(50) NOT NULL,
    BarCode nvarchar(50) NULL,
    UnitID nvarchar(20) NULL,
    Qty decimal(18,2) NOT NULL DEFAULT 0,
    StorerID nvarchar(50) NULL,
    SowingStorerID nvarchar(50) NULL,
    SowingQty decimal(18,2) NULL,
    SowBoxQty decimal(18,2) NULL,
    PRIMARY KEY (CompanyID, BoxID, Sequence)
);

-- Materials, sizes and their barcodes
CREATE TABLE SD_Mat_Material (
    MaterialID nvarchar(50) NOT NULL PRIMARY KEY,
    MaterialCode nvarchar(50) NOT NULL,
    MaterialName nvarchar(200) NULL,
    MaterialShortName nvarchar(100) NULL,
    UnitID nvarchar(20) NULL,
    CardID nvarchar(50) NULL,
    KindID nvarchar(50) NULL,
    ModelID nvarchar(50) NULL,
    ColorID nvarchar(50) NULL,
    ProRetailPrice decimal(18,2) NULL,
    AllowUsed bit NOT NULL DEFAULT 1,
    ModifyDTM datetime NULL
);

CREATE TABLE SD_Mat_Size (
    SizeID nvarchar(50) NOT NULL PRIMARY KEY,
    SizeCode nvarchar(50) NULL,
    SizeName nvarchar(50) NULL,
    AllowUsed bit NOT NULL DEFAULT 1
);

CREATE TABLE SD_Mat_MaterialSize (
    MaterialID nvarchar(50) NOT NULL,
    SizeID nvarchar(50) NOT NULL,
    BarCode nvarchar(50) NULL,
    PRIMARY KEY (MaterialID, SizeID)
);

-- Stock taken down from a location and not yet put up again (MoveType '0'): a down row has Qty (OldStorerID and
-- StorerID the location it left), an up row PutQty (StorerID the location it went onto); Operator the user (UserID)
CREATE TABLE Wms_MaterialStoreMoveLog (
    LogID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CompanyID nvarchar(50) NOT NULL,
    StockID nvarchar(50) NOT NULL,
    PersonnelID nvarchar(50) NULL,
    OldStorerID nvarchar(50) NULL,
    StorerID nvarchar(50) NULL,
    MaterialID nvarchar(50) NOT NULL,
    SizeID nvarchar(50) NOT NULL,
    Qty decimal(18,2) NOT NULL DEFAULT 0,
    PutQty decimal(18,2) NOT NULL DEFAULT 0,
    MoveType nvarchar(10) NOT NULL DEFAULT '0',
    Operator nvarchar(50) NULL,
    ModifyDTM datetime NULL
);

-- Stock check: the check plans (CheckBound 0 by the wave's locations, CheckMaterialPropertyEN what is scanned)
CREATE TABLE SD_Inv_CheckProjectMaster (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    CheckBound nvarchar(10) NULL,
    CheckMaterialPropertyEN nvarchar(100) NULL,
    PRIMARY KEY (CompanyID, BillNo)
);

-- Locations of a check wave given to a person (ConfirmStatus 1 once the check is confirmed), and what was counted there
CREATE TABLE Wms_PickTaskCheckDetail (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence nvarchar(10) NOT NULL,
    PersonnelID nvarchar(50) NULL,
    SourceBillNo nvarchar(50) NULL,
    SourceBillTypeID nvarchar(50) NULL,
    StorerID nvarchar(50) NULL,
    StorerCode nvarchar(50) NULL,
    ConfirmStatus int NOT NULL DEFAULT 0,
    PRIMARY KEY (CompanyID, BillNo, Sequence)
);

CREATE TABLE Wms_MaterialCheckLog (
    CompanyID nvarchar(50) NOT NULL,
    LogID nvarchar(50) NOT NULL,
    BillTypeID nvarchar(50) NULL,
    StockID nvarchar(50) NULL,
    MaterialID nvarchar(50) NULL,
    MaterialCode nvarchar(50) NULL,
    MaterialShortName nvarchar(100) NULL,
    UnitID nvarchar(20) NULL,
    SizeID nvarchar(50) NULL,
    BarCode nvarchar(50) NULL,
    Qty decimal(18,2) NULL,
    ConfirmQty decimal(18,2) NULL,
    SourceBillNo nvarchar(50) NULL,
    SourceBillTypeID nvarchar(50) NULL,
    PersonnelID nvarchar(50) NULL,
    StorerID nvarchar(50) NULL,
    StorerCode nvarchar(50) NULL,
    WaveBillNo nvarchar(50) NULL,
    Operator nvarchar(50) NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (CompanyID, LogID)
);

-- The same for the check of large goods: the wave's source bills, its locations per person, what was counted
CREATE TABLE Wms_PickTaskStockCheckSourceBillNo (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    SourceBillNo nvarchar(50) NOT NULL,
    SourceBillTypeID nvarchar(50) NULL,
    PRIMARY KEY (CompanyID, BillNo, SourceBillNo)
);

CREATE TABLE Wms_PickTaskStockCheckPerson (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence nvarchar(10) NOT NULL,
    StorerID nvarchar(50) NULL,
    StorerCode nvarchar(50) NULL,
    PersonnelID nvarchar(50) NULL,
    ConfirmStatus int NOT NULL DEFAULT 0,
    ModifyDTM datetime NULL,
    PRIMARY KEY (CompanyID, BillNo, Sequence)
);

CREATE TABLE Wms_PickTaskStockCheckLog (
    CompanyID nvarchar(50) NOT NULL,
    WaveBillNo nvarchar(50) NOT NULL,
    Sequence nvarchar(20) NOT NULL,
    BillTypeID nvarchar(50) NULL,
    SourceBillNo nvarchar(50) NULL,
    SourceBillTypeID nvarchar(50) NULL,
    MaterialID nvarchar(50) NULL,
    SizeID nvarchar(50) NULL,
    BarCode nvarchar(50) NULL,
    Qty decimal(18,2) NULL,
    ConfirmQty decimal(18,2) NULL,
    StorerID nvarchar(50) NULL,
    StorerCode nvarchar(50) NULL,
    PersonnelID nvarchar(50) NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (CompanyID, WaveBillNo, Sequence)
);
