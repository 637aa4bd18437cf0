-- Stored procedures of the e-commerce warehouse (api/EWS delivery orders, the EWS labels of api/WMS in
-- 001 Lgc_EWS_Pick) and the stock moves and put-away suggestions they share with the WMS; tables: db/40_ews.sql,
-- db/25_lgcwms.sql

-- A delivery order from the temp tables #EWS_Out_Order* the caller filled (api/EWS ExcuteCreateOutBill, in
-- its transaction): a new OutBillID for company @CompanyID, warehouse @StockID. T0: Code 0, OutBillID,
-- OrderBillNo; or Code -1 and the message when the order is already there
CREATE PROCEDURE spEWS_CreateOrder
    @OutBillID int = 0 OUTPUT,
    @CompanyID nvarchar(50),
    @StockID nvarchar(50),
    @OutBillNo nvarchar(50)
AS
    IF EXISTS (SELECT 1 FROM EWS_Out_OrderMaster WHERE CompanyID = @CompanyID AND OrderBillNo = @OutBillNo)
    BEGIN
        SET @OutBillID = 0
        SELECT -1 AS Code, N'发货单已存在，不能重复创建！' AS Msg
        RETURN
    END
    SELECT @OutBillID = ISNULL(MAX(OutBillID), 0) + 1 FROM EWS_Out_OrderMaster
    INSERT INTO EWS_Out_OrderMaster (OutBillID, CompanyID, StockID, OrderBillNo, WarehouseCode, OrderType, OrderFlag,
        SourcePlatformCode, SourcePlatformName, CreateTime, PlaceOrderTime, PayTime, DownloadTime, LogisticsCode,
        LogisticsName, LogisticsAreaCode, ExpressCode, ShopNick, IsUrgency, BuyerMessage, WmsStatus, IsCancel, ModifyDTM)
    SELECT @OutBillID, @CompanyID, @StockID, @OutBillNo, WarehouseCode, OrderType, OrderFlag,
        SourcePlatformCode, SourcePlatformName, CreateTime, PlaceOrderTime, PayTime, DownloadTime, LogisticsCode,
        LogisticsName, LogisticsAreaCode, ExpressCode, ShopNick, IsUrgency, BuyerMessage, 0, 0, GETDATE()
    FROM #EWS_Out_OrderMaster
    INSERT INTO EWS_Out_OrderLine (OutBillID, Seq, OrderLineNo, SourceOrderCode, SubSourceOrderCode, PayNo, OwnerCode,
        ItemCode, ItemId, InventoryType, ItemName, ExtCode, PlanQty, RetailPrice, ActualPrice, DiscountAmount, BatchCode,
        ProduceCode, ProductDate, ExpireDate)
    SELECT @OutBillID, Seq, OrderLineNo, SourceOrderCode, SubSourceOrderCode, PayNo, OwnerCode,
        ItemCode, ItemId, InventoryType, ItemName, ExtCode, PlanQty, RetailPrice, ActualPrice, DiscountAmount, BatchCode,
        ProduceCode, ProductDate, ExpireDate
    FROM #EWS_Out_OrderLine
    INSERT INTO EWS_Out_OrderDeliveryRequirement (OutBillID, ScheduleType, ScheduleDay, ScheduleStartTime, ScheduleEndTime, DeliveryType)
    SELECT @OutBillID, ScheduleType, ScheduleDay, ScheduleStartTime, ScheduleEndTime, DeliveryType
    FROM #EWS_Out_OrderDeliveryRequirement
    INSERT INTO EWS_Out_OrderMasterOtherInfo (OutBillID, PayNo, OperatorCode, OperatorName, SellerNick, BuyerNick, TotalAmount,
        ItemAmount, DiscountAmount, Freight, ArAmount, GotAmount, ServiceFee, SellerMessage)
    SELECT @OutBillID, PayNo, OperatorCode, OperatorName, SellerNick, BuyerNick, TotalAmount,
        ItemAmount, DiscountAmount, Freight, ArAmount, GotAmount, ServiceFee, SellerMessage
    FROM #EWS_Out_OrderMasterOtherInfo
    INSERT INTO EWS_Out_OrderReceiverInfo (OutBillID, Company, BuyerName, ZipCode, Tel, Mobile, IdType, IdNumber, Email,
        CountryCode, Province, City, Area, Town, DetailAddress)
    SELECT @OutBillID, Company, BuyerName, ZipCode, Tel, Mobile, IdType, IdNumber, Email,
        CountryCode, Province, City, Area, Town, DetailAddress
    FROM #EWS_Out_OrderReceiverInfo
    INSERT INTO EWS_Out_OrderSenderInfo (OutBillID, Company, SenderName, ZipCode, Tel, Mobile, Email,
        CountryCode, Province, City, Area, Town, DetailAddress)
    SELECT @OutBillID, Company, SenderName, ZipCode, Tel, Mobile, Email,
        CountryCode, Province, City, Area, Town, DetailAddress
    FROM #EWS_Out_OrderSenderInfo
    SELECT 0 AS Code, @OutBillID AS OutBillID, @OutBillNo AS OrderBillNo
