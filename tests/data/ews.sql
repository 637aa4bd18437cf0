-- Made-up data of the api/EWS tests (company E1): the platform customer E-CUST, warehouse EWH1 of the
-- platform (stock E-S1, orders to E-OS1), and delivery orders already received: E-ORD-1 picking,
-- E-ORD-2 shipped, E-ORD-3 cancelled.
INSERT INTO sd_edi_stock (AppUser, AppKey) VALUES ('E-CUST', 'E-KEY')
INSERT INTO Bas_Company (CompanyID, Lan, CompanyCode, CompanyName) VALUES ('E1', 0, 'E1', N'电商测试公司')
INSERT INTO Bas_Stock (StockID, Lan, CompanyID, StockCode, StockName) VALUES ('E-S1', 0, 'E1', 'EWH1', N'电商仓')
INSERT INTO SD_EDI_StockDetail (CompanyID, StockID, OSStockID, BelongsCompanyID) VALUES ('E1', 'E-S1', 'E-OS1', 'E1')
INSERT INTO EWS_Out_OrderMaster (OutBillID, CompanyID, StockID, OrderBillNo, WarehouseCode, WmsStatus) VALUES
    (9101, 'E1', 'E-OS1', 'E-ORD-1', 'EWH1', 1),
    (9102, 'E1', 'E-OS1', 'E-ORD-2', 'EWH1', 5),
    (9103, 'E1', 'E-OS1', 'E-ORD-3', 'EWH1', -2)
INSERT INTO EWS_Out_PickBillDetail (CompanyID, PickBillNo, OutBillID, orderOutNo, OutStatus) VALUES ('E1', 'E-PK1', 9101, 'E-OUT-1', 0)
INSERT INTO EWS_Out_PickBillSize (CompanyID, PickBillNo, orderOutNo, MaterialID, SizeID, Qty, PickStatus) VALUES
    ('E1', 'E-PK1', 'E-OUT-1', 'E-M1', 'E-SZ1', 1, 0),
    ('E1', 'E-PK1', 'E-OUT-1', 'E-M1', 'E-SZ2', 1, 1)
