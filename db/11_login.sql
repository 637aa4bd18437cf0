-- Tables and columns read by the logins of the services (LgcUser of BrivoVio, FenbeRel, LgcsFAI, ZalbeRen)

CREATE TABLE Bas_Company (
    CompanyID nvarchar(50) NOT NULL,
    Lan int NOT NULL DEFAULT 0,
    CompanyCode nvarchar(50) NOT NULL,
    CompanyName nvarchar(200) NOT NULL,
    ShortName nvarchar(100) NULL,
    ForeignName nvarchar(200) NULL,
    FullName nvarchar(200) NULL,
    ParentID nvarchar(50) NULL,
    FullParentID nvarchar(500) NULL,
    AllowUsed bit NOT NULL DEFAULT 1,
    IsAccount bit NOT NULL DEFAULT 1,
    PRIMARY KEY (CompanyID, Lan)
);

CREATE TABLE Sys_User (
    UserID nvarchar(50) NOT NULL PRIMARY KEY,
    CompanyID nvarchar(50) NOT NULL,
    UserCode nvarchar(50) NOT NULL,
    UserName nvarchar(100) NOT NULL,
    UserPassword nvarchar(100) NOT NULL,
    ADAccount nvarchar(100) NULL,
    PersonnelID nvarchar(50) NULL,
    AllowUsed bit NOT NULL DEFAULT 1
);
CREATE INDEX IX_Sys_User_UserCode ON Sys_User (UserCode);

CREATE TABLE Sys_User_Role (
    CompanyID nvarchar(50) NOT NULL,
    UserID nvarchar(50) NOT NULL,
    RoleID nvarchar(50) NOT NULL,
    PRIMARY KEY (CompanyID, UserID, RoleID)
);

-- Personnel; the FAI handhelds sync them per language (Lan) and by ModifyDTM
CREATE TABLE Bas_Personnel (
    CompanyID nvarchar(50) NOT NULL,
    PersonnelID nvarchar(50) NOT NULL,
    Lan int NOT NULL DEFAULT 0,
    PersonnelCode nvarchar(50) NULL,
    PersonnelName nvarchar(100) NOT NULL,
    ShopID nvarchar(500) NULL,
    StockID nvarchar(50) NULL,
    ModifyDTM datetime NULL,
    -- the personnel file of the shop app's cashier lists (007 LgcPosGetData): Is* flags say what the person does
    PersonnelTypeID nvarchar(50) NULL,
    DepartMentID nvarchar(50) NULL,
    PersonnelDuty nvarchar(50) NULL,
    JobName nvarchar(50) NULL,
    Sex nvarchar(10) NULL,
    BirthDate datetime NULL,
    Telphone nvarchar(50) NULL,
    Mobilephone nvarchar(50) NULL,
    Email nvarchar(100) NULL,
    CardNo nvarchar(50) NULL,
    ADAccount nvarchar(100) NULL,
    AllShopName nvarchar(500) NULL,
    SportCityID nvarchar(50) NULL,
    IsEmployee bit NOT NULL DEFAULT 0,
    IsRecipients bit NOT NULL DEFAULT 0,
    IsBuyer bit NOT NULL DEFAULT 0,
    IsPicker bit NOT NULL DEFAULT 0,
    IsStocker bit NOT NULL DEFAULT 0,
    IsSurveyor bit NOT NULL DEFAULT 0,
    IsAssistant bit NOT NULL DEFAULT 0,
    IsSDCashier bit NOT NULL DEFAULT 0,
    IsEMCashier bit NOT NULL DEFAULT 0,
    IsEMPerson bit NOT NULL DEFAULT 0,
    IsPMOperator bit NOT NULL DEFAULT 0,
    IsCustSrvPerson bit NOT NULL DEFAULT 0,
    POSLimitNums int NULL,
    POSLimitTimeRange nvarchar(50) NULL,
    POSLimitType nvarchar(10) NULL,
    CheckState nvarchar(10) NULL,
    Checker nvarchar(50) NULL,
    CheckDate datetime NULL,
    LockState nvarchar(10) NULL,
    SyncState nvarchar(10) NULL,
    Remark nvarchar(200) NULL,
    AllowUsed bit NOT NULL DEFAULT 1,
    PRIMARY KEY (CompanyID, PersonnelID)
);

CREATE TABLE Bas_Shop (
    ShopID nvarchar(50) NOT NULL PRIMARY KEY,
    CompanyID nvarchar(50) NOT NULL,
    ShopCode nvarchar(50) NOT NULL,
    ShopName nvarchar(100) NOT NULL,
    StockID nvarchar(50) NULL,
    Lan int NOT NULL DEFAULT 0,
    AllowUsed bit NOT NULL DEFAULT 1
);

CREATE TABLE Bas_Stock (
    StockID nvarchar(50) NOT NULL,
    Lan int NOT NULL DEFAULT 0,
    CompanyID nvarchar(50) NOT NULL,
    StockCode nvarchar(50) NOT NULL,
    StockName nvarchar(100) NOT NULL,
    AllowUsed bit NOT NULL DEFAULT 1,
    -- the shop app (007): IsObject 1 a stock goods ship from, AreaID the region it lies in
    IsObject bit NOT NULL DEFAULT 1,
    AreaID nvarchar(50) NULL,
    PRIMARY KEY (StockID, Lan)
);

-- Batches of an ordering meeting (OMS login takes the first one not yet ended)
CREATE TABLE SD_Web_OrderingMeetingDetail (
    CompanyID nvarchar(50) NOT NULL,
    ExhibitionID nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    BatchNo nvarchar(50) NOT NULL,
    FirstStartTime datetime NULL,
    SecondEndTime datetime NULL,
    PRIMARY KEY (CompanyID, ExhibitionID, Sequence)
);
