-- Generic paging of the base-data labels (api/WMS and api/QUAVABEX Base_*): spPub_Pagination2 and 3 page a
-- table or view by its row number; the vwPub_*4RowNum views give each row its RowNum.

-- 箱条码（api/WMS Base_PackageBarCodeInfo 先把它编号到 #Wms_Bas_Package 再分页）
CREATE TABLE Wms_Bas_Package (
    CompanyID nvarchar(50) NOT NULL,
    PackageID nvarchar(50) NOT NULL,
    PackageBarCode nvarchar(50) NOT NULL,
    BarCode nvarchar(50) NULL,
    RuleNum int NULL,
    Remark nvarchar(200) NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (CompanyID, PackageBarCode)
);
GO

CREATE VIEW vwPub_SizeInfo4RowNum AS
SELECT ROW_NUMBER() OVER (ORDER BY SizeCode, SizeID) AS RowNum, SizeID, SizeCode, SizeName, AllowUsed
FROM   SD_Mat_Size;
GO

CREATE VIEW vwPub_CardInfo4RowNum AS
SELECT ROW_NUMBER() OVER (ORDER BY CardCode, CardID) AS RowNum, CardID, CardCode, CardName, AllowUsed
FROM   SD_Mat_Card;
GO

CREATE VIEW vwPub_StockInfo4RowNum AS
SELECT ROW_NUMBER() OVER (ORDER BY CompanyID, StockCode) AS RowNum, CompanyID, StockID, StockCode, StockName, AllowUsed
FROM   Bas_Stock
WHERE  Lan = 0;
GO

CREATE VIEW vwPub_BillSign4RowNum AS
SELECT ROW_NUMBER() OVER (ORDER BY SignID) AS RowNum, SignID, CompanyID, BillNo, BillTypeID, ShopID, StockID, BoxCount,
       Operator, PersonnelID, SignTime, Remark
FROM   SD_Inv_BillSign;
GO

-- 单据（调拨单）及其尺码明细
CREATE VIEW vwPub_BillMaster4RowNum AS
SELECT ROW_NUMBER() OVER (ORDER BY CompanyID, BillNo) AS RowNum, CompanyID, BillNo, BillTypeID, ManualBillNo, BillDate,
       OutStockID, InStockID, OutBillStatus, InBillStatus, OutQty, SourceBillNo, ModifyDTM
FROM   SD_Inv_MoveMaster;
GO

CREATE VIEW vwPub_BillSize4RowNum AS
SELECT ROW_NUMBER() OVER (ORDER BY a.CompanyID, a.BillNo, a.Sequence, a.SizeID) AS RowNum, a.CompanyID, a.BillNo,
       b.BillTypeID, a.Sequence, a.MaterialID, a.SizeID, c.BarCode, b.InStockID AS StockID, a.OutQty AS Qty, b.ModifyDTM
FROM   SD_Inv_MoveSize a
       INNER JOIN SD_Inv_MoveMaster b ON a.CompanyID = b.CompanyID AND a.BillNo = b.BillNo
       LEFT JOIN SD_Mat_MaterialSize c ON a.MaterialID = c.MaterialID AND a.SizeID = c.SizeID;
GO

CREATE VIEW vwPub_BillCheckMster4RowNum AS
SELECT ROW_NUMBER() OVER (ORDER BY CompanyID, BillNo) AS RowNum, CompanyID, BillNo, ManualBillNo, StockID, BillDate,
       BillStatus, FirstAuditBillStatus, CallbackAuditBillStatus
FROM   SD_Inv_CheckMaster;
GO

-- 拣货任务的来源单据（Direction 1 出库）
CREATE VIEW vwPub_PickTaskSourceBill4RowNum AS
SELECT ROW_NUMBER() OVER (ORDER BY a.CompanyID, a.BillNo, a.SourceBillNo) AS RowNum, a.CompanyID, a.BillNo,
       a.SourceBillNo, a.SourceBillTypeID, a.Direction, b.StockID, b.BillDate
FROM   Wms_PickTaskContainBillList a
       INNER JOIN Wms_PickTaskMaster b ON a.CompanyID = b.CompanyID AND a.BillNo = b.BillNo;
GO

