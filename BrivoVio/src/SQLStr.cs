/*
 * Holds T-SQL batch templates for warehouse receiving, picking and sowing checks, each written
 * with composite-format placeholders such as {0}, {1} and {2}, which must be filled in before the
 * batch is run. A template may use the same number more than once, and that value is then placed
 * at every such spot. The batches first declare local variables and assign the placeholder text to
 * them, then look up and check data. Some batches return several result sets, and some end early
 * with a single ErrorMsg column. The last template updates rows instead of only reading them.
 */
namespace BrivoVio
{
    /// <summary>
    /// sqlRecMatCheck maps a barcode to its material and size, then returns three result sets: the
    /// material row, its rows in the receipt bill, and its rows for that size with CreateType '0'.
    /// sqlOutMatCheck reads wms_pickdetaillog by wave bill when the pick task has CheckType 4 or 5,
    /// and Wms_PickTaskPickDetail otherwise. sqlGetPickSowDiff groups the 4, 1 and 5 box types one
    /// by one, then groups them again, so Qty 10, SowingQty 8 and SowBoxQty 5 give SowDif 2 and
    /// BoxDif 3. sqlRecTaskFinishAuto sets TaskStatus 2 only when the total Qty is no greater than
    /// the total InQty. With no detail rows, the HAVING test is NULL and no update is made.
    /// </summary>
    public class SQLStr
    {
        /// <summary>
        /// 检查收货是否存在货号
        /// </summary>
        public static string sqlRecMatCheck = @"
DECLARE @BillNo VARCHAR(20)
DECLARE @BarCode NVARCHAR(40)
DECLARE @MaterialID VARCHAR(20)
DECLARE @SizeID VARCHAR(20)

SET @BillNo     = '{0}'
SET @BarCode    = '{1}'

SELECT @MaterialID = MaterialID,
       @SizeID     = SizeID
FROM SD_Mat_MaterialSize
WHERE BarCode = @BarCode

SELECT MaterialID, MaterialCode, MaterialShortName, @SizeID SizeID
FROM   SD_Mat_Material
WHERE  MaterialID = @MaterialID

--检查货号是否在来源单中存在
SELECT MaterialID
FROM   Wms_PickTaskReceiptDetail
WHERE  BillNo = @BillNo
AND    MaterialID = @MaterialID

--检查货号尺码是否在来源单中存在
SELECT SizeID
FROM   Wms_PickTaskReceiptDetail
WHERE  BillNo = @BillNo
AND    MaterialID = @MaterialID
AND    SizeID = @SizeID
AND    CreateType = '0'
";
        /// <summary>
        /// 检查出库是否存在货号
        /// </summary>
        public static string sqlOutMatCheck = @"
DECLARE @CompanyID VARCHAR(20)
DECLARE @BillNo VARCHAR(20)
DECLARE @BarCode NVARCHAR(40)
DECLARE @MaterialID VARCHAR(20)
DECLARE @SizeID VARCHAR(20)

SET @CompanyID     = '{0}'
SET @BillNo     = '{1}'
SET @BarCode    = '{2}'

SELECT @MaterialID = MaterialID,
       @SizeID     = SizeID
FROM SD_Mat_MaterialSize
WHERE BarCode = @BarCode

--检查货号尺码是否在来源单中存在
IF EXISTS (Select TOP 1 1 from Wms_PickTaskMaster where CompanyID = @CompanyID and BillNo = @BillNo and CheckType in ('4','5'))
BEGIN
SELECT sum(Qty) Qty, sum(PickQty) PickQty
FROM   wms_pickdetaillog
WHERE  CompanyID = @CompanyID
AND    waveBillNo = @BillNo
AND    MaterialID =@MaterialID
AND    SizeID = @SizeID
END
ELSE
BEGIN
SELECT sum(Qty) Qty, sum(PickQty) PickQty
FROM   Wms_PickTaskPickDetail
WHERE  CompanyID = @CompanyID
AND    BillNo = @BillNo
AND    MaterialID = @MaterialID
AND    SizeID = @SizeID
END
";
        /// <summary>
        /// 获取Wms收货单信息
        /// </summary>
        public static string sqlGetInTaskInfo = @"
DECLARE @CompanyID VARCHAR(99)
DECLARE @Chooser VARCHAR(99)
DECLARE @SourceBillNo VARCHAR(99)
DECLARE @SourceBillTypeID VARCHAR(99)
DECLARE @StockID VARCHAR(99)
DECLARE @UserID VARCHAR(99)
DECLARE @PersonnelID VARCHAR(99)
DECLARE @StorerCode VARCHAR(99)
DECLARE @InRule VARCHAR(99)
DECLARE @StorerID VARCHAR(99)
DECLARE @WaveBillNo VARCHAR(99)
DECLARE @PersonnelID2 VARCHAR(99)

SET @CompanyID        = '{0}'
SET @Chooser          = '{1}' --为了兼容Contoso的收货接口(Contoso自己的预约送货单号存在这个字段)
SET @PersonnelID      = '{2}'
SET @StorerCode       = '{3}'
SET @InRule           = '{4}'

SELECT @SourceBillNo     = BillNo,
       @SourceBillTypeID = BillTypeID
FROM vwWMS_InBill
WHERE CompanyID = @CompanyID
      AND BillNo = @Chooser

IF (isnull(@SourceBillNo, '') = '')
  BEGIN
    SELECT @SourceBillNo     = BillNo,
           @SourceBillTypeID = BillTypeID
    FROM SD_Pur_ReceiptMaster
    WHERE CompanyID = @CompanyID
          AND Chooser = @Chooser

