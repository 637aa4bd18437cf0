-- Stored procedure of the fixed-asset card check (api/FAI, 008 LgcsFAI); tables: db/60_fai.sql

-- 由生效的盘点方案 @PlanBillNo 和手持机盘到的卡片 #FAI_CHK_Detail(AssetCardID, ccDQty, BookQty, AssetStateID)
-- 生成盘点单：方案的每张卡片一行（未盘到的盘点数量 0），方案外盘到的卡片 State 1；所属、使用部门取自卡片。
-- T0 [0][0]：新盘点单号；方案不存在或未生效时为 -7
CREATE PROCEDURE spFAI_CreateCardCheckBill
    @CompanyID nvarchar(50),
    @UserID nvarchar(50),
    @PlanBillNo nvarchar(50),
    @SysLanguage nvarchar(50) = 'CN'
AS
    DECLARE @BillNo nvarchar(50), @Lan int, @Last int
    IF NOT EXISTS (SELECT 1 FROM FIFA_CHK_CardCheckScheme_M WHERE CompanyID = @CompanyID AND BillNo = @PlanBillNo AND BillStatus = '4')
    BEGIN
        SELECT '-7' AS Result
        RETURN
    END
    SET @Lan = 0
    SELECT @Lan = Lan FROM Sys_LanInfo WHERE LanCode = @SysLanguage
    EXEC spSys_GetMaxBillNo @CompanyID, 'FIFA_CHK_CardCheck_M', 'BillNo', 'PD', @UserID, @BillNo OUTPUT
    INSERT INTO FIFA_CHK_CardCheck_M (CompanyID, BillNo, BillDate, PlanBillNo, BillStatus, Operator, ModifyDTM)
    VALUES (@CompanyID, @BillNo, GETDATE(), @PlanBillNo, '0', @UserID, GETDATE())
    INSERT INTO FIFA_CHK_CardCheck_D (CompanyID, BillNo, Sequence, AssetCardID, BookQty, CheckQty, AssetStateID, AdscDpt, UseDept, State)
    SELECT @CompanyID, @BillNo, d.Sequence, d.AssetCardID,
           ISNULL((SELECT MAX(CAST(t.BookQty AS decimal(18,2))) FROM #FAI_CHK_Detail t WHERE t.AssetCardID = d.AssetCardID), 1),
           ISNULL((SELECT SUM(CAST(t.ccDQty AS decimal(18,2))) FROM #FAI_CHK_Detail t WHERE t.AssetCardID = d.AssetCardID), 0),
           (SELECT MAX(t.AssetStateID) FROM #FAI_CHK_Detail t WHERE t.AssetCardID = d.AssetCardID),
           (SELECT c.AdscDpt FROM FAI_NewCard_H c WHERE c.CardID = d.AssetCardID AND c.Lan = @Lan),
           (SELECT c.UseDept FROM FAI_NewCard_H c WHERE c.CardID = d.AssetCardID AND c.Lan = @Lan), 0
    FROM FIFA_CHK_CardCheckScheme_D d
    WHERE d.CompanyID = @CompanyID AND d.BillNo = @PlanBillNo
    SELECT @Last = ISNULL(MAX(Sequence), 0) FROM FIFA_CHK_CardCheckScheme_D WHERE CompanyID = @CompanyID AND BillNo = @PlanBillNo
    SELECT ROW_NUMBER() OVER (ORDER BY t.AssetCardID) AS RowNo, t.AssetCardID, SUM(CAST(t.ccDQty AS decimal(18,2))) AS CheckQty,
           MAX(t.AssetStateID) AS AssetStateID, MAX(c.AdscDpt) AS AdscDpt, MAX(c.UseDept) AS UseDept
    INTO #ExtraCard
    FROM #FAI_CHK_Detail t
         LEFT JOIN FAI_NewCard_H c ON c.CardID = t.AssetCardID AND c.Lan = @Lan
    WHERE NOT EXISTS (SELECT 1 FROM FIFA_CHK_CardCheckScheme_D d WHERE d.CompanyID = @CompanyID AND d.BillNo = @PlanBillNo AND d.AssetCardID = t.AssetCardID)
    GROUP BY t.AssetCardID
    INSERT INTO FIFA_CHK_CardCheck_D (CompanyID, BillNo, Sequence, AssetCardID, BookQty, CheckQty, AssetStateID, AdscDpt, UseDept, State)
    SELECT @CompanyID, @BillNo, @Last + RowNo, AssetCardID, 0, CheckQty, AssetStateID, AdscDpt, UseDept, 1
    FROM #ExtraCard
    SELECT @BillNo AS Result
GO
