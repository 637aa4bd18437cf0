-- Common stored procedures of the logic libraries (006 LgcPUB, 001 BrivoVio, 007 FenbeRel, 008 LgcsFAI):
-- key checks, bill numbers and counters, parameters, module rights, operation logs, financial months,
-- and the tables they keep.

-- Serial numbers of the bill numbers of LgcCommon.GetMaxBillNo: one counter per table, prefix, date and user
CREATE TABLE Sys_BillNoNum (
    TableName nvarchar(50) NOT NULL,
    Prefix nvarchar(5) NOT NULL,
    UserCode nvarchar(20) NOT NULL,
    DateStr nvarchar(6) NOT NULL,
    Num int NOT NULL,
    PRIMARY KEY (TableName, Prefix, UserCode, DateStr)
);

-- Next IDs per company and object (SP_GETNEXTID)
CREATE TABLE Sys_NextID (
    CompanyID nvarchar(20) NOT NULL,
    ObjID nvarchar(40) NOT NULL,
    ID int NOT NULL,
    PRIMARY KEY (CompanyID, ObjID)
);

-- Operation log of the users (OperateLogHelper.WriteLog); exceptions go to Sys_ExLogInfo
CREATE TABLE Sys_OperateLog (
    LogID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CompanyID nvarchar(50) NULL,
    UserID nvarchar(50) NULL,
    LogComputerUserName nvarchar(80) NULL,
    UserName nvarchar(100) NULL,
    OperateState nvarchar(100) NULL,
    ModuleCode nvarchar(50) NULL,
    LogKeyContent nvarchar(max) NULL,
    LogContent nvarchar(max) NULL,
    LogXMLContent nvarchar(max) NULL,
    IPAddress nvarchar(50) NULL,
    HostName nvarchar(200) NULL,
    LogTime datetime NULL
);

-- Rights of the roles (Sys_User_Role) on the modules: FuncItemID Browse, Insert, Edit, Delete...
CREATE TABLE Sys_Role_Right (
    CompanyID nvarchar(50) NOT NULL,
    RoleID nvarchar(50) NOT NULL,
    ModuleCode nvarchar(50) NOT NULL,
    FuncItemID nvarchar(20) NOT NULL,
    PRIMARY KEY (CompanyID, RoleID, ModuleCode, FuncItemID)
);

-- Financial months of a company (YearMonth yyyyMM) and the last month carried forward per business subsystem
CREATE TABLE Sys_FinancialMonth (
    CompanyID nvarchar(50) NOT NULL,
    YearMonth nvarchar(6) NOT NULL,
    BeginDate datetime NOT NULL,
    EndDate datetime NOT NULL,
    PRIMARY KEY (CompanyID, YearMonth)
);

CREATE TABLE Sys_SubSystemCarry (
    CompanyID nvarchar(50) NOT NULL,
    SubSystemID nvarchar(20) NOT NULL,
    LastCarryMonth nvarchar(6) NOT NULL,
    PRIMARY KEY (CompanyID, SubSystemID)
);

-- Logistics bills of the transfers (001 CreateSpringlogistics): FollowState 5 signed; the transfer bill
-- SD_Inv_MoveMaster (db/50_quavabex.sql) keeps its logistics data
CREATE TABLE SD_Inv_FollowMoveReqMaster (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    ReqBillNo nvarchar(50) NULL,
    BoxNum int NULL,
    FollowState int NULL,
    DakID nvarchar(50) NULL,
    ExpressCompanyID nvarchar(50) NULL,
    Operator nvarchar(50) NULL,
    ModifyPersonID nvarchar(50) NULL,
    BillDate datetime NULL,
    ModifyDate datetime NULL,
    SourceData int NULL,
    Remark nvarchar(500) NULL,
    BillStatus int NULL,
    FollowBillNo nvarchar(50) NULL,
    ISLock bit NULL,
    PRIMARY KEY (CompanyID, BillNo)
);
-- Products of a year and season (spBas_GetMaterial)
ALTER TABLE SD_Mat_Material ADD YearNo smallint NULL;
ALTER TABLE SD_Mat_Material ADD SeasonID nvarchar(50) NULL;
GO

-- Key check of Lgc_Basic_SubBase.CheckData type 0: RETURN 1 when @FiledValues is in none of the
-- tables of @SourceTable (separated by , or ;) under column @SourceColumn, 0 when it is taken
CREATE PROCEDURE spSys_ExistSingleKeyValue
    @SourceTable nvarchar(1000),
    @SourceColumn nvarchar(100),
    @FiledValues nvarchar(4000)
