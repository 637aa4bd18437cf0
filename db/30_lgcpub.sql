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
