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