AS
    DECLARE @List nvarchar(1000), @Table nvarchar(200), @Pos int, @sql nvarchar(2000)
    CREATE TABLE #KeyHit (Hit int)
    SET @List = REPLACE(ISNULL(@SourceTable, ''), ';', ',') + ','
    WHILE LEN(@List) > 0
    BEGIN
        SET @Pos = CHARINDEX(',', @List)
        SET @Table = LTRIM(RTRIM(LEFT(@List, @Pos - 1)))
        SET @List = SUBSTRING(@List, @Pos + 1, 1000)
        IF @Table <> ''
        BEGIN
            SET @sql = N'INSERT INTO #KeyHit (Hit) SELECT 1 FROM ' + @Table + N' WHERE ' + @SourceColumn + N' = @Value'
            EXEC sp_executesql @sql, N'@Value nvarchar(4000)', @Value = @FiledValues
        END
    END
    IF EXISTS (SELECT 1 FROM #KeyHit)
        RETURN 0
    RETURN 1
GO

-- Foreign key check of CheckData type 1: RETURN 1 when @TableName has a row whose @ForeignFieldName
-- is @ForeignFiledValue (of company @CompanyID when @Flag is 1; @FixWhere is an extra condition)
CREATE PROCEDURE spSys_ExistForeignKeyValue
    @TableName nvarchar(50),
    @KeyFieldName nvarchar(50),
    @KeyFiledValue nvarchar(50),
    @ForeignFieldName nvarchar(50),
    @ForeignFiledValue nvarchar(50),
    @CompanyID nvarchar(50),
    @OperationType nvarchar(1),
    @FixWhere nvarchar(500) = '',
    @Flag int = 0
AS
    DECLARE @sql nvarchar(2000)
    CREATE TABLE #ForeignHit (Hit int)
    SET @sql = N'INSERT INTO #ForeignHit (Hit) SELECT 1 FROM ' + @TableName + N' WHERE ' + @ForeignFieldName + N' = @Value'
    IF @Flag = 1
        SET @sql = @sql + N' AND CompanyID = @CompanyID'
    IF ISNULL(@FixWhere, '') <> ''
        SET @sql = @sql + N' AND (' + @FixWhere + N')'
    EXEC sp_executesql @sql, N'@Value nvarchar(50), @CompanyID nvarchar(50)', @Value = @ForeignFiledValue, @CompanyID = @CompanyID
    IF EXISTS (SELECT 1 FROM #ForeignHit)
        RETURN 1
    RETURN 0
GO

-- Next serial number of prefix + date + user in a table (LgcCommon.GetMaxBillNo); the caller formats the number
CREATE PROCEDURE spSys_GetBillNoNum
    @TableName varchar(50),
    @Prefix varchar(5),
    @UserCode nvarchar(20),
    @DateStr varchar(6),
    @NUM smallint OUTPUT
AS
    SET @NUM = NULL
    SELECT @NUM = Num + 1 FROM Sys_BillNoNum
    WHERE TableName = @TableName AND Prefix = @Prefix AND UserCode = @UserCode AND DateStr = @DateStr
    IF @NUM IS NULL
    BEGIN
        SET @NUM = 1
        INSERT INTO Sys_BillNoNum (TableName, Prefix, UserCode, DateStr, Num) VALUES (@TableName, @Prefix, @UserCode, @DateStr, 1)
    END
    ELSE
        UPDATE Sys_BillNoNum SET Num = @NUM
        WHERE TableName = @TableName AND Prefix = @Prefix AND UserCode = @UserCode AND DateStr = @DateStr
GO

-- Next ID of an object of a company; kept when @ISUPDATE is 1 (the value @ID brings in is not used)
CREATE PROCEDURE SP_GETNEXTID
    @COMCODE nvarchar(20),
    @OBJID nvarchar(40),
    @ISUPDATE bit = 1,
    @ID int = 0 OUTPUT
AS
    SET @ID = 1
    SELECT @ID = ID + 1 FROM Sys_NextID WHERE CompanyID = @COMCODE AND ObjID = @OBJID
    IF @ISUPDATE = 1
    BEGIN
        UPDATE Sys_NextID SET ID = @ID WHERE CompanyID = @COMCODE AND ObjID = @OBJID
        IF @@ROWCOUNT = 0
            INSERT INTO Sys_NextID (CompanyID, ObjID, ID) VALUES (@COMCODE, @OBJID, @ID)
    END
GO

-- A parameter of the company (Sys_ParameterDetail): its value and name; '' when it is not set
CREATE PROCEDURE spSys_GetParameter
    @CompanyID nvarchar(50),
    @SysParaCode nvarchar(20),
    @SysParaValue nvarchar(4000) = '' OUTPUT,
    @ShowValue nvarchar(4000) = '' OUTPUT
AS
    SET @SysParaValue = ''
    SET @ShowValue = ''
    SELECT @SysParaValue = ISNULL(SysParaValue, ''), @ShowValue = ISNULL(SysParaName, '')
    FROM Sys_ParameterDetail WHERE CompanyID = @CompanyID AND SysParaCode = @SysParaCode
GO

-- Products in use of a year and season (all seasons when @SeasonName is empty)
CREATE PROCEDURE spBas_GetMaterial
    @CompanyID nvarchar(50),
    @YearNo smallint,
    @SeasonName nvarchar(100) = '',
    @Lang nvarchar(10) = 'CN',
    @UserID nvarchar(50) = ''
AS
    SELECT m.MaterialID, m.MaterialCode, m.MaterialName, m.YearNo, s.SeasonCode, s.SeasonName
    FROM SD_Mat_Material m
         INNER JOIN SD_Mat_Season s ON s.SeasonID = m.SeasonID
    WHERE m.YearNo = @YearNo AND m.AllowUsed = 1 AND (ISNULL(@SeasonName, '') = '' OR s.SeasonName = @SeasonName)
    ORDER BY m.MaterialCode
GO

-- Financial months of the subsystems @SubSystemIDs (separated by |): those after each one's last
-- carry-forward, or all of them for a query (@OpType 2)
CREATE PROCEDURE spPub_GetMonthOfLastCarry
    @CompanyID nvarchar(50),
    @SubSystemIDs nvarchar(500),
    @RightTypeCodes nvarchar(500) = '',
    @OpType int = 1
AS
    SELECT c.SubSystemID, m.YearMonth, m.BeginDate, m.EndDate, c.LastCarryMonth
    FROM Sys_FinancialMonth m
         INNER JOIN Sys_SubSystemCarry c ON c.CompanyID = m.CompanyID
    WHERE m.CompanyID = @CompanyID
      AND CHARINDEX('|' + c.SubSystemID + '|', '|' + @SubSystemIDs + '|') > 0
      AND (@OpType = 2 OR m.YearMonth > c.LastCarryMonth)
    ORDER BY c.SubSystemID, m.YearMonth
GO

-- Reverse audit of a bill in the workflow (Lgc_Bill_Base.BackAuditBill, in its transaction): the bills
-- of this database keep no ledger, so a bill may always be reverse-audited ('1')
CREATE PROCEDURE spSD_AuditBill_WF
    @CompanyID varchar(20),
    @BillNo nvarchar(50),
    @BillTypeID nvarchar(50),
    @OperateType int = 1
AS
    SELECT '1' AS RetVal, '' AS RetMsg
GO

-- Check before a reverse audit: a bill that a transfer bill was made from, or that a warehouse task holds,
-- may not be reverse-audited ('0' and the message); else '1'
CREATE PROCEDURE spSD_BackAuditCheckBill
    @RetVal int = 0,
    @CompanyID nvarchar(50),
    @BillNo nvarchar(50),
    @BillTypeID nvarchar(50),
    @Lang nvarchar(10) = 'CN'
AS
    IF EXISTS (SELECT 1 FROM SD_Inv_MoveMaster WHERE CompanyID = @CompanyID AND SourceBillNo = @BillNo)
       OR EXISTS (SELECT 1 FROM Wms_PickTaskContainBillList WHERE CompanyID = @CompanyID AND SourceBillNo = @BillNo AND SourceBillTypeID = @BillTypeID)
        SELECT '0' AS RetVal, N'单据已生成下游单据或已下发仓库，不能反审核！' AS RetMsg
    ELSE
        SELECT '1' AS RetVal
GO

-- One row of the operation log
CREATE PROCEDURE spSys_WriteOperateLog
    @CompanyID varchar(10),
    @UserID varchar(20),
    @LogComputerUserName nvarchar(80),
    @UserName nvarchar(40),
    @OperateState varchar(100),
    @ModuleCode varchar(40),
    @LogKeyContent nvarchar(max),
    @LogContent nvarchar(max),
    @LogXMLContent nvarchar(max),
    @IPAddress varchar(20),
    @HostName nvarchar(200)
AS
    INSERT INTO Sys_OperateLog (CompanyID, UserID, LogComputerUserName, UserName, OperateState, ModuleCode,
        LogKeyContent, LogContent, LogXMLContent, IPAddress, HostName, LogTime)
    VALUES (@CompanyID, @UserID, @LogComputerUserName, @UserName, @OperateState, @ModuleCode,
        @LogKeyContent, @LogContent, @LogXMLContent, @IPAddress, @HostName, GETDATE())
GO

-- Next bill number of a table: @Head + yyMMdd + @Operator + '-' + serial of @len digits, the serial
-- following the greatest number of that form in column @FieldName
CREATE PROCEDURE spSys_GetBillNo
    @TableName nvarchar(100),
    @FieldName nvarchar(50),
    @Head nvarchar(20),
    @Operator nvarchar(50),
    @len int = 4,
    @BillNo nvarchar(64) = '' OUTPUT
AS
    DECLARE @Prefix nvarchar(64), @Max nvarchar(64), @sql nvarchar(1000)
    SET @Prefix = ISNULL(@Head, '') + CONVERT(varchar(6), GETDATE(), 12) + ISNULL(@Operator, '') + '-'
    CREATE TABLE #MaxBillNo (BillNo nvarchar(64))
    SET @sql = N'INSERT INTO #MaxBillNo (BillNo) SELECT MAX(' + @FieldName + N') FROM ' + @TableName + N' WHERE ' + @FieldName + N' LIKE @Prefix + ''%'''
    EXEC sp_executesql @sql, N'@Prefix nvarchar(64)', @Prefix = @Prefix
    SELECT @Max = BillNo FROM #MaxBillNo
    SET @BillNo = @Prefix + RIGHT(REPLICATE('0', @len) + CAST(ISNULL(CAST(RIGHT(@Max, @len) AS int), 0) + 1 AS varchar(20)), @len)
GO

-- Next bill number of a company in a table: @BillNoPrefix + yyMMdd + @UserCode + '-' + 4-digit serial
CREATE PROCEDURE spSys_GetMaxBillNo
    @CompanyID nvarchar(50),
    @TableName nvarchar(100),
    @BillNoFeildName nvarchar(50),
    @BillNoPrefix nvarchar(50),
    @UserCode nvarchar(50),
    @NewBillNo nvarchar(50) = '' OUTPUT
AS
    DECLARE @Prefix nvarchar(50), @Max nvarchar(50), @sql nvarchar(1000)
    SET @Prefix = ISNULL(@BillNoPrefix, '') + CONVERT(varchar(6), GETDATE(), 12) + ISNULL(@UserCode, '') + '-'
    CREATE TABLE #MaxBillNo (BillNo nvarchar(50))
    SET @sql = N'INSERT INTO #MaxBillNo (BillNo) SELECT MAX(' + @BillNoFeildName + N') FROM ' + @TableName
        + N' WHERE CompanyID = @CompanyID AND ' + @BillNoFeildName + N' LIKE @Prefix + ''%'''
    EXEC sp_executesql @sql, N'@CompanyID nvarchar(50), @Prefix nvarchar(50)', @CompanyID = @CompanyID, @Prefix = @Prefix
    SELECT @Max = BillNo FROM #MaxBillNo
    SET @NewBillNo = @Prefix + RIGHT('0000' + CAST(ISNULL(CAST(RIGHT(@Max, 4) AS int), 0) + 1 AS varchar(20)), 4)
GO

-- Rights (ModuleCode, FuncItemID) of the user's roles on the modules of @ModuleCode: one code, or a
-- list separated by commas, quoted ('a','b') or not
CREATE PROCEDURE spWMS_GetModuleRight
    @CompanyID nvarchar(50),
    @UserID nvarchar(50),
    @ModuleCode nvarchar(4000)
AS
    DECLARE @List nvarchar(4000)
    SET @List = ',' + REPLACE(REPLACE(ISNULL(@ModuleCode, ''), '''', ''), ' ', '') + ','
    SELECT DISTINCT r.ModuleCode, r.FuncItemID
    FROM Sys_User_Role u
         INNER JOIN Sys_Role_Right r ON r.CompanyID = u.CompanyID AND r.RoleID = u.RoleID
    WHERE u.CompanyID = @CompanyID AND u.UserID = @UserID
      AND CHARINDEX(',' + r.ModuleCode + ',', @List) > 0
    ORDER BY r.ModuleCode, r.FuncItemID
GO