    IF (isnull(@SourceBillNo, '') = '')
      BEGIN
        SELECT '没有找到对应的到货单:' + @Chooser ErrorMsg

        RETURN
      END
  END

SELECT @StockID          = StockID
FROM vwWMS_InBill
WHERE CompanyID = @CompanyID
      AND BillNo = @SourceBillNo

IF (isnull(@StockID, '') = '')
  BEGIN
    SELECT '没有获取到来源单的仓储仓库' + @Chooser ErrorMsg

    RETURN
  END

--用户
SELECT @UserID           = ManagerUserID
FROM Wms_UseStock
WHERE CompanyID = @CompanyID
      AND StockID = @StockID

IF (isnull(@UserID, '') = '')
  BEGIN
    SELECT '操作用户为空!' + @StockID ErrorMsg

    RETURN
  END

SELECT @PersonnelID2     = PersonnelID
FROM Bas_Personnel
WHERE CompanyID = @CompanyID
      AND PersonnelID = @PersonnelID

IF (isnull(@PersonnelID2, '') = '')
  BEGIN
    SELECT '任务职员不存在!' + @PersonnelID ErrorMsg

    RETURN
  END

IF @InRule = '5' OR @InRule = '6'
  BEGIN
    SELECT @StorerID = StorerID
    FROM Wms_Bas_Storer
    WHERE CompanyID = @CompanyID
          AND StockID = @StockID
          AND StorerCode = @StorerCode
          AND ExtentCode = '4'

    IF (isnull(@StorerID, '') = '')
      BEGIN
        SELECT '胶框不存在!' + @StorerCode ErrorMsg

        RETURN
      END
  END

SELECT @WaveBillNo       = BillNo
FROM Wms_PickTaskContainBillList
WHERE CompanyID = @CompanyID
      AND SourceBillNo = @SourceBillNo

SELECT @SourceBillNo SourceBillNo, @SourceBillTypeID SourceBillTypeID, @StockID StockID, @UserID UserID, @PersonnelID PersonnelID,
       @StorerID StorerID, @WaveBillNo WaveBillNo
";
        /// <summary>
        /// 获取周转箱对应的客户和来源单
        /// </summary>
        public static string sqlGetCustAndSourceBySowingStorerID = @"
SELECT distinct VendCustID, SourceBillNo, SourceBillTypeID
FROM     Wms_MaterialBoxDetail a
WHERE    a.CompanyID = '{0}'
AND      a.WaveBillNo = '{1}'
AND      a.SowingStorerID = '{2}'
AND      a.BoxType = '4'
UNION ALL
SELECT distinct VendCustID, SourceBillNo, SourceBillTypeID
FROM     Wms_MaterialBoxDetail a
WHERE    a.CompanyID = '{0}'
AND      a.WaveBillNo = '{1}'
AND      a.SowingStorerID = '{2}'
AND      a.BoxType = '1'
UNION ALL
SELECT distinct VendCustID, SourceBillNo, SourceBillTypeID
FROM     Wms_MaterialBoxDetail a
WHERE    a.CompanyID = '{0}'
AND      a.WaveBillNo = '{1}'
AND      a.SowingStorerID = '{2}'
AND      a.BoxType = '5'
";

