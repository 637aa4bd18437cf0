-- Stored procedures of the ordering meeting (009 ZalbeRen, api/OMS) and the generic paging its style
-- list runs (spPub_Pagination); tables and views in 70_oms.sql. Filter fragments the callers send
-- (@AndSql, @SqlAnd, @MaterialCon, @Filter) are SQL text that starts with AND and names the columns of
-- the rows listed.

-- Paging of any table or view (LgcStyle.GetStyleList, GetStyleListPagination): the rows of @Tables that
-- match @Filter (a WHERE condition, empty: all), page @PageIndex of @PageSize rows in @Sort order;
-- @TotalCount: how many rows match
CREATE PROCEDURE spPub_Pagination
    @Tables nvarchar(1000),
    @PrimaryKey nvarchar(100),
    @Sort nvarchar(200),
    @PageIndex int = 1,
    @PageSize int = 20,
    @Fields nvarchar(1000) = '*',
    @Filter nvarchar(4000) = '',
    @Group nvarchar(1000) = '',
    @TotalCount int = 0 OUTPUT
AS
DECLARE @Where nvarchar(4000), @GroupBy nvarchar(1000), @sql nvarchar(4000)
SET @Where = ''
IF ISNULL(@Filter, '') <> '' SET @Where = ' WHERE ' + @Filter
SET @GroupBy = ''
IF ISNULL(@Group, '') <> '' SET @GroupBy = ' GROUP BY ' + @Group
CREATE TABLE #PaginationCount (n int)
SET @sql = 'INSERT INTO #PaginationCount SELECT COUNT(*) FROM (SELECT ' + @Fields + ' FROM ' + @Tables + @Where + @GroupBy + ') c'
EXEC (@sql)
SELECT @TotalCount = n FROM #PaginationCount
DROP TABLE #PaginationCount
SET @sql = 'SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY ' + @Sort + ', ' + @PrimaryKey + ') AS PaginationRowNo, p.* FROM (SELECT '
    + @Fields + ' FROM ' + @Tables + @Where + @GroupBy + ') p) r WHERE PaginationRowNo > ' + CAST((@PageIndex - 1) * @PageSize AS nvarchar(20))
    + ' AND PaginationRowNo <= ' + CAST(@PageIndex * @PageSize AS nvarchar(20)) + ' ORDER BY PaginationRowNo'
EXEC (@sql)
GO

-- Login to a meeting's batch (LgcUser.UserLogin): 1 the meeting, 2 the batch, 3 the status (-2 no such
-- user, -1 wrong password, -3 not a user of this meeting in this batch, 1 logged in) with the user and
-- how he orders (UserType = SourceType, VendCustID, OperationAreaID)
CREATE PROCEDURE spOMS_Bas_UserLogin
    @CompanyID nvarchar(50),
    @ExhibitionID nvarchar(50),
    @BatchID nvarchar(50),
    @UserCode nvarchar(50),
    @PassWord nvarchar(50)
AS
DECLARE @UserID nvarchar(50), @UserPassword nvarchar(100), @Status int
SELECT @UserID = UserID, @UserPassword = UserPassword
FROM   Sys_User
WHERE  CompanyID = @CompanyID AND UserCode = @UserCode AND AllowUsed = 1
IF @UserID IS NULL
    SET @Status = -2
ELSE IF @UserPassword <> ISNULL(@PassWord, '')
    SET @Status = -1
ELSE IF NOT EXISTS (SELECT 1 FROM SD_Web_OrderingMeetingUser
                    WHERE CompanyID = @CompanyID AND ExhibitionID = @ExhibitionID AND UserID = @UserID
                    AND (BatchID = @BatchID OR BatchID = ''))
    SET @Status = -3
ELSE
    SET @Status = 1

SELECT ExhibitionID, ExhibitionCode, ExhibitionName
FROM   SD_Web_OrderingMeeting
WHERE  CompanyID = @CompanyID AND ExhibitionID = @ExhibitionID
SELECT Sequence AS BatchID, BatchNo, FirstStartTime, SecondEndTime
FROM   SD_Web_OrderingMeetingDetail
WHERE  CompanyID = @CompanyID AND ExhibitionID = @ExhibitionID AND Sequence = @BatchID
IF @Status = 1
    SELECT TOP 1 @Status AS Status, u.UserID, u.UserCode, u.UserName, m.SourceType AS UserType, m.VendCustID, m.OperationAreaID
    FROM   Sys_User u
           INNER JOIN SD_Web_OrderingMeetingUser m ON m.CompanyID = u.CompanyID AND m.UserID = u.UserID
    WHERE  u.UserID = @UserID AND m.ExhibitionID = @ExhibitionID AND (m.BatchID = @BatchID OR m.BatchID = '')
    ORDER BY m.BatchID DESC