-- One page of @Tables (rows @PageIndex, 1-based, of @PageSize by @Sort, filtered by the WHERE text @Filter):
-- T0 the page (@Fields), T1 the count of all filtered rows. @PrimaryKey identifies a row (RowNum).
-- With @Tables1 (spPub_Pagination3), T2: the rows of @Tables1 (by CompanyID and BillNo) of the bills on the page.
CREATE PROCEDURE spPub_Pagination2
    @Tables nvarchar(200),
    @PrimaryKey nvarchar(100) = 'RowNum',
    @Sort nvarchar(200) = '',
    @PageIndex int = 1,
    @PageSize int = 20,
    @Fields nvarchar(1000) = '*',
    @Filter nvarchar(4000) = '',
    @Group nvarchar(200) = '',
    @Tables1 nvarchar(200) = ''
AS
    DECLARE @Where nvarchar(4000), @Sql nvarchar(4000), @Keys nvarchar(4000)
    SET @Where = ''
    IF ISNULL(@Filter, '') <> '' SET @Where = ' WHERE ' + @Filter
    IF ISNULL(@Group, '') <> '' SET @Where = @Where + ' GROUP BY ' + @Group
    IF ISNULL(@Sort, '') = '' SET @Sort = @PrimaryKey
    EXEC spPub_PaginationKeys @Tables, @PrimaryKey, @Sort, @PageIndex, @PageSize, @Where, @Keys OUTPUT
    SET @Sql = 'SELECT ' + @Fields + ' FROM ' + @Tables + ' WHERE ' + @PrimaryKey + ' IN (' + @Keys + ') ORDER BY ' + @Sort
    EXEC (@Sql)
    SET @Sql = 'SELECT COUNT(1) AS TotalCount FROM ' + @Tables + @Where
    EXEC (@Sql)
    IF ISNULL(@Tables1, '') = '' RETURN
    SET @Sql = 'SELECT b.* FROM ' + @Tables1 + ' b WHERE EXISTS (SELECT 1 FROM ' + @Tables + ' a WHERE a.' + @PrimaryKey
        + ' IN (' + @Keys + ') AND a.CompanyID = b.CompanyID AND a.BillNo = b.BillNo) ORDER BY b.' + @PrimaryKey
    EXEC (@Sql)
GO

-- spPub_Pagination2 with the rows of @Tables1 of the bills on the page as T2.
CREATE PROCEDURE spPub_Pagination3
    @Tables nvarchar(200),
    @Tables1 nvarchar(200),
    @PrimaryKey nvarchar(100) = 'RowNum',
    @Sort nvarchar(200) = '',
    @PageIndex int = 1,
    @PageSize int = 20,
    @Fields nvarchar(1000) = '*',
    @Filter nvarchar(4000) = '',
    @Group nvarchar(200) = ''
AS
    EXEC spPub_Pagination2 @Tables, @PrimaryKey, @Sort, @PageIndex, @PageSize, @Fields, @Filter, @Group, @Tables1
GO

-- The query of the @PrimaryKey values of the rows on page @PageIndex (a @PageSize below 1: all rows), for the caller to
-- put in its page query, so that keys and rows are read in one statement.
CREATE PROCEDURE spPub_PaginationKeys
    @Tables nvarchar(200),
    @PrimaryKey nvarchar(100),
    @Sort nvarchar(200),
    @PageIndex int,
    @PageSize int,
    @Where nvarchar(4000),
    @Keys nvarchar(4000) OUTPUT
AS
    DECLARE @First int, @Last int
    EXEC spPub_PageRange @PageIndex, @PageSize, @First OUTPUT, @Last OUTPUT
    SET @Keys = 'SELECT ' + @PrimaryKey + ' FROM (SELECT ROW_NUMBER() OVER (ORDER BY ' + @Sort
        + ') AS PageRowNo, ' + @PrimaryKey + ' FROM ' + @Tables + @Where + ') p WHERE PageRowNo > ' + CAST(@First AS varchar(10))
        + ' AND PageRowNo <= ' + CAST(@Last AS varchar(10))
GO

-- Rows @First + 1 to @Last are page @PageIndex (1-based; below 1: the first) of @PageSize rows; a @PageSize below 1: all rows.
CREATE PROCEDURE spPub_PageRange
    @PageIndex int,
    @PageSize int,
    @First int OUTPUT,
    @Last int OUTPUT
AS
    IF @PageIndex < 1 SET @PageIndex = 1
    SET @First = (@PageIndex - 1) * @PageSize
    SET @Last = @PageIndex * @PageSize
    IF @PageSize < 1
    BEGIN
        SET @First = 0
        SET @Last = 2147483647
    END
GO