GO

-- Moves the quantities of #StorerInvMove (MaterialID, SizeID, Qty) from location @StorerID to @NewStorerID
-- of the warehouse and logs the move; @MoveLogID -1 when a location is not of the warehouse or the stock
-- of the first one is short
CREATE PROCEDURE spWMS_Inv_StorerAdjust2
    @MoveLogID int = 0 OUTPUT,
    @CompanyID nvarchar(50),
    @StockID nvarchar(50),
    @StorerID nvarchar(50),
    @NewStorerID nvarchar(50),
    @MoveType nvarchar(10),
    @PersonnelID nvarchar(50) = '',
    @Operator nvarchar(50) = '',
    @WaveBillNo nvarchar(50) = ''
AS
    SET @MoveLogID = -1
    IF (SELECT COUNT(*) FROM Wms_Bas_Storer WHERE CompanyID = @CompanyID AND StockID = @StockID AND StorerID IN (@StorerID, @NewStorerID))
        < (CASE WHEN @StorerID = @NewStorerID THEN 1 ELSE 2 END)
        RETURN
    SELECT MaterialID, SizeID, SUM(Qty) AS Qty INTO #MoveQty FROM #StorerInvMove GROUP BY MaterialID, SizeID
    IF EXISTS (SELECT 1 FROM #MoveQty m
               WHERE m.Qty > ISNULL((SELECT s.StorerQty FROM Wms_Inv_MaterialStorer s
                                     WHERE s.CompanyID = @CompanyID AND s.StockID = @StockID AND s.StorerID = @StorerID
                                       AND s.MaterialID = m.MaterialID AND s.SizeID = m.SizeID), 0))
        RETURN
    UPDATE s SET StorerQty = s.StorerQty - m.Qty
    FROM Wms_Inv_MaterialStorer s
         INNER JOIN #MoveQty m ON s.MaterialID = m.MaterialID AND s.SizeID = m.SizeID
    WHERE s.CompanyID = @CompanyID AND s.StockID = @StockID AND s.StorerID = @StorerID
    INSERT INTO Wms_Inv_MaterialStorer (CompanyID, StockID, StorerID, MaterialID, SizeID, StorerQty)
    SELECT @CompanyID, @StockID, @NewStorerID, m.MaterialID, m.SizeID, 0
    FROM #MoveQty m
    WHERE NOT EXISTS (SELECT 1 FROM Wms_Inv_MaterialStorer s WHERE s.CompanyID = @CompanyID AND s.StockID = @StockID
                      AND s.StorerID = @NewStorerID AND s.MaterialID = m.MaterialID AND s.SizeID = m.SizeID)
    UPDATE s SET StorerQty = s.StorerQty + m.Qty
    FROM Wms_Inv_MaterialStorer s
         INNER JOIN #MoveQty m ON s.MaterialID = m.MaterialID AND s.SizeID = m.SizeID
    WHERE s.CompanyID = @CompanyID AND s.StockID = @StockID AND s.StorerID = @NewStorerID
    SELECT @MoveLogID = ISNULL(MAX(MoveLogID), 0) + 1 FROM Wms_Inv_StorerMoveLog
    INSERT INTO Wms_Inv_StorerMoveLog (MoveLogID, CompanyID, StockID, StorerID, NewStorerID, MoveType, MaterialID, SizeID,
        Qty, PersonnelID, Operator, WaveBillNo, ModifyDTM)
    SELECT @MoveLogID, @CompanyID, @StockID, @StorerID, @NewStorerID, @MoveType, MaterialID, SizeID,
        Qty, @PersonnelID, @Operator, @WaveBillNo, GETDATE()
    FROM #MoveQty
GO

-- Put-away suggestion for #MatSizeQty (MaterialID, SizeID, Qty): the location of the warehouse (in the sub
-- areas @SubAreaIDS, of extent @ExtentCode when given; never the out location, kind 10, or the transit PL)
-- that holds most of the size, else the first empty one.
-- T0: MaterialID, MaterialCode, SizeID, SizeName, BarCode, Qty, StorerID, StorerCode ('' when none is free)
CREATE PROCEDURE spWms_Project_Calc_PutShelf
    @CompanyID nvarchar(50),
    @StockID nvarchar(50),
    @SubAreaIDS nvarchar(4000) = '',
    @ExtentCode nvarchar(50) = ''