ELSE
    SELECT @Status AS Status, '' AS UserID, '' AS UserCode, '' AS UserName, '' AS UserType, '' AS VendCustID, '' AS OperationAreaID
GO

-- The user's favourites at the meeting with their style data (LgcBill.GetCollectionList)
CREATE PROCEDURE spOMS_Bas_GetCollectionList
    @CompanyID nvarchar(50),
    @ExhibitionID nvarchar(50),
    @BatchID nvarchar(50) = '',
    @UserID nvarchar(50),
    @UserType nvarchar(50),
    @AndSql nvarchar(4000) = ''
AS
DECLARE @sql nvarchar(4000)
SET @sql = 'SELECT * FROM (SELECT c.ID AS CollectID, s.StyleID, s.IsStyle, s.StyleCode, s.ShortCode, s.CardID, s.KindID,
    s.SeriesID, s.SeasonID, s.ItemID, s.RetailPrice, s.BalaPrice, c.ModifyDTM
FROM SD_Web_MyCollection c
     INNER JOIN vwOMS_Bas_Style s ON s.CompanyID = c.CompanyID AND s.ExhibitionID = c.ExhibitionID
       AND ((s.IsStyle = ''1'' AND s.StyleID = c.StyleID) OR (s.IsStyle = ''0'' AND s.StyleID = c.MaterialID))
WHERE c.CompanyID = @CompanyID AND c.ExhibitionID = @ExhibitionID AND c.UserID = @UserID AND c.SourceType = @UserType) t
WHERE 1 = 1 ' + ISNULL(@AndSql, '') + ' ORDER BY CollectID DESC'
EXEC sp_executesql @sql, N'@CompanyID nvarchar(50), @ExhibitionID nvarchar(50), @UserID nvarchar(50), @UserType nvarchar(50)',
    @CompanyID = @CompanyID, @ExhibitionID = @ExhibitionID, @UserID = @UserID, @UserType = @UserType
GO

-- Totals of an order (LgcBill.GetUserBillCount): styles (or materials), quantity, amount
CREATE PROCEDURE spOMS_Bill_GetUserOrderCount
    @CompanyID nvarchar(50),
    @ExhibitionID nvarchar(50),
    @BillNo nvarchar(50)
AS
SELECT COUNT(DISTINCT CASE WHEN ISNULL(StyleID, '') = '' THEN MaterialID ELSE StyleID END) AS StyleCount,
       ISNULL(SUM(Qty), 0) AS QtyAll, ISNULL(SUM(PayAmount), 0) AS PayAmount
FROM   SD_Web_OrderDetail
WHERE  CompanyID = @CompanyID AND ExhibitionID = @ExhibitionID AND BillNo = @BillNo
GO

-- An order (LgcBill.GetUserOrder): 1 its lines per style and colour (@AndSql filters them), 2 their
-- sizes, 3 its totals
CREATE PROCEDURE spOMS_Bill_GetUserOrder
    @CompanyID nvarchar(50),
    @ExhibitionID nvarchar(50),
    @BatchID nvarchar(50) = '',
    @BillNo nvarchar(50),
    @AndSql nvarchar(4000) = ''
AS
DECLARE @sql nvarchar(4000)
SET @sql = 'SELECT * FROM (SELECT l.Sequence, l.StyleID, l.IsStyle, l.StyleCode, l.CardID, l.KindID, l.SeriesID, l.SeasonID,
    l.ItemID, l.ColorID, c.ColorName, l.Qty, l.Price, l.BalaPrice, l.PayAmount
FROM vwOMS_Bill_OrderLine l LEFT JOIN SD_Mat_Color c ON c.ColorID = l.ColorID
WHERE l.CompanyID = @CompanyID AND l.ExhibitionID = @ExhibitionID AND l.BillNo = @BillNo) t
WHERE 1 = 1 ' + ISNULL(@AndSql, '') + ' ORDER BY StyleCode, ColorID'
EXEC sp_executesql @sql, N'@CompanyID nvarchar(50), @ExhibitionID nvarchar(50), @BillNo nvarchar(50)',
    @CompanyID = @CompanyID, @ExhibitionID = @ExhibitionID, @BillNo = @BillNo
SELECT d.Sequence, d.ColorID, z.SizeID, z.Qty
FROM   SD_Web_OrderSize z
       INNER JOIN SD_Web_OrderDetail d ON d.CompanyID = z.CompanyID AND d.BillNo = z.BillNo AND d.Sequence = z.Sequence
