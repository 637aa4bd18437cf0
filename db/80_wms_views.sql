-- Views of api/WMS over the tables of several areas (created after all of them)

-- Barcodes of the materials' sizes for each account company (the handhelds' cache)
CREATE VIEW vwSD_MaterialSize AS
SELECT c.CompanyID, m.MaterialID, m.MaterialCode, m.MaterialShortName, m.CardID, d.CardName,
       s.SizeID, s.SizeName, ms.BarCode AS Barcode, m.AllowUsed
FROM   SD_Mat_MaterialSize ms
       INNER JOIN SD_Mat_Material m ON ms.MaterialID = m.MaterialID
       INNER JOIN SD_Mat_Size s ON ms.SizeID = s.SizeID
       LEFT JOIN SD_Mat_Card d ON m.CardID = d.CardID
       CROSS JOIN Bas_Company c
WHERE  c.Lan = 0 AND c.IsAccount = 1;

-- In-bills the warehouse receives (Lgc_WMS_URRFID's task query, BrivoVio.GetBillInfo) and their size lines
CREATE VIEW vwWMS_InBill AS
SELECT CompanyID, BillNo, BillTypeID, StockID, Chooser, BillStatus, WmsStatus
FROM   SD_Pur_ReceiptMaster;

CREATE VIEW vwWMS_InBillDetail AS
SELECT s.CompanyID, s.BillNo, m.BillTypeID, s.Sequence, s.MaterialID, s.SizeID, s.Qty
FROM   SD_Pur_ReceiptSize s
       INNER JOIN SD_Pur_ReceiptMaster m ON s.CompanyID = m.CompanyID AND s.BillNo = m.BillNo;
