-- Made-up data of the api/WMS paging tests (tests/PagingTests.cs), over company W1 of wms.sql: sizes, package
-- barcodes, the source bills of a wave, WM1's price. Loaded once: it first removes what an earlier load left.
DELETE FROM SD_Mat_Size WHERE SizeID IN ('WPZ1', 'WPZ2');
DELETE FROM Wms_Bas_Package WHERE CompanyID = 'W1';
DELETE FROM Wms_PickTaskMaster WHERE CompanyID = 'W1' AND BillNo = 'WV-PG1';
DELETE FROM Wms_PickTaskContainBillList WHERE CompanyID = 'W1' AND BillNo = 'WV-PG1';
DELETE FROM SD_Mat_MaterialParam WHERE CompanyID = 'W1' AND MaterialID = 'WM1';
GO
INSERT INTO SD_Mat_Size (SizeID, SizeCode, SizeName) VALUES ('WPZ1', 'PG-S', 'S'), ('WPZ2', 'PG-M', 'M');
INSERT INTO Wms_Bas_Package (CompanyID, PackageID, PackageBarCode, BarCode, RuleNum) VALUES
    ('W1', 'PKG1', 'PB0001', 'W690001', 10), ('W1', 'PKG1', 'PB0002', 'W690001', 10), ('W1', 'PKG2', 'PB0003', 'W690001', 5);
INSERT INTO Wms_PickTaskMaster (CompanyID, BillNo, StockID, BillDate) VALUES ('W1', 'WV-PG1', 'WK1', '2024-05-01');
INSERT INTO Wms_PickTaskContainBillList (CompanyID, BillNo, SourceBillNo, SourceBillTypeID, Direction) VALUES
    ('W1', 'WV-PG1', 'WSRC1', 'Sal_Ship', 1), ('W1', 'WV-PG1', 'WSRC2', 'Sal_Ship', 1);
INSERT INTO SD_Mat_MaterialParam (CompanyID, MaterialID, RetailPrice, AllowUsed) VALUES ('W1', 'WM1', 99, 1);
