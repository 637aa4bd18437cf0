-- Outbound handover (BrivoVio Lgc_WMS_OutTran; read by the checks of WMS_ScanParam and Lgc_WMS_Weight)

-- One row per wave and source bill; TaskStatus '0' while boxes are handed over, '1' once confirmed out
CREATE TABLE Wms_MaterialOutTranMaster (
    CompanyID nvarchar(50) NOT NULL,
    LogID nvarchar(50) NOT NULL,
    StockID nvarchar(50) NULL,
    WaveBillNo nvarchar(50) NOT NULL,
    SourceBillNo nvarchar(50) NULL,
    SourceBillTypeID nvarchar(50) NULL,
    PersonnelID nvarchar(50) NULL,
    Operator nvarchar(50) NULL,
    TaskStatus nvarchar(10) NOT NULL DEFAULT '0',
    ModifyDTM datetime NULL,
    PRIMARY KEY (CompanyID, LogID)
);

-- The boxes handed over
CREATE TABLE Wms_MaterialOutTranDetail (
    CompanyID nvarchar(50) NOT NULL,
    LogID nvarchar(50) NOT NULL,
    BoxID nvarchar(50) NOT NULL,
    BoxCode nvarchar(50) NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (CompanyID, LogID, BoxID)
);

-- Shipping bills (the out bills an outbound wave is made from; WmsStatus is their state in the warehouse) and their sizes
CREATE TABLE SD_Sal_ShipMaster (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    BillTypeID nvarchar(50) NOT NULL DEFAULT 'Sal_Ship',
    StockID nvarchar(50) NULL,
    VendCustID nvarchar(50) NULL,
    BillDate datetime NULL,
    BillStatus nvarchar(10) NULL,
    WmsStatus int NOT NULL DEFAULT 0,
    PRIMARY KEY (CompanyID, BillNo)
);

CREATE TABLE SD_Sal_ShipSize (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    MaterialID nvarchar(50) NOT NULL,
    SizeID nvarchar(50) NOT NULL,
    Qty decimal(18,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (CompanyID, BillNo, Sequence, MaterialID, SizeID)
);
