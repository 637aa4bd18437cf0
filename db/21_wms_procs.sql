-- Stored procedures of api/WMS and api/RFID (BrivoVio and, through LgcWMS, the remote bill service):
-- task queries, receiving, pick and check rules, sowing, packing, locations given to checkers; plus the data
-- interface queries of BrivoVio.LgcComm and the number counter spCRM_GetMaxNum (LgcBase.GetMaxNum).
-- Task types (Wms_PickTaskPerson.TaskType): 0 receive, 1 whole pallet, 2 pick, 3 sow, 4 put away, 5 pack/check, 6 handover,
-- 11 location check.

-- Task waves this person has taken and not finished, for the module's task type (Lgc_WMS_Comm.ExecWMS_GetTaskProjectData)
CREATE PROCEDURE spWMS_GetTaskProjectData
    @CompanyID nvarchar(50), @BillTypeID nvarchar(50) = '', @PersonnelID nvarchar(50), @StockID nvarchar(50) = '', @FormLang nvarchar(10) = 'CN'
AS
DECLARE @TaskType nvarchar(10)
SET @TaskType = CASE WHEN @BillTypeID LIKE 'WMS_MaterialRec%' THEN '0' WHEN @BillTypeID LIKE 'WMS_MaterialPick%' THEN '2'
                     WHEN @BillTypeID LIKE 'WMS_MaterialSow%' THEN '3' WHEN @BillTypeID LIKE 'WMS_MaterialPutShelf%' THEN '4'
                     WHEN @BillTypeID LIKE 'WMS_MaterialBoxUp%' THEN '5' WHEN @BillTypeID LIKE 'WMS_MaterialOutTran%' THEN '6' ELSE '' END
SELECT a.BillNo, a.BillDate, a.StockID, a.ProjectType, b.TaskType, b.SourceBillNo, b.SourceBillTypeID, b.TaskStatus, b.BegDate
FROM   Wms_PickTaskMaster a
       INNER JOIN Wms_PickTaskPerson b ON a.CompanyID = b.CompanyID AND a.BillNo = b.BillNo
WHERE  a.CompanyID = @CompanyID AND b.PersonnelID = @PersonnelID AND ISNULL(b.TaskStatus, '0') <> '2'
AND    (@StockID = '' OR a.StockID = @StockID) AND (@TaskType = '' OR b.TaskType = @TaskType)
ORDER BY a.BillNo, b.Sequence
GO

-- Source bills of a wave for the module: receiving lines for receiving, handover lines for the
-- handover, pick lines otherwise; @IsNeedSowingStorer '1' keeps those of @SowingStorerID
CREATE PROCEDURE spWMS_GetTaskProjectSourceBillNo
    @CompanyID nvarchar(50), @BillNo nvarchar(50), @BillTypeID nvarchar(50) = '', @PersonnelID nvarchar(50) = '',
    @SowingStorerID nvarchar(50) = '', @IsNeedSowingStorer nvarchar(10) = '0', @StockID nvarchar(50) = '', @FormLang nvarchar(10) = 'CN'
AS
IF @BillTypeID LIKE 'WMS_MaterialRec%'
    SELECT SourceBillNo, SourceBillTypeID, SUM(ISNULL(Qty, 0)) Qty, SUM(ISNULL(InQty, 0)) FinishQty
    FROM   Wms_PickTaskReceiptDetail
    WHERE  CompanyID = @CompanyID AND BillNo = @BillNo
    GROUP BY SourceBillNo, SourceBillTypeID ORDER BY SourceBillNo
ELSE IF @BillTypeID LIKE 'WMS_MaterialOutTran%'
    SELECT SourceBillNo, SourceBillTypeID, SUM(ISNULL(Qty, 0)) Qty, SUM(ISNULL(OutQty, 0)) FinishQty
    FROM   Wms_PickTaskOutDetail
    WHERE  CompanyID = @CompanyID AND BillNo = @BillNo
    AND    (ISNULL(@IsNeedSowingStorer, '0') <> '1' OR SowingStorerID = @SowingStorerID)
    GROUP BY SourceBillNo, SourceBillTypeID ORDER BY SourceBillNo
ELSE
    SELECT SourceBillNo, SourceBillTypeID, SUM(ISNULL(Qty, 0)) Qty, SUM(ISNULL(PickQty, 0)) FinishQty
    FROM   Wms_PickTaskPickDetail
    WHERE  CompanyID = @CompanyID AND BillNo = @BillNo
    AND    (ISNULL(@IsNeedSowingStorer, '0') <> '1' OR SowingStorerID = @SowingStorerID)
    GROUP BY SourceBillNo, SourceBillTypeID ORDER BY SourceBillNo
GO

-- A handed-over box to load onto a car (Lgc_WMS_LoadCar.GetDetail): one column -1 no such box,
-- -2 not handed over, -3 already loaded; otherwise the box's rows as the client sends them back
CREATE PROCEDURE spWMS_LoadCarTranGet
    @CompanyID nvarchar(50), @BoxCode nvarchar(50), @FormLang nvarchar(10) = 'CN'
AS
DECLARE @BoxID nvarchar(50)
SELECT @BoxID = BoxID FROM Wms_MaterialBoxMaster WHERE CompanyID = @CompanyID AND BoxCode = @BoxCode
IF @BoxID IS NULL
BEGIN
    SELECT -1 Result
    RETURN
END
IF NOT EXISTS (SELECT 1 FROM Wms_MaterialOutTranDetail WHERE CompanyID = @CompanyID AND BoxID = @BoxID)
BEGIN
    SELECT -2 Result
    RETURN
END
IF EXISTS (SELECT 1 FROM Wms_MaterialLoadCardTranDetail WHERE CompanyID = @CompanyID AND BoxID = @BoxID)
BEGIN
    SELECT -3 Result
    RETURN
END
SELECT @CompanyID CompanyID, @BoxID BoxID, @BoxCode BoxCode, d.WaveBillNo, d.SourceBillNo, d.SourceBillTypeID,
       ISNULL(c.VendCustName, d.VendCustID) VendCustName, d.Qty, d.SourceBillTypeID BillTypeName
FROM   (SELECT WaveBillNo, SourceBillNo, SourceBillTypeID, MAX(ISNULL(VendCustID, '')) VendCustID, SUM(Qty) Qty
        FROM   Wms_MaterialBoxDetail
        WHERE  CompanyID = @CompanyID AND BoxID = @BoxID
        GROUP BY WaveBillNo, SourceBillNo, SourceBillTypeID) d
       LEFT JOIN Bas_InterCompany c ON c.VendCustID = d.VendCustID AND c.Lan = 0
GO

-- One query per operation (@BillTypeID) over a wave's lines. Callers: Lgc_WMS_Pick.WMS_checkBoxUp
-- directly (the *Msg operations, with a box code and @PersonnelID) and, through LgcWMS, every other
-- caller, whose 6th and 7th values (PersonnelID, UserID) arrive in @BoxCode and @MaterialID. For
-- the by-customer operations (_Cust) @SourceBillNo carries the customer and @SourceBillType its sowing position.
CREATE PROCEDURE spWMS_GetScanTaskSearchData
    @CompanyID nvarchar(50), @BillNo nvarchar(50), @BillTypeID nvarchar(50), @SourceBillNo nvarchar(50) = '', @SourceBillType nvarchar(50) = '',
    @BoxCode nvarchar(50) = '', @MaterialID nvarchar(50) = '', @StockID nvarchar(50) = '', @FormLang nvarchar(10) = 'CN', @PersonnelID nvarchar(50) = ''
AS
SET @SourceBillNo = ISNULL(@SourceBillNo, '')
SET @SourceBillType = ISNULL(@SourceBillType, '')
-- A wave not in the warehouse gives no result set
IF NOT EXISTS (SELECT 1 FROM Wms_PickTaskMaster WHERE CompanyID = @CompanyID AND BillNo = @BillNo AND (ISNULL(@StockID, '') = '' OR StockID = @StockID))
    RETURN
-- Picked and not yet packed, of the source bill (or the customer) and the picker
IF @BillTypeID IN ('WMS_MaterialPickMsg', 'WMS_MaterialBoxUpPickMsg_Cust')
    SELECT ISNULL(SUM(ISNULL(PickQty, 0)), 0)
           - ISNULL((SELECT SUM(b.Qty) FROM Wms_MaterialBoxDetail b
                     WHERE b.CompanyID = @CompanyID AND b.WaveBillNo = @BillNo AND b.BoxType = '3'
                     AND ((@BillTypeID = 'WMS_MaterialPickMsg' AND b.SourceBillNo = @SourceBillNo)
                          OR (@BillTypeID <> 'WMS_MaterialPickMsg' AND b.VendCustID = @SourceBillNo))), 0) DifQty
    FROM   Wms_PickTaskPickDetail
    WHERE  CompanyID = @CompanyID AND BillNo = @BillNo
    AND    ((@BillTypeID = 'WMS_MaterialPickMsg' AND SourceBillNo = @SourceBillNo AND SourceBillTypeID = @SourceBillType)
            OR (@BillTypeID <> 'WMS_MaterialPickMsg' AND VendCustID = @SourceBillNo))
    AND    (ISNULL(@PersonnelID, '') = '' OR PersonnelID = @PersonnelID)
