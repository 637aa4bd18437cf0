-- Stored procedures of the shop/warehouse app (api/QUAVABEX, logic 007 FenbeRel; spQUAVABEX_GetMatSizeInfo also
-- for api/WMS Base_MatSize/Base_MatInfo): bills made from the handhelds, sign-off by box, POS sales, stock checks,
-- automatic audit and storage-location moves. Tables: db/50_quavabex.sql.
-- Bills made here take their lines from a temp table #QLines(MaterialID, SizeID, Qty) that the procedure fills from
-- the caller's temp table; spQUAVABEX_SaveLines and spQUAVABEX_StockChange read it.

-- Next bill number: @BillNoPre followed by a serial of at least 4 digits (the largest one so far + 1).
CREATE PROCEDURE spSys_GetMaxBillNoNoLimit
    @CompanyID nvarchar(50),
    @TableName nvarchar(100),
    @BillNoFeildName nvarchar(50),
    @BillNoPre nvarchar(50),
    @IsInCompany int = 1,
    @IsRandomSeq nvarchar(10) = '0',
    @NewBillNo nvarchar(64) = '' OUTPUT
AS
    DECLARE @Sql nvarchar(1000), @MaxNo nvarchar(64), @Seq int, @SeqText nvarchar(20)
    CREATE TABLE #MaxBillNo (BillNo nvarchar(64))
    SET @Sql = 'INSERT INTO #MaxBillNo (BillNo) SELECT MAX(' + @BillNoFeildName + ') FROM ' + @TableName
        + ' WHERE ' + @BillNoFeildName + ' LIKE @Pre + ''%'''
    IF @IsInCompany = 1 SET @Sql = @Sql + ' AND CompanyID = @CompanyID'
    EXEC sp_executesql @Sql, N'@Pre nvarchar(50), @CompanyID nvarchar(50)', @Pre = @BillNoPre, @CompanyID = @CompanyID
    SELECT @MaxNo = BillNo FROM #MaxBillNo
    SET @Seq = CAST(ISNULL(SUBSTRING(@MaxNo, LEN(@BillNoPre) + 1, 20), '0') AS int) + 1
    SET @SeqText = CAST(@Seq AS nvarchar(20))
    IF LEN(@SeqText) < 4 SET @SeqText = RIGHT('0000' + @SeqText, 4)
    SET @NewBillNo = @BillNoPre + @SeqText
    DROP TABLE #MaxBillNo
GO

-- Writes the lines of #QLines to a bill: one detail row per material (Sequence 1, 2, ...) and its size rows; with
-- no @DetailTable, size rows only.
CREATE PROCEDURE spQUAVABEX_SaveLines
    @CompanyID nvarchar(50),
    @BillNo nvarchar(50),
    @DetailTable nvarchar(100),
    @SizeTable nvarchar(100),
    @QtyField nvarchar(50)
AS
    DECLARE @Sql nvarchar(2000)
    IF @DetailTable <> ''
    BEGIN
        SET @Sql = 'INSERT INTO ' + @DetailTable + ' (CompanyID, BillNo, Sequence, MaterialID, MaterialCode, MaterialShortName, '
            + @QtyField + ') SELECT @CompanyID, @BillNo, ROW_NUMBER() OVER (ORDER BY t.MaterialID), t.MaterialID, m.MaterialCode,'
            + ' m.MaterialShortName, t.Qty FROM (SELECT MaterialID, SUM(Qty) AS Qty FROM #QLines GROUP BY MaterialID) t'
            + ' LEFT JOIN SD_Mat_Material m ON t.MaterialID = m.MaterialID'
        EXEC sp_executesql @Sql, N'@CompanyID nvarchar(50), @BillNo nvarchar(50)', @CompanyID = @CompanyID, @BillNo = @BillNo
        SET @Sql = 'INSERT INTO ' + @SizeTable + ' (CompanyID, BillNo, Sequence, MaterialID, SizeID, ' + @QtyField + ')'
            + ' SELECT @CompanyID, @BillNo, d.Sequence, t.MaterialID, t.SizeID, SUM(t.Qty) FROM #QLines t INNER JOIN '
            + @DetailTable + ' d ON d.CompanyID = @CompanyID AND d.BillNo = @BillNo AND d.MaterialID = t.MaterialID'
            + ' GROUP BY d.Sequence, t.MaterialID, t.SizeID'
    END
    ELSE
        SET @Sql = 'INSERT INTO ' + @SizeTable + ' (CompanyID, BillNo, MaterialID, SizeID, ' + @QtyField + ')'
            + ' SELECT @CompanyID, @BillNo, MaterialID, SizeID, SUM(Qty) FROM #QLines GROUP BY MaterialID, SizeID'
    EXEC sp_executesql @Sql, N'@CompanyID nvarchar(50), @BillNo nvarchar(50)', @CompanyID = @CompanyID, @BillNo = @BillNo
GO

-- Adds (@Sign 1) or takes (@Sign -1) the quantities of #QLines to or from the stock of @StockID.
CREATE PROCEDURE spQUAVABEX_StockChange
    @CompanyID nvarchar(50),
    @StockID nvarchar(50),
    @Sign int
