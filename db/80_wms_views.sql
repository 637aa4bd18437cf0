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

-- Stocks of the company in use (Lan 0 rows), IsStorer 1 those kept by location (the warehouses)
CREATE VIEW vwWms_Stock AS
SELECT CompanyID, StockID, StockCode, StockName, IsStorer
FROM   Bas_Stock
WHERE  Lan = 0 AND AllowUsed = 1;

CREATE VIEW vwWMS_BasStock AS
SELECT CompanyID, StockID, StockCode, StockName, AllowUsed
FROM   Bas_Stock
WHERE  Lan = 0;

-- The stocks (SDStockID) whose goods each warehouse (StockID) keeps
CREATE VIEW vwWMS_StockDetail AS
SELECT CompanyID, StockID, SDStockID
FROM   Wms_Bas_StockDetail;

-- Waves (pick task bills), for the handhelds to find a bill number by
CREATE VIEW vwWMS_CheckBillInfo AS
SELECT CompanyID, BillNo, StockID, BillDate, ProjectType, ProjectStatus
FROM   Wms_PickTaskMaster;

-- Consignees of the source bills of a wave: the customers (ConsigneeType 1) of its pick lines
CREATE VIEW vwWMS_WaveBillConsignee AS
SELECT DISTINCT d.CompanyID, d.BillNo, d.SourceBillNo, d.SourceBillTypeID, d.VendCustID AS ConsigneeID,
       c.VendCustName AS ConsigneeName, '1' AS ConsigneeType
FROM   Wms_PickTaskPickDetail d
       LEFT JOIN Bas_InterCompany c ON c.VendCustID = d.VendCustID AND c.Lan = 0
WHERE  d.VendCustID IS NOT NULL;

-- Materials and their properties for each account company (the stock check's material conditions)
CREATE VIEW vwSD_MaterialView AS
SELECT c.CompanyID, m.MaterialID, m.MaterialCode, m.MaterialName, m.MaterialShortName, m.UnitID, m.CardID, m.KindID,
       m.ModelID, m.ColorID, m.ProRetailPrice, m.AllowUsed
FROM   SD_Mat_Material m
       CROSS JOIN Bas_Company c
WHERE  c.Lan = 0 AND c.IsAccount = 1;