-- Lines picked short of their quantity
ELSE IF @BillTypeID IN ('WMS_MaterialPickIsNotDif', 'WMS_MaterialPickIsNotDif_Cust')
    SELECT SourceBillNo, SourceBillTypeID, VendCustID, MaterialID, SizeID, Qty, PickQty, Qty - ISNULL(PickQty, 0) DifQty
    FROM   Wms_PickTaskPickDetail
    WHERE  CompanyID = @CompanyID AND BillNo = @BillNo AND ISNULL(PickQty, 0) < Qty
    AND    ((@BillTypeID = 'WMS_MaterialPickIsNotDif' AND SourceBillNo = @SourceBillNo AND SourceBillTypeID = @SourceBillType)
            OR (@BillTypeID <> 'WMS_MaterialPickIsNotDif' AND VendCustID = @SourceBillNo AND (@SourceBillType = '' OR SowingStorerID = @SourceBillType)))
-- Sowing of the wave: started (anything sown), picked goods not all sown, more sown than picked,
-- and picked goods without a sowing position (they wait in the staging area)
ELSE IF @BillTypeID = 'WMS_MaterialSowingIsStart'
    SELECT TOP 1 BillNo FROM Wms_PickTaskPickDetail WHERE CompanyID = @CompanyID AND BillNo = @BillNo AND ISNULL(SowingQty, 0) > 0
ELSE IF @BillTypeID = 'WMS_MaterialSowingIsNotDif'
    SELECT SowingStorerID, MaterialID, SizeID, PickQty, SowingQty, ISNULL(PickQty, 0) - ISNULL(SowingQty, 0) DifQty
    FROM   Wms_PickTaskPickDetail
    WHERE  CompanyID = @CompanyID AND BillNo = @BillNo AND ISNULL(SowingQty, 0) < ISNULL(PickQty, 0)
ELSE IF @BillTypeID = 'WMS_MaterialSowingIspicksowfin'
    SELECT SowingStorerID, MaterialID, SizeID, PickQty, SowingQty, ISNULL(SowingQty, 0) - ISNULL(PickQty, 0) DifQty
    FROM   Wms_PickTaskPickDetail
    WHERE  CompanyID = @CompanyID AND BillNo = @BillNo AND ISNULL(SowingQty, 0) > ISNULL(PickQty, 0)
ELSE IF @BillTypeID = 'WMS_MaterialSowingIsNotfeihuo'
    SELECT MaterialID, SizeID, PickQty
    FROM   Wms_PickTaskPickDetail
    WHERE  CompanyID = @CompanyID AND BillNo = @BillNo AND ISNULL(PickQty, 0) > 0 AND ISNULL(SowingStorerID, '') = ''
-- The customer and sowing position of a source bill of the wave
ELSE IF @BillTypeID = 'WMS_SourceBillToVendCustID'
    SELECT TOP 1 VendCustID, SowingStorerID
    FROM   Wms_PickTaskPickDetail
    WHERE  CompanyID = @CompanyID AND BillNo = @BillNo AND SourceBillNo = @SourceBillNo AND SourceBillTypeID = @SourceBillType
-- Packing: per material and size, picked and still to pack
ELSE IF @BillTypeID IN ('WMS_MaterialBoxUp', 'WMS_MaterialBoxUp_Cust')
    SELECT a.MaterialID, m.MaterialCode, m.MaterialShortName, a.SizeID, s.SizeName, ms.BarCode, SUM(a.Qty) Qty, SUM(ISNULL(a.PickQty, 0)) PickQty,
           SUM(ISNULL(a.PickQty, 0)) - ISNULL((SELECT SUM(b.Qty) FROM Wms_MaterialBoxDetail b
                                              WHERE b.CompanyID = a.CompanyID AND b.WaveBillNo = a.BillNo AND b.BoxType = '3'
                                              AND b.MaterialID = a.MaterialID AND b.SizeID = a.SizeID
                                              AND ((@BillTypeID = 'WMS_MaterialBoxUp' AND b.SourceBillNo = @SourceBillNo)
                                                   OR (@BillTypeID <> 'WMS_MaterialBoxUp' AND b.VendCustID = @SourceBillNo))), 0) DifQty
    FROM   Wms_PickTaskPickDetail a
           INNER JOIN SD_Mat_Material m ON a.MaterialID = m.MaterialID
           INNER JOIN SD_Mat_Size s ON a.SizeID = s.SizeID
           INNER JOIN SD_Mat_MaterialSize ms ON a.MaterialID = ms.MaterialID AND a.SizeID = ms.SizeID
    WHERE  a.CompanyID = @CompanyID AND a.BillNo = @BillNo
    AND    ((@BillTypeID = 'WMS_MaterialBoxUp' AND a.SourceBillNo = @SourceBillNo AND a.SourceBillTypeID = @SourceBillType)
            OR (@BillTypeID <> 'WMS_MaterialBoxUp' AND a.VendCustID = @SourceBillNo))
    GROUP BY a.CompanyID, a.BillNo, a.MaterialID, m.MaterialCode, m.MaterialShortName, a.SizeID, s.SizeName, ms.BarCode
-- Out lines of a source bill (WMS_BuildInvOutBill: @SourceBillType carries the out status)
ELSE IF @BillTypeID = 'GetOutInvConfirmDetail'
    SELECT BillNo, Sequence, SourceBillNo, SourceBillTypeID, MaterialID, SizeID, Qty, OutQty, OutStatus
    FROM   Wms_PickTaskOutDetail
    WHERE  CompanyID = @CompanyID AND SourceBillNo = @SourceBillNo AND (@SourceBillType = '' OR OutStatus = @SourceBillType)
-- Any other operation (picking, handover): the pick lines of the source bill, or of the whole wave
ELSE
    SELECT a.Sequence, a.SourceBillNo, a.SourceBillTypeID, a.VendCustID, a.StorerID, r.StorerCode, a.SowingStorerID,
           a.MaterialID, m.MaterialCode, m.MaterialShortName, a.SizeID, s.SizeName, ms.BarCode, a.Qty, a.PickQty, a.SowingQty
    FROM   Wms_PickTaskPickDetail a
           INNER JOIN SD_Mat_Material m ON a.MaterialID = m.MaterialID
           INNER JOIN SD_Mat_Size s ON a.SizeID = s.SizeID
           INNER JOIN SD_Mat_MaterialSize ms ON a.MaterialID = ms.MaterialID AND a.SizeID = ms.SizeID
           LEFT JOIN Wms_Bas_Storer r ON a.CompanyID = r.CompanyID AND a.StorerID = r.StorerID
    WHERE  a.CompanyID = @CompanyID AND a.BillNo = @BillNo
    AND    (@SourceBillNo = '' OR (a.SourceBillNo = @SourceBillNo AND a.SourceBillTypeID = @SourceBillType)
            OR (@BillTypeID LIKE '%_Cust' AND a.VendCustID = @SourceBillNo))
    ORDER BY a.Sequence
GO