AS
    UPDATE SD_Inv_MaterialDetailSize
    SET    ActualQty = ActualQty + @Sign * (SELECT SUM(q.Qty) FROM #QLines q
                                            WHERE q.MaterialID = SD_Inv_MaterialDetailSize.MaterialID AND q.SizeID = SD_Inv_MaterialDetailSize.SizeID)
    WHERE  CompanyID = @CompanyID AND StockID = @StockID
    AND    EXISTS (SELECT 1 FROM #QLines q WHERE q.MaterialID = SD_Inv_MaterialDetailSize.MaterialID AND q.SizeID = SD_Inv_MaterialDetailSize.SizeID)
    INSERT INTO SD_Inv_MaterialDetailSize (CompanyID, StockID, MaterialID, SizeID, ActualQty)
    SELECT @CompanyID, @StockID, q.MaterialID, q.SizeID, @Sign * SUM(q.Qty)
    FROM   #QLines q
    WHERE  NOT EXISTS (SELECT 1 FROM SD_Inv_MaterialDetailSize s
                       WHERE s.CompanyID = @CompanyID AND s.StockID = @StockID AND s.MaterialID = q.MaterialID AND s.SizeID = q.SizeID)
    GROUP BY q.MaterialID, q.SizeID
GO

-- A transfer-out bill (Inv_MovOut, not yet audited) of the lines of #QLines; from the move request @ReqBillNo when
-- given, whose sizes then count the quantities as sent out.
CREATE PROCEDURE spQUAVABEX_CreateMoveOut
    @CompanyID nvarchar(50),
    @ReqBillNo nvarchar(50),
    @OutStockID nvarchar(50),
    @InStockID nvarchar(50),
    @Operator nvarchar(50),
    @ManualBillNo nvarchar(99),
    @BillNo nvarchar(50) OUTPUT
AS
    DECLARE @Prefix nvarchar(20), @Qty int
    SET @Prefix = 'MO' + CONVERT(varchar(6), GETDATE(), 12)
    EXEC spSys_GetMaxBillNoNoLimit @CompanyID, 'SD_Inv_MoveMaster', 'BillNo', @Prefix, 1, '0', @BillNo OUTPUT
    SELECT @Qty = SUM(Qty) FROM #QLines
    INSERT INTO SD_Inv_MoveMaster (CompanyID, BillNo, BillTypeID, ManualBillNo, BillDate, OutStockID, InStockID, OutBillStatus,
                                   InBillStatus, OutQty, SourceBillNo, SourcebtID, OutOperator, BusinessStatus, ModifyDTM)
    VALUES (@CompanyID, @BillNo, 'Inv_MovOut', @ManualBillNo, GETDATE(), @OutStockID, @InStockID, '0', '0', @Qty, @ReqBillNo,
            CASE WHEN @ReqBillNo = '' THEN '' ELSE 'Inv_MovReq' END, @Operator, '0', GETDATE())
    EXEC spQUAVABEX_SaveLines @CompanyID, @BillNo, 'SD_Inv_MoveDetail', 'SD_Inv_MoveSize', 'OutQty'
    IF @ReqBillNo <> ''
        UPDATE SD_Inv_MoveReqSize
        SET    OutQty = OutQty + ISNULL((SELECT SUM(q.Qty) FROM #QLines q
                                         WHERE q.MaterialID = SD_Inv_MoveReqSize.MaterialID AND q.SizeID = SD_Inv_MoveReqSize.SizeID), 0)
        WHERE  CompanyID = @CompanyID AND BillNo = @ReqBillNo
GO

-- 签收：#billSignMaster(CompanyID, BillNo, BillTypeID, BoxCode, BoxCount) 的每箱记到单据的签收行下；已签收的箱整批拒绝
CREATE PROCEDURE spQUAVABEX_BillSignByBoxCode
    @ShopID nvarchar(50) = '',
    @StockID nvarchar(50) = '',
    @Operator nvarchar(50) = '',
    @PersonnelID nvarchar(50) = '',
    @Remark nvarchar(200) = ''
AS
    DECLARE @BillNo nvarchar(50), @BoxCode nvarchar(99)
    SELECT @BillNo = t.BillNo, @BoxCode = t.BoxCode
    FROM   #billSignMaster t
           INNER JOIN SD_Inv_BillSign a ON a.CompanyID = t.CompanyID AND a.BillNo = t.BillNo
           INNER JOIN SD_Inv_BillSignDetail b ON a.SignID = b.SignID AND b.BoxCode = t.BoxCode
    IF @BillNo IS NOT NULL
    BEGIN
        SELECT @BillNo AS SignedBillNo, @BoxCode AS SignedBoxCode
        RETURN
    END
    INSERT INTO SD_Inv_BillSign (SignTime, CompanyID, BillNo, BillTypeID, ShopID, StockID, BoxCount, Operator, PersonnelID, Remark, IsAutoCreateInBill)
    SELECT GETDATE(), t.CompanyID, t.BillNo, MAX(t.BillTypeID), @ShopID, @StockID, 0, @Operator, @PersonnelID, @Remark, 0
    FROM   #billSignMaster t
    WHERE  NOT EXISTS (SELECT 1 FROM SD_Inv_BillSign a WHERE a.CompanyID = t.CompanyID AND a.BillNo = t.BillNo)
    GROUP BY t.CompanyID, t.BillNo
    INSERT INTO SD_Inv_BillSignDetail (SignID, BoxCode)
    SELECT DISTINCT a.SignID, t.BoxCode
    FROM   #billSignMaster t INNER JOIN SD_Inv_BillSign a ON a.CompanyID = t.CompanyID AND a.BillNo = t.BillNo
    UPDATE SD_Inv_BillSign
    SET    BoxCount = (SELECT COUNT(1) FROM SD_Inv_BillSignDetail d WHERE d.SignID = SD_Inv_BillSign.SignID)
    WHERE  EXISTS (SELECT 1 FROM #billSignMaster t WHERE t.CompanyID = SD_Inv_BillSign.CompanyID AND t.BillNo = SD_Inv_BillSign.BillNo)
    SELECT N'签收成功!' AS SuccessMsg
GO

-- 货品资料分页（@QueryType 1 每尺码一行带条码，0 每货品一行）：公司启用的货品，修改时间在区间内，
-- @StockIDList（; 分隔）不空时只取这些仓库有库存记录的货品。T0 当页，T1 总数
CREATE PROCEDURE spQUAVABEX_GetMatSizeInfo
    @PageIndex int = 1,
    @PageSize int = 100,
    @CompanyID nvarchar(50),
    @StockIDList nvarchar(1000) = '',
    @BeginModifyDTM nvarchar(40) = '',
    @EndModifyDTM nvarchar(40) = '',
    @QueryType int = 1,
    @QuerySys int = 0
AS
    DECLARE @First int, @Last int, @Total int
    EXEC spPub_PageRange @PageIndex, @PageSize, @First OUTPUT, @Last OUTPUT
    SELECT m.MaterialID, m.MaterialCode, m.MaterialShortName, m.CardID, p.RetailPrice, m.ModifyDTM
    INTO   #Mat
    FROM   SD_Mat_Material m
           INNER JOIN SD_Mat_MaterialParam p ON p.MaterialID = m.MaterialID AND p.CompanyID = @CompanyID AND p.AllowUsed = 1
    WHERE  (ISNULL(@BeginModifyDTM, '') = '' OR m.ModifyDTM >= @BeginModifyDTM)
    AND    (ISNULL(@EndModifyDTM, '') = '' OR m.ModifyDTM <= @EndModifyDTM)
    AND    (ISNULL(@StockIDList, '') = ''
            OR EXISTS (SELECT 1 FROM SD_Inv_MaterialDetailSize s
                       WHERE s.CompanyID = @CompanyID AND s.MaterialID = m.MaterialID
                       AND CHARINDEX(';' + s.StockID + ';', ';' + @StockIDList + ';') > 0))
    IF @QueryType = 1
    BEGIN
        SELECT ROW_NUMBER() OVER (ORDER BY t.MaterialCode, z.SizeCode, ms.SizeID) AS RowNum, t.MaterialID, t.MaterialCode,
               t.MaterialShortName, t.CardID, t.RetailPrice, ms.SizeID, z.SizeCode, z.SizeName, ms.BarCode, t.ModifyDTM
        INTO   #MatSize
        FROM   #Mat t
               INNER JOIN SD_Mat_MaterialSize ms ON ms.MaterialID = t.MaterialID
               LEFT JOIN SD_Mat_Size z ON z.SizeID = ms.SizeID
        SELECT @Total = COUNT(1) FROM #MatSize
        SELECT * FROM #MatSize WHERE RowNum > @First AND RowNum <= @Last ORDER BY RowNum
    END
    ELSE
    BEGIN
        SELECT ROW_NUMBER() OVER (ORDER BY MaterialCode) AS RowNum, MaterialID, MaterialCode, MaterialShortName, CardID,
               RetailPrice, ModifyDTM
        INTO   #MatPage
        FROM   #Mat
        SELECT @Total = COUNT(1) FROM #MatPage
        SELECT * FROM #MatPage WHERE RowNum > @First AND RowNum <= @Last ORDER BY RowNum
    END
    SELECT @Total AS TotalCount
GO

-- 调入 @StockID 的调拨单分页（修改时间在区间内）：T0 当页单据，T1 其尺码明细（带条码；@QueryType 0 时无行），
-- T2 总数，T3 货品明细
CREATE PROCEDURE spQUAVABEX_GetBillSizeInfo
    @PageIndex int = 1,
    @PageSize int = 100,
    @CompanyID nvarchar(50),
    @StockID nvarchar(50),
    @BeginModifyDTM nvarchar(40) = '',
    @EndModifyDTM nvarchar(40) = '',
    @QueryType int = 1,
    @QuerySys int = 0
AS
    DECLARE @First int, @Last int, @Total int
    EXEC spPub_PageRange @PageIndex, @PageSize, @First OUTPUT, @Last OUTPUT
    SELECT ROW_NUMBER() OVER (ORDER BY a.BillNo) AS RowNum, a.CompanyID, a.BillNo, a.BillTypeID, a.ManualBillNo, a.OutDate,
           a.OutStockID, a.InStockID, a.OutBillStatus, a.InBillStatus, a.OutQty, ISNULL(a.ModifyDTM, a.OutDate) AS ModifyDTM
    INTO   #Bill
    FROM   SD_Inv_MoveMaster a
    WHERE  a.CompanyID = @CompanyID AND a.InStockID = @StockID
    AND    (ISNULL(@BeginModifyDTM, '') = '' OR ISNULL(a.ModifyDTM, a.OutDate) >= @BeginModifyDTM)
    AND    (ISNULL(@EndModifyDTM, '') = '' OR ISNULL(a.ModifyDTM, a.OutDate) <= @EndModifyDTM)
    SELECT @Total = COUNT(1) FROM #Bill
    DELETE FROM #Bill WHERE RowNum <= @First OR RowNum > @Last
    SELECT * FROM #Bill ORDER BY RowNum
    SELECT s.CompanyID, s.BillNo, s.Sequence, s.MaterialID, s.SizeID, c.BarCode, s.OutQty AS Qty
    FROM   SD_Inv_MoveSize s
           INNER JOIN #Bill b ON s.CompanyID = b.CompanyID AND s.BillNo = b.BillNo
           LEFT JOIN SD_Mat_MaterialSize c ON s.MaterialID = c.MaterialID AND s.SizeID = c.SizeID
    WHERE  @QueryType = 1
    ORDER BY s.BillNo, s.Sequence, s.SizeID
    SELECT @Total AS TotalCount
    SELECT d.CompanyID, d.BillNo, d.Sequence, d.MaterialID, d.MaterialCode, d.MaterialShortName, d.OutQty AS Qty
    FROM   SD_Inv_MoveDetail d INNER JOIN #Bill b ON d.CompanyID = b.CompanyID AND d.BillNo = b.BillNo
    ORDER BY d.BillNo, d.Sequence
GO

-- 一键入库（#Wms_PickTaskReceiptDetail 的入库数量）：已出库的调出单在调入仓入库（单据变为 Inv_MovIn），
-- 采购入库单产生入库单 Inv_TransIn 并记为已入库（BusinessStatus 1，已入库的拒绝）；仓库库存增加。T0 NewBillNo 为成功，
-- 否则 Msg 为原因
CREATE PROCEDURE spQUAVABEX_CreateInBill
    @CompanyID nvarchar(50),
    @SourceBillNo nvarchar(50),
    @SourceBillTypeID nvarchar(50),
    @Operator nvarchar(50)
AS
    DECLARE @BillNo nvarchar(50), @StockID nvarchar(50), @Qty int, @Prefix nvarchar(20)
    CREATE TABLE #QLines (MaterialID nvarchar(50), SizeID nvarchar(50), Qty int)
    INSERT INTO #QLines (MaterialID, SizeID, Qty)
    SELECT MaterialID, SizeID, InQty FROM #Wms_PickTaskReceiptDetail WHERE ISNULL(InQty, 0) <> 0
    IF NOT EXISTS (SELECT 1 FROM #QLines)
    BEGIN
        SELECT N'没有入库数量!' AS Msg
        RETURN
    END
    SELECT @Qty = SUM(Qty) FROM #QLines
    IF @SourceBillTypeID = 'Inv_MovOut'
    BEGIN
        SELECT @StockID = InStockID FROM SD_Inv_MoveMaster
        WHERE  CompanyID = @CompanyID AND BillNo = @SourceBillNo AND BillTypeID = 'Inv_MovOut' AND OutBillStatus = '4'
        IF @StockID IS NULL
        BEGIN
            SELECT N'调出单[' + @SourceBillNo + N']未出库!' AS Msg
            RETURN
        END
        IF EXISTS (SELECT 1 FROM #QLines q
                   WHERE NOT EXISTS (SELECT 1 FROM SD_Inv_MoveSize s WHERE s.CompanyID = @CompanyID AND s.BillNo = @SourceBillNo
                                     AND s.MaterialID = q.MaterialID AND s.SizeID = q.SizeID))
        BEGIN
            SELECT N'入库的货品不在调出单[' + @SourceBillNo + N']中!' AS Msg
            RETURN
        END
        UPDATE SD_Inv_MoveSize
        SET    InQty = ISNULL((SELECT SUM(q.Qty) FROM #QLines q WHERE q.MaterialID = SD_Inv_MoveSize.MaterialID AND q.SizeID = SD_Inv_MoveSize.SizeID), 0)
        WHERE  CompanyID = @CompanyID AND BillNo = @SourceBillNo
        UPDATE SD_Inv_MoveDetail
        SET    InQty = (SELECT SUM(s.InQty) FROM SD_Inv_MoveSize s WHERE s.CompanyID = SD_Inv_MoveDetail.CompanyID
                        AND s.BillNo = SD_Inv_MoveDetail.BillNo AND s.Sequence = SD_Inv_MoveDetail.Sequence)
        WHERE  CompanyID = @CompanyID AND BillNo = @SourceBillNo
        UPDATE SD_Inv_MoveMaster
        SET    BillTypeID = 'Inv_MovIn', InBillStatus = '4', InQty = @Qty, InOperator = @Operator, InChecker = @Operator,
               InCheckDate = GETDATE(), InDate = GETDATE(), ModifyDTM = GETDATE()
        WHERE  CompanyID = @CompanyID AND BillNo = @SourceBillNo
        SET @BillNo = @SourceBillNo
    END
    ELSE
    BEGIN
        SELECT @StockID = StockID FROM vwQUAVABEX_InBill
        WHERE  CompanyID = @CompanyID AND BillNo = @SourceBillNo AND BillTypeID = @SourceBillTypeID AND BillStatus = '4'
        IF @StockID IS NULL
        BEGIN
            SELECT N'来源单据[' + @SourceBillNo + N']未生效!' AS Msg
            RETURN
        END
        IF EXISTS (SELECT 1 FROM SD_Pur_ReceiptMaster WHERE CompanyID = @CompanyID AND BillNo = @SourceBillNo AND BusinessStatus = '1')
        BEGIN
            SELECT N'生成失败: 已经产生下游单据!' AS Msg
            RETURN
        END
        UPDATE SD_Pur_ReceiptMaster SET BusinessStatus = '1' WHERE CompanyID = @CompanyID AND BillNo = @SourceBillNo
        SET @Prefix = 'TI' + CONVERT(varchar(6), GETDATE(), 12)
        EXEC spSys_GetMaxBillNoNoLimit @CompanyID, 'SD_Inv_TransMaster', 'BillNo', @Prefix, 1, '0', @BillNo OUTPUT
        INSERT INTO SD_Inv_TransMaster (CompanyID, BillNo, BillTypeID, BillDate, StockID, SourceBillNo, SourcebtID, Qty, BillStatus, Operator)
        VALUES (@CompanyID, @BillNo, 'Inv_TransIn', GETDATE(), @StockID, @SourceBillNo, @SourceBillTypeID, @Qty, '4', @Operator)
        EXEC spQUAVABEX_SaveLines @CompanyID, @BillNo, '', 'SD_Inv_TransSize', 'Qty'
    END
    EXEC spQUAVABEX_StockChange @CompanyID, @StockID, 1
    SELECT @BillNo AS NewBillNo
GO

-- 一键出库（#Wms_MaterialBoxDetail 的出库数量）：调拨申请单产生调出单（待审核）；发货单、采购退货单产生已生效的
-- 出库单 Inv_TransOut 并扣减仓库库存，来源单据记为已出库（BusinessStatus 1，已出库的拒绝）。T0 NewBillNo 为成功，
-- 否则 Msg 为原因
CREATE PROCEDURE spQUAVABEX_CreateOutBill
    @CompanyID nvarchar(50),
    @SourceBillNo nvarchar(50),
    @SourceBillTypeID nvarchar(50),
    @Operator nvarchar(50)
AS
    DECLARE @BillNo nvarchar(50), @StockID nvarchar(50), @InStockID nvarchar(50), @Done nvarchar(10), @Qty int, @Prefix nvarchar(20)
    CREATE TABLE #QLines (MaterialID nvarchar(50), SizeID nvarchar(50), Qty int)
    INSERT INTO #QLines (MaterialID, SizeID, Qty)
    SELECT MaterialID, SizeID, ShipQty FROM #Wms_MaterialBoxDetail WHERE ISNULL(ShipQty, 0) <> 0
    IF NOT EXISTS (SELECT 1 FROM #QLines)
    BEGIN
        SELECT N'没有出库数量!' AS Msg
        RETURN
    END
    SELECT @StockID = StockID, @InStockID = InStockID, @Done = BusinessStatus FROM vwQUAVABEX_OutBill
    WHERE  CompanyID = @CompanyID AND BillNo = @SourceBillNo AND BillTypeID = @SourceBillTypeID AND BillStatus = '4'
    IF @StockID IS NULL
    BEGIN
        SELECT N'来源单据[' + @SourceBillNo + N']未生效!' AS Msg
        RETURN
    END
    IF @SourceBillTypeID = 'Inv_MovReq'
        EXEC spQUAVABEX_CreateMoveOut @CompanyID, @SourceBillNo, @StockID, @InStockID, @Operator, '', @BillNo OUTPUT
    ELSE
    BEGIN
        IF @Done = '1'
        BEGIN
            SELECT N'生成失败: 已经产生下游单据!' AS Msg
            RETURN
        END
        UPDATE SD_Sal_ShipMaster SET BusinessStatus = '1' WHERE CompanyID = @CompanyID AND BillNo = @SourceBillNo AND BillTypeID = @SourceBillTypeID
        UPDATE SD_Pur_RejectMaster SET BusinessStatus = '1' WHERE CompanyID = @CompanyID AND BillNo = @SourceBillNo AND BillTypeID = @SourceBillTypeID
        SELECT @Qty = SUM(Qty) FROM #QLines
        SET @Prefix = 'TO' + CONVERT(varchar(6), GETDATE(), 12)
        EXEC spSys_GetMaxBillNoNoLimit @CompanyID, 'SD_Inv_TransMaster', 'BillNo', @Prefix, 1, '0', @BillNo OUTPUT
        INSERT INTO SD_Inv_TransMaster (CompanyID, BillNo, BillTypeID, BillDate, StockID, SourceBillNo, SourcebtID, Qty, BillStatus, Operator)
        VALUES (@CompanyID, @BillNo, 'Inv_TransOut', GETDATE(), @StockID, @SourceBillNo, @SourceBillTypeID, @Qty, '4', @Operator)
        EXEC spQUAVABEX_SaveLines @CompanyID, @BillNo, '', 'SD_Inv_TransSize', 'Qty'
        EXEC spQUAVABEX_StockChange @CompanyID, @StockID, -1
    END
    SELECT @BillNo AS NewBillNo
GO

-- 门店订单（#MatSizeQty 的条码数量）产生调拨申请单；@APPID 记入 QUAVABEX_BillCreateLog
CREATE PROCEDURE spQUAVABEX_CreateMoveReqBill
    @CompanyID nvarchar(50),
    @ManualBillNo nvarchar(99) = '',
    @UserID nvarchar(50),
    @OutStockID nvarchar(50),
    @InStockID nvarchar(50),
    @APPID nvarchar(100) = ''
AS
    DECLARE @BillNo nvarchar(50), @Qty int, @Prefix nvarchar(20)
    CREATE TABLE #QLines (MaterialID nvarchar(50), SizeID nvarchar(50), Qty int)
    INSERT INTO #QLines (MaterialID, SizeID, Qty)
    SELECT MaterialID, SizeID, CAST(Qty AS int) FROM #MatSizeQty WHERE ISNULL(Qty, 0) <> 0
    IF NOT EXISTS (SELECT 1 FROM #QLines)
    BEGIN
        SELECT N'没有调拨数量!' AS Msg
        RETURN
    END
    SELECT @Qty = SUM(Qty) FROM #QLines
    SET @Prefix = 'MR' + CONVERT(varchar(6), GETDATE(), 12)
    EXEC spSys_GetMaxBillNoNoLimit @CompanyID, 'SD_Inv_MoveReqMaster', 'BillNo', @Prefix, 1, '0', @BillNo OUTPUT
    INSERT INTO SD_Inv_MoveReqMaster (CompanyID, BillNo, BillTypeID, ManualBillNo, BillDate, OutStockID, InStockID, BillStatus, Qty,
                                      Operator, BusinessStatus, ModifyDTM)
    VALUES (@CompanyID, @BillNo, 'Inv_MovReq', @ManualBillNo, GETDATE(), @OutStockID, @InStockID, '0', @Qty, @UserID, '0', GETDATE())
    EXEC spQUAVABEX_SaveLines @CompanyID, @BillNo, 'SD_Inv_MoveReqDetail', 'SD_Inv_MoveReqSize', 'Qty'
    INSERT INTO QUAVABEX_BillCreateLog (CompanyID, APPID, SourceBillNo, BillTypeID, CreateTime)
    VALUES (@CompanyID, @APPID, @BillNo, 'Inv_MovReq', GETDATE())
    SELECT @BillNo AS BillNo, 'Inv_MovReq' AS BillTypeID
GO

-- 门店订单（#MatSizeQty 的条码数量）直接产生调出单（待审核）；@APPID 记入 QUAVABEX_BillCreateLog
CREATE PROCEDURE spQUAVABEX_CreateBillFromQUAVABEX
    @CompanyID nvarchar(50),
    @ManualBillNo nvarchar(99) = '',
    @UserID nvarchar(50),
    @OutStockID nvarchar(50),
    @InStockID nvarchar(50),
    @APPID nvarchar(100) = ''
AS
    DECLARE @BillNo nvarchar(50)
    CREATE TABLE #QLines (MaterialID nvarchar(50), SizeID nvarchar(50), Qty int)
    INSERT INTO #QLines (MaterialID, SizeID, Qty)
    SELECT MaterialID, SizeID, CAST(Qty AS int) FROM #MatSizeQty WHERE ISNULL(Qty, 0) <> 0
    IF NOT EXISTS (SELECT 1 FROM #QLines)
    BEGIN
        SELECT N'没有调拨数量!' AS Msg
        RETURN
    END
    EXEC spQUAVABEX_CreateMoveOut @CompanyID, '', @OutStockID, @InStockID, @UserID, @ManualBillNo, @BillNo OUTPUT
    INSERT INTO QUAVABEX_BillCreateLog (CompanyID, APPID, SourceBillNo, BillTypeID, CreateTime)
    VALUES (@CompanyID, @APPID, @BillNo, 'Inv_MovOut', GETDATE())
    SELECT @BillNo AS BillNo, 'Inv_MovOut' AS BillTypeID
GO

-- 现货销售（#tm 的条码数量）：从 @StockID 发货给 @VendCustID 的已生效、已出库（BusinessStatus 1）发货单，扣减库存；
-- 同一 @AppNo 只产生一张。
-- T0 第一格为单号，否则为原因
CREATE PROCEDURE spQUAVABEX_CreateBillFromQUAVABEX_Spots
    @CompanyID nvarchar(50),
    @PersonnelID nvarchar(50) = '',
    @VendCustID nvarchar(50),
    @StockID nvarchar(50),
    @ManualBillNo nvarchar(99) = '',
    @Operator nvarchar(50),
    @AppNo nvarchar(100) = ''
AS
    DECLARE @BillNo nvarchar(50), @BarCode nvarchar(50), @Qty int, @Amount decimal(18,2), @Prefix nvarchar(20)
    SELECT @BillNo = SourceBillNo FROM QUAVABEX_BillCreateLog WHERE CompanyID = @CompanyID AND APPID = @AppNo AND @AppNo <> ''
    IF @BillNo IS NOT NULL
    BEGIN
        SELECT @BillNo AS BillNo
        RETURN
    END
    SELECT @BarCode = t.BarCode FROM #tm t WHERE NOT EXISTS (SELECT 1 FROM SD_Mat_MaterialSize b WHERE b.BarCode = t.BarCode)
    IF @BarCode IS NOT NULL
    BEGIN
        SELECT N'条码[' + @BarCode + N']不存在!' AS Msg
        RETURN
    END
    CREATE TABLE #QLines (MaterialID nvarchar(50), SizeID nvarchar(50), Qty int)
    INSERT INTO #QLines (MaterialID, SizeID, Qty)
    SELECT b.MaterialID, b.SizeID, SUM(t.Qty) FROM #tm t INNER JOIN SD_Mat_MaterialSize b ON b.BarCode = t.BarCode
    GROUP BY b.MaterialID, b.SizeID
    SELECT @BarCode = b.BarCode
    FROM   #QLines q
           INNER JOIN SD_Mat_MaterialSize b ON b.MaterialID = q.MaterialID AND b.SizeID = q.SizeID
           LEFT JOIN SD_Inv_MaterialDetailSize s ON s.CompanyID = @CompanyID AND s.StockID = @StockID
                                                 AND s.MaterialID = q.MaterialID AND s.SizeID = q.SizeID
    WHERE  ISNULL(s.ActualQty, 0) < q.Qty
    IF @BarCode IS NOT NULL
    BEGIN
        SELECT N'条码[' + @BarCode + N']库存不足!' AS Msg
        RETURN
    END
    SELECT @Qty = SUM(q.Qty), @Amount = SUM(q.Qty * ISNULL(p.RetailPrice, 0))
    FROM   #QLines q LEFT JOIN SD_Mat_MaterialParam p ON p.CompanyID = @CompanyID AND p.MaterialID = q.MaterialID
    SET @Prefix = 'SS' + CONVERT(varchar(6), GETDATE(), 12)
    EXEC spSys_GetMaxBillNoNoLimit @CompanyID, 'SD_Sal_ShipMaster', 'BillNo', @Prefix, 1, '0', @BillNo OUTPUT
    INSERT INTO SD_Sal_ShipMaster (CompanyID, BillNo, BillTypeID, StockID, VendCustID, BillDate, BillStatus, ManualBillNo, Operator,
                                   PersonnelID, Qty, RetailAmount, BusinessStatus, SourceBillType, ModifyDTM)
    VALUES (@CompanyID, @BillNo, 'Sal_Ship', @StockID, @VendCustID, GETDATE(), '4', @ManualBillNo, @Operator, @PersonnelID, @Qty,
            @Amount, '1', 'QUAVABEX', GETDATE())
    EXEC spQUAVABEX_SaveLines @CompanyID, @BillNo, 'SD_Sal_ShipDetail', 'SD_Sal_ShipSize', 'Qty'
    UPDATE SD_Sal_ShipDetail
    SET    RetailPrice = (SELECT p.RetailPrice FROM SD_Mat_MaterialParam p WHERE p.CompanyID = @CompanyID AND p.MaterialID = SD_Sal_ShipDetail.MaterialID)
    WHERE  CompanyID = @CompanyID AND BillNo = @BillNo
    EXEC spQUAVABEX_StockChange @CompanyID, @StockID, -1
    IF @AppNo <> ''
        INSERT INTO QUAVABEX_BillCreateLog (CompanyID, APPID, SourceBillNo, BillTypeID, CreateTime)
        VALUES (@CompanyID, @AppNo, @BillNo, 'Sal_Ship', GETDATE())
    SELECT @BillNo AS BillNo
GO

-- 按已生效的调拨申请单（#Wms_MaterialBoxDetail 的数量）产生调出单；T0 NewBillNo、NewBillTypeID，否则 Msg
CREATE PROCEDURE spQUAVABEX_CreateMoveBill4LJ
    @CompanyID nvarchar(50),
    @SourceBillNo nvarchar(50),
    @SourceBillTypeID nvarchar(50) = 'Inv_MovReq',
    @InOperator nvarchar(50)
AS
    DECLARE @BillNo nvarchar(50), @OutStockID nvarchar(50), @InStockID nvarchar(50), @ManualBillNo nvarchar(99)
    SELECT @OutStockID = OutStockID, @InStockID = InStockID, @ManualBillNo = ManualBillNo FROM SD_Inv_MoveReqMaster
    WHERE  CompanyID = @CompanyID AND BillNo = @SourceBillNo AND BillStatus = '4'
    IF @OutStockID IS NULL
    BEGIN
        SELECT N'调拨申请单[' + @SourceBillNo + N']未生效!' AS Msg
        RETURN
    END
    CREATE TABLE #QLines (MaterialID nvarchar(50), SizeID nvarchar(50), Qty int)
    INSERT INTO #QLines (MaterialID, SizeID, Qty)
    SELECT MaterialID, SizeID, ShipQty FROM #Wms_MaterialBoxDetail WHERE ISNULL(ShipQty, 0) <> 0
    IF NOT EXISTS (SELECT 1 FROM #QLines)
    BEGIN
        SELECT N'没有调拨数量!' AS Msg
        RETURN
    END
    EXEC spQUAVABEX_CreateMoveOut @CompanyID, @SourceBillNo, @OutStockID, @InStockID, @InOperator, @ManualBillNo, @BillNo OUTPUT
    UPDATE SD_Inv_MoveMaster SET InOperator = @InOperator WHERE CompanyID = @CompanyID AND BillNo = @BillNo
    SELECT @BillNo AS NewBillNo, 'Inv_MovOut' AS NewBillTypeID
GO

-- 销售订单：表头 #Wms_SalOrder_Master，明细 #Wms_MaterialBoxDetail(MaterialID, SizeID, ShipQty)；没有明细时不返回结果
CREATE PROCEDURE spQUAVABEX_CreateSalORderBill
    @CompanyID nvarchar(50),
    @BillTypeID nvarchar(50),
    @OperatorID nvarchar(50)
AS
    DECLARE @BillNo nvarchar(50), @Qty int, @Prefix nvarchar(20)
    CREATE TABLE #QLines (MaterialID nvarchar(50), SizeID nvarchar(50), Qty int)
    INSERT INTO #QLines (MaterialID, SizeID, Qty)
    SELECT MaterialID, SizeID, ShipQty FROM #Wms_MaterialBoxDetail WHERE ISNULL(ShipQty, 0) <> 0
    IF NOT EXISTS (SELECT 1 FROM #QLines) OR NOT EXISTS (SELECT 1 FROM #Wms_SalOrder_Master)
        RETURN
    SELECT @Qty = SUM(Qty) FROM #QLines
    SET @Prefix = 'SO' + CONVERT(varchar(6), GETDATE(), 12)
    EXEC spSys_GetMaxBillNoNoLimit @CompanyID, 'SD_Sal_OrderMaster', 'BillNo', @Prefix, 1, '0', @BillNo OUTPUT
    INSERT INTO SD_Sal_OrderMaster (CompanyID, BillNo, BillTypeID, ManualBillNo, BillDate, StockID, VendCustID, AmtCalcModeID,
                                    PersonnelID, AccountID, YearNo, SeasonID, BillStatus, BusinessStatus, Qty, Operator)
    SELECT @CompanyID, @BillNo, @BillTypeID, ManualBillNo, GETDATE(), StockID, VendCustID, AmtCalcModeID, PersonnelID, AccountID,
           YearNo, SeasonID, '0', '0', @Qty, @OperatorID
    FROM   #Wms_SalOrder_Master
    EXEC spQUAVABEX_SaveLines @CompanyID, @BillNo, 'SD_Sal_OrderDetail', 'SD_Sal_OrderSize', 'Qty'
    SELECT @BillNo AS NewBillNo
GO

-- 用户可收银的门店：用户的人员资料所属门店
CREATE PROCEDURE spQUAVABEX_GetPOSShop
    @CompanyID nvarchar(50),
    @UserID nvarchar(50)
AS
    SELECT s.ShopID, s.ShopCode, s.ShopName, s.StockID, st.StockName
    FROM   Bas_Shop s
           INNER JOIN Sys_User u ON u.UserID = @UserID
           INNER JOIN Bas_Personnel p ON p.CompanyID = @CompanyID AND p.PersonnelID = u.PersonnelID
           LEFT JOIN Bas_Stock st ON st.StockID = s.StockID AND st.Lan = 0
    WHERE  s.CompanyID = @CompanyID AND CHARINDEX(s.ShopID, ISNULL(p.ShopID, '')) > 0
    ORDER BY s.ShopCode
GO

-- 门店的收银参数（含班次方案 ClassProjectID）
CREATE PROCEDURE spSD_POS_GetShop
    @CompanyID nvarchar(50),
    @ModuleCode nvarchar(50) = 'SD_POS_PosSale',
    @UserID nvarchar(50) = '',
    @ShopID nvarchar(50),
    @FormLang nvarchar(10) = 'CN'
AS
    SELECT s.ShopID, s.ShopCode, s.ShopName, s.StockID, st.StockCode, st.StockName, p.ClassProjectID
    FROM   Bas_Shop s
           LEFT JOIN Bas_Stock st ON st.StockID = s.StockID AND st.Lan = 0
           LEFT JOIN MP_POS_ShopParam p ON p.CompanyID = s.CompanyID AND p.ShopID = s.ShopID
    WHERE  s.CompanyID = @CompanyID AND s.ShopID = @ShopID
GO

-- 条码解析：T0 BarCode, MaterialID, SizeID, MaterialCode, SizeName（公司启用的货品）
CREATE PROCEDURE spSD_POS_GetBarCodeInfo
    @CompanyID nvarchar(50),
    @BarCode nvarchar(50),
    @IsFormat nvarchar(20) = '0',
    @Sequence nvarchar(20) = '',
    @CardList nvarchar(200) = ''
AS
    IF @IsFormat = '1' SET @BarCode = UPPER(LTRIM(RTRIM(@BarCode)))
    SELECT a.BarCode, a.MaterialID, a.SizeID, m.MaterialCode, z.SizeName
    FROM   SD_Mat_MaterialSize a
           INNER JOIN SD_Mat_Material m ON m.MaterialID = a.MaterialID
           INNER JOIN SD_Mat_MaterialParam p ON p.CompanyID = @CompanyID AND p.MaterialID = a.MaterialID AND p.AllowUsed = 1
           LEFT JOIN SD_Mat_Size z ON z.SizeID = a.SizeID
    WHERE  a.BarCode = @BarCode
GO

-- 收银的货品及其零售价：T0 BarCode, SizeID, SizeCode, SizeName, ColorName, MaterialID, MaterialCode, MaterialShortName, RetailPrice, Qty
CREATE PROCEDURE spSD_POSGetMaterialByBarcode
    @CompanyID nvarchar(50),
    @ShopID nvarchar(50) = '',
    @SaleDate nvarchar(40) = '',
    @IsAllCard int = 0,
    @FormLanguage nvarchar(10) = 'CN',
    @MaterialID nvarchar(50),
    @SizeID nvarchar(50),
    @Barcode nvarchar(50) = ''
AS
    SELECT @Barcode AS BarCode, a.SizeID, z.SizeCode, z.SizeName, c.ColorName, m.MaterialID, m.MaterialCode, m.MaterialShortName,
           ISNULL(p.RetailPrice, m.ProRetailPrice) AS RetailPrice, 1 AS Qty
    FROM   SD_Mat_Material m
           INNER JOIN SD_Mat_MaterialSize a ON a.MaterialID = m.MaterialID AND a.SizeID = @SizeID
           LEFT JOIN SD_Mat_Size z ON z.SizeID = a.SizeID
           LEFT JOIN SD_Mat_Color c ON c.ColorID = m.ColorID
           LEFT JOIN SD_Mat_MaterialParam p ON p.CompanyID = @CompanyID AND p.MaterialID = m.MaterialID
    WHERE  m.MaterialID = @MaterialID
GO

-- 会员卡检查：T0 RetVal 1 与会员资料，或 RetVal -1 与原因
CREATE PROCEDURE spSD_Pos_CheckVIP
    @CompanyID nvarchar(50),
    @ShopID nvarchar(50) = '',
    @BillDate nvarchar(40) = '',
    @CheckCardCode nvarchar(50),
    @IsCheckVip nvarchar(10) = '1',
    @isHadGetCardCode nvarchar(10) = '0',
    @FormLang nvarchar(10) = 'CN',
    @CrmGuid nvarchar(50) = 'N'
AS
    IF NOT EXISTS (SELECT 1 FROM CRM_VipCard WHERE CompanyID = @CompanyID AND CardCode = @CheckCardCode)
    BEGIN
        SELECT '-1' AS RetVal, N'会员卡[' + @CheckCardCode + N']不存在!' AS RetMessage
        RETURN
    END
    SELECT '1' AS RetVal, '' AS RetMessage, CardCode AS VIPNO, CustomerName, Tel, Points, ShopID
    FROM   CRM_VipCard
    WHERE  CompanyID = @CompanyID AND CardCode = @CheckCardCode
GO

-- 小票查询：单号或小票号 @BillNo（空为全部），收银时间在区间内（只给日期的截止日含当天）；T0 零售单，T1 其明细
CREATE PROCEDURE spQUAVABEX_QuerySmallTicketNo
    @CompanyID nvarchar(50),
    @BillNo nvarchar(50) = '',
    @BeginTime nvarchar(40) = '',
    @EndTime nvarchar(40) = ''
AS
    IF LEN(ISNULL(@EndTime, '')) = 10 SET @EndTime = @EndTime + ' 23:59:59'
    SELECT a.BillNo, a.SmallTicketNo, a.BillTime, a.ShopID, s.ShopName, a.CashierID, u.UserName AS CashierName, a.VipID, a.PayAmount
    INTO   #Ticket
    FROM   MP_POS_SaleMaster a
           LEFT JOIN Bas_Shop s ON s.ShopID = a.ShopID
           LEFT JOIN Sys_User u ON u.UserID = a.CashierID
    WHERE  a.CompanyID = @CompanyID
    AND    (ISNULL(@BillNo, '') = '' OR a.BillNo = @BillNo OR a.SmallTicketNo = @BillNo)
    AND    (ISNULL(@BeginTime, '') = '' OR a.BillTime >= @BeginTime)
    AND    (ISNULL(@EndTime, '') = '' OR a.BillTime <= @EndTime)
    SELECT * FROM #Ticket ORDER BY BillTime, BillNo
    SELECT d.BillNo, d.Sequence, d.BarCode, d.MaterialCode, d.MaterialShortName, z.SizeName, d.Qty, d.Price, d.Discount, d.BalaPrice
    FROM   MP_POS_SaleDetail d
           INNER JOIN #Ticket t ON t.BillNo = d.BillNo
           LEFT JOIN SD_Mat_Size z ON z.SizeID = d.SizeID
    WHERE  d.CompanyID = @CompanyID
    ORDER BY d.BillNo, d.Sequence
GO

-- 收银：#POS_temp 的表头与 #POS_detail_temp 的明细存为零售单 @BillNo（空时按 @BillNopre 编号）、收款明细，扣减门店仓库存。
-- T0 BillNo, SmallTicketNo, BillTime, ShopName, CashierName, Qty, PayAmount
CREATE PROCEDURE spQUAVABEX_InsertPOSData
    @CompanyID nvarchar(50),
    @BillNopre nvarchar(50) = '',
    @BillNo nvarchar(50) = '',
    @NewBillNo nvarchar(64) = '' OUTPUT
AS
    DECLARE @StockID nvarchar(50)
    IF ISNULL(@BillNo, '') = ''
        EXEC spSys_GetMaxBillNoNoLimit @CompanyID, 'MP_POS_SaleMaster', 'BillNo', @BillNopre, 1, '0', @BillNo OUTPUT
    IF EXISTS (SELECT 1 FROM MP_POS_SaleMaster WHERE CompanyID = @CompanyID AND BillNo = @BillNo)
    BEGIN
        RAISERROR(N'零售单[%s]已存在!', 16, 1, @BillNo)
        RETURN
    END
    IF NOT EXISTS (SELECT 1 FROM #POS_detail_temp)
    BEGIN
        RAISERROR(N'零售单[%s]没有明细!', 16, 1, @BillNo)
        RETURN
    END
    SELECT @StockID = s.StockID FROM #POS_temp t INNER JOIN Bas_Shop s ON s.ShopID = t.ShopID
    INSERT INTO MP_POS_SaleMaster (CompanyID, BillNo, ShopID, StockID, BillTime, CashierID, PersonnelID, VipID, PayAmount, CashAmount,
                                   VIPIntegral, SmallTicketNo, BillStatus, Checker, CheckDate, ModifyDTM, OnDutyNo, Remark)
    SELECT @CompanyID, @BillNo, ShopID, @StockID, GETDATE(), CashierID, PersonnelID, VIPNO, Price, Price, 0, SmallTicketNo, 4, UserID,
           GETDATE(), GETDATE(), OnDutyNo, Remark
    FROM   #POS_temp
    INSERT INTO MP_POS_SaleDetail (CompanyID, BillNo, Sequence, MaterialID, MaterialCode, MaterialShortName, SizeID, BarCode, Qty,
                                   Discount, Price, BalaPrice)
    SELECT @CompanyID, @BillNo, ROW_NUMBER() OVER (ORDER BY MaterialCode, SizeID, BarCode), MaterialID, MaterialCode, MaterialShortName,
           SizeID, BarCode, PickQty, Discount, Price, balaPrice
    FROM   #POS_detail_temp
    INSERT INTO MP_POS_SaleReceiptDetail (CompanyID, BillNo, PayMethod, Amount, Remark)
    SELECT @CompanyID, @BillNo, PayMethod, Price, Remark FROM #POS_temp
    IF @StockID IS NOT NULL
    BEGIN
        CREATE TABLE #QLines (MaterialID nvarchar(50), SizeID nvarchar(50), Qty int)
        INSERT INTO #QLines (MaterialID, SizeID, Qty) SELECT MaterialID, SizeID, PickQty FROM #POS_detail_temp
        EXEC spQUAVABEX_StockChange @CompanyID, @StockID, -1
    END
    SET @NewBillNo = @BillNo
    SELECT a.BillNo, a.SmallTicketNo, CONVERT(varchar(19), a.BillTime, 120) AS BillTime, s.ShopName, u.UserName AS CashierName,
           (SELECT SUM(d.Qty) FROM MP_POS_SaleDetail d WHERE d.CompanyID = a.CompanyID AND d.BillNo = a.BillNo) AS Qty, a.PayAmount
    FROM   MP_POS_SaleMaster a
           LEFT JOIN Bas_Shop s ON s.ShopID = a.ShopID
           LEFT JOIN Sys_User u ON u.UserID = a.CashierID
    WHERE  a.CompanyID = @CompanyID AND a.BillNo = @BillNo
GO

-- 出库库存检查：Sys_CalcProjectData 中 @SourceGUID 的货品尺码数量与 @StockID 库存比较，返回库存不足的行
-- (MaterialID, SizeName, Qty, ActualQty)，然后删去这次检查的数据。@RetVal 1 为库存足够
CREATE PROCEDURE spSD_CheckInvSizeGrid
    @CompanyID nvarchar(50),
    @OpType int = 1,
    @StockID nvarchar(50),
    @MaterialID nvarchar(4000) = '',
    @UserID nvarchar(50) = '',
    @BillNo nvarchar(50) = '',
    @BillTypeID nvarchar(50) = '',
    @SrcBillNo nvarchar(50) = '',
    @SourceGUID nvarchar(50),
    @FormLang nvarchar(10) = 'CN',
    @RetVal int = 0 OUTPUT,
    @ParamValue nvarchar(20) = '' OUTPUT,
    @RetMessage nvarchar(200) = '' OUTPUT
AS
    SELECT c.MaterialID, z.SizeName, c.Qty, ISNULL(i.ActualQty, 0) AS ActualQty
    INTO   #Short
    FROM   (SELECT MaterialID, SizeID, SUM(Qty) AS Qty FROM Sys_CalcProjectData
            WHERE CompanyID = @CompanyID AND CurGUID = @SourceGUID GROUP BY MaterialID, SizeID) c
           LEFT JOIN SD_Inv_MaterialDetailSize i ON i.CompanyID = @CompanyID AND i.StockID = @StockID
                                                 AND i.MaterialID = c.MaterialID AND i.SizeID = c.SizeID
           LEFT JOIN SD_Mat_Size z ON z.SizeID = c.SizeID
    WHERE  ISNULL(i.ActualQty, 0) < c.Qty
    DELETE FROM Sys_CalcProjectData WHERE CompanyID = @CompanyID AND CurGUID = @SourceGUID
    SET @RetVal = 1
    SET @RetMessage = ''
    IF EXISTS (SELECT 1 FROM #Short)
    BEGIN
        SET @RetVal = 0
        SET @RetMessage = N'库存不足'
    END
    SELECT * FROM #Short ORDER BY MaterialID, SizeName
GO

-- 网销订单列表：@SqlFilter 为条件文字（订单栏位与 VendCustName），第 @IndexStart+1 到 @IndexEnd 行，按单据日期倒序
CREATE PROCEDURE spBC_SalMasterGetBillList
    @SqlFilter nvarchar(4000) = '',
    @IndexStart int = 0,
    @IndexEnd int = 2000
AS
    DECLARE @Sql nvarchar(4000)
    IF ISNULL(@SqlFilter, '') = '' SET @SqlFilter = '1 = 1'
    SET @Sql = 'SELECT BillNo, BillDate, VendCustID, VendCustName, Receiver, Qty, Amount, BillStatus, OperStatus, CheckDate FROM'
        + ' (SELECT ROW_NUMBER() OVER (ORDER BY x.BillDate DESC, x.BillNo) AS RowNum, x.* FROM (SELECT a.*, c.VendCustName'
        + ' FROM BC_Sal_OrderMaster a LEFT JOIN Bas_InterCompany c ON c.VendCustID = a.VendCustID AND c.Lan = 0) x WHERE '
        + @SqlFilter + ') t WHERE RowNum > @IndexStart AND RowNum <= @IndexEnd ORDER BY RowNum'
    EXEC sp_executesql @Sql, N'@IndexStart int, @IndexEnd int', @IndexStart = @IndexStart, @IndexEnd = @IndexEnd
GO

-- 自动审核调拨单（@AuditType 4）：Inv_MovOut 出库审核（调出仓扣库存）；Inv_MovIn 入库审核（已出库的单据，调入数量
-- 未填时取调出数量，调入仓加库存，单据变为 Inv_MovIn）。写审核流程，@RetVal 1；不能审核时 RAISERROR
CREATE PROCEDURE spWMS_AuditBillAuto
    @RetVal int = -1 OUTPUT,
    @CompanyID nvarchar(50),
    @BillNo nvarchar(50),
    @BillTypeID nvarchar(50),
    @Checker nvarchar(50),
    @AuditType int = 4,
    @FormLang nvarchar(10) = 'CN'
AS
    DECLARE @OutStatus nvarchar(20), @InStatus nvarchar(20), @StockID nvarchar(50)
    SET @RetVal = -1
    IF @BillTypeID NOT IN ('Inv_MovOut', 'Inv_MovIn')
    BEGIN
        RAISERROR(N'单据类型[%s]不能自动审核!', 16, 1, @BillTypeID)
        RETURN
    END
    SELECT @OutStatus = OutBillStatus, @InStatus = InBillStatus,
           @StockID = CASE WHEN @BillTypeID = 'Inv_MovOut' THEN OutStockID ELSE InStockID END
    FROM   SD_Inv_MoveMaster
    WHERE  CompanyID = @CompanyID AND BillNo = @BillNo AND BillTypeID IN ('Inv_MovOut', 'Inv_MovIn')
    IF @StockID IS NULL
    BEGIN
        RAISERROR(N'调拨单[%s]不存在!', 16, 1, @BillNo)
        RETURN
    END
    IF (@BillTypeID = 'Inv_MovOut' AND @OutStatus = '4') OR (@BillTypeID = 'Inv_MovIn' AND @InStatus = '4')
    BEGIN
        RAISERROR(N'调拨单[%s]已审核!', 16, 1, @BillNo)
        RETURN
    END
    IF @BillTypeID = 'Inv_MovIn' AND ISNULL(@OutStatus, '') <> '4'
    BEGIN
        RAISERROR(N'调拨单[%s]未出库!', 16, 1, @BillNo)
        RETURN
    END
    CREATE TABLE #QLines (MaterialID nvarchar(50), SizeID nvarchar(50), Qty int)
    IF @BillTypeID = 'Inv_MovOut'
    BEGIN
        INSERT INTO #QLines (MaterialID, SizeID, Qty)
        SELECT MaterialID, SizeID, OutQty FROM SD_Inv_MoveSize WHERE CompanyID = @CompanyID AND BillNo = @BillNo
        EXEC spQUAVABEX_StockChange @CompanyID, @StockID, -1
        UPDATE SD_Inv_MoveMaster
        SET    OutBillStatus = '4', OutChecker = @Checker, OutCheckDate = GETDATE(), OutDate = ISNULL(OutDate, GETDATE()), ModifyDTM = GETDATE()
        WHERE  CompanyID = @CompanyID AND BillNo = @BillNo
    END
    ELSE
    BEGIN
        UPDATE SD_Inv_MoveSize SET InQty = OutQty WHERE CompanyID = @CompanyID AND BillNo = @BillNo AND InQty IS NULL
        UPDATE SD_Inv_MoveDetail SET InQty = OutQty WHERE CompanyID = @CompanyID AND BillNo = @BillNo AND InQty IS NULL
        INSERT INTO #QLines (MaterialID, SizeID, Qty)
        SELECT MaterialID, SizeID, InQty FROM SD_Inv_MoveSize WHERE CompanyID = @CompanyID AND BillNo = @BillNo
        EXEC spQUAVABEX_StockChange @CompanyID, @StockID, 1
        UPDATE SD_Inv_MoveMaster
        SET    BillTypeID = 'Inv_MovIn', InBillStatus = '4', InQty = (SELECT SUM(Qty) FROM #QLines), InChecker = @Checker,
               InCheckDate = GETDATE(), InDate = GETDATE(), ModifyDTM = GETDATE()
        WHERE  CompanyID = @CompanyID AND BillNo = @BillNo
    END
    INSERT INTO Sys_AF_AuditFlow (CompanyID, BillKey1, BillKey2, ModuleCode, LevelID, Sequence, AuditResult, AuditTime, AuditUserID,
                                  AuditType, ModifyDTM)
    VALUES (@CompanyID, @BillNo, @BillTypeID, 'SD_Inv_Move', '1', 1, '1', GETDATE(), @Checker, CAST(@AuditType AS nvarchar(10)), GETDATE())
    SET @RetVal = 1
GO

-- 查询发货单前：按 @WhereScript（以 AND 开头的条件）把未生效发货单的数量重算为其货品明细之和
CREATE PROCEDURE spSD_ExecOPBeforeGetBill
    @CompanyID nvarchar(50),
    @BillTypeID nvarchar(50),
    @WhereScript nvarchar(4000) = '',
    @FormLang nvarchar(10) = 'CN'
AS
    DECLARE @Sql nvarchar(4000)
    IF @BillTypeID = 'Sal_Ship'
    BEGIN
        SET @Sql = 'UPDATE SD_Sal_ShipMaster SET Qty = (SELECT SUM(d.Qty) FROM SD_Sal_ShipDetail d'
            + ' WHERE d.CompanyID = SD_Sal_ShipMaster.CompanyID AND d.BillNo = SD_Sal_ShipMaster.BillNo)'
            + ' WHERE ISNULL(BillStatus, ''0'') <> ''4'' AND EXISTS (SELECT 1 FROM SD_Sal_ShipDetail d'
            + ' WHERE d.CompanyID = SD_Sal_ShipMaster.CompanyID AND d.BillNo = SD_Sal_ShipMaster.BillNo)' + ISNULL(@WhereScript, '')
        EXEC (@Sql)
    END
GO

-- 储位间移库：#StorerMoveLines(OldStorerID, NewStorerID, MaterialID, SizeID, Qty) 从旧储位移到新储位；储位不存在或
-- 旧储位数量不足时 RAISERROR。T0 为移动的行数
CREATE PROCEDURE spEWMS_StorerMove
    @CompanyID nvarchar(50),
    @StockID nvarchar(50)
AS
    IF EXISTS (SELECT 1 FROM #StorerMoveLines m
               WHERE NOT EXISTS (SELECT 1 FROM Wms_Bas_Storer s WHERE s.CompanyID = @CompanyID AND s.StockID = @StockID AND s.StorerID = m.OldStorerID)
               OR NOT EXISTS (SELECT 1 FROM Wms_Bas_Storer s WHERE s.CompanyID = @CompanyID AND s.StockID = @StockID AND s.StorerID = m.NewStorerID))
    BEGIN
        RAISERROR(N'储位不存在!', 16, 1)
        RETURN
    END
    IF EXISTS (SELECT 1 FROM (SELECT OldStorerID, MaterialID, SizeID, SUM(Qty) AS Qty FROM #StorerMoveLines
                              GROUP BY OldStorerID, MaterialID, SizeID) m
               LEFT JOIN Wms_Inv_MaterialStorer s ON s.CompanyID = @CompanyID AND s.StockID = @StockID AND s.StorerID = m.OldStorerID
                                                  AND s.MaterialID = m.MaterialID AND s.SizeID = m.SizeID
               WHERE ISNULL(s.StorerQty, 0) < m.Qty)
    BEGIN
        RAISERROR(N'储位库存不足!', 16, 1)
        RETURN
    END
    UPDATE Wms_Inv_MaterialStorer
    SET    StorerQty = StorerQty - (SELECT SUM(m.Qty) FROM #StorerMoveLines m WHERE m.OldStorerID = Wms_Inv_MaterialStorer.StorerID
                                    AND m.MaterialID = Wms_Inv_MaterialStorer.MaterialID AND m.SizeID = Wms_Inv_MaterialStorer.SizeID)
    WHERE  CompanyID = @CompanyID AND StockID = @StockID
    AND    EXISTS (SELECT 1 FROM #StorerMoveLines m WHERE m.OldStorerID = Wms_Inv_MaterialStorer.StorerID
                   AND m.MaterialID = Wms_Inv_MaterialStorer.MaterialID AND m.SizeID = Wms_Inv_MaterialStorer.SizeID)
    UPDATE Wms_Inv_MaterialStorer
    SET    StorerQty = StorerQty + (SELECT SUM(m.Qty) FROM #StorerMoveLines m WHERE m.NewStorerID = Wms_Inv_MaterialStorer.StorerID
                                    AND m.MaterialID = Wms_Inv_MaterialStorer.MaterialID AND m.SizeID = Wms_Inv_MaterialStorer.SizeID)
    WHERE  CompanyID = @CompanyID AND StockID = @StockID
    AND    EXISTS (SELECT 1 FROM #StorerMoveLines m WHERE m.NewStorerID = Wms_Inv_MaterialStorer.StorerID
                   AND m.MaterialID = Wms_Inv_MaterialStorer.MaterialID AND m.SizeID = Wms_Inv_MaterialStorer.SizeID)
    INSERT INTO Wms_Inv_MaterialStorer (CompanyID, StockID, StorerID, MaterialID, SizeID, StorerQty)
    SELECT @CompanyID, @StockID, m.NewStorerID, m.MaterialID, m.SizeID, SUM(m.Qty)
    FROM   #StorerMoveLines m
    WHERE  NOT EXISTS (SELECT 1 FROM Wms_Inv_MaterialStorer s WHERE s.CompanyID = @CompanyID AND s.StockID = @StockID
                       AND s.StorerID = m.NewStorerID AND s.MaterialID = m.MaterialID AND s.SizeID = m.SizeID)
    GROUP BY m.NewStorerID, m.MaterialID, m.SizeID
    SELECT COUNT(1) AS MoveCount FROM #StorerMoveLines
GO

-- 储位调整：#StorerInvMove 每行从旧储位移到新储位（储位 ID 为空时按储位编码找）
CREATE PROCEDURE spEWMS_Inv_StorerAdjust2
    @CompanyID nvarchar(50),
    @StockID nvarchar(50),
    @MoveType int = 0,
    @PersonnelID nvarchar(50) = '',
    @UserID nvarchar(50) = '',
    @WaveBillNo nvarchar(50) = ''
AS
    CREATE TABLE #StorerMoveLines (OldStorerID nvarchar(50), NewStorerID nvarchar(50), MaterialID nvarchar(50), SizeID nvarchar(50), Qty int)
    INSERT INTO #StorerMoveLines (OldStorerID, NewStorerID, MaterialID, SizeID, Qty)
    SELECT CASE WHEN ISNULL(m.OldStorerID, '') = ''
                THEN (SELECT s.StorerID FROM Wms_Bas_Storer s WHERE s.CompanyID = @CompanyID AND s.StockID = @StockID AND s.StorerCode = m.OldStorerCode)
                ELSE m.OldStorerID END,
           CASE WHEN ISNULL(m.NewStorerID, '') = ''
                THEN (SELECT s.StorerID FROM Wms_Bas_Storer s WHERE s.CompanyID = @CompanyID AND s.StockID = @StockID AND s.StorerCode = m.NewStorerCode)
                ELSE m.NewStorerID END,
           m.MaterialID, m.SizeID, m.Qty
    FROM   #StorerInvMove m
    EXEC spEWMS_StorerMove @CompanyID, @StockID
GO

-- 货品多尺码从 @OldStorerID 移到 @NewStorerID（#StorerInvMove(MaterialID, SizeID, Qty)）
CREATE PROCEDURE spEWMS_Inv_StorerMaterialAdjust
    @CompanyID nvarchar(50),
    @StockID nvarchar(50),
    @OldStorerID nvarchar(50),
    @NewStorerID nvarchar(50),
    @MoveType int = 0,
    @PersonnelID nvarchar(50) = '',
    @UserID nvarchar(50) = '',
    @WaveBillNo nvarchar(50) = ''
AS
    CREATE TABLE #StorerMoveLines (OldStorerID nvarchar(50), NewStorerID nvarchar(50), MaterialID nvarchar(50), SizeID nvarchar(50), Qty int)
    INSERT INTO #StorerMoveLines (OldStorerID, NewStorerID, MaterialID, SizeID, Qty)
    SELECT @OldStorerID, @NewStorerID, MaterialID, SizeID, Qty FROM #StorerInvMove
    EXEC spEWMS_StorerMove @CompanyID, @StockID
GO