AS
    DECLARE @Areas nvarchar(4000)
    SET @Areas = ',' + REPLACE(REPLACE(ISNULL(@SubAreaIDS, ''), '''', ''), ' ', '') + ','
    SELECT StorerID, StorerCode INTO #PutStorer FROM Wms_Bas_Storer
    WHERE CompanyID = @CompanyID AND StockID = @StockID AND AllowUsed = 1 AND IsFrozen = 0
      AND ISNULL(StorerKind, '') <> '10' AND StorerCode <> 'PL'
      AND (@Areas = ',,' OR CHARINDEX(',' + SubAreaID + ',', @Areas) > 0)
      AND (ISNULL(@ExtentCode, '') = '' OR ExtentCode = @ExtentCode)
    SELECT MaterialID, SizeID, SUM(CAST(Qty AS int)) AS Qty, CAST('' AS nvarchar(50)) AS StorerID
    INTO #PutLine FROM #MatSizeQty GROUP BY MaterialID, SizeID
    UPDATE #PutLine SET StorerID = ISNULL((SELECT TOP 1 s.StorerID FROM Wms_Inv_MaterialStorer s
                                            INNER JOIN #PutStorer p ON p.StorerID = s.StorerID
                                            WHERE s.CompanyID = @CompanyID AND s.StockID = @StockID AND s.StorerQty > 0
                                              AND s.MaterialID = #PutLine.MaterialID AND s.SizeID = #PutLine.SizeID
                                            ORDER BY s.StorerQty DESC, p.StorerCode), '')
    UPDATE #PutLine SET StorerID = ISNULL((SELECT TOP 1 p.StorerID FROM #PutStorer p
                                            WHERE NOT EXISTS (SELECT 1 FROM Wms_Inv_MaterialStorer s
                                                              WHERE s.CompanyID = @CompanyID AND s.StockID = @StockID
                                                                AND s.StorerID = p.StorerID AND s.StorerQty > 0)
                                            ORDER BY p.StorerCode), '')
    WHERE StorerID = ''
    SELECT l.MaterialID, m.MaterialCode, l.SizeID, z.SizeName, b.BarCode, l.Qty, l.StorerID, ISNULL(p.StorerCode, '') AS StorerCode
    FROM #PutLine l
         LEFT JOIN #PutStorer p ON p.StorerID = l.StorerID
         LEFT JOIN SD_Mat_Material m ON m.MaterialID = l.MaterialID
         LEFT JOIN SD_Mat_Size z ON z.SizeID = l.SizeID
         LEFT JOIN SD_Mat_MaterialSize b ON b.MaterialID = l.MaterialID AND b.SizeID = l.SizeID
    ORDER BY l.MaterialID, l.SizeID
GO

-- Pick lines of the replenishment bills of #BillList (BillNo, BillTypeID, SowingStorerID): the sizes still to
-- take down, from the locations of the warehouse holding them (in the sub areas @SubAreaIDList, of the extents
-- @ExtentCodeList when given; never the target location SowingStorerID, the out location, kind 10, or the
-- transit PL), the fullest first.
-- T0: BillNo, StorerID, StorerCode, MaterialID, MaterialCode, SizeID, SizeName, BarCode, Qty
CREATE PROCEDURE spEWS_ProjectCalcPickDetail
    @CompanyID nvarchar(50),
    @StockID nvarchar(50),
    @ExtentCodeList nvarchar(4000) = '',
    @SubAreaIDList nvarchar(4000) = ''
AS
    DECLARE @Areas nvarchar(4000), @Extents nvarchar(4000), @i int, @n int, @Take int
    SET @Areas = ',' + REPLACE(REPLACE(ISNULL(@SubAreaIDList, ''), '''', ''), ' ', '') + ','
    SET @Extents = ',' + REPLACE(REPLACE(ISNULL(@ExtentCodeList, ''), '''', ''), ' ', '') + ','
    SELECT d.BillNo, d.MaterialID, d.SizeID, SUM(d.Qty - d.PickQty) AS Qty INTO #PickNeed
    FROM EWS_Bill_ReplenishDetail d
         INNER JOIN #BillList b ON b.BillNo = d.BillNo
    WHERE d.CompanyID = @CompanyID AND d.Qty > d.PickQty
    GROUP BY d.BillNo, d.MaterialID, d.SizeID
    SELECT ROW_NUMBER() OVER (ORDER BY n.BillNo, n.MaterialID, n.SizeID, s.StorerQty DESC, b.StorerCode) AS RowNo,
           n.BillNo, s.StorerID, b.StorerCode, s.MaterialID, s.SizeID, CAST(s.StorerQty AS int) AS StorerQty, 0 AS Qty
    INTO #PickFrom
    FROM #PickNeed n
         INNER JOIN Wms_Inv_MaterialStorer s ON s.MaterialID = n.MaterialID AND s.SizeID = n.SizeID
         INNER JOIN Wms_Bas_Storer b ON b.CompanyID = s.CompanyID AND b.StorerID = s.StorerID
    WHERE s.CompanyID = @CompanyID AND s.StockID = @StockID AND s.StorerQty > 0 AND b.AllowUsed = 1 AND b.IsFrozen = 0
      AND s.StorerID NOT IN (SELECT ISNULL(SowingStorerID, '') FROM #BillList)
      AND ISNULL(b.StorerKind, '') <> '10' AND b.StorerCode <> 'PL'
      AND (@Areas = ',,' OR CHARINDEX(',' + b.SubAreaID + ',', @Areas) > 0)
      AND (@Extents = ',,' OR CHARINDEX(',' + b.ExtentCode + ',', @Extents) > 0)
    SELECT @n = COUNT(*) FROM #PickFrom
    SET @i = 1
    WHILE @i <= @n
    BEGIN
        SELECT @Take = CASE WHEN n.Qty < f.StorerQty THEN n.Qty ELSE f.StorerQty END
        FROM #PickFrom f
             INNER JOIN #PickNeed n ON n.BillNo = f.BillNo AND n.MaterialID = f.MaterialID AND n.SizeID = f.SizeID
        WHERE f.RowNo = @i
        IF @Take > 0
        BEGIN
            UPDATE #PickFrom SET Qty = @Take WHERE RowNo = @i
            UPDATE #PickNeed SET Qty = Qty - @Take
            WHERE BillNo = (SELECT BillNo FROM #PickFrom WHERE RowNo = @i)
              AND MaterialID = (SELECT MaterialID FROM #PickFrom WHERE RowNo = @i)
              AND SizeID = (SELECT SizeID FROM #PickFrom WHERE RowNo = @i)
        END
        SET @i = @i + 1
    END
    SELECT f.BillNo, f.StorerID, f.StorerCode, f.MaterialID, m.MaterialCode, f.SizeID, z.SizeName, b.BarCode, f.Qty
    FROM #PickFrom f
         LEFT JOIN SD_Mat_Material m ON m.MaterialID = f.MaterialID
         LEFT JOIN SD_Mat_Size z ON z.SizeID = f.SizeID
         LEFT JOIN SD_Mat_MaterialSize b ON b.MaterialID = f.MaterialID AND b.SizeID = f.SizeID
    WHERE f.Qty > 0
    ORDER BY f.RowNo
GO

-- Check and print data of the picked orders (an empty filter takes all): T0 one row per order (its pick
-- bill, OutStatus, logistics and receiver), T1 the sizes to check (Qty, CheckQty 0)
CREATE PROCEDURE spEWS_GetPrintData
    @CompanyID nvarchar(50),
    @StockID nvarchar(50) = '',
    @Type int = 3,
    @WaveBillNo nvarchar(50) = '',
    @PickBillNo nvarchar(50) = '',
    @OrderBillNo nvarchar(50) = '',
    @LogisticsCode nvarchar(50) = '',
    @OrderOutNo nvarchar(50) = '',
    @PickBillType nvarchar(50) = '',
    @PickBillStatus nvarchar(50) = '',
    @DteStr nvarchar(50) = '',
    @DteEnd nvarchar(50) = '',
    @IsAll nvarchar(50) = ''
AS
    SELECT p.WaveBillNo, d.PickBillNo, d.orderOutNo AS OrderOutNo, d.OutBillID, d.OutStatus, m.OrderBillNo,
           m.LogisticsCode, m.LogisticsName, m.ExpressCode, m.ShopNick, m.BuyerMessage,
           r.BuyerName, r.Mobile, r.Tel, r.Province, r.City, r.Area, r.DetailAddress
    INTO #PrintOrder
    FROM EWS_Out_PickBillDetail d
         INNER JOIN EWS_Out_PickBillMaster p ON p.CompanyID = d.CompanyID AND p.PickBillNo = d.PickBillNo
         INNER JOIN EWS_Out_OrderMaster m ON m.OutBillID = d.OutBillID
         LEFT JOIN EWS_Out_OrderReceiverInfo r ON r.OutBillID = d.OutBillID
    WHERE d.CompanyID = @CompanyID AND d.OutStatus <> -1
      AND (ISNULL(@StockID, '') = '' OR p.StockID = @StockID)
      AND (ISNULL(@WaveBillNo, '') = '' OR p.WaveBillNo = @WaveBillNo)
      AND (ISNULL(@PickBillNo, '') = '' OR d.PickBillNo = @PickBillNo)
      AND (ISNULL(@OrderBillNo, '') = '' OR m.OrderBillNo = @OrderBillNo)
      AND (ISNULL(@LogisticsCode, '') = '' OR m.LogisticsCode = @LogisticsCode)
      AND (ISNULL(@OrderOutNo, '') = '' OR d.orderOutNo = @OrderOutNo)
      AND (ISNULL(@PickBillType, '') = '' OR p.PickBillType = @PickBillType)
      AND (ISNULL(@PickBillStatus, '') = '' OR p.PickBillStatus = @PickBillStatus)
      AND (ISNULL(@DteStr, '') = '' OR d.PickTime >= @DteStr)
      AND (ISNULL(@DteEnd, '') = '' OR d.PickTime <= @DteEnd)
    SELECT * FROM #PrintOrder ORDER BY PickBillNo, OrderOutNo
    SELECT s.PickBillNo, s.orderOutNo AS OrderOutNo, s.MaterialID, m.MaterialCode, s.SizeID, z.SizeName, b.BarCode,
           s.Qty, 0 AS CheckQty
    FROM EWS_Out_PickBillSize s
         INNER JOIN #PrintOrder o ON o.PickBillNo = s.PickBillNo AND o.OrderOutNo = s.orderOutNo
         LEFT JOIN SD_Mat_Material m ON m.MaterialID = s.MaterialID
         LEFT JOIN SD_Mat_Size z ON z.SizeID = s.SizeID
         LEFT JOIN SD_Mat_MaterialSize b ON b.MaterialID = s.MaterialID AND b.SizeID = s.SizeID
    WHERE s.CompanyID = @CompanyID AND s.PickStatus <> -1
    ORDER BY s.PickBillNo, s.orderOutNo, m.MaterialCode, z.SizeName
GO

-- Check of a picked order (EWS_Exec_OutBillCheck, in the caller's transaction): its pick lines become
-- OutStatus 2, the order WmsStatus 4. A row (Code -1, message) is the refusal: no such order in the
-- warehouse, cancelled, not fully picked, or already checked
CREATE PROCEDURE spEWS_OutBillCheck
    @CompanyID nvarchar(50),
    @StockID nvarchar(50),
    @PersonnelID nvarchar(50),
    @OrderOutNo nvarchar(50),
    @UserID nvarchar(50) = ''
AS
    DECLARE @Msg nvarchar(100)
    SELECT d.PickBillNo, d.OutBillID, d.OutStatus INTO #CheckOrder
    FROM EWS_Out_PickBillDetail d
         INNER JOIN EWS_Out_PickBillMaster p ON p.CompanyID = d.CompanyID AND p.PickBillNo = d.PickBillNo
    WHERE d.CompanyID = @CompanyID AND p.StockID = @StockID AND d.orderOutNo = @OrderOutNo
    IF NOT EXISTS (SELECT 1 FROM #CheckOrder)
        SET @Msg = N'出库单不存在！'
    ELSE IF EXISTS (SELECT 1 FROM #CheckOrder WHERE OutStatus = -1)
        SET @Msg = N'当前出库单的订单已取消'
    ELSE IF EXISTS (SELECT 1 FROM #CheckOrder WHERE OutStatus = 2)
        SET @Msg = N'状态：已复核完成'
    ELSE IF EXISTS (SELECT 1 FROM EWS_Out_PickBillSize WHERE CompanyID = @CompanyID AND orderOutNo = @OrderOutNo AND PickStatus IN (0, 1))
        SET @Msg = N'当前出库单未拣货完成'
    IF @Msg IS NOT NULL
    BEGIN
        SELECT -1 AS Code, @Msg AS Msg
        RETURN
    END
    UPDATE EWS_Out_PickBillDetail SET OutStatus = 2, CheckTime = GETDATE(), CheckPersonnelID = @PersonnelID
    WHERE CompanyID = @CompanyID AND orderOutNo = @OrderOutNo
      AND PickBillNo IN (SELECT PickBillNo FROM #CheckOrder)
    UPDATE EWS_Out_OrderMaster SET WmsStatus = 4, ModifyDTM = GETDATE()
    WHERE OutBillID IN (SELECT OutBillID FROM #CheckOrder) AND WmsStatus <> -2
GO