        /// <summary>
        /// 获取播种差异
        /// </summary>
        public static string sqlGetPickSowDiff = @"
SELECT   VendCustID, SowingStorerID, sum(a.Qty) Qty, sum(a.SowingQty) SowingQty, sum(a.SowBoxQty) SowBoxQty,
         sum(a.Qty) - sum(a.SowingQty) SowDif, sum(a.SowingQty) - sum(a.SowBoxQty) BoxDif
FROM     (SELECT   VendCustID, SowingStorerID, sum(a.Qty) Qty, sum(a.SowingQty) SowingQty, sum(a.SowBoxQty) SowBoxQty,
                   sum(a.Qty) - sum(a.SowingQty) SowDif, sum(a.SowingQty) - sum(a.SowBoxQty) BoxDif
          FROM     Wms_MaterialBoxDetail a with(nolock)
          WHERE    a.CompanyID = '{0}'
          AND      a.WaveBillNo = '{1}'
          AND      a.SowingStorerID = '{2}'
          AND      a.BoxType = '4'--按货号播种产生的数据 (一般出/收分理)
          GROUP BY VendCustID, SowingStorerID
          UNION ALL
          SELECT   VendCustID, SowingStorerID, sum(a.Qty) Qty, sum(a.SowingQty) SowingQty, sum(a.SowBoxQty) SowBoxQty,
                   sum(a.Qty) - sum(a.SowingQty) SowDif, sum(a.SowingQty) - sum(a.SowBoxQty) BoxDif
          FROM     Wms_MaterialBoxDetail a  with(nolock)
          WHERE    a.CompanyID = '{0}'
          AND      a.WaveBillNo = '{1}'
          AND      a.SowingStorerID = '{2}'
          AND      a.BoxType = '1' --按箱号播种产生的数据 (收分理)
          GROUP BY VendCustID, SowingStorerID
          UNION ALL
          SELECT   VendCustID, SowingStorerID, sum(a.Qty) Qty, sum(a.SowingQty) SowingQty, sum(a.SowBoxQty) SowBoxQty,
                   sum(a.Qty) - sum(a.SowingQty) SowDif, sum(a.SowingQty) - sum(a.SowBoxQty) BoxDif
          FROM     Wms_MaterialBoxDetail a  with(nolock)
          WHERE    a.CompanyID = '{0}'
          AND      a.WaveBillNo = '{1}'
          AND      a.SowingStorerID = '{2}'
          AND      a.BoxType = '5' --摘果式拣货产生的数据 (一般出)
          GROUP BY VendCustID, SowingStorerID) a
GROUP BY VendCustID, SowingStorerID
";

        /// <summary>
        /// 收货任务完成自动关闭
        /// </summary>
        public static string sqlRecTaskFinishAuto = @"
DECLARE @CompanyID VARCHAR(10)
DECLARE @BillNo VARCHAR(40)
DECLARE @PersonnelID VARCHAR(40)
SET @CompanyID   = '{0}'
SET @BillNo      = '{1}'
SET @PersonnelID = '{2}'

IF EXISTS
     (SELECT sum(Qty) Qty, sum(InQty) InQty
      FROM   Wms_PickTaskReceiptDetail
      WHERE  CompanyID = @CompanyID
      AND    BillNo = @BillNo
      HAVING sum(Qty) <= sum(InQty))
  BEGIN
    UPDATE a
    SET    a.TaskStatus = 2
    FROM   Wms_PickTaskPerson a
    WHERE  CompanyID = @CompanyID
    AND    BillNo = @BillNo
    AND    PersonnelID = @PersonnelID
    AND    TaskType = '0'
  END"; 
    }
}
