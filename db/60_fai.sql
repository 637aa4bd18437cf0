-- Tables of the fixed-asset card check (api/FAI, logic 008 LgcsFAI) read by the plain SQL of its
-- labels: data sync of the base data and of the check plans to the handhelds.
-- Personnel: db/11_login.sql (Bas_Personnel).

-- 系统语言：LgcsFAI 的 SysLang 按 appSetting SysLang（LanCode）取第一列 Lan，多语言资料按 Lan 存放
CREATE TABLE Sys_LanInfo (
    Lan int NOT NULL PRIMARY KEY,
    LanCode nvarchar(20) NOT NULL,
    LanName nvarchar(50) NULL,
    AllowUsed bit NOT NULL DEFAULT 1,
    AllowDataLan bit NOT NULL DEFAULT 0
)
GO
INSERT INTO Sys_LanInfo (Lan, LanCode, LanName, AllowUsed, AllowDataLan) VALUES
    (0, 'CN', N'中文简体', 1, 1),
    (1, 'TW', N'中文繁體', 1, 0)
GO

-- 资产状态、资产类别、使用状态、部门（按语言各一行）
CREATE TABLE FIFA_Bas_AssetState (
    AssetStateID nvarchar(50) NOT NULL,
    Lan int NOT NULL DEFAULT 0,
    CompanyID nvarchar(50) NOT NULL,
    AssetStateCode nvarchar(50) NOT NULL,
    AssetStateName nvarchar(100) NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (AssetStateID, Lan)
);

CREATE TABLE FIFA_Bas_AssetType (
    AssetTypeID nvarchar(50) NOT NULL,
    Lan int NOT NULL DEFAULT 0,
    CompanyID nvarchar(50) NOT NULL,
    AssetTypeCode nvarchar(50) NOT NULL,
    AssetTypeName nvarchar(100) NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (AssetTypeID, Lan)
);

CREATE TABLE FIFA_Bas_UseState (
    UseStateID nvarchar(50) NOT NULL,
    Lan int NOT NULL DEFAULT 0,
    CompanyID nvarchar(50) NOT NULL,
    UseStateCode nvarchar(50) NOT NULL,
    UseStateName nvarchar(100) NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (UseStateID, Lan)
);

CREATE TABLE Bas_DepartMent (
    DepartMentID nvarchar(50) NOT NULL,
    Lan int NOT NULL DEFAULT 0,
    CompanyID nvarchar(50) NOT NULL,
    DepartMentCode nvarchar(50) NOT NULL,
    DepartMentName nvarchar(100) NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (DepartMentID, Lan)
);

-- 资产卡片（CardID 卡片编码 = 盘点明细的 AssetCardID）：AdscDpt 所属部门，UseDept 使用部门，KeepUser 保管人
CREATE TABLE FAI_NewCard_H (
    CardID nvarchar(50) NOT NULL,
    Lan int NOT NULL DEFAULT 0,
    CompanyID nvarchar(50) NOT NULL,
    CardCode nvarchar(50) NOT NULL,
    CardName nvarchar(200) NULL,
    AssetTypeID nvarchar(50) NULL,
    AdscDpt nvarchar(50) NULL,
    UseDept nvarchar(50) NULL,
    Model nvarchar(100) NULL,
    KeepUser nvarchar(50) NULL,
    LocationName nvarchar(200) NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (CardID, Lan)
);
GO

-- 资产卡片（每种语言一行），带所属部门和保管人的名称
CREATE VIEW vwFIFA_Card_Unique AS
SELECT a.CompanyID, a.Lan, a.CardID AS AssetCardID, a.CardCode AS AssetCardCode, a.CardName AS AssetCardName,
       a.AssetTypeID, a.AdscDpt, a.UseDept, a.Model, d.DepartMentName AS AdscDptName, p.PersonnelName AS KeepUserName,
       a.LocationName, a.ModifyDTM
FROM   FAI_NewCard_H a
       LEFT JOIN Bas_DepartMent d ON a.AdscDpt = d.DepartMentID AND a.Lan = d.Lan
       LEFT JOIN Bas_Personnel p ON a.CompanyID = p.CompanyID AND a.KeepUser = p.PersonnelID
GO

-- 卡片盘点方案：BillStatus 4 为已生效（可下载到手持机）
CREATE TABLE FIFA_CHK_CardCheckScheme_M (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    BillDate datetime NULL,
    ccsCode nvarchar(50) NOT NULL,
    ccsName nvarchar(100) NULL,
    BillStatus nvarchar(20) NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (CompanyID, BillNo)
);

-- 盘点方案的卡片
CREATE TABLE FIFA_CHK_CardCheckScheme_D (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    AssetCardID nvarchar(50) NOT NULL,
    PRIMARY KEY (CompanyID, BillNo, Sequence)
);

-- 卡片盘点单（spFAI_CreateCardCheckBill 由盘点方案 PlanBillNo 生成）：BillStatus 0 未送审；明细为方案的卡片
-- （State 0）及方案外盘到的卡片（State 1），BookQty 账面数量，CheckQty 盘点数量
CREATE TABLE FIFA_CHK_CardCheck_M (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    BillDate datetime NULL,
    PlanBillNo nvarchar(50) NOT NULL,
    BillStatus nvarchar(20) NULL,
    Operator nvarchar(50) NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (CompanyID, BillNo)
);

CREATE TABLE FIFA_CHK_CardCheck_D (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    AssetCardID nvarchar(50) NOT NULL,
    BookQty decimal(18,2) NULL,
    CheckQty decimal(18,2) NULL,
    AssetStateID nvarchar(50) NULL,
    AdscDpt nvarchar(50) NULL,
    UseDept nvarchar(50) NULL,
    State int NOT NULL DEFAULT 0,
    PRIMARY KEY (CompanyID, BillNo, Sequence)
);