WHERE  d.CompanyID = @CompanyID AND d.ExhibitionID = @ExhibitionID AND d.BillNo = @BillNo
ORDER BY d.Sequence, z.SizeID
EXEC spOMS_Bill_GetUserOrderCount @CompanyID, @ExhibitionID, @BillNo
GO

-- Takes a style (@IsStyle 1) or a material out of an order (LgcBill.DeleteStyle): its lines and sizes;
-- gives back how many lines went
CREATE PROCEDURE spOMS_Bill_DeleteStyle
    @CompanyID nvarchar(50),
    @ExhibitionID nvarchar(50),
    @BillNo nvarchar(50),
    @StyleID nvarchar(50),
    @IsStyle nvarchar(50) = '1'
AS
DECLARE @MaterialID nvarchar(50), @Count int
IF @IsStyle = '1'
    SET @MaterialID = ''
ELSE
BEGIN
    SET @MaterialID = @StyleID
    SET @StyleID = ''
END
DELETE FROM SD_Web_OrderSize
WHERE  CompanyID = @CompanyID AND BillNo = @BillNo
AND    Sequence IN (SELECT Sequence FROM SD_Web_OrderDetail
                    WHERE CompanyID = @CompanyID AND ExhibitionID = @ExhibitionID AND BillNo = @BillNo
                    AND ISNULL(StyleID, '') = @StyleID AND ISNULL(MaterialID, '') = @MaterialID)
DELETE FROM SD_Web_OrderDetail
WHERE  CompanyID = @CompanyID AND ExhibitionID = @ExhibitionID AND BillNo = @BillNo
AND    ISNULL(StyleID, '') = @StyleID AND ISNULL(MaterialID, '') = @MaterialID
SET @Count = @@ROWCOUNT
SELECT @Count AS DeleteCount
GO

