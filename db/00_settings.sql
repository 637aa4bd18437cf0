-- Settings tables the code reads (SQL Server dialect; the SQL Server stand-in in stubs/ loads the
-- files of db/ in name order into an empty database). Rows: what a fresh single-server install needs.

-- 系统配置：LgcBase.GetConfig 按系统类型读取（WOS = BrivoVio / api/WMS，OMS = ZalbeRen / api/OMS），
-- CompanyID 为空的行是全系统的配置；每个系统类型下一个 CKey 只能有一行
CREATE TABLE SDI_Config (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CompanyID nvarchar(50) NOT NULL DEFAULT (''),
    SysTpye nvarchar(20) NOT NULL,
    CKey nvarchar(50) NOT NULL,
    CValue nvarchar(500) NULL,
    Remark nvarchar(200) NULL,
    CONSTRAINT UQ_SDI_Config UNIQUE (SysTpye, CompanyID, CKey)
)
GO
INSERT INTO SDI_Config (CompanyID, SysTpye, CKey, CValue, Remark) VALUES
    ('', 'WOS', 'WMSCallType', 'ado', N'单服务器：直接访问数据库'),
    ('', 'OMS', 'AllowLogin', '1', N'1 允许登录'),
    ('', 'OMS', 'Message', '', N'不允许登录时的提示'),
    ('', 'OMS', 'PicPath', '', N'图片地址'),
    ('', 'OMS', 'OMSIndexImageRefreshNumber', '0', N'首页图片刷新次数'),
    ('', 'OMS', 'SysLang', 'CN', N'系统语言')
GO

-- 系统参数：按公司和参数代码读取 SysParaValue（公司的行随公司的资料建立）
CREATE TABLE Sys_ParameterDetail (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CompanyID nvarchar(50) NOT NULL,
    SysParaCode nvarchar(20) NOT NULL,
    SysParaValue nvarchar(500) NULL,
    SysParaName nvarchar(100) NULL,
    RightTypeCode nvarchar(20) NULL,
    CONSTRAINT UQ_Sys_ParameterDetail UNIQUE (CompanyID, SysParaCode)
)
GO

-- 状态说明：StateFixFlag 为状态组，StateType 为状态值（BrivoVio 在 StateId 中读它），{语言}StateName 为显示名称，
-- AllowUsed 0 的状态不再列出
CREATE TABLE Sys_State (
    StateId AS (StateType),
    StateFixFlag nvarchar(50) NOT NULL,
    StateType nvarchar(20) NOT NULL,
    CNStateName nvarchar(100) NULL,
    ENStateName nvarchar(100) NULL,
    AllowUsed bit NOT NULL DEFAULT 1,
    CONSTRAINT UQ_Sys_State UNIQUE (StateFixFlag, StateType)
)
GO
