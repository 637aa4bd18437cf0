-- Tables of the generic bill logic (006 LgcPUB Lgc_Bill_Base, SQL from 010 SQLAF)

-- Audit flow of the bills: one row per audit step; BillKey1..5 hold the values of the bill's
-- BillKeyList fields in order, AuditResult 1..7 (7 = sent for audit)
CREATE TABLE Sys_AF_AuditFlow (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CompanyID nvarchar(50) NOT NULL,
    BillKey1 nvarchar(50) NULL,
    BillKey2 nvarchar(50) NULL,
    BillKey3 nvarchar(50) NULL,
    BillKey4 nvarchar(50) NULL,
    BillKey5 nvarchar(50) NULL,
    ModuleCode nvarchar(50) NOT NULL,
    LevelID nvarchar(20) NULL,
    Sequence int NULL,
    AuditResult nvarchar(10) NULL,
    AuditTime datetime NULL,
    AuditPostil nvarchar(500) NULL,
    AuditUserID nvarchar(50) NULL,
    AuditUserName nvarchar(100) NULL,
    AuditType nvarchar(10) NULL,
    TurnAuditFlag nvarchar(10) NULL,
    SendUserID nvarchar(50) NULL,
    SendUserName nvarchar(100) NULL,
    ModifyDTM datetime NULL
);

-- Columns of the grids as a company / user set them (LgcBase.GetCustomSetGrid, SQLGlobal.GetSaveFieldSql);
-- UserID @Defualt holds the default of the company
CREATE TABLE Sys_CustomSetGridField (
    ModuleCode nvarchar(100) NOT NULL,
    CompanyID nvarchar(50) NOT NULL,
    UserID nvarchar(50) NOT NULL,
    FieldName nvarchar(100) NOT NULL,
    CNFieldTitle nvarchar(100) NULL,
    TWFieldTitle nvarchar(100) NULL,
    ENFieldTitle nvarchar(100) NULL,
    JPFieldTitle nvarchar(100) NULL,
    KRFieldTitle nvarchar(100) NULL,
    ShowFlag char(1) NULL,
    ShowSequence int NULL,
    PrintFlag char(1) NULL,
    ExcelFlag char(1) NULL,
    SelectShow char(1) NULL,
    SelectSequence int NULL,
    SelectWidth int NULL,
    ControlWidth int NULL,
    OperatorID nvarchar(50) NULL,
    DisplayFormat nvarchar(100) NULL,
    FooterType nvarchar(20) NULL,
    ModifyDTM datetime NULL,
    AllowNullOrEmpty bit NULL,
    FieldSource nvarchar(200) NULL,
    DefaultValue nvarchar(200) NULL,
    OtherKeyFlag char(1) NULL,
    OtherKeyField nvarchar(100) NULL,
    OtherTableName nvarchar(100) NULL,
    OtherTableAlias nvarchar(50) NULL,
    ControlType nvarchar(50) NULL,
    FieldType nvarchar(50) NULL,
    MaxLength int NULL,
    ReadFlag char(1) NULL,
    PRIMARY KEY (ModuleCode, CompanyID, UserID, FieldName)
);

-- Parameters of the print templates of a module (LgcBase.GetPrintParam): SqlInfo is the query or the
-- procedure (SqlType) that gives the data, its keys in KeySequence order
CREATE TABLE Bas_CustomPrintTemplateParam (
    ModuleCode nvarchar(100) NOT NULL PRIMARY KEY,
    SqlType nvarchar(20) NULL,
    SqlInfo nvarchar(max) NULL,
    KeyValueFrom nvarchar(50) NULL,
    ModifyDTM datetime NULL
);

CREATE TABLE Bas_CustomPrintTemplateParamKey (
    ModuleCode nvarchar(100) NOT NULL,
    KeyField nvarchar(100) NOT NULL,
    KeyDataType nvarchar(20) NULL,
    KeySequence int NULL,
    PRIMARY KEY (ModuleCode, KeyField)
);