-- Writes the colours and sizes of the styles the caller put in #StyleColor / #StyleColorSize into an
-- order (LgcBill.AddStyle, in the caller's transaction). The styles sent replace all their lines: a
-- colour set to 0 is not sent, so its line goes. The amount is the quantity at the settlement price
-- (BalaPrice, else Price). Gives back '' when done, '-1' when there is no such order.
CREATE PROCEDURE spOMS_Bill_AddStyle
    @CompanyID nvarchar(50),
    @ExhibitionID nvarchar(50),
    @BillNo nvarchar(50)
AS
DECLARE @MaxSeq int
IF NOT EXISTS (SELECT 1 FROM SD_Web_OrderMaster WHERE CompanyID = @CompanyID AND ExhibitionID = @ExhibitionID AND BillNo = @BillNo)
BEGIN
    SELECT '-1' AS Result
    RETURN
END
DELETE FROM SD_Web_OrderSize
WHERE  CompanyID = @CompanyID AND BillNo = @BillNo
AND    Sequence IN (SELECT d.Sequence FROM SD_Web_OrderDetail d
                    INNER JOIN #StyleColor c ON ISNULL(c.StyleID, '') = ISNULL(d.StyleID, '') AND ISNULL(c.MaterialID, '') = ISNULL(d.MaterialID, '')
                    WHERE d.CompanyID = @CompanyID AND d.BillNo = @BillNo)
DELETE FROM SD_Web_OrderDetail
WHERE  CompanyID = @CompanyID AND BillNo = @BillNo
AND    EXISTS (SELECT 1 FROM #StyleColor c WHERE ISNULL(c.StyleID, '') = ISNULL(SD_Web_OrderDetail.StyleID, '')
               AND ISNULL(c.MaterialID, '') = ISNULL(SD_Web_OrderDetail.MaterialID, ''))
SELECT @MaxSeq = ISNULL(MAX(Sequence), 0) FROM SD_Web_OrderDetail WHERE CompanyID = @CompanyID AND BillNo = @BillNo
INSERT INTO SD_Web_OrderDetail (CompanyID, BillNo, Sequence, ExhibitionID, StyleID, MaterialID, ColorID, Qty, Price, RetailPrice,
       BalaPrice, Discount, PayAmount)
SELECT @CompanyID, @BillNo, @MaxSeq + RowNo, @ExhibitionID, StyleID, MaterialID, ColorID, Qty, CAST(NULLIF(Price, '') AS decimal(18,2)),
       CAST(NULLIF(RetailPrice, '') AS decimal(18,2)), CAST(NULLIF(BalaPrice, '') AS decimal(18,2)), CAST(NULLIF(Discount, '') AS decimal(18,4)),
       Qty * CAST(COALESCE(NULLIF(BalaPrice, ''), NULLIF(Price, ''), '0') AS decimal(18,2))
FROM   (SELECT ROW_NUMBER() OVER (ORDER BY StyleID, MaterialID, ColorID) AS RowNo, * FROM #StyleColor) c
INSERT INTO SD_Web_OrderSize (CompanyID, BillNo, Sequence, SizeID, Qty)
SELECT d.CompanyID, d.BillNo, d.Sequence, z.SizeID, z.Qty
FROM   #StyleColorSize z
       INNER JOIN SD_Web_OrderDetail d ON ISNULL(d.StyleID, '') = ISNULL(z.StyleID, '') AND ISNULL(d.MaterialID, '') = ISNULL(z.MaterialID, '')
         AND d.ColorID = z.ColorID
WHERE  d.CompanyID = @CompanyID AND d.BillNo = @BillNo
UPDATE SD_Web_OrderMaster SET ModifyDTM = GETDATE() WHERE CompanyID = @CompanyID AND BillNo = @BillNo
SELECT '' AS Result
GO

-- The user's order at the meeting, made on first call (LgcBill.GetUserBillNo): its bill number, '-6'
-- for a user type other than 1, 3, 4, '7' when the user is not a user of the meeting with that type
CREATE PROCEDURE spOMS_Bill_GetUserBillNo
    @CompanyID nvarchar(50),
    @ExhibitionID nvarchar(50),
    @BatchID nvarchar(50) = '',
    @UserID nvarchar(50),
    @UserType nvarchar(50),
    @VendCustID nvarchar(50) = '',
    @OperationAreaID nvarchar(50) = ''
AS
DECLARE @BillNo nvarchar(50), @Prefix nvarchar(50), @Num int
IF ISNULL(@UserType, '') NOT IN ('1', '3', '4')
BEGIN
    SELECT '-6' AS BillNo
    RETURN
END
IF NOT EXISTS (SELECT 1 FROM SD_Web_OrderingMeetingUser
               WHERE CompanyID = @CompanyID AND ExhibitionID = @ExhibitionID AND UserID = @UserID AND SourceType = @UserType)
BEGIN
    SELECT '7' AS BillNo
    RETURN
END
SELECT @BillNo = BillNo FROM SD_Web_OrderMaster
WHERE  CompanyID = @CompanyID AND ExhibitionID = @ExhibitionID AND Operator = @UserID AND SourceType = @UserType
IF @BillNo IS NULL
BEGIN
    SET @Prefix = 'OM' + CONVERT(varchar(8), GETDATE(), 112)
    SELECT @Num = ISNULL(MAX(CAST(RIGHT(BillNo, 4) AS int)), 0) + 1 FROM SD_Web_OrderMaster
    WHERE  CompanyID = @CompanyID AND BillNo LIKE @Prefix + '%'
    SET @BillNo = @Prefix + FORMAT(@Num, '0000')
    INSERT INTO SD_Web_OrderMaster (CompanyID, BillNo, ExhibitionID, BatchID, Operator, SourceType, VendCustID, OperationAreaID, ModifyDTM)
    VALUES (@CompanyID, @BillNo, @ExhibitionID, @BatchID, @UserID, @UserType, @VendCustID, @OperationAreaID, GETDATE())
END
SELECT @BillNo AS BillNo
GO

-- Order-detail report of a meeting (LgcReport.OrderDetailQuery): the lines of one operator (empty:
-- all), of the areas and customers listed (comma-separated; empty: all), of colours taken off the
-- meeting (@IsCancel 1), kept (0) or both (empty); 1 the lines, 2 their sizes, 3 the totals
CREATE PROCEDURE spOMS_Rpt_OrderDetail
    @CompanyID nvarchar(50),
    @ExhibitionID nvarchar(50),
    @OperatorID nvarchar(50) = '',
    @AreaIDList nvarchar(4000) = '',
    @VendCustIDList nvarchar(4000) = '',
    @IsCancel nvarchar(50) = ''
AS
SELECT BillNo, Operator, SourceType, VendCustID, OperationAreaID, Sequence, StyleID, IsStyle, StyleCode, ColorID, Qty,
       BalaPrice, PayAmount, IsCancel
INTO   #Lines
FROM   vwOMS_Bill_OrderLine
WHERE  CompanyID = @CompanyID AND ExhibitionID = @ExhibitionID
AND    (ISNULL(@OperatorID, '') = '' OR Operator = @OperatorID)
AND    (ISNULL(@AreaIDList, '') = '' OR CHARINDEX(',' + OperationAreaID + ',', ',' + @AreaIDList + ',') > 0)
AND    (ISNULL(@VendCustIDList, '') = '' OR CHARINDEX(',' + VendCustID + ',', ',' + @VendCustIDList + ',') > 0)
AND    (ISNULL(@IsCancel, '') = '' OR IsCancel = CAST(@IsCancel AS int))
SELECT * FROM #Lines ORDER BY BillNo, StyleCode, ColorID
SELECT l.BillNo, l.StyleCode, l.ColorID, z.SizeID, z.Qty
FROM   #Lines l
       INNER JOIN SD_Web_OrderSize z ON z.CompanyID = @CompanyID AND z.BillNo = l.BillNo AND z.Sequence = l.Sequence
ORDER BY l.BillNo, l.StyleCode, l.ColorID, z.SizeID
SELECT ISNULL(SUM(Qty), 0) AS Qty, ISNULL(SUM(PayAmount), 0) AS PayAmount FROM #Lines
DROP TABLE #Lines
GO

-- The older order-detail report (LgcReport.OrderDetailQuery_OLD): the lines of the operator and area
-- (empty: all) and of the customers listed (comma-separated; empty: all), cut by @MaterialCon, per size
-- when @IsSize is 1; @IsCancel as in spOMS_Rpt_OrderDetail. @ModuleCode, @UserID and @Language name the
-- report's caller and captions; the report has one form.
CREATE PROCEDURE spSD_Web_OrderDetailQuery
    @CompanyID nvarchar(50),
    @ExhibitionID nvarchar(50),
    @ModuleCode nvarchar(50) = '',
    @MaterialCon nvarchar(4000) = '',
    @OperatorID nvarchar(50) = '',
    @OperationAreaID nvarchar(4000) = '',
    @VendCustIDList nvarchar(4000) = '',
    @UserID nvarchar(50) = '',
    @IsSize nvarchar(50) = '0',
    @IsCancel nvarchar(50) = '',
    @Language nvarchar(50) = ''
AS
DECLARE @sql nvarchar(4000)
SET @sql = 'SELECT * FROM (SELECT BillNo, Operator, VendCustID, OperationAreaID, Sequence, StyleID, IsStyle, StyleCode, CardID, KindID,
    SeriesID, SeasonID, ItemID, ColorID, Qty, PayAmount, IsCancel
FROM vwOMS_Bill_OrderLine
WHERE CompanyID = @CompanyID AND ExhibitionID = @ExhibitionID AND (@OperatorID = '''' OR Operator = @OperatorID)
AND (@OperationAreaID = '''' OR OperationAreaID = @OperationAreaID)
AND (@VendCustIDList = '''' OR CHARINDEX('','' + VendCustID + '','', '','' + @VendCustIDList + '','') > 0)
AND (@IsCancel = '''' OR IsCancel = CAST(@IsCancel AS int))) t WHERE 1 = 1 ' + ISNULL(@MaterialCon, '')
IF @IsSize = '1'
    SET @sql = 'SELECT t.BillNo, t.Operator, t.VendCustID, t.OperationAreaID, t.StyleCode, t.ColorID, z.SizeID, z.Qty FROM ('
        + @sql + ') t INNER JOIN SD_Web_OrderSize z ON z.CompanyID = @CompanyID AND z.BillNo = t.BillNo AND z.Sequence = t.Sequence
ORDER BY t.BillNo, t.StyleCode, t.ColorID, z.SizeID'
ELSE
    SET @sql = @sql + ' ORDER BY BillNo, StyleCode, ColorID'
EXEC sp_executesql @sql, N'@CompanyID nvarchar(50), @ExhibitionID nvarchar(50), @OperatorID nvarchar(50), @OperationAreaID nvarchar(4000),
    @VendCustIDList nvarchar(4000), @IsCancel nvarchar(50)',
    @CompanyID = @CompanyID, @ExhibitionID = @ExhibitionID, @OperatorID = @OperatorID, @OperationAreaID = @OperationAreaID,
    @VendCustIDList = @VendCustIDList, @IsCancel = @IsCancel
GO

-- Order rate per style or material of the meeting (LgcReport.OrderMatRate), of the card and kind
-- given (empty: all): its quantity, the orders it is in, and their share (%) of all the orders of the
-- operator, area and customers given (as in spSD_Web_OrderDetailQuery). @ModuleCode, @UserID,
-- @GroupFlag, @SearchType and @Language name the report's caller and form; it has one form.
CREATE PROCEDURE spSD_Web_OrderMatRate
    @CompanyID nvarchar(50),
    @ExhibitionID nvarchar(50),
    @ModuleCode nvarchar(50) = '',
    @OperatorID nvarchar(50) = '',
    @OperationAreaID nvarchar(4000) = '',
    @VendCustIDList nvarchar(4000) = '',
    @CardID nvarchar(50) = '',
    @KindID nvarchar(50) = '',
    @UserID nvarchar(50) = '',
    @GroupFlag nvarchar(50) = '1',
    @SearchType nvarchar(50) = '',
    @Language nvarchar(50) = ''
AS
DECLARE @BillCount int
SELECT BillNo, StyleID, IsStyle, Qty
INTO   #Lines
FROM   vwOMS_Bill_OrderLine
WHERE  CompanyID = @CompanyID AND ExhibitionID = @ExhibitionID
AND    (ISNULL(@OperatorID, '') = '' OR Operator = @OperatorID)
AND    (ISNULL(@OperationAreaID, '') = '' OR OperationAreaID = @OperationAreaID)
AND    (ISNULL(@VendCustIDList, '') = '' OR CHARINDEX(',' + VendCustID + ',', ',' + @VendCustIDList + ',') > 0)
SELECT @BillCount = COUNT(DISTINCT BillNo) FROM #Lines
SELECT s.StyleID, s.IsStyle, s.StyleCode, s.CardID, s.KindID, ISNULL(SUM(l.Qty), 0) AS OrderQty,
       COUNT(DISTINCT l.BillNo) AS OrderBillCount, @BillCount AS BillCount,
       CASE WHEN @BillCount = 0 THEN 0 ELSE ROUND(COUNT(DISTINCT l.BillNo) * 100.0 / @BillCount, 2) END AS OrderRate
FROM   vwOMS_Bas_Style s
       LEFT JOIN #Lines l ON l.StyleID = s.StyleID AND l.IsStyle = s.IsStyle
WHERE  s.CompanyID = @CompanyID AND s.ExhibitionID = @ExhibitionID
AND    (ISNULL(@CardID, '') = '' OR s.CardID = @CardID) AND (ISNULL(@KindID, '') = '' OR s.KindID = @KindID)
GROUP BY s.StyleID, s.IsStyle, s.StyleCode, s.CardID, s.KindID, s.Seq
ORDER BY s.Seq, s.StyleCode
DROP TABLE #Lines
GO

-- Ranking of the ordered quantities (LgcReport.GetRankingInfo): of styles (@RankingType 1) or of
-- customers (2; the operator when the order has none), in the batch and season given (empty: all);
-- the first @RankingSize (default 10), and the row of @RankingID wherever it stands
CREATE PROCEDURE spOMS_Oth_OrderingMonitor
    @CompanyID nvarchar(100),
    @ExhibitionID nvarchar(100),
    @BatchID nvarchar(100) = '',
    @RankingType nvarchar(100) = '1',
    @RankingID nvarchar(100) = '',
    @RankingSize nvarchar(100) = '10',
    @SeasonID nvarchar(100) = ''
AS
DECLARE @Size int
SET @Size = 10
IF ISNULL(@RankingSize, '') <> '' SET @Size = CAST(@RankingSize AS int)
SELECT CASE WHEN @RankingType = '2' THEN ISNULL(NULLIF(VendCustID, ''), Operator) ELSE StyleID END AS RankingID,
       CASE WHEN @RankingType = '2' THEN ISNULL(NULLIF(VendCustID, ''), Operator) ELSE StyleCode END AS RankingName,
       Qty, PayAmount
INTO   #Lines
FROM   vwOMS_Bill_OrderLine
WHERE  CompanyID = @CompanyID AND ExhibitionID = @ExhibitionID
AND    (ISNULL(@BatchID, '') = '' OR BatchID = @BatchID)
AND    (ISNULL(@SeasonID, '') = '' OR SeasonID = @SeasonID)
SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY SUM(Qty) DESC, RankingName) AS Ranking, RankingID, RankingName,
                      SUM(Qty) AS Qty, SUM(PayAmount) AS PayAmount
               FROM #Lines GROUP BY RankingID, RankingName) r
WHERE  Ranking <= @Size OR RankingID = @RankingID
ORDER BY Ranking
DROP TABLE #Lines
GO

-- One page of the styles on show in the batch (LgcStyle.GetStyleListPagination): open to every
-- customer or kept to @VendCustID, cut by @SqlAnd, by Seq or, @SortType 1, by the quantity ordered;
-- 1 the page (RowNum, the style, TotalOrderQty), 2 TotalCount
CREATE PROCEDURE spOMS_Bas_GetStyleListPatition
    @CompanyID nvarchar(50),
    @ExhibitionID nvarchar(50),
    @BatchID nvarchar(50) = '',
    @VendCustID nvarchar(50) = '',
    @SortType nvarchar(50) = '',
    @PageIndex nvarchar(50) = '1',
    @PageSize nvarchar(50) = '20',
    @SqlAnd nvarchar(4000) = ''
AS
DECLARE @Where nvarchar(4000), @Order nvarchar(200), @sql nvarchar(4000), @Last int, @First int
SET @Last = CAST(@PageIndex AS int) * CAST(@PageSize AS int)
SET @First = @Last - CAST(@PageSize AS int) + 1
SET @Order = 'Seq, StyleCode'
IF @SortType = '1' SET @Order = 'TotalOrderQty DESC, Seq, StyleCode'
SET @Where = ' WHERE t.CompanyID = @CompanyID AND t.ExhibitionID = @ExhibitionID
AND (ISNULL(t.VendCustID, '''') = '''' OR t.VendCustID = @VendCustID)
AND (@BatchID = '''' OR EXISTS (SELECT 1 FROM vwOMS_Bas_BatchStyleColor c WHERE c.CompanyID = t.CompanyID
    AND c.ExhibitionID = t.ExhibitionID AND c.BatchID = @BatchID AND c.StyleID = t.StyleID AND c.IsStyle = t.IsStyle
    AND c.IsCancel = 0)) ' + ISNULL(@SqlAnd, '')
SET @sql = 'SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY ' + @Order + ') AS RowNum, t.* FROM vwOMS_Bas_Style2 t' + @Where
    + ') p WHERE RowNum BETWEEN @First AND @Last ORDER BY RowNum;
SELECT COUNT(*) AS TotalCount FROM vwOMS_Bas_Style2 t' + @Where
EXEC sp_executesql @sql, N'@CompanyID nvarchar(50), @ExhibitionID nvarchar(50), @BatchID nvarchar(50), @VendCustID nvarchar(50), @First int, @Last int',
    @CompanyID = @CompanyID, @ExhibitionID = @ExhibitionID, @BatchID = @BatchID, @VendCustID = @VendCustID, @First = @First, @Last = @Last
GO

-- As spOMS_Bas_GetStyleListPatition, of the styles not yet in order @BillNo
-- (LgcStyle.GetStyleListNoInOrderPagination)
CREATE PROCEDURE spOMS_Bas_GetStyleList0QtyPatition
    @CompanyID nvarchar(50),
    @ExhibitionID nvarchar(50),
    @BatchID nvarchar(50) = '',
    @BillNo nvarchar(50),
    @VendCustID nvarchar(50) = '',
    @SortType nvarchar(50) = '',
    @PageIndex nvarchar(50) = '1',
    @PageSize nvarchar(50) = '20',
    @SqlAnd nvarchar(4000) = ''
AS
DECLARE @And nvarchar(4000)
SET @And = ' AND NOT EXISTS (SELECT 1 FROM SD_Web_OrderDetail d WHERE d.CompanyID = t.CompanyID AND d.BillNo = '''
    + REPLACE(@BillNo, '''', '''''') + ''' AND ((t.IsStyle = ''1'' AND d.StyleID = t.StyleID) OR (t.IsStyle = ''0'' AND d.MaterialID = t.StyleID))) '
    + ISNULL(@SqlAnd, '')
EXEC spOMS_Bas_GetStyleListPatition @CompanyID, @ExhibitionID, @BatchID, @VendCustID, @SortType, @PageIndex, @PageSize, @And
GO

-- What the style search lists offer (LgcStyle.GetStyleParam): ParamType, Value, Name, Code of the
-- attributes of the styles the customer may see (open ones, and those kept to @VendCustID)
CREATE PROCEDURE spOMS_Bas_GetStyleParam
    @CompanyID nvarchar(50),
    @ExhibitionID nvarchar(50),
    @VendCustID nvarchar(50) = '',
    @OperationAreaID nvarchar(50) = ''
AS
SELECT * INTO #Styles FROM vwOMS_Bas_Style
WHERE  CompanyID = @CompanyID AND ExhibitionID = @ExhibitionID AND (ISNULL(VendCustID, '') = '' OR VendCustID = @VendCustID)
SELECT DISTINCT 'Card' AS ParamType, a.CardID AS Value, a.CardName AS Name, a.CardCode AS Code FROM SD_Mat_Card a INNER JOIN #Styles b ON a.CardID = b.CardID
UNION ALL
SELECT DISTINCT 'ClothesVersion', a.ClothesVersionID, a.ClothesVersionName, a.ClothesVersionCode FROM SD_Mat_ClothesVersion a INNER JOIN #Styles b ON a.ClothesVersionID = b.ClothesVersionID
UNION ALL
SELECT DISTINCT 'Sex', a.SexID, a.SexName, a.SexCode FROM SD_Mat_Sex a INNER JOIN #Styles b ON a.SexID = b.SexID
UNION ALL
SELECT DISTINCT 'Kind', a.KindID, a.KindName, a.KindCode FROM SD_Mat_Kind a INNER JOIN #Styles b ON a.KindID = b.KindID
UNION ALL
SELECT DISTINCT 'Series', a.SeriesID, a.SeriesName, a.SeriesCode FROM SD_Mat_Series a INNER JOIN #Styles b ON a.SeriesID = b.SeriesID
UNION ALL
SELECT DISTINCT 'Model', a.ModelID, a.ModelName, a.ModelCode FROM SD_Mat_Model a INNER JOIN #Styles b ON a.ModelID = b.ModelID
UNION ALL
SELECT DISTINCT 'Season', a.SeasonID, a.SeasonName, a.SeasonCode FROM SD_Mat_Season a INNER JOIN #Styles b ON a.SeasonID = b.SeasonID
UNION ALL
SELECT DISTINCT 'Item', a.ItemID, a.ItemName, a.ItemCode FROM SD_Mat_Item a INNER JOIN #Styles b ON a.ItemID = b.ItemID
ORDER BY ParamType, Code
DROP TABLE #Styles
GO

-- A style (@IsStyle 1) or material of the meeting (LgcStyle.GetStyleDetail): 1 the style with its
-- attributes' names, 2 its colours on show in the batch, 3 its sizes (of its size type; of a material: its own)
CREATE PROCEDURE spOMS_Bas_GetStyleDetail
    @CompanyID nvarchar(50),
    @ExhibitionID nvarchar(50),
    @BatchID nvarchar(50),
    @StyleID nvarchar(50),
    @IsStyle nvarchar(50) = '1'
AS
DECLARE @SizeTypeID nvarchar(50)
SELECT s.StyleID, s.IsStyle, s.StyleCode, s.ShortCode, s.CardID, a.CardName, s.KindID, k.KindName, s.SeriesID, e.SeriesName,
       s.SeasonID, q.SeasonName, s.ItemID, i.ItemName, s.SizeTypeID, s.RetailPrice, s.BalaPrice, s.ProSaleDate
FROM   vwOMS_Bas_Style s
       LEFT JOIN SD_Mat_Card a ON a.CardID = s.CardID
       LEFT JOIN SD_Mat_Kind k ON k.KindID = s.KindID
       LEFT JOIN SD_Mat_Series e ON e.SeriesID = s.SeriesID
       LEFT JOIN SD_Mat_Season q ON q.SeasonID = s.SeasonID
       LEFT JOIN SD_Mat_Item i ON i.ItemID = s.ItemID
WHERE  s.CompanyID = @CompanyID AND s.ExhibitionID = @ExhibitionID AND s.StyleID = @StyleID AND s.IsStyle = @IsStyle
SELECT c.ColorID, m.ColorCode, m.ColorName
FROM   vwOMS_Bas_BatchStyleColor c
       LEFT JOIN SD_Mat_Color m ON m.ColorID = c.ColorID
WHERE  c.CompanyID = @CompanyID AND c.ExhibitionID = @ExhibitionID AND c.BatchID = @BatchID AND c.StyleID = @StyleID
AND    c.IsStyle = @IsStyle AND c.IsCancel = 0
ORDER BY m.ColorCode
IF @IsStyle = '1'
BEGIN
    SELECT @SizeTypeID = SizeTypeID FROM vwOMS_Bas_Style
    WHERE  CompanyID = @CompanyID AND ExhibitionID = @ExhibitionID AND StyleID = @StyleID AND IsStyle = '1'
    SELECT z.SizeID, z.SizeCode, z.SizeName
    FROM   SD_Mat_SizeTypeDetail t INNER JOIN SD_Mat_Size z ON z.SizeID = t.SizeID
    WHERE  t.SizeTypeID = @SizeTypeID
    ORDER BY t.Sequence
END
ELSE
    SELECT z.SizeID, z.SizeCode, z.SizeName
    FROM   SD_Mat_MaterialSize m INNER JOIN SD_Mat_Size z ON z.SizeID = m.SizeID
    WHERE  m.MaterialID = @StyleID
    ORDER BY z.SizeCode
GO