-- The person's open tasks in the warehouses of @StockIDS (a comma list, quoted or not); @BillCon
-- filters on the wave or source bill number. T0 the tasks, T1 the source bills of their waves
-- (TaskListBusiness writes all but BillNo into #BillListTable), T2 the bills each wave contains.
CREATE PROCEDURE spWms_Inv_GetTaskListInfo
    @CompanyID nvarchar(50), @PersonnelID nvarchar(50), @BillCon nvarchar(200) = '', @StockIDS nvarchar(500) = '', @FormLang nvarchar(10) = 'CN'
AS
SET @StockIDS = ',' + REPLACE(REPLACE(ISNULL(@StockIDS, ''), '''', ''), ' ', '') + ','
SET @BillCon = '%' + ISNULL(@BillCon, '') + '%'
SELECT a.BillNo, a.BillDate, a.StockID, a.ProjectType, b.Sequence, b.TaskType, b.SourceBillNo, b.SourceBillTypeID, b.TaskStatus, b.BegDate, b.EndDate
INTO   #TaskList
FROM   Wms_PickTaskMaster a
       INNER JOIN Wms_PickTaskPerson b ON a.CompanyID = b.CompanyID AND a.BillNo = b.BillNo
WHERE  a.CompanyID = @CompanyID AND b.PersonnelID = @PersonnelID AND ISNULL(b.TaskStatus, '0') <> '2'
AND    (@StockIDS = ',,' OR CHARINDEX(',' + a.StockID + ',', @StockIDS) > 0)
AND    (a.BillNo LIKE @BillCon OR b.SourceBillNo LIKE @BillCon)
SELECT * FROM #TaskList ORDER BY BillNo, Sequence
SELECT c.BillNo, c.CompanyID, c.SourceBillNo, c.SourceBillTypeID BillTypeID, CASE c.Direction WHEN 0 THEN '0' ELSE '2' END TaskType
FROM   Wms_PickTaskContainBillList c
WHERE  c.CompanyID = @CompanyID AND c.BillNo IN (SELECT BillNo FROM #TaskList)
SELECT c.BillNo, c.Direction, c.SourceBillNo, c.SourceBillTypeID
FROM   Wms_PickTaskContainBillList c
WHERE  c.CompanyID = @CompanyID AND c.BillNo IN (SELECT BillNo FROM #TaskList)
DROP TABLE #TaskList
GO

-- The same tasks, one row per wave and task type
CREATE PROCEDURE spWms_Inv_GetTaskListInfoGroup
    @CompanyID nvarchar(50), @PersonnelID nvarchar(50), @BillCon nvarchar(200) = '', @StockIDS nvarchar(500) = '', @FormLang nvarchar(10) = 'CN'
AS
SET @StockIDS = ',' + REPLACE(REPLACE(ISNULL(@StockIDS, ''), '''', ''), ' ', '') + ','
SET @BillCon = '%' + ISNULL(@BillCon, '') + '%'
SELECT a.BillNo, a.StockID, a.ProjectType, b.TaskType, COUNT(1) TaskCount, MAX(ISNULL(b.TaskStatus, '0')) TaskStatus, MIN(b.BegDate) BegDate
FROM   Wms_PickTaskMaster a
       INNER JOIN Wms_PickTaskPerson b ON a.CompanyID = b.CompanyID AND a.BillNo = b.BillNo
WHERE  a.CompanyID = @CompanyID AND b.PersonnelID = @PersonnelID AND ISNULL(b.TaskStatus, '0') <> '2'
AND    (@StockIDS = ',,' OR CHARINDEX(',' + a.StockID + ',', @StockIDS) > 0)
AND    (a.BillNo LIKE @BillCon OR b.SourceBillNo LIKE @BillCon)
GROUP BY a.BillNo, a.StockID, a.ProjectType, b.TaskType
ORDER BY a.BillNo, b.TaskType
GO

-- Progress of every person's task in the warehouses, with the wave's pick quantities
CREATE PROCEDURE spWms_Inv_GetTaskMonitorInfo
    @CompanyID nvarchar(50), @StockIDS nvarchar(500) = '', @BillCon nvarchar(200) = '', @FormLang nvarchar(10) = 'CN'
AS
SET @StockIDS = ',' + REPLACE(REPLACE(ISNULL(@StockIDS, ''), '''', ''), ' ', '') + ','
SET @BillCon = '%' + ISNULL(@BillCon, '') + '%'
SELECT a.BillNo, a.StockID, b.TaskType, b.SourceBillNo, b.PersonnelID, p.PersonnelName, b.TaskStatus, b.BegDate, b.EndDate,
       (SELECT SUM(Qty) FROM Wms_PickTaskPickDetail d WHERE d.CompanyID = a.CompanyID AND d.BillNo = a.BillNo) Qty,
       (SELECT SUM(PickQty) FROM Wms_PickTaskPickDetail d WHERE d.CompanyID = a.CompanyID AND d.BillNo = a.BillNo) PickQty
FROM   Wms_PickTaskMaster a
       INNER JOIN Wms_PickTaskPerson b ON a.CompanyID = b.CompanyID AND a.BillNo = b.BillNo
       LEFT JOIN Bas_Personnel p ON b.CompanyID = p.CompanyID AND b.PersonnelID = p.PersonnelID
WHERE  a.CompanyID = @CompanyID
AND    (@StockIDS = ',,' OR CHARINDEX(',' + a.StockID + ',', @StockIDS) > 0)
AND    (a.BillNo LIKE @BillCon OR b.SourceBillNo LIKE @BillCon)
ORDER BY a.BillNo, b.Sequence
GO

-- People and tasks of a wave
CREATE PROCEDURE spWms_Inv_GetMGPersTaskInfo
    @CompanyID nvarchar(50), @BillNo nvarchar(50)
AS
SELECT b.Sequence, b.TaskType, b.SourceBillNo, b.SourceBillTypeID, b.PersonnelID, p.PersonnelName, b.InQty, b.OutQty, b.TaskStatus, b.BegDate, b.EndDate
FROM   Wms_PickTaskPerson b
       LEFT JOIN Bas_Personnel p ON b.CompanyID = p.CompanyID AND b.PersonnelID = p.PersonnelID
WHERE  b.CompanyID = @CompanyID AND b.BillNo = @BillNo
ORDER BY b.Sequence
GO

-- New receiving wave for an in-bill (Lgc_WMS_URRFID.SaveBoxDetail2InBill): the wave, its receiving
-- lines from the bill's size lines and the bill in Wms_PickTaskContainBillList; T0 WaveBillNo, or the refusal
CREATE PROCEDURE spWMS_CreateWaveBillIn
    @CompanyID nvarchar(50), @SourceBillNo nvarchar(50), @UserID nvarchar(50) = '', @PersonnelID nvarchar(50) = '', @InRule nvarchar(10) = '0'
AS
DECLARE @SourceBillTypeID nvarchar(50), @StockID nvarchar(50), @WaveBillNo nvarchar(50), @Prefix nvarchar(20)
SELECT @WaveBillNo = BillNo FROM Wms_PickTaskContainBillList WHERE CompanyID = @CompanyID AND SourceBillNo = @SourceBillNo
IF @WaveBillNo IS NOT NULL
BEGIN
    SELECT '来源单[' + @SourceBillNo + ']已经有波次[' + @WaveBillNo + ']!' ErrorMsg
    RETURN
END
SELECT @SourceBillTypeID = BillTypeID, @StockID = StockID FROM vwWMS_InBill WHERE CompanyID = @CompanyID AND BillNo = @SourceBillNo
IF @SourceBillTypeID IS NULL
BEGIN
    SELECT '来源单[' + @SourceBillNo + ']不存在!' ErrorMsg
    RETURN
END
SET @Prefix = 'WI' + CONVERT(varchar(8), GETDATE(), 112)
SET @WaveBillNo = @Prefix + FORMAT((SELECT COUNT(1) + 1 FROM Wms_PickTaskMaster WHERE CompanyID = @CompanyID AND BillNo LIKE @Prefix + '%'), '0000')
INSERT INTO Wms_PickTaskMaster (CompanyID, BillNo, StockID, BillDate, ProjectType, PickType, Classify, InRule, SowingType, CheckType, Operator, ModifyDTM)
VALUES (@CompanyID, @WaveBillNo, @StockID, GETDATE(), '0', '0', '0', @InRule, '0', '0', @UserID, GETDATE())
INSERT INTO Wms_PickTaskReceiptDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, MaterialID, SizeID, Qty, InQty, ReceiptStatus, CreateType, PersonnelID)
SELECT @CompanyID, @WaveBillNo, ROW_NUMBER() OVER (ORDER BY Sequence, SizeID), @SourceBillNo, @SourceBillTypeID, MaterialID, SizeID, Qty, 0, '0', '0', @PersonnelID
FROM   vwWMS_InBillDetail
WHERE  CompanyID = @CompanyID AND BillNo = @SourceBillNo
INSERT INTO Wms_PickTaskContainBillList (CompanyID, BillNo, SourceBillNo, SourceBillTypeID, Direction)
VALUES (@CompanyID, @WaveBillNo, @SourceBillNo, @SourceBillTypeID, 0)
SELECT @WaveBillNo WaveBillNo
GO

-- Box and receiving quantities of the received lines in #MaterialTable, which the calling
-- procedure made and filled: a new box (BoxType 1) at @StorerID, InQty added on the wave's first
-- receiving line of each source bill, material and size, a new line (CreateType 1) for goods the
-- source bill lacks, InQty on the person's receiving task. T0 BoxID.
CREATE PROCEDURE spWMS_ReceiptToBox
    @StorerID nvarchar(50) = ''
AS
DECLARE @CompanyID nvarchar(50), @BillNo nvarchar(50), @BoxCode nvarchar(50), @BoxID nvarchar(50), @StockID nvarchar(50), @PersonnelID nvarchar(50), @Seq int, @Count int
SELECT TOP 1 @CompanyID = CompanyID, @BillNo = BillNo, @BoxCode = BoxCode, @BoxID = BoxID, @StockID = StockID, @PersonnelID = PersonnelID FROM #MaterialTable
IF ISNULL(@BoxID, '') = ''
BEGIN
    SELECT @Count = COUNT(1) + 1 FROM Wms_MaterialBoxMaster WHERE CompanyID = @CompanyID AND BoxCode = @BoxCode
    SET @BoxID = @BoxCode + '-' + CONVERT(varchar(10), @Count)
END
INSERT INTO Wms_MaterialBoxMaster (CompanyID, BoxID, BoxCode, StockID, StorerID, BillNo, BillDate, CreateBoxType, ModifyDTM)
VALUES (@CompanyID, @BoxID, @BoxCode, @StockID, @StorerID, @BillNo, GETDATE(), '1', GETDATE())
INSERT INTO Wms_MaterialBoxDetail (CompanyID, BoxID, Sequence, WaveBillNo, BoxType, SourceBillNo, SourceBillTypeID, VendCustID, MaterialID, SizeID, BarCode, UnitID, Qty, StorerID)
SELECT @CompanyID, @BoxID, ROW_NUMBER() OVER (ORDER BY MaterialID, SizeID), @BillNo, '1', SourceBillNo, SourceBillTypeID, VendCustID, MaterialID, SizeID, BarCode, UnitID, Qty, @StorerID
FROM   #MaterialTable
UPDATE Wms_PickTaskReceiptDetail
SET    InQty = ISNULL(InQty, 0) + (SELECT SUM(t.Qty) FROM #MaterialTable t WHERE t.SourceBillNo = Wms_PickTaskReceiptDetail.SourceBillNo
                                   AND t.MaterialID = Wms_PickTaskReceiptDetail.MaterialID AND t.SizeID = Wms_PickTaskReceiptDetail.SizeID)
WHERE  CompanyID = @CompanyID AND BillNo = @BillNo
AND    EXISTS (SELECT 1 FROM #MaterialTable t WHERE t.SourceBillNo = Wms_PickTaskReceiptDetail.SourceBillNo
               AND t.MaterialID = Wms_PickTaskReceiptDetail.MaterialID AND t.SizeID = Wms_PickTaskReceiptDetail.SizeID)
AND    Sequence = (SELECT MIN(r.Sequence) FROM Wms_PickTaskReceiptDetail r WHERE r.CompanyID = @CompanyID AND r.BillNo = @BillNo
                   AND r.SourceBillNo = Wms_PickTaskReceiptDetail.SourceBillNo AND r.MaterialID = Wms_PickTaskReceiptDetail.MaterialID AND r.SizeID = Wms_PickTaskReceiptDetail.SizeID)
SELECT @Seq = ISNULL(MAX(Sequence), 0) FROM Wms_PickTaskReceiptDetail WHERE CompanyID = @CompanyID AND BillNo = @BillNo
SELECT ROW_NUMBER() OVER (ORDER BY t.MaterialID, t.SizeID) RowNo, t.SourceBillNo, t.SourceBillTypeID, t.MaterialID, t.SizeID, SUM(t.Qty) Qty
INTO   #NewLine
FROM   #MaterialTable t
WHERE  NOT EXISTS (SELECT 1 FROM Wms_PickTaskReceiptDetail r WHERE r.CompanyID = @CompanyID AND r.BillNo = @BillNo
                   AND r.SourceBillNo = t.SourceBillNo AND r.MaterialID = t.MaterialID AND r.SizeID = t.SizeID)
GROUP BY t.SourceBillNo, t.SourceBillTypeID, t.MaterialID, t.SizeID
INSERT INTO Wms_PickTaskReceiptDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, MaterialID, SizeID, Qty, InQty, ReceiptStatus, CreateType, PersonnelID)
SELECT @CompanyID, @BillNo, @Seq + RowNo, SourceBillNo, SourceBillTypeID, MaterialID, SizeID, 0, Qty, '0', '1', @PersonnelID
FROM   #NewLine
DROP TABLE #NewLine
UPDATE Wms_PickTaskPerson
SET    InQty = ISNULL(InQty, 0) + (SELECT SUM(Qty) FROM #MaterialTable)
WHERE  CompanyID = @CompanyID AND BillNo = @BillNo AND PersonnelID = @PersonnelID AND TaskType = '0'
SELECT @BoxID BoxID
GO

-- Receiving of one box (Lgc_WMS_URRFID.RecToMoveStorer; through LgcWMS BrivoVio.SumConsignee, which
-- adds BoxID): @Sql fills #MaterialTable; @RetVal -1 with the message in T0 refuses, else T0 BoxID
CREATE PROCEDURE spWMS_UpdateReceiptDetail
    @Sql nvarchar(max), @RetVal int = 1 OUTPUT
AS
CREATE TABLE #MaterialTable (CompanyID nvarchar(50), BillNo nvarchar(50), MaterialID nvarchar(50), MaterialCode nvarchar(50), MaterialShortName nvarchar(100),
    SizeID nvarchar(50), BarCode nvarchar(50), SizeName nvarchar(50), UnitID nvarchar(20), Qty decimal(18,2), PageQty decimal(18,2), BoxID nvarchar(50),
    BoxCode nvarchar(50), Materialtype nvarchar(10), VendCustID nvarchar(50), SourceBillNo nvarchar(50), SourceBillTypeID nvarchar(50), ReceiptType nvarchar(10),
    StockID nvarchar(50), PersonnelID nvarchar(50), Operator nvarchar(50), IsSysBoxCode nvarchar(10), InRule nvarchar(10))
EXEC (@Sql)
IF NOT EXISTS (SELECT 1 FROM #MaterialTable)
BEGIN
    SET @RetVal = -1
    SELECT '没有收货明细!' ErrorMsg
    RETURN
END
EXEC spWMS_ReceiptToBox
SET @RetVal = 1
GO

-- Receiving by scan (InRule 5, 6): as spWMS_UpdateReceiptDetail, and the goods go into the stock of the
-- crate (a location of ExtentCode 4 whose code is the box code)
CREATE PROCEDURE spWMS_UpdateReceiptDetail2
    @Sql nvarchar(max), @RetVal int = 1 OUTPUT
AS
DECLARE @CompanyID nvarchar(50), @StockID nvarchar(50), @BoxCode nvarchar(50), @StorerID nvarchar(50)
CREATE TABLE #MaterialTable (CompanyID nvarchar(50), BillNo nvarchar(50), MaterialID nvarchar(50), MaterialCode nvarchar(50), MaterialShortName nvarchar(100),
    SizeID nvarchar(50), BarCode nvarchar(50), SizeName nvarchar(50), UnitID nvarchar(20), Qty decimal(18,2), PageQty decimal(18,2), BoxID nvarchar(50),
    BoxCode nvarchar(50), Materialtype nvarchar(10), VendCustID nvarchar(50), SourceBillNo nvarchar(50), SourceBillTypeID nvarchar(50), ReceiptType nvarchar(10),
    StockID nvarchar(50), PersonnelID nvarchar(50), Operator nvarchar(50), IsSysBoxCode nvarchar(10), InRule nvarchar(10))
EXEC (@Sql)
SELECT TOP 1 @CompanyID = CompanyID, @StockID = StockID, @BoxCode = BoxCode FROM #MaterialTable
SELECT @StorerID = StorerID FROM Wms_Bas_Storer WHERE CompanyID = @CompanyID AND StockID = @StockID AND StorerCode = @BoxCode AND ExtentCode = '4'
IF @StorerID IS NULL
BEGIN
    SET @RetVal = -1
    SELECT '胶框[' + ISNULL(@BoxCode, '') + ']不存在!' ErrorMsg
    RETURN
END
EXEC spWMS_ReceiptToBox @StorerID
UPDATE Wms_Inv_MaterialStorer
SET    StorerQty = StorerQty + (SELECT SUM(t.Qty) FROM #MaterialTable t WHERE t.MaterialID = Wms_Inv_MaterialStorer.MaterialID AND t.SizeID = Wms_Inv_MaterialStorer.SizeID)
WHERE  CompanyID = @CompanyID AND StockID = @StockID AND StorerID = @StorerID
AND    EXISTS (SELECT 1 FROM #MaterialTable t WHERE t.MaterialID = Wms_Inv_MaterialStorer.MaterialID AND t.SizeID = Wms_Inv_MaterialStorer.SizeID)
INSERT INTO Wms_Inv_MaterialStorer (CompanyID, StockID, StorerID, MaterialID, SizeID, StorerQty)
SELECT @CompanyID, @StockID, @StorerID, t.MaterialID, t.SizeID, SUM(t.Qty)
FROM   #MaterialTable t
WHERE  NOT EXISTS (SELECT 1 FROM Wms_Inv_MaterialStorer s WHERE s.CompanyID = @CompanyID AND s.StockID = @StockID AND s.StorerID = @StorerID
                   AND s.MaterialID = t.MaterialID AND s.SizeID = t.SizeID)
GROUP BY t.MaterialID, t.SizeID
SET @RetVal = 1
GO

-- Receiving of one box into a by-goods wave (Lgc_WMS_URRFID.RecToWaveBillNo, which sends the wave
-- in @BoxCode; the rows carry wave and box themselves); refuses by RAISERROR
CREATE PROCEDURE spWMS_UpdateReceiptDetail3
    @Sql nvarchar(max), @BoxCode nvarchar(50) = '', @RetVal int = 1 OUTPUT
AS
CREATE TABLE #MaterialTable (CompanyID nvarchar(50), BillNo nvarchar(50), MaterialID nvarchar(50), MaterialCode nvarchar(50), MaterialShortName nvarchar(100),
    SizeID nvarchar(50), BarCode nvarchar(50), SizeName nvarchar(50), UnitID nvarchar(20), Qty decimal(18,2), PageQty decimal(18,2), BoxID nvarchar(50),
    BoxCode nvarchar(50), Materialtype nvarchar(10), VendCustID nvarchar(50), SourceBillNo nvarchar(50), SourceBillTypeID nvarchar(50), ReceiptType nvarchar(10),
    StockID nvarchar(50), PersonnelID nvarchar(50), Operator nvarchar(50), IsSysBoxCode nvarchar(10), InRule nvarchar(10))
EXEC (@Sql)
IF NOT EXISTS (SELECT 1 FROM #MaterialTable)
BEGIN
    SET @RetVal = -1
    RAISERROR('没有收货明细!', 16, 1)
    RETURN
END
EXEC spWMS_ReceiptToBox
SET @RetVal = 1
GO

-- Whether this person may go on with a task of the wave (WMS_ScanParam.CheckProjectVendCustPick through
-- LgcWMS, Lgc_WMS_URRFID.TransURCheckBoxDetail directly): no result set when the check passes, else one
-- row DataType (the check), ErrorMsg. The lines checked are those of the customer (@SourceBillNo of the
-- _Cust modules, with its sowing position in @SourceBillTypeID) or of the source bill.
-- @OperType: 0 the wave is in the warehouse; 1 the person's task is not finished; 2, 8 a customer is
-- given; 3 the lines are not all picked (task type 3: the wave is all sown); 4 no other person's task of
-- the type is open; 5, 6 the lines are all picked; 7 the customer has a packed box; 9 all picked is packed.
CREATE PROCEDURE spWMS_CheckPickTask
    @CompanyID nvarchar(50), @BillNo nvarchar(50), @ModuleCode nvarchar(50) = '', @SourceBillNo nvarchar(50) = '', @SourceBillTypeID nvarchar(50) = '',
    @OperType nvarchar(10), @TaskType nvarchar(10) = '', @StockID nvarchar(50) = '', @PersonnelID nvarchar(50) = '', @Operator nvarchar(50) = '', @FormLang nvarchar(10) = 'CN'
AS
DECLARE @Msg nvarchar(200), @Qty decimal(18,2), @PickQty decimal(18,2), @BoxQty decimal(18,2)
SET @SourceBillNo = ISNULL(@SourceBillNo, '')
SET @SourceBillTypeID = ISNULL(@SourceBillTypeID, '')
SELECT @Qty = SUM(Qty), @PickQty = SUM(ISNULL(PickQty, 0)) FROM Wms_PickTaskPickDetail
WHERE  CompanyID = @CompanyID AND BillNo = @BillNo AND (VendCustID = @SourceBillNo OR (SourceBillNo = @SourceBillNo AND SourceBillTypeID = @SourceBillTypeID))
SELECT @BoxQty = SUM(Qty) FROM Wms_MaterialBoxDetail
WHERE  CompanyID = @CompanyID AND WaveBillNo = @BillNo AND BoxType = '3' AND (VendCustID = @SourceBillNo OR (SourceBillNo = @SourceBillNo AND SourceBillTypeID = @SourceBillTypeID))
IF @OperType = '0' AND NOT EXISTS (SELECT 1 FROM Wms_PickTaskMaster WHERE CompanyID = @CompanyID AND BillNo = @BillNo AND (ISNULL(@StockID, '') = '' OR StockID = @StockID))
    SET @Msg = '波次[' + @BillNo + ']不存在!'
ELSE IF @OperType = '1' AND EXISTS (SELECT 1 FROM Wms_PickTaskPerson WHERE CompanyID = @CompanyID AND BillNo = @BillNo AND PersonnelID = @PersonnelID AND TaskType = @TaskType AND TaskStatus = '2')
                        AND NOT EXISTS (SELECT 1 FROM Wms_PickTaskPerson WHERE CompanyID = @CompanyID AND BillNo = @BillNo AND PersonnelID = @PersonnelID AND TaskType = @TaskType AND ISNULL(TaskStatus, '0') <> '2')
    SET @Msg = '任务已经完成!'
ELSE IF @OperType IN ('2', '8') AND @SourceBillNo = ''
    SET @Msg = '资源客户不能为空!'
ELSE IF @OperType = '3' AND @TaskType = '3' AND EXISTS (SELECT 1 FROM Wms_PickTaskPickDetail WHERE CompanyID = @CompanyID AND BillNo = @BillNo AND ISNULL(SowingQty, 0) < ISNULL(PickQty, 0))
    SET @Msg = '当前波次没有播种完成,不能点数复核!'
ELSE IF @OperType = '3' AND @TaskType <> '3' AND ISNULL(@PickQty, 0) >= ISNULL(@Qty, 0)
    SET @Msg = '拣货任务已经完成!'
ELSE IF @OperType = '4' AND EXISTS (SELECT 1 FROM Wms_PickTaskPerson WHERE CompanyID = @CompanyID AND BillNo = @BillNo AND TaskType = @TaskType
                                    AND PersonnelID <> @PersonnelID AND ISNULL(TaskStatus, '0') <> '2')
    SET @Msg = '有挂起的任务!'
ELSE IF @OperType IN ('5', '6') AND ISNULL(@PickQty, 0) < ISNULL(@Qty, 0)
    SET @Msg = '拣货任务未完成!'
ELSE IF @OperType = '7' AND @BoxQty IS NULL
    SET @Msg = '没有装箱,不能确认!'
ELSE IF @OperType = '9' AND ISNULL(@BoxQty, 0) < ISNULL(@PickQty, 0)
    SET @Msg = '还没有装箱完成!'
IF @Msg IS NOT NULL
    SELECT @OperType DataType, @Msg ErrorMsg
GO

-- The wave's pick lines at the sowing position for the scanned barcodes in #BarcodeQty (made by
-- Lgc_WMS_URRFID.SaveCheckBoxInfo): each barcode goes to the first line of its material and size.
-- T0 the lines to pack, or ErrorMsg for a barcode the position has no line of.
CREATE PROCEDURE spWMS_GetBoxUpParam
    @CompanyID nvarchar(50), @StockID nvarchar(50) = '', @WaveBillNo nvarchar(50), @SowingStorerID nvarchar(50)
AS
DECLARE @BarCode nvarchar(99)
SELECT TOP 1 @BarCode = a.Barcode
FROM   #BarcodeQty a
WHERE  NOT EXISTS (SELECT 1 FROM SD_Mat_MaterialSize b INNER JOIN Wms_PickTaskPickDetail d ON d.MaterialID = b.MaterialID AND d.SizeID = b.SizeID
                   WHERE b.BarCode = a.Barcode AND d.CompanyID = @CompanyID AND d.BillNo = @WaveBillNo AND d.SowingStorerID = @SowingStorerID)
IF @BarCode IS NOT NULL
BEGIN
    SELECT '条码[' + @BarCode + ']不在波次[' + @WaveBillNo + ']的播种位中!' ErrorMsg
    RETURN
END
SELECT d.BillNo, d.MaterialID, m.MaterialCode, m.MaterialShortName, d.SizeID, a.Barcode BarCode, SUM(a.Qty) Qty,
       d.VendCustID, d.SourceBillNo, d.SourceBillTypeID, d.SowingStorerID
FROM   #BarcodeQty a
       INNER JOIN SD_Mat_MaterialSize b ON a.Barcode = b.BarCode
       INNER JOIN Wms_PickTaskPickDetail d ON d.MaterialID = b.MaterialID AND d.SizeID = b.SizeID
       INNER JOIN SD_Mat_Material m ON d.MaterialID = m.MaterialID
WHERE  d.CompanyID = @CompanyID AND d.BillNo = @WaveBillNo AND d.SowingStorerID = @SowingStorerID
AND    d.Sequence = (SELECT MIN(e.Sequence) FROM Wms_PickTaskPickDetail e WHERE e.CompanyID = d.CompanyID AND e.BillNo = d.BillNo
                     AND e.SowingStorerID = d.SowingStorerID AND e.MaterialID = d.MaterialID AND e.SizeID = d.SizeID)
GROUP BY d.BillNo, d.MaterialID, m.MaterialCode, m.MaterialShortName, d.SizeID, a.Barcode, d.VendCustID, d.SourceBillNo, d.SourceBillTypeID, d.SowingStorerID
GO

-- Sowing of the rows of #MaterialSowing (made by the caller): SowingQty on the wave's first pick line of
-- each position, material and size (and on the box's lines when a box is given); @MoveStock 1 also moves
-- the goods from OldStorerID into the position's stock. A row in T0 (and @RetVal -1) refuses.
CREATE PROCEDURE spWMS_SowRows
    @CompanyID nvarchar(50), @StockID nvarchar(50), @MoveStock int, @RetVal int OUTPUT
AS
DECLARE @BillNo nvarchar(50), @Msg nvarchar(200)
SELECT TOP 1 @BillNo = BillNo FROM #MaterialSowing
SELECT t.SowingStorerID, t.OldStorerID, t.MaterialID, t.SizeID, SUM(t.Qty) Qty,
       (SELECT SUM(ISNULL(d.PickQty, 0) - ISNULL(d.SowingQty, 0)) FROM Wms_PickTaskPickDetail d WHERE d.CompanyID = @CompanyID AND d.BillNo = @BillNo
        AND d.SowingStorerID = t.SowingStorerID AND d.MaterialID = t.MaterialID AND d.SizeID = t.SizeID) LeftQty,
       (SELECT SUM(s.StorerQty) FROM Wms_Inv_MaterialStorer s WHERE s.CompanyID = @CompanyID AND s.StockID = @StockID
        AND s.StorerID = t.OldStorerID AND s.MaterialID = t.MaterialID AND s.SizeID = t.SizeID) StorerQty
INTO   #Sow
FROM   #MaterialSowing t
GROUP BY t.SowingStorerID, t.OldStorerID, t.MaterialID, t.SizeID
SELECT TOP 1 @Msg = '货品[' + MaterialID + ']尺码[' + SizeID + ']播种数量大于拣货数量!' FROM #Sow WHERE Qty > ISNULL(LeftQty, 0)
IF @Msg IS NULL AND @MoveStock = 1
    SELECT TOP 1 @Msg = '货品[' + MaterialID + ']尺码[' + SizeID + ']库存不足!' FROM #Sow WHERE Qty > ISNULL(StorerQty, 0)
IF @Msg IS NOT NULL
BEGIN
    SET @RetVal = -1
    SELECT @Msg ErrorMsg
    RETURN
END
UPDATE Wms_PickTaskPickDetail
SET    SowingQty = ISNULL(SowingQty, 0) + (SELECT SUM(Qty) FROM #Sow t WHERE t.SowingStorerID = Wms_PickTaskPickDetail.SowingStorerID
                                            AND t.MaterialID = Wms_PickTaskPickDetail.MaterialID AND t.SizeID = Wms_PickTaskPickDetail.SizeID)
WHERE  CompanyID = @CompanyID AND BillNo = @BillNo
AND    Sequence = (SELECT MIN(e.Sequence) FROM Wms_PickTaskPickDetail e INNER JOIN #Sow t ON e.SowingStorerID = t.SowingStorerID AND e.MaterialID = t.MaterialID AND e.SizeID = t.SizeID
                   WHERE e.CompanyID = @CompanyID AND e.BillNo = @BillNo AND e.SowingStorerID = Wms_PickTaskPickDetail.SowingStorerID
                   AND e.MaterialID = Wms_PickTaskPickDetail.MaterialID AND e.SizeID = Wms_PickTaskPickDetail.SizeID)
UPDATE Wms_MaterialBoxDetail
SET    SowingQty = ISNULL(SowingQty, 0) + (SELECT SUM(t.Qty) FROM #MaterialSowing t WHERE t.BoxID = Wms_MaterialBoxDetail.BoxID
                                            AND t.MaterialID = Wms_MaterialBoxDetail.MaterialID AND t.SizeID = Wms_MaterialBoxDetail.SizeID),
       SowingStorerID = (SELECT MAX(t.SowingStorerID) FROM #MaterialSowing t WHERE t.BoxID = Wms_MaterialBoxDetail.BoxID)
WHERE  CompanyID = @CompanyID AND EXISTS (SELECT 1 FROM #MaterialSowing t WHERE ISNULL(t.BoxID, '') <> '' AND t.BoxID = Wms_MaterialBoxDetail.BoxID
                                          AND t.MaterialID = Wms_MaterialBoxDetail.MaterialID AND t.SizeID = Wms_MaterialBoxDetail.SizeID)
IF @MoveStock = 1
BEGIN
    UPDATE Wms_Inv_MaterialStorer
    SET    StorerQty = StorerQty - (SELECT SUM(t.Qty) FROM #Sow t WHERE t.OldStorerID = Wms_Inv_MaterialStorer.StorerID
                                    AND t.MaterialID = Wms_Inv_MaterialStorer.MaterialID AND t.SizeID = Wms_Inv_MaterialStorer.SizeID)
    WHERE  CompanyID = @CompanyID AND StockID = @StockID
    AND    EXISTS (SELECT 1 FROM #Sow t WHERE t.OldStorerID = Wms_Inv_MaterialStorer.StorerID AND t.MaterialID = Wms_Inv_MaterialStorer.MaterialID AND t.SizeID = Wms_Inv_MaterialStorer.SizeID)
    UPDATE Wms_Inv_MaterialStorer
    SET    StorerQty = StorerQty + (SELECT SUM(t.Qty) FROM #Sow t WHERE t.SowingStorerID = Wms_Inv_MaterialStorer.StorerID
                                    AND t.MaterialID = Wms_Inv_MaterialStorer.MaterialID AND t.SizeID = Wms_Inv_MaterialStorer.SizeID)
    WHERE  CompanyID = @CompanyID AND StockID = @StockID
    AND    EXISTS (SELECT 1 FROM #Sow t WHERE t.SowingStorerID = Wms_Inv_MaterialStorer.StorerID AND t.MaterialID = Wms_Inv_MaterialStorer.MaterialID AND t.SizeID = Wms_Inv_MaterialStorer.SizeID)
    INSERT INTO Wms_Inv_MaterialStorer (CompanyID, StockID, StorerID, MaterialID, SizeID, StorerQty)
    SELECT @CompanyID, @StockID, t.SowingStorerID, t.MaterialID, t.SizeID, SUM(t.Qty)
    FROM   #Sow t
    WHERE  NOT EXISTS (SELECT 1 FROM Wms_Inv_MaterialStorer s WHERE s.CompanyID = @CompanyID AND s.StockID = @StockID AND s.StorerID = t.SowingStorerID
                       AND s.MaterialID = t.MaterialID AND s.SizeID = t.SizeID)
    GROUP BY t.SowingStorerID, t.MaterialID, t.SizeID
END
DROP TABLE #Sow
SET @RetVal = 1
GO

-- Sowing of a checked box (Lgc_WMS_URRFID.FinishSowing): @SowSql fills #MaterialSowing; @IntoStock 1 (spWMS_UpdateSowingInfo2)
-- moves the sown goods into the position's stock
CREATE PROCEDURE spWMS_UpdateSowingInfo
    @CompanyID nvarchar(50), @StockID nvarchar(50), @PersonnelID nvarchar(50) = '', @Operator nvarchar(50) = '', @FormLang nvarchar(10) = 'CN',
    @SowSql nvarchar(max), @RetVal int = 1 OUTPUT, @IntoStock int = 0
AS
CREATE TABLE #MaterialSowing (CompanyID nvarchar(50), BillNo nvarchar(50), OperType nvarchar(10), Sequence nvarchar(10), OldStorerID nvarchar(50),
    ExpSowingStorerID nvarchar(50), SowingStorerID nvarchar(50), MaterialID nvarchar(50), MaterialCode nvarchar(50), MaterialShortName nvarchar(100),
    UnitID nvarchar(20), SizeID nvarchar(50), SizeName nvarchar(50), BarCode nvarchar(50), BoxID nvarchar(50), BoxSequence nvarchar(10), Qty decimal(18,2))
EXEC (@SowSql)
EXEC spWMS_SowRows @CompanyID, @StockID, @IntoStock, @RetVal OUTPUT
GO

-- The same for waves that sow into location stock (CheckType 4, 5): the goods move into the position's stock
CREATE PROCEDURE spWMS_UpdateSowingInfo2
    @CompanyID nvarchar(50), @StockID nvarchar(50), @PersonnelID nvarchar(50) = '', @Operator nvarchar(50) = '', @FormLang nvarchar(10) = 'CN',
    @SowSql nvarchar(max), @RetVal int = 1 OUTPUT
AS
EXEC spWMS_UpdateSowingInfo @CompanyID, @StockID, @PersonnelID, @Operator, @FormLang, @SowSql, @RetVal OUTPUT, 1
GO

-- Packing of a checked box from the rows of #MaterialTable (made by the caller), BoxType 3. What each
-- source bill (@ByCust 1: each customer) packs in all its boxes may not pass what it picked: otherwise
-- @RetVal -1 and T0 with DifQty. The pick box of the same code (its BoxType 5 lines) counts what is packed in SowBoxQty.
CREATE PROCEDURE spWMS_PackCheckBox
    @CompanyID nvarchar(50), @StockID nvarchar(50), @BoxCode nvarchar(50), @Operator nvarchar(50), @ByCust int, @RetVal int OUTPUT
AS
DECLARE @BillNo nvarchar(50), @BoxID nvarchar(50), @Count int
SELECT TOP 1 @BillNo = BillNo FROM #MaterialTable
SELECT CASE WHEN @ByCust = 1 THEN t.VendCustID ELSE t.SourceBillNo END GrpKey, t.MaterialID, t.SizeID, SUM(t.Qty) Qty
INTO   #Pack
FROM   #MaterialTable t
GROUP BY CASE WHEN @ByCust = 1 THEN t.VendCustID ELSE t.SourceBillNo END, t.MaterialID, t.SizeID
IF EXISTS (SELECT 1 FROM #Pack p
           WHERE p.Qty + ISNULL((SELECT SUM(b.Qty) FROM Wms_MaterialBoxDetail b WHERE b.CompanyID = @CompanyID AND b.WaveBillNo = @BillNo AND b.BoxType = '3'
                                 AND b.MaterialID = p.MaterialID AND b.SizeID = p.SizeID AND CASE WHEN @ByCust = 1 THEN b.VendCustID ELSE b.SourceBillNo END = p.GrpKey), 0)
                 > ISNULL((SELECT SUM(d.PickQty) FROM Wms_PickTaskPickDetail d WHERE d.CompanyID = @CompanyID AND d.BillNo = @BillNo
                           AND d.MaterialID = p.MaterialID AND d.SizeID = p.SizeID AND CASE WHEN @ByCust = 1 THEN d.VendCustID ELSE d.SourceBillNo END = p.GrpKey), 0))
BEGIN
    SET @RetVal = -1
    SELECT p.GrpKey, p.MaterialID, p.SizeID, p.Qty,
           ISNULL((SELECT SUM(d.PickQty) FROM Wms_PickTaskPickDetail d WHERE d.CompanyID = @CompanyID AND d.BillNo = @BillNo
                   AND d.MaterialID = p.MaterialID AND d.SizeID = p.SizeID AND CASE WHEN @ByCust = 1 THEN d.VendCustID ELSE d.SourceBillNo END = p.GrpKey), 0)
           - ISNULL((SELECT SUM(b.Qty) FROM Wms_MaterialBoxDetail b WHERE b.CompanyID = @CompanyID AND b.WaveBillNo = @BillNo AND b.BoxType = '3'
                     AND b.MaterialID = p.MaterialID AND b.SizeID = p.SizeID AND CASE WHEN @ByCust = 1 THEN b.VendCustID ELSE b.SourceBillNo END = p.GrpKey), 0) - p.Qty DifQty
    FROM   #Pack p
    DROP TABLE #Pack
    RETURN
END
DROP TABLE #Pack
SELECT @Count = COUNT(1) + 1 FROM Wms_MaterialBoxMaster WHERE CompanyID = @CompanyID AND BoxCode = @BoxCode
SET @BoxID = @BoxCode + '-' + CONVERT(varchar(10), @Count)
INSERT INTO Wms_MaterialBoxMaster (CompanyID, BoxID, BoxCode, StockID, BillNo, BillDate, CreateBoxType, ModifyDTM)
VALUES (@CompanyID, @BoxID, @BoxCode, @StockID, @BillNo, GETDATE(), '3', GETDATE())
INSERT INTO Wms_MaterialBoxDetail (CompanyID, BoxID, Sequence, WaveBillNo, BoxType, SourceBillNo, SourceBillTypeID, VendCustID, MaterialID, SizeID, BarCode, UnitID, Qty, SowingStorerID)
SELECT @CompanyID, @BoxID, ROW_NUMBER() OVER (ORDER BY SourceBillNo, MaterialID, SizeID), BillNo, '3', SourceBillNo, SourceBillTypeID, VendCustID, MaterialID, SizeID, BarCode, UnitID, Qty, SowingStorerID
FROM   #MaterialTable
-- What is packed of a material and size is shared among the pick box's lines of it, in order, each taking at most its SowingQty
SELECT d.BoxID, d.Sequence, d.MaterialID, d.SizeID, t.Qty, ISNULL(d.SowingQty, 0) - ISNULL(d.SowBoxQty, 0) FreeQty
INTO   #Share
FROM   Wms_MaterialBoxDetail d INNER JOIN Wms_MaterialBoxMaster m ON m.CompanyID = d.CompanyID AND m.BoxID = d.BoxID
       INNER JOIN (SELECT MaterialID, SizeID, SUM(Qty) Qty FROM #MaterialTable GROUP BY MaterialID, SizeID) t ON d.MaterialID = t.MaterialID AND d.SizeID = t.SizeID
WHERE  d.CompanyID = @CompanyID AND d.WaveBillNo = @BillNo AND d.BoxType = '5' AND m.BoxCode = @BoxCode
-- Each line's Qty becomes what the earlier lines of its material and size leave of the packed quantity
UPDATE #Share SET Qty = Qty - ISNULL((SELECT SUM(e.FreeQty) FROM #Share e WHERE e.MaterialID = #Share.MaterialID AND e.SizeID = #Share.SizeID
                                      AND (e.BoxID < #Share.BoxID OR (e.BoxID = #Share.BoxID AND e.Sequence < #Share.Sequence))), 0)
UPDATE d SET d.SowBoxQty = ISNULL(d.SowBoxQty, 0) + CASE WHEN s.Qty < s.FreeQty THEN s.Qty ELSE s.FreeQty END
FROM   Wms_MaterialBoxDetail d INNER JOIN #Share s ON d.BoxID = s.BoxID AND d.Sequence = s.Sequence
WHERE  d.CompanyID = @CompanyID AND s.Qty > 0 AND s.FreeQty > 0
DROP TABLE #Share
SET @RetVal = 1
GO

-- Packing of a checked box by source bill (Lgc_WMS_URRFID.FinishOutCheck, wave CheckType 0)
CREATE PROCEDURE spWMS_SowingOutBoxDetail
    @RetVal int = 1 OUTPUT, @Sql nvarchar(max), @CompanyID nvarchar(50), @StockID nvarchar(50), @PersonnelID nvarchar(50) = '', @Operator nvarchar(50) = '',
    @FormLang nvarchar(10) = 'CN', @BoxCode nvarchar(50)
AS
CREATE TABLE #MaterialTable (CompanyID nvarchar(50), BillNo nvarchar(50), MaterialID nvarchar(50), MaterialCode nvarchar(50), MaterialShortName nvarchar(100),
    SizeID nvarchar(50), BarCode nvarchar(50), SizeName nvarchar(50), UnitID nvarchar(20), Qty decimal(18,2), VendCustID nvarchar(50), SourceBillNo nvarchar(50),
    SourceBillTypeID nvarchar(50), VendCustAddress nvarchar(200), SowingStorerID nvarchar(50), BoxSize nvarchar(50), BoxWeight nvarchar(50))
EXEC (@Sql)
EXEC spWMS_PackCheckBox @CompanyID, @StockID, @BoxCode, @Operator, 0, @RetVal OUTPUT
GO

-- The same by customer (wave CheckType 1)
CREATE PROCEDURE spWMS_SowingOutBoxDetail_Cust
    @RetVal int = 1 OUTPUT, @Sql nvarchar(max), @CompanyID nvarchar(50), @StockID nvarchar(50), @PersonnelID nvarchar(50) = '', @Operator nvarchar(50) = '',
    @FormLang nvarchar(10) = 'CN', @BoxCode nvarchar(50)
AS
CREATE TABLE #MaterialTable (CompanyID nvarchar(50), BillNo nvarchar(50), MaterialID nvarchar(50), MaterialCode nvarchar(50), MaterialShortName nvarchar(100),
    SizeID nvarchar(50), BarCode nvarchar(50), SizeName nvarchar(50), UnitID nvarchar(20), Qty decimal(18,2), VendCustID nvarchar(50), SourceBillNo nvarchar(50),
    SourceBillTypeID nvarchar(50), VendCustAddress nvarchar(200), SowingStorerID nvarchar(50), BoxSize nvarchar(50), BoxWeight nvarchar(50))
EXEC (@Sql)
EXEC spWMS_PackCheckBox @CompanyID, @StockID, @BoxCode, @Operator, 1, @RetVal OUTPUT
GO

-- Locations of a check wave for a person (rows in #pickStorterTable, made by the caller): a location
-- another person has is refused (T0 PickedStorer); else the locations (Wms_PickTaskCheckDetail) are the
-- person's and the person gets a location check task on the wave's source bill
CREATE PROCEDURE spWMS_AllotPickStorer
    @CompanyID nvarchar(50), @BillNo nvarchar(50), @PersonnelID nvarchar(50)
AS
DECLARE @Picked nvarchar(50)
SELECT TOP 1 @Picked = ISNULL(s.StorerCode, d.StorerID)
FROM   Wms_PickTaskCheckDetail d
       INNER JOIN #pickStorterTable t ON d.StorerID = t.StorerID
       LEFT JOIN Wms_Bas_Storer s ON d.CompanyID = s.CompanyID AND d.StorerID = s.StorerID
WHERE  d.CompanyID = @CompanyID AND d.BillNo = @BillNo AND ISNULL(d.PersonnelID, '') NOT IN ('', @PersonnelID)
IF @Picked IS NOT NULL
BEGIN
    SELECT @Picked PickedStorer
    RETURN
END
UPDATE Wms_PickTaskCheckDetail SET PersonnelID = @PersonnelID
WHERE  CompanyID = @CompanyID AND BillNo = @BillNo AND StorerID IN (SELECT StorerID FROM #pickStorterTable)
IF NOT EXISTS (SELECT 1 FROM Wms_PickTaskPerson WHERE CompanyID = @CompanyID AND BillNo = @BillNo AND PersonnelID = @PersonnelID AND TaskType = '11')
    INSERT INTO Wms_PickTaskPerson (CompanyID, BillNo, Sequence, TaskType, SourceBillNo, SourceBillTypeID, PersonnelID, InQty, OutQty, TaskStatus, SyncStatus)
    SELECT @CompanyID, @BillNo, COUNT(1) + 1, '11', ISNULL((SELECT MAX(SourceBillNo) FROM Wms_PickTaskCheckDetail WHERE CompanyID = @CompanyID AND BillNo = @BillNo), ''),
           ISNULL((SELECT MAX(SourceBillTypeID) FROM Wms_PickTaskCheckDetail WHERE CompanyID = @CompanyID AND BillNo = @BillNo), ''), @PersonnelID, 0, 0, '0', '0'
    FROM   Wms_PickTaskPerson WHERE CompanyID = @CompanyID AND BillNo = @BillNo
GO

-- Reserves @OccupyCount numbers of the counter @ObjID and gives the first in @MaxNum (LgcBase.GetMaxNum)
CREATE PROCEDURE spCRM_GetMaxNum
    @CompanyID nvarchar(50), @ObjID nvarchar(50), @OccupyCount int = 1, @MaxNum int = 0 OUTPUT
AS
IF NOT EXISTS (SELECT 1 FROM Sys_MaxNum WHERE CompanyID = @CompanyID AND ObjID = @ObjID)
    INSERT INTO Sys_MaxNum (CompanyID, ObjID, MaxNum) VALUES (@CompanyID, @ObjID, 0)
UPDATE Sys_MaxNum SET MaxNum = MaxNum + @OccupyCount WHERE CompanyID = @CompanyID AND ObjID = @ObjID
SELECT @MaxNum = MaxNum - @OccupyCount + 1 FROM Sys_MaxNum WHERE CompanyID = @CompanyID AND ObjID = @ObjID
GO

-- One page (rows @IndexStart + 1 to @IndexEnd) of a data interface module's table or view for the company,
-- with @Where (SQL text) as further condition; T0 the page, T1 the count. Unknown modules give nothing.
CREATE PROCEDURE spDI_Bas_GetPage
    @CompanyID nvarchar(50), @ModuleCode nvarchar(50), @Where nvarchar(max) = '', @IndexStart int = 0, @IndexEnd int = 20
AS
DECLARE @TableName nvarchar(100), @OrderField nvarchar(50), @From nvarchar(max), @Sql nvarchar(max)
SELECT @TableName = TableName, @OrderField = OrderField FROM DI_Bas_Module WHERE ModuleCode = @ModuleCode
IF @TableName IS NULL
    RETURN
SET @From = ' FROM ' + @TableName + ' WHERE CompanyID = @CompanyID' + CASE WHEN ISNULL(@Where, '') = '' THEN '' ELSE ' AND (' + @Where + ')' END
SET @Sql = 'SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY ' + @OrderField + ') RowNo, *' + @From + ') p WHERE RowNo > @IndexStart AND RowNo <= @IndexEnd ORDER BY RowNo'
EXEC sp_executesql @Sql, N'@CompanyID nvarchar(50), @IndexStart int, @IndexEnd int', @CompanyID = @CompanyID, @IndexStart = @IndexStart, @IndexEnd = @IndexEnd
SET @Sql = 'SELECT CAST(COUNT(1) AS int) TotalCount' + @From
EXEC sp_executesql @Sql, N'@CompanyID nvarchar(50)', @CompanyID = @CompanyID
GO

-- Data interface (LgcComm): base data of a module, bill masters with a filter, a bill's detail and third-level lines
CREATE PROCEDURE spDI_Bas_GetBaseData
    @CompanyID nvarchar(50), @FormModuleCode nvarchar(50) = '', @UserID nvarchar(50) = '', @DataModuleCode nvarchar(50), @IndexStart int = 0, @IndexEnd int = 20
AS
EXEC spDI_Bas_GetPage @CompanyID, @DataModuleCode, '', @IndexStart, @IndexEnd
GO

CREATE PROCEDURE spDI_Bas_GetBillMaster
    @CompanyID nvarchar(50), @UserID nvarchar(50) = '', @ModuleCode nvarchar(50), @SqlFilter nvarchar(max) = '', @IndexStart int = 0, @IndexEnd int = 20
AS
EXEC spDI_Bas_GetPage @CompanyID, @ModuleCode, @SqlFilter, @IndexStart, @IndexEnd
GO

CREATE PROCEDURE spDI_Bas_GetBillDetail
    @CompanyID nvarchar(50), @UserID nvarchar(50) = '', @ModuleCode nvarchar(50) = '', @ModuleDetail nvarchar(50), @BillNo nvarchar(50), @IndexStart int = 0, @IndexEnd int = 20
AS
DECLARE @Where nvarchar(200)
SET @Where = 'BillNo = ''' + REPLACE(@BillNo, '''', '''''') + ''''
EXEC spDI_Bas_GetPage @CompanyID, @ModuleDetail, @Where, @IndexStart, @IndexEnd
GO

CREATE PROCEDURE spDI_Bas_GetBillGrandson
    @CompanyID nvarchar(50), @UserID nvarchar(50) = '', @ModuleCode nvarchar(50) = '', @ModuleDetail nvarchar(50) = '', @ModuleGrandson nvarchar(50),
    @BillNo nvarchar(50), @IndexStart int = 0, @IndexEnd int = 20
AS
DECLARE @Where nvarchar(200)
SET @Where = 'BillNo = ''' + REPLACE(@BillNo, '''', '''''') + ''''
EXEC spDI_Bas_GetPage @CompanyID, @ModuleGrandson, @Where, @IndexStart, @IndexEnd
GO

-- Members whose card code, name and phone contain the given parts (empty: any); T0 the page, T1 the count
CREATE PROCEDURE spDI_CRM_GetVipInfo
    @CompanyID nvarchar(50), @UserID nvarchar(50) = '', @CardCode nvarchar(50) = '', @CustomerName nvarchar(100) = '', @Tel nvarchar(50) = '',
    @IndexStart int = 0, @IndexEnd int = 20
AS
SELECT CardCode, CustomerName, Tel, ShopID, Points
INTO   #Vip
FROM   CRM_VipCard
WHERE  CompanyID = @CompanyID AND CardCode LIKE '%' + ISNULL(@CardCode, '') + '%'
AND    ISNULL(CustomerName, '') LIKE '%' + ISNULL(@CustomerName, '') + '%' AND ISNULL(Tel, '') LIKE '%' + ISNULL(@Tel, '') + '%'
SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY CardCode) RowNo, * FROM #Vip) p WHERE RowNo > @IndexStart AND RowNo <= @IndexEnd ORDER BY RowNo
SELECT CAST(COUNT(1) AS int) TotalCount FROM #Vip
DROP TABLE #Vip
GO
