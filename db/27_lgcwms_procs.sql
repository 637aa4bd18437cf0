-- Procedures of the LgcWMS library (LgcWms_ScanPublic, LgcWMS_TaskList, LgcWMS_LoadCarTran): the scan
-- operations 001 hands to it. The submit operations (#MaterialTable and the other temp tables) get the
-- rows their caller wrote on the same connection, every column nvarchar(500); they give back no result
-- set when the work is done, else a row whose first cell is the message.

-- Box label: the box (T0) and its lines (T1)
CREATE PROCEDURE spWMS_GetPrintBoxLabelData
    @CompanyID nvarchar(50), @BillNo nvarchar(50) = '', @BillTypeID nvarchar(50) = '', @SourceBillNo nvarchar(50) = '',
    @SourceBillType nvarchar(50) = '', @BoxCode nvarchar(50) = '', @MaterialID nvarchar(50) = '', @FormLang nvarchar(10) = 'CN'
AS
SELECT a.BoxID, a.BoxCode, a.StockID, @BillNo AS WaveBillNo, SUM(b.Qty) AS Qty
FROM   Wms_MaterialBoxMaster a INNER JOIN Wms_MaterialBoxDetail b ON a.CompanyID = b.CompanyID AND a.BoxID = b.BoxID
WHERE  a.CompanyID = @CompanyID AND a.BoxCode = @BoxCode AND (@BillNo = '' OR b.WaveBillNo = @BillNo)
       AND (@SourceBillNo = '' OR b.SourceBillNo = @SourceBillNo) AND (@MaterialID = '' OR b.MaterialID = @MaterialID)
GROUP BY a.BoxID, a.BoxCode, a.StockID
SELECT a.BoxID, a.BoxCode, b.Sequence, b.WaveBillNo, b.SourceBillNo, b.SourceBillTypeID, b.MaterialID, c.MaterialCode,
       c.MaterialShortName, b.SizeID, d.SizeName, b.BarCode, b.Qty
FROM   Wms_MaterialBoxMaster a INNER JOIN Wms_MaterialBoxDetail b ON a.CompanyID = b.CompanyID AND a.BoxID = b.BoxID
       LEFT JOIN SD_Mat_Material c ON b.MaterialID = c.MaterialID LEFT JOIN SD_Mat_Size d ON b.SizeID = d.SizeID
WHERE  a.CompanyID = @CompanyID AND a.BoxCode = @BoxCode AND (@BillNo = '' OR b.WaveBillNo = @BillNo)
       AND (@SourceBillNo = '' OR b.SourceBillNo = @SourceBillNo) AND (@MaterialID = '' OR b.MaterialID = @MaterialID)
ORDER BY b.Sequence
GO

-- Waves of the warehouse where the person has a task not yet finished, of the module's task type (as spWMS_GetTaskProjectData)
CREATE PROCEDURE spWMS_GetTaskProjectBillNo
    @CompanyID nvarchar(50), @BillTypeID nvarchar(50) = '', @PersonnelID nvarchar(50), @StockID nvarchar(50), @FormLang nvarchar(10) = 'CN'
AS
DECLARE @TaskType nvarchar(10)
SET @TaskType = CASE WHEN @BillTypeID LIKE 'WMS_MaterialRec%' THEN '0' WHEN @BillTypeID LIKE 'WMS_MaterialPick%' THEN '2'
                     WHEN @BillTypeID LIKE 'WMS_MaterialSow%' THEN '3' WHEN @BillTypeID LIKE 'WMS_MaterialPutShelf%' THEN '4'
                     WHEN @BillTypeID LIKE 'WMS_MaterialBoxUp%' THEN '5' WHEN @BillTypeID LIKE 'WMS_MaterialOutTran%' THEN '6' ELSE '' END
SELECT DISTINCT a.BillNo, a.BillDate, a.ProjectType
FROM   Wms_PickTaskMaster a INNER JOIN Wms_PickTaskPerson b ON a.CompanyID = b.CompanyID AND a.BillNo = b.BillNo
WHERE  a.CompanyID = @CompanyID AND a.StockID = @StockID AND b.PersonnelID = @PersonnelID AND ISNULL(b.TaskStatus, '0') <> '2'
       AND (@TaskType = '' OR b.TaskType = @TaskType)
ORDER BY a.BillNo
GO

-- Source bills picked (something) and not yet shipped, which can be checked
CREATE PROCEDURE spWMS_GetPickTaskCheckData
    @CompanyID nvarchar(50), @BillTypeID nvarchar(50) = '', @PersonnelID nvarchar(50) = '', @StockID nvarchar(50), @FormLang nvarchar(10) = 'CN'
AS
SELECT b.BillNo, b.SourceBillNo, b.SourceBillTypeID, SUM(b.Qty) AS Qty, SUM(ISNULL(b.PickQty, 0)) AS PickQty
FROM   Wms_PickTaskMaster a INNER JOIN Wms_PickTaskPickDetail b ON a.CompanyID = b.CompanyID AND a.BillNo = b.BillNo
WHERE  a.CompanyID = @CompanyID AND a.StockID = @StockID AND ISNULL(b.OutStatus, '0') = '0'
GROUP BY b.BillNo, b.SourceBillNo, b.SourceBillTypeID
HAVING SUM(ISNULL(b.PickQty, 0)) > 0
ORDER BY b.BillNo, b.SourceBillNo
GO

-- Source bills of one wave for the check
CREATE PROCEDURE spWMS_GetCheckSourceBillNo
    @CompanyID nvarchar(50), @BillNo nvarchar(50), @BillTypeID nvarchar(50) = '', @PersonnelID nvarchar(50) = '', @StockID nvarchar(50) = '',
    @FormLang nvarchar(10) = 'CN'
AS
SELECT SourceBillNo, SourceBillTypeID, SUM(Qty) AS Qty, SUM(ISNULL(PickQty, 0)) AS PickQty
FROM   Wms_PickTaskPickDetail
WHERE  CompanyID = @CompanyID AND BillNo = @BillNo
GROUP BY SourceBillNo, SourceBillTypeID
ORDER BY SourceBillNo
GO

-- Lines of a box of the wave to sow, with the sowing position each goes to (ColorType is filled by the caller)
CREATE PROCEDURE spWMS_GetMaterialSowingData
    @CompanyID nvarchar(50), @BillNo nvarchar(50), @BoxCode nvarchar(50), @StockID nvarchar(50), @PersonnelID nvarchar(50) = '',
    @Type nvarchar(10) = '0', @FormLang nvarchar(10) = 'CN'
AS
SELECT a.CompanyID, p.BillNo AS WaveBillNo, @Type AS OperType, p.Sequence AS WaveSequence, b.StorerID AS OldStorerID,
       p.SowingStorerID AS ExpSowingStorerID, s.StorerCode AS ExpSowingStorerCode, b.MaterialID, c.MaterialCode, c.MaterialShortName,
       b.UnitID, b.SizeID, d.SizeName, b.BarCode, b.BoxID, b.Sequence AS BoxSequence, a.BoxCode,
       p.Qty - ISNULL(p.SowingQty, 0) AS Qty, b.Qty - ISNULL(b.SowingQty, 0) AS BoxQty, '0' AS ColorType
FROM   Wms_MaterialBoxMaster a
       INNER JOIN Wms_MaterialBoxDetail b ON a.CompanyID = b.CompanyID AND a.BoxID = b.BoxID
       INNER JOIN Wms_PickTaskPickDetail p ON p.CompanyID = b.CompanyID AND p.BillNo = b.WaveBillNo AND p.MaterialID = b.MaterialID AND p.SizeID = b.SizeID
       LEFT JOIN Wms_Bas_Storer s ON s.CompanyID = p.CompanyID AND s.StorerID = p.SowingStorerID
       LEFT JOIN SD_Mat_Material c ON b.MaterialID = c.MaterialID LEFT JOIN SD_Mat_Size d ON b.SizeID = d.SizeID
WHERE  a.CompanyID = @CompanyID AND a.StockID = @StockID AND a.BoxCode = @BoxCode AND b.WaveBillNo = @BillNo
       AND p.Qty > ISNULL(p.SowingQty, 0) AND b.Qty > ISNULL(b.SowingQty, 0)
ORDER BY p.SowingStorerID, p.Sequence
GO

-- Pick lines of the wave (and source bill) for the person's picking group, as the group's save takes them back
CREATE PROCEDURE spWMS_GetPersGroupInfo
    @CompanyID nvarchar(50), @BillNo nvarchar(50), @StockID nvarchar(50) = '', @SourceBillNo nvarchar(50) = '', @SourceBillTypeID nvarchar(50) = '',
    @PersonnelID nvarchar(50) = '', @Operator nvarchar(50) = '', @TaskType nvarchar(10) = '', @ModuleCode nvarchar(50) = '', @FormLang nvarchar(10) = 'CN'
AS
SELECT p.CompanyID, @StockID AS StockID, @PersonnelID AS PersonnelID, @Operator AS Operator, p.BillNo AS WaveBillNo, p.MaterialID,
       c.MaterialCode, c.MaterialShortName, p.SizeID, m.BarCode, d.SizeName, c.UnitID, 0 AS ConfirmQty,
       p.Qty - ISNULL(p.PickQty, 0) AS DifQty, p.VendCustID, p.SourceBillNo, p.SourceBillTypeID, '' AS VendCustAddress, p.SowingStorerID, '' AS BoxWeight
FROM   Wms_PickTaskPickDetail p
       LEFT JOIN SD_Mat_Material c ON p.MaterialID = c.MaterialID LEFT JOIN SD_Mat_Size d ON p.SizeID = d.SizeID
       LEFT JOIN SD_Mat_MaterialSize m ON p.MaterialID = m.MaterialID AND p.SizeID = m.SizeID
WHERE  p.CompanyID = @CompanyID AND p.BillNo = @BillNo AND (@SourceBillNo = '' OR p.SourceBillNo = @SourceBillNo)
       AND (ISNULL(p.PersonnelID, '') = '' OR p.PersonnelID = @PersonnelID)
ORDER BY p.Sequence
GO

-- Deletes a received box of the wave and takes its quantity off the receiving lines and the person's receiving task
CREATE PROCEDURE spWMS_DeleteStyleRecDetail
    @CompanyID nvarchar(50), @BillNo nvarchar(50), @BoxCode nvarchar(50), @PersonnelID nvarchar(50) = '', @Operator nvarchar(50) = '', @FormLang nvarchar(10) = 'CN'
AS
DECLARE @BoxID nvarchar(50)
SELECT @BoxID = a.BoxID FROM Wms_MaterialBoxMaster a INNER JOIN Wms_MaterialBoxDetail b ON a.CompanyID = b.CompanyID AND a.BoxID = b.BoxID
WHERE  a.CompanyID = @CompanyID AND a.BoxCode = @BoxCode AND b.WaveBillNo = @BillNo
IF @BoxID IS NULL
BEGIN
    SELECT N'波次[' + @BillNo + N']没有箱号[' + @BoxCode + N']!' AS Msg
    RETURN
END
IF EXISTS (SELECT 1 FROM Wms_MaterialBoxDetail WHERE CompanyID = @CompanyID AND BoxID = @BoxID AND ISNULL(SowingQty, 0) > 0)
BEGIN
    SELECT N'箱号[' + @BoxCode + N']已经播种, 不能删除!' AS Msg
    RETURN
END
UPDATE r SET r.InQty = ISNULL(r.InQty, 0) - b.Qty, r.ReceiptStatus = '0'
FROM   Wms_PickTaskReceiptDetail r INNER JOIN (SELECT SourceBillNo, MaterialID, SizeID, SUM(Qty) AS Qty FROM Wms_MaterialBoxDetail
       WHERE CompanyID = @CompanyID AND BoxID = @BoxID GROUP BY SourceBillNo, MaterialID, SizeID) b
       ON r.SourceBillNo = b.SourceBillNo AND r.MaterialID = b.MaterialID AND r.SizeID = b.SizeID
WHERE  r.CompanyID = @CompanyID AND r.BillNo = @BillNo
UPDATE Wms_PickTaskPerson SET InQty = ISNULL(InQty, 0) - (SELECT SUM(Qty) FROM Wms_MaterialBoxDetail WHERE CompanyID = @CompanyID AND BoxID = @BoxID)
WHERE  CompanyID = @CompanyID AND BillNo = @BillNo AND PersonnelID = @PersonnelID AND TaskType = '0'
DELETE FROM Wms_MaterialBoxDetail WHERE CompanyID = @CompanyID AND BoxID = @BoxID
DELETE FROM Wms_MaterialBoxMaster WHERE CompanyID = @CompanyID AND BoxID = @BoxID
GO

-- Closes the person's task of the type on the wave (of the source bill when given)
CREATE PROCEDURE spWMS_SetFinishedTask
    @CompanyID nvarchar(50), @BillNo nvarchar(50), @SourceBillNo nvarchar(50) = '', @SourceBillTypeID nvarchar(50) = '', @PersonnelID nvarchar(50),
    @TaskType nvarchar(10) = '', @MaterialID nvarchar(50) = '', @SizeID nvarchar(50) = '', @Operator nvarchar(50) = '', @StockID nvarchar(50) = '',
    @SourceBillParamType nvarchar(10) = '0', @FormLang nvarchar(10) = 'CN'
AS
IF NOT EXISTS (SELECT 1 FROM Wms_PickTaskPerson WHERE CompanyID = @CompanyID AND BillNo = @BillNo AND PersonnelID = @PersonnelID
               AND (@TaskType = '' OR TaskType = @TaskType) AND (@SourceBillNo = '' OR SourceBillNo = @SourceBillNo))
BEGIN
    SELECT N'波次[' + @BillNo + N']没有当前人员的任务!' AS Msg
    RETURN
END
UPDATE Wms_PickTaskPerson SET TaskStatus = '2', EndDate = ISNULL(EndDate, GETDATE())
WHERE  CompanyID = @CompanyID AND BillNo = @BillNo AND PersonnelID = @PersonnelID
       AND (@TaskType = '' OR TaskType = @TaskType) AND (@SourceBillNo = '' OR SourceBillNo = @SourceBillNo)
GO

-- Picking: the picked quantities go onto the wave's pick lines and out of the locations' stock
CREATE PROCEDURE spWMS_MaterialPickTask
    @FormLang nvarchar(10) = 'CN'
AS
IF EXISTS (SELECT 1 FROM #MaterialTable t INNER JOIN Wms_PickTaskPickDetail p ON p.CompanyID = t.CompanyID AND p.BillNo = t.BillNo AND p.Sequence = t.Sequence
           WHERE ISNULL(p.PickQty, 0) + CAST(t.ConfirmQty AS decimal(18,2)) > p.Qty)
BEGIN
    SELECT TOP 1 N'货品[' + t.MaterialCode + N']尺码[' + t.SizeName + N']超出拣货数量!' AS Msg
    FROM   #MaterialTable t INNER JOIN Wms_PickTaskPickDetail p ON p.CompanyID = t.CompanyID AND p.BillNo = t.BillNo AND p.Sequence = t.Sequence
    WHERE  ISNULL(p.PickQty, 0) + CAST(t.ConfirmQty AS decimal(18,2)) > p.Qty
    RETURN
END
UPDATE p SET p.PickQty = ISNULL(p.PickQty, 0) + t.Qty, p.PersonnelID = t.PersonnelID
FROM   Wms_PickTaskPickDetail p INNER JOIN (SELECT CompanyID, BillNo, Sequence, MAX(PersonnelID) AS PersonnelID, SUM(CAST(ConfirmQty AS decimal(18,2))) AS Qty
       FROM #MaterialTable GROUP BY CompanyID, BillNo, Sequence) t ON p.CompanyID = t.CompanyID AND p.BillNo = t.BillNo AND p.Sequence = t.Sequence
UPDATE a SET a.StorerQty = a.StorerQty - t.Qty
FROM   Wms_Inv_MaterialStorer a INNER JOIN (SELECT CompanyID, StockID, ExpStorerID, MaterialID, SizeID, SUM(CAST(ConfirmQty AS decimal(18,2))) AS Qty
       FROM #MaterialTable GROUP BY CompanyID, StockID, ExpStorerID, MaterialID, SizeID) t
       ON a.CompanyID = t.CompanyID AND a.StockID = t.StockID AND a.StorerID = t.ExpStorerID AND a.MaterialID = t.MaterialID AND a.SizeID = t.SizeID
GO

-- By customer, and the second picking mode: the rows carry the same pick lines
CREATE PROCEDURE spWMS_MaterialPickTask_Cust
    @FormLang nvarchar(10) = 'CN'
AS
EXEC spWMS_MaterialPickTask @FormLang
GO

CREATE PROCEDURE spWMS_MaterialPickTask2
    @FormLang nvarchar(10) = 'CN'
AS
EXEC spWMS_MaterialPickTask @FormLang
GO

CREATE PROCEDURE spWMS_MaterialPickTask2_Cust
    @FormLang nvarchar(10) = 'CN'
AS
EXEC spWMS_MaterialPickTask @FormLang
GO

-- Sowing: the sown quantity goes onto the wave's pick line and the box line, at the position the line expects
CREATE PROCEDURE spWMS_MaterialSowTask
    @FormLang nvarchar(10) = 'CN'
AS
IF EXISTS (SELECT 1 FROM #MaterialTable WHERE ISNULL(SowingStorerID, '') <> ISNULL(ExpSowingStorerID, ''))
BEGIN
    SELECT TOP 1 N'货品[' + MaterialCode + N']尺码[' + SizeName + N']应播到储位[' + ISNULL(ExpSowingStorerID, '') + N']!' AS Msg
    FROM   #MaterialTable WHERE ISNULL(SowingStorerID, '') <> ISNULL(ExpSowingStorerID, '')
    RETURN
END
IF EXISTS (SELECT 1 FROM #MaterialTable t INNER JOIN Wms_PickTaskPickDetail p ON p.CompanyID = t.CompanyID AND p.BillNo = t.WaveBillNo AND p.Sequence = t.WaveSequence
           WHERE ISNULL(p.SowingQty, 0) + CAST(t.ConfirmQty AS decimal(18,2)) > p.Qty)
BEGIN
    SELECT N'播种数量超出任务数量!' AS Msg
    RETURN
END
UPDATE p SET p.SowingQty = ISNULL(p.SowingQty, 0) + t.Qty
FROM   Wms_PickTaskPickDetail p INNER JOIN (SELECT CompanyID, WaveBillNo, WaveSequence, SUM(CAST(ConfirmQty AS decimal(18,2))) AS Qty
       FROM #MaterialTable GROUP BY CompanyID, WaveBillNo, WaveSequence) t ON p.CompanyID = t.CompanyID AND p.BillNo = t.WaveBillNo AND p.Sequence = t.WaveSequence
UPDATE b SET b.SowingQty = ISNULL(b.SowingQty, 0) + t.Qty
FROM   Wms_MaterialBoxDetail b INNER JOIN (SELECT CompanyID, BoxID, BoxSequence, SUM(CAST(ConfirmQty AS decimal(18,2))) AS Qty
       FROM #MaterialTable GROUP BY CompanyID, BoxID, BoxSequence) t ON b.CompanyID = t.CompanyID AND b.BoxID = t.BoxID AND b.Sequence = t.BoxSequence
GO

-- Picking group without box: the person takes the wave's lines of the materials and picks the quantities out of the lines' locations
CREATE PROCEDURE spWMS_SavePersGroupInfo
    @FormLang nvarchar(10) = 'CN'
AS
IF EXISTS (SELECT 1 FROM #MaterialTable t WHERE CAST(t.ConfirmQty AS decimal(18,2)) > (SELECT SUM(p.Qty - ISNULL(p.PickQty, 0)) FROM Wms_PickTaskPickDetail p
           WHERE p.CompanyID = t.CompanyID AND p.BillNo = t.WaveBillNo AND p.SourceBillNo = t.SourceBillNo AND p.MaterialID = t.MaterialID AND p.SizeID = t.SizeID))
BEGIN
    SELECT TOP 1 N'货品[' + MaterialCode + N']尺码[' + SizeName + N']超出任务数量!' AS Msg FROM #MaterialTable t
    WHERE  CAST(t.ConfirmQty AS decimal(18,2)) > (SELECT SUM(p.Qty - ISNULL(p.PickQty, 0)) FROM Wms_PickTaskPickDetail p
           WHERE p.CompanyID = t.CompanyID AND p.BillNo = t.WaveBillNo AND p.SourceBillNo = t.SourceBillNo AND p.MaterialID = t.MaterialID AND p.SizeID = t.SizeID)
    RETURN
END
UPDATE p SET p.PickQty = ISNULL(p.PickQty, 0) + t.Qty, p.PersonnelID = t.PersonnelID
FROM   Wms_PickTaskPickDetail p INNER JOIN (SELECT CompanyID, WaveBillNo, SourceBillNo, MaterialID, SizeID, MAX(PersonnelID) AS PersonnelID,
       SUM(CAST(ConfirmQty AS decimal(18,2))) AS Qty FROM #MaterialTable GROUP BY CompanyID, WaveBillNo, SourceBillNo, MaterialID, SizeID) t
       ON p.CompanyID = t.CompanyID AND p.BillNo = t.WaveBillNo AND p.SourceBillNo = t.SourceBillNo AND p.MaterialID = t.MaterialID AND p.SizeID = t.SizeID
UPDATE a SET a.StorerQty = a.StorerQty - t.Qty
FROM   Wms_Inv_MaterialStorer a INNER JOIN (SELECT t.CompanyID, t.StockID, p.StorerID, t.MaterialID, t.SizeID, SUM(CAST(t.ConfirmQty AS decimal(18,2))) AS Qty
       FROM #MaterialTable t INNER JOIN Wms_PickTaskPickDetail p ON p.CompanyID = t.CompanyID AND p.BillNo = t.WaveBillNo AND p.SourceBillNo = t.SourceBillNo
       AND p.MaterialID = t.MaterialID AND p.SizeID = t.SizeID GROUP BY t.CompanyID, t.StockID, p.StorerID, t.MaterialID, t.SizeID) t
       ON a.CompanyID = t.CompanyID AND a.StockID = t.StockID AND a.StorerID = t.StorerID AND a.MaterialID = t.MaterialID AND a.SizeID = t.SizeID
GO

-- Location moves, by OperType: 0 down from StorerID (kept in Wms_MaterialStoreMoveLog), 1 up onto NewStorerID
-- from what the person took down, 2 and 3 from StorerID straight onto NewStorerID
CREATE PROCEDURE spWMS_UpdateStorerMove
    @FormLang nvarchar(10) = 'CN'
AS
SELECT CompanyID, StockID, PersonnelID, OperType, StorerID, NewStorerID, MaterialID, MAX(MaterialCode) AS MaterialCode, SizeID,
       SUM(CAST(DwUpQty AS decimal(18,2))) AS Qty, MAX(Operator) AS Operator
INTO   #Move FROM #MaterialTable GROUP BY CompanyID, StockID, PersonnelID, OperType, StorerID, NewStorerID, MaterialID, SizeID
IF EXISTS (SELECT 1 FROM #Move t WHERE t.OperType <> '1' AND t.Qty > ISNULL((SELECT a.StorerQty FROM Wms_Inv_MaterialStorer a WHERE a.CompanyID = t.CompanyID
           AND a.StockID = t.StockID AND a.StorerID = t.StorerID AND a.MaterialID = t.MaterialID AND a.SizeID = t.SizeID), 0))
BEGIN
    SELECT TOP 1 t.MaterialCode, s.SizeName, ISNULL((SELECT a.StorerQty FROM Wms_Inv_MaterialStorer a WHERE a.CompanyID = t.CompanyID AND a.StockID = t.StockID
           AND a.StorerID = t.StorerID AND a.MaterialID = t.MaterialID AND a.SizeID = t.SizeID), 0) AS StorerQty
    FROM   #Move t LEFT JOIN SD_Mat_Size s ON s.SizeID = t.SizeID
    WHERE  t.OperType <> '1' AND t.Qty > ISNULL((SELECT a.StorerQty FROM Wms_Inv_MaterialStorer a WHERE a.CompanyID = t.CompanyID
           AND a.StockID = t.StockID AND a.StorerID = t.StorerID AND a.MaterialID = t.MaterialID AND a.SizeID = t.SizeID), 0)
    RETURN
END
IF EXISTS (SELECT 1 FROM #Move t WHERE t.OperType = '1' AND t.Qty > (SELECT ISNULL(SUM(l.Qty - l.PutQty), 0) FROM Wms_MaterialStoreMoveLog l
           WHERE l.CompanyID = t.CompanyID AND l.StockID = t.StockID AND l.PersonnelID = t.PersonnelID AND l.MaterialID = t.MaterialID
           AND l.SizeID = t.SizeID AND l.MoveType = '0'))
BEGIN
    SELECT TOP 1 N'货品[' + MaterialCode + N']上架数量超出下架数量!' AS Msg FROM #Move t WHERE t.OperType = '1'
           AND t.Qty > (SELECT ISNULL(SUM(l.Qty - l.PutQty), 0) FROM Wms_MaterialStoreMoveLog l WHERE l.CompanyID = t.CompanyID AND l.StockID = t.StockID
           AND l.PersonnelID = t.PersonnelID AND l.MaterialID = t.MaterialID AND l.SizeID = t.SizeID AND l.MoveType = '0')
    RETURN
END
UPDATE a SET a.StorerQty = a.StorerQty - t.Qty
FROM   Wms_Inv_MaterialStorer a INNER JOIN #Move t ON a.CompanyID = t.CompanyID AND a.StockID = t.StockID AND a.StorerID = t.StorerID
       AND a.MaterialID = t.MaterialID AND a.SizeID = t.SizeID
WHERE  t.OperType <> '1'
INSERT INTO Wms_Inv_MaterialStorer (CompanyID, StockID, StorerID, MaterialID, SizeID, StorerQty)
SELECT DISTINCT CompanyID, StockID, NewStorerID, MaterialID, SizeID, 0 FROM #Move t
WHERE  t.OperType <> '0' AND NOT EXISTS (SELECT 1 FROM Wms_Inv_MaterialStorer a WHERE a.CompanyID = t.CompanyID AND a.StockID = t.StockID
       AND a.StorerID = t.NewStorerID AND a.MaterialID = t.MaterialID AND a.SizeID = t.SizeID)
UPDATE a SET a.StorerQty = a.StorerQty + t.Qty
FROM   Wms_Inv_MaterialStorer a INNER JOIN #Move t ON a.CompanyID = t.CompanyID AND a.StockID = t.StockID AND a.StorerID = t.NewStorerID
       AND a.MaterialID = t.MaterialID AND a.SizeID = t.SizeID
WHERE  t.OperType <> '0'
INSERT INTO Wms_MaterialStoreMoveLog (CompanyID, StockID, PersonnelID, OldStorerID, StorerID, MaterialID, SizeID, Qty, PutQty, MoveType, Operator, ModifyDTM)
SELECT CompanyID, StockID, PersonnelID, StorerID, CASE OperType WHEN '0' THEN StorerID ELSE NewStorerID END, MaterialID, SizeID,
       CASE OperType WHEN '0' THEN Qty ELSE 0 END, CASE OperType WHEN '0' THEN 0 ELSE Qty END, '0', Operator, GETDATE()
FROM   #Move WHERE OperType IN ('0', '1')
DROP TABLE #Move
GO

-- Box-up of picked goods: one new box (BoxType '3') of the rows; more than the picked quantity not yet boxed is refused
-- with the rows' DifQty. By customer (@ByCust 1) the wave's lines of the sowing position count instead of the source bill's.
CREATE PROCEDURE spWMS_MaterialBoxUp
    @FormLang nvarchar(10) = 'CN', @ByCust bit = 0
AS
DECLARE @CompanyID nvarchar(50), @StockID nvarchar(50), @WaveBillNo nvarchar(50), @Operator nvarchar(50), @BoxCode nvarchar(50), @n int
SELECT @CompanyID = CompanyID, @StockID = StockID, @WaveBillNo = WaveBillNo, @Operator = Operator FROM #MaterialTable
SELECT MaterialID, MAX(MaterialCode) AS MaterialCode, SizeID, MAX(SizeName) AS SizeName, SourceBillNo, SowingStorerID,
       SUM(CAST(ConfirmQty AS decimal(18,2))) AS Qty, CAST(0 AS decimal(18,2)) AS FreeQty
INTO   #Box FROM #MaterialTable GROUP BY MaterialID, SizeID, SourceBillNo, SowingStorerID
UPDATE #Box SET FreeQty = ISNULL((SELECT SUM(ISNULL(p.PickQty, 0)) FROM Wms_PickTaskPickDetail p WHERE p.CompanyID = @CompanyID AND p.BillNo = @WaveBillNo
       AND p.MaterialID = #Box.MaterialID AND p.SizeID = #Box.SizeID AND (@ByCust = 1 OR p.SourceBillNo = #Box.SourceBillNo)
       AND (@ByCust = 0 OR p.SowingStorerID = #Box.SowingStorerID)), 0)
     - ISNULL((SELECT SUM(d.Qty) FROM Wms_MaterialBoxDetail d WHERE d.CompanyID = @CompanyID AND d.WaveBillNo = @WaveBillNo AND d.BoxType = '3'
       AND d.MaterialID = #Box.MaterialID AND d.SizeID = #Box.SizeID AND (@ByCust = 1 OR d.SourceBillNo = #Box.SourceBillNo)
       AND (@ByCust = 0 OR d.SowingStorerID = #Box.SowingStorerID)), 0)
IF EXISTS (SELECT 1 FROM #Box WHERE Qty > FreeQty)
BEGIN
    SELECT MaterialID, MaterialCode, SizeID, SizeName, Qty - FreeQty AS DifQty FROM #Box WHERE Qty > FreeQty
    RETURN
END
SELECT @n = COUNT(1) + 1 FROM Wms_MaterialBoxMaster WHERE CompanyID = @CompanyID AND BillNo = @WaveBillNo
SET @BoxCode = @WaveBillNo + '-' + RIGHT('000' + CAST(@n AS varchar(10)), 3)
INSERT INTO Wms_Bas_BoxDetail (CompanyID, BoxCode, StockID, PrintStatus, PrintCount, BoxStatus, BoxType, Operator, ModifyDTM)
VALUES (@CompanyID, @BoxCode, @StockID, 0, 0, 1, 3, @Operator, GETDATE())
INSERT INTO Wms_MaterialBoxMaster (CompanyID, BoxID, BoxCode, StockID, BillNo, BillDate, CreateBoxType, ModifyDTM)
VALUES (@CompanyID, @BoxCode, @BoxCode, @StockID, @WaveBillNo, GETDATE(), '3', GETDATE())
INSERT INTO Wms_MaterialBoxDetail (CompanyID, BoxID, Sequence, WaveBillNo, BoxType, SourceBillNo, SourceBillTypeID, VendCustID, MaterialID, SizeID,
       BarCode, UnitID, Qty, SowingStorerID)
SELECT CompanyID, @BoxCode, ROW_NUMBER() OVER (ORDER BY SourceBillNo, MaterialID, SizeID), WaveBillNo, '3', SourceBillNo, SourceBillTypeID, VendCustID,
       MaterialID, SizeID, BarCode, UnitID, CAST(ConfirmQty AS decimal(18,2)), SowingStorerID
FROM   #MaterialTable
DROP TABLE #Box
SELECT @BoxCode AS BoxID, @BoxCode AS BoxCode
GO

CREATE PROCEDURE spWMS_MaterialBoxUp_Cust
    @FormLang nvarchar(10) = 'CN'
AS
EXEC spWMS_MaterialBoxUp @FormLang, 1
GO

-- The wave of a box
CREATE PROCEDURE spWMS_OUT_GetWaveInfoByBoxCode
    @CompanyID nvarchar(50), @StockID nvarchar(50), @BoxCode nvarchar(50), @FormLang nvarchar(10) = 'CN'
AS
SELECT DISTINCT a.BoxID, a.BoxCode, m.BillNo AS WaveBillNo, m.BillDate, m.ProjectType, m.PickType, m.SowingType, m.CheckType
FROM   Wms_MaterialBoxMaster a
       INNER JOIN Wms_MaterialBoxDetail b ON a.CompanyID = b.CompanyID AND a.BoxID = b.BoxID
       INNER JOIN Wms_PickTaskMaster m ON m.CompanyID = b.CompanyID AND m.BillNo = b.WaveBillNo
WHERE  a.CompanyID = @CompanyID AND a.StockID = @StockID AND a.BoxCode = @BoxCode
GO

-- Lines of an out bill for a new task: by material, and by size
CREATE PROCEDURE spWMS_OUT_GetTaskDetail
    @CompanyID nvarchar(50), @StockID nvarchar(50), @BillNo nvarchar(50), @BillTypeID nvarchar(50) = 'Sal_Ship', @FormLang nvarchar(10) = 'CN'
AS
SELECT a.BillNo, a.BillTypeID, a.VendCustID, b.MaterialID, c.MaterialCode, c.MaterialShortName, SUM(b.Qty) AS Qty
FROM   SD_Sal_ShipMaster a INNER JOIN SD_Sal_ShipSize b ON a.CompanyID = b.CompanyID AND a.BillNo = b.BillNo
       LEFT JOIN SD_Mat_Material c ON b.MaterialID = c.MaterialID
WHERE  a.CompanyID = @CompanyID AND a.StockID = @StockID AND a.BillNo = @BillNo AND a.BillTypeID = @BillTypeID
GROUP BY a.BillNo, a.BillTypeID, a.VendCustID, b.MaterialID, c.MaterialCode, c.MaterialShortName
ORDER BY c.MaterialCode
GO

CREATE PROCEDURE spWMS_GetTaskDetail
    @CompanyID nvarchar(50), @StockID nvarchar(50), @BillNo nvarchar(50), @BillTypeID nvarchar(50) = 'Sal_Ship', @FormLang nvarchar(10) = 'CN'
AS
SELECT b.BillNo, b.Sequence, b.MaterialID, c.MaterialCode, b.SizeID, d.SizeName, m.BarCode, b.Qty
FROM   SD_Sal_ShipMaster a INNER JOIN SD_Sal_ShipSize b ON a.CompanyID = b.CompanyID AND a.BillNo = b.BillNo
       LEFT JOIN SD_Mat_Material c ON b.MaterialID = c.MaterialID LEFT JOIN SD_Mat_Size d ON b.SizeID = d.SizeID
       LEFT JOIN SD_Mat_MaterialSize m ON b.MaterialID = m.MaterialID AND b.SizeID = m.SizeID
WHERE  a.CompanyID = @CompanyID AND a.StockID = @StockID AND a.BillNo = @BillNo AND a.BillTypeID = @BillTypeID
ORDER BY b.Sequence, c.MaterialCode, d.SizeName
GO

-- Outbound wave of the out bills in #BillList: pick lines (from the location holding most of each size), out lines and
-- the bills (Wms_PickTaskContainBillList, Direction 1)
CREATE PROCEDURE spWMS_CreateWaveBillOut
    @CompanyID nvarchar(50), @StockID nvarchar(50), @PersonnelID nvarchar(50) = '', @Operator nvarchar(50) = '', @FormLang nvarchar(10) = 'CN'
AS
DECLARE @WaveBillNo nvarchar(50), @BillNo nvarchar(50), @n int
SELECT @BillNo = t.BillNo FROM #BillList t WHERE NOT EXISTS (SELECT 1 FROM SD_Sal_ShipMaster a WHERE a.CompanyID = @CompanyID
       AND a.StockID = @StockID AND a.BillNo = t.BillNo AND a.BillTypeID = t.BillTypeID AND a.WmsStatus = 0)
IF @BillNo IS NOT NULL
BEGIN
    SELECT '-1' AS ErrorCode, N'单据[' + @BillNo + N']不存在或已生成波次!' AS ErrorMsg
    RETURN
END
SELECT @n = COUNT(1) + 1 FROM Wms_PickTaskMaster WHERE CompanyID = @CompanyID AND BillNo LIKE 'WO' + CONVERT(varchar(8), GETDATE(), 112) + '%'
SET @WaveBillNo = 'WO' + CONVERT(varchar(8), GETDATE(), 112) + RIGHT('0000' + CAST(@n AS varchar(10)), 4)
INSERT INTO Wms_PickTaskMaster (CompanyID, BillNo, StockID, BillDate, ProjectType, PickType, Classify, InRule, SowingType, CheckType, Operator, ModifyDTM)
VALUES (@CompanyID, @WaveBillNo, @StockID, GETDATE(), '2', '0', '0', '0', '0', '0', @Operator, GETDATE())
-- The pick lines of a wave are the person's who makes it
INSERT INTO Wms_PickTaskPickDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, PersonnelID, StorerID, SowingStorerID, VendCustID, MaterialID, SizeID,
       Qty, PickQty, SowingQty, OutStatus)
SELECT @CompanyID, @WaveBillNo, ROW_NUMBER() OVER (ORDER BY b.BillNo, b.Sequence, b.MaterialID, b.SizeID), b.BillNo, a.BillTypeID, @PersonnelID,
       (SELECT TOP 1 s.StorerID FROM Wms_Inv_MaterialStorer s WHERE s.CompanyID = @CompanyID AND s.StockID = @StockID AND s.MaterialID = b.MaterialID
        AND s.SizeID = b.SizeID AND s.StorerQty > 0 ORDER BY s.StorerQty DESC), t.SowingStorerID, a.VendCustID, b.MaterialID, b.SizeID, b.Qty, 0, 0, '0'
FROM   #BillList t INNER JOIN SD_Sal_ShipMaster a ON a.CompanyID = @CompanyID AND a.BillNo = t.BillNo
       INNER JOIN SD_Sal_ShipSize b ON b.CompanyID = a.CompanyID AND b.BillNo = a.BillNo
-- The line's location is the one to pick from
UPDATE Wms_PickTaskPickDetail SET ExpStorerID = StorerID,
       ExpStorerCode = (SELECT s.StorerCode FROM Wms_Bas_Storer s WHERE s.CompanyID = @CompanyID AND s.StorerID = Wms_PickTaskPickDetail.StorerID),
       MaterialCode = (SELECT m.MaterialCode FROM SD_Mat_Material m WHERE m.MaterialID = Wms_PickTaskPickDetail.MaterialID)
WHERE  CompanyID = @CompanyID AND BillNo = @WaveBillNo
INSERT INTO Wms_PickTaskOutDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, SowingStorerID, MaterialID, SizeID, Qty, OutQty, OutStatus)
SELECT CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, SowingStorerID, MaterialID, SizeID, Qty, 0, '0'
FROM   Wms_PickTaskPickDetail WHERE CompanyID = @CompanyID AND BillNo = @WaveBillNo
INSERT INTO Wms_PickTaskContainBillList (CompanyID, BillNo, SourceBillNo, SourceBillTypeID, Direction)
SELECT DISTINCT @CompanyID, @WaveBillNo, BillNo, BillTypeID, 1 FROM #BillList
UPDATE SD_Sal_ShipMaster SET WmsStatus = 1 WHERE CompanyID = @CompanyID AND BillNo IN (SELECT BillNo FROM #BillList)
SELECT '1' AS ErrorCode, @WaveBillNo AS ErrorMsg
GO

-- The person's tasks of the wave are synchronised with the source bills
CREATE PROCEDURE spWms_Inv_UpdatePerTaskStatus
    @CompanyID nvarchar(50), @BillNo nvarchar(50), @PersonnelID nvarchar(50), @BillTypeIDs nvarchar(500) = '', @BillCon nvarchar(2000) = ''
AS
UPDATE Wms_PickTaskPerson SET SyncStatus = '1' WHERE CompanyID = @CompanyID AND BillNo = @BillNo AND PersonnelID = @PersonnelID
GO

-- Source bills in #BillListTable (@Sql writes them) take the task type they are at as their WmsStatus
CREATE PROCEDURE spWms_Inv_SyncBillWmsStatus
    @CompanyID nvarchar(50), @Sql nvarchar(max), @FormLang nvarchar(10) = 'CN'
AS
CREATE TABLE #BillListTable (CompanyID nvarchar(50), SourceBillNo nvarchar(50), BillTypeID nvarchar(50), TaskType nvarchar(10))
EXEC (@Sql)
UPDATE a SET a.WmsStatus = t.TaskType
FROM   SD_Sal_ShipMaster a INNER JOIN #BillListTable t ON a.CompanyID = t.CompanyID AND a.BillNo = t.SourceBillNo AND a.BillTypeID = t.BillTypeID
WHERE  a.CompanyID = @CompanyID
DROP TABLE #BillListTable
GO

-- Load-car handover of boxes handed over for shipping, each box once
CREATE PROCEDURE spWMS_LoadCarTranSubmit
    @CompanyID nvarchar(50), @StockID nvarchar(50), @PersonnelID nvarchar(50) = '', @Operator nvarchar(50) = ''
AS
DECLARE @LogID nvarchar(50), @n int
IF EXISTS (SELECT 1 FROM #LoadCarDetail t WHERE NOT EXISTS (SELECT 1 FROM Wms_MaterialOutTranDetail d WHERE d.CompanyID = @CompanyID AND d.BoxID = t.BoxID))
BEGIN
    SELECT TOP 1 N'箱号[' + t.BoxCode + N']没有出库交接!' AS Msg FROM #LoadCarDetail t
    WHERE NOT EXISTS (SELECT 1 FROM Wms_MaterialOutTranDetail d WHERE d.CompanyID = @CompanyID AND d.BoxID = t.BoxID)
    RETURN
END
IF EXISTS (SELECT 1 FROM #LoadCarDetail t INNER JOIN Wms_MaterialLoadCardTranDetail d ON d.CompanyID = @CompanyID AND d.BoxID = t.BoxID)
BEGIN
    SELECT TOP 1 N'箱号[' + t.BoxCode + N']已经装车!' AS Msg FROM #LoadCarDetail t INNER JOIN Wms_MaterialLoadCardTranDetail d ON d.CompanyID = @CompanyID AND d.BoxID = t.BoxID
    RETURN
END
SELECT @n = COUNT(1) + 1 FROM Wms_MaterialLoadCardTranMaster WHERE CompanyID = @CompanyID
SET @LogID = @CompanyID + 'LC' + RIGHT('0000000000' + CAST(@n AS varchar(10)), 10)
INSERT INTO Wms_MaterialLoadCardTranMaster (CompanyID, LogID, StockID, PersonnelID, Operator, ModifyDTM)
VALUES (@CompanyID, @LogID, @StockID, @PersonnelID, @Operator, GETDATE())
INSERT INTO Wms_MaterialLoadCardTranDetail (CompanyID, LogID, BoxID, BoxCode, WaveBillNo, SourceBillNo, SourceBillTypeID, BillTypeName, VendCustName,
       Qty, Driver, CarCode, TransPers)
SELECT @CompanyID, @LogID, BoxID, BoxCode, WaveBillNo, SourceBillNo, SourceBillTypeID, BillTypeName, VendCustName, Qty, Driver, CarCode, TransPers
FROM   #LoadCarDetail
GO

-- Line-side stock moved between two locations (#MaterialTable: MaterialID, MaterialCode, SizeID, SizeName, ConfirmQty);
-- a move onto the same location changes nothing
CREATE PROCEDURE spWMS_Inv_StorerMove2
    @CompanyID nvarchar(50), @StockID nvarchar(50), @StorerID nvarchar(50), @NewStorerID nvarchar(50), @PersonnelID nvarchar(50) = '',
    @Operator nvarchar(50) = '', @FormLang nvarchar(10) = 'CN'
AS
IF EXISTS (SELECT 1 FROM #MaterialTable t WHERE CAST(t.ConfirmQty AS decimal(18,2)) > ISNULL((SELECT a.StorerQty FROM Wms_Inv_MaterialStorer a
           WHERE a.CompanyID = @CompanyID AND a.StockID = @StockID AND a.StorerID = @StorerID AND a.MaterialID = t.MaterialID AND a.SizeID = t.SizeID), 0))
BEGIN
    SELECT TOP 1 N'货品[' + t.MaterialCode + N']尺码[' + t.SizeName + N']的储位库存不足!' AS Msg FROM #MaterialTable t
    WHERE  CAST(t.ConfirmQty AS decimal(18,2)) > ISNULL((SELECT a.StorerQty FROM Wms_Inv_MaterialStorer a WHERE a.CompanyID = @CompanyID
           AND a.StockID = @StockID AND a.StorerID = @StorerID AND a.MaterialID = t.MaterialID AND a.SizeID = t.SizeID), 0)
    RETURN
END
INSERT INTO Wms_Inv_MaterialStorer (CompanyID, StockID, StorerID, MaterialID, SizeID, StorerQty)
SELECT DISTINCT @CompanyID, @StockID, @NewStorerID, t.MaterialID, t.SizeID, 0 FROM #MaterialTable t
WHERE  NOT EXISTS (SELECT 1 FROM Wms_Inv_MaterialStorer a WHERE a.CompanyID = @CompanyID AND a.StockID = @StockID AND a.StorerID = @NewStorerID
       AND a.MaterialID = t.MaterialID AND a.SizeID = t.SizeID)
UPDATE a SET a.StorerQty = a.StorerQty + CASE a.StorerID WHEN @NewStorerID THEN t.Qty ELSE -t.Qty END
FROM   Wms_Inv_MaterialStorer a INNER JOIN (SELECT MaterialID, SizeID, SUM(CAST(ConfirmQty AS decimal(18,2))) AS Qty FROM #MaterialTable
       GROUP BY MaterialID, SizeID) t ON a.MaterialID = t.MaterialID AND a.SizeID = t.SizeID
WHERE  a.CompanyID = @CompanyID AND a.StockID = @StockID AND a.StorerID IN (@StorerID, @NewStorerID) AND @StorerID <> @NewStorerID
GO

-- Out-bill of the handed-over boxes (#OutBillMaster: the handover, #OutBillDetail: BoxID, BoxCode): the boxes' quantities
-- go onto the wave's out lines
CREATE PROCEDURE spWMS_CreateOutBillData_APP
    @FormLang nvarchar(10) = 'CN'
AS
DECLARE @CompanyID nvarchar(50), @WaveBillNo nvarchar(50)
SELECT @CompanyID = CompanyID, @WaveBillNo = WaveBillNo FROM #OutBillMaster
IF EXISTS (SELECT 1 FROM #OutBillDetail t WHERE NOT EXISTS (SELECT 1 FROM Wms_MaterialOutTranDetail d INNER JOIN Wms_MaterialOutTranMaster m
           ON m.CompanyID = d.CompanyID AND m.LogID = d.LogID WHERE d.CompanyID = @CompanyID AND d.BoxID = t.BoxID AND m.WaveBillNo = @WaveBillNo))
BEGIN
    SELECT N'箱号[' + t.BoxCode + N']没有出库交接!' AS ErrorMsg FROM #OutBillDetail t WHERE NOT EXISTS (SELECT 1 FROM Wms_MaterialOutTranDetail d
           INNER JOIN Wms_MaterialOutTranMaster m ON m.CompanyID = d.CompanyID AND m.LogID = d.LogID
           WHERE d.CompanyID = @CompanyID AND d.BoxID = t.BoxID AND m.WaveBillNo = @WaveBillNo)
    RETURN
END
UPDATE o SET o.OutQty = ISNULL(o.OutQty, 0) + b.Qty
FROM   Wms_PickTaskOutDetail o INNER JOIN (SELECT d.SourceBillNo, d.MaterialID, d.SizeID, SUM(d.Qty) AS Qty FROM #OutBillDetail t
       INNER JOIN Wms_MaterialBoxDetail d ON d.CompanyID = @CompanyID AND d.BoxID = t.BoxID GROUP BY d.SourceBillNo, d.MaterialID, d.SizeID) b
       ON o.SourceBillNo = b.SourceBillNo AND o.MaterialID = b.MaterialID AND o.SizeID = b.SizeID
WHERE  o.CompanyID = @CompanyID AND o.BillNo = @WaveBillNo
GO

-- Receiving by style: the same receipt as spWMS_UpdateReceiptDetail
CREATE PROCEDURE spWMS_UpdateStyleRecDetail
    @Sql nvarchar(max), @RetVal int = 0 OUTPUT
AS
EXEC spWMS_UpdateReceiptDetail @Sql = @Sql, @RetVal = @RetVal OUTPUT
GO

-- Packed boxes (BoxType '3') of a source bill of the wave (WMS_ScanParam.GetBoxCount, Lgc_WMS_BoxUp.GetBoxCount)
CREATE FUNCTION fnWms_GetBoxCount (@CompanyID nvarchar(50), @BillNo nvarchar(50), @SourceBillNo nvarchar(50), @SourceBillTypeID nvarchar(50))
RETURNS int
AS
BEGIN
    RETURN (SELECT COUNT(DISTINCT a.BoxID) FROM Wms_MaterialBoxMaster a
            INNER JOIN Wms_MaterialBoxDetail b ON a.CompanyID = b.CompanyID AND a.BoxID = b.BoxID
            WHERE  a.CompanyID = @CompanyID AND b.WaveBillNo = @BillNo AND b.BoxType = '3'
            AND    b.SourceBillNo = @SourceBillNo AND b.SourceBillTypeID = @SourceBillTypeID)
END
GO

-- Packed boxes of a customer and its sowing position on the wave (Lgc_WMS_BoxUp.GetBoxCount_Cust)
CREATE FUNCTION fnWms_GetBoxCount_Cust (@CompanyID nvarchar(50), @BillNo nvarchar(50), @VendCustID nvarchar(50), @SowingStorerID nvarchar(50))
RETURNS int
AS
BEGIN
    RETURN (SELECT COUNT(DISTINCT a.BoxID) FROM Wms_MaterialBoxMaster a
            INNER JOIN Wms_MaterialBoxDetail b ON a.CompanyID = b.CompanyID AND a.BoxID = b.BoxID
            WHERE  a.CompanyID = @CompanyID AND b.WaveBillNo = @BillNo AND b.BoxType = '3'
            AND    b.VendCustID = @VendCustID AND b.SowingStorerID = @SowingStorerID)
END
GO

-- The wave's source bills not yet handed over (no confirmed handover, TaskStatus '1', of the wave and bill)
CREATE FUNCTION fnWMS_GetNoOutTranSourceBillNo (@CompanyID nvarchar(50), @BillNo nvarchar(50))
RETURNS TABLE
AS
RETURN (
    SELECT DISTINCT p.SourceBillNo, p.SourceBillTypeID
    FROM   Wms_PickTaskPickDetail p
    WHERE  p.CompanyID = @CompanyID AND p.BillNo = @BillNo
    AND    NOT EXISTS (SELECT 1 FROM Wms_MaterialOutTranMaster m WHERE m.CompanyID = p.CompanyID AND m.WaveBillNo = p.BillNo
                       AND m.SourceBillNo = p.SourceBillNo AND m.SourceBillTypeID = p.SourceBillTypeID AND m.TaskStatus = '1')
)
GO
