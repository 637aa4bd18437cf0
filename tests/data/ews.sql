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
-- The warehouse side (stock E-OS1): pick locations A-01 (E-A1), A-02 (E-A2, empty), reserve B-01/B-02, the out
-- location EW (kind 10) and the replenishment transit PL; materials E-M1..E-M5 in sizes S (E-SZ1) and M (E-SZ2)
INSERT INTO Wms_Bas_Storer (CompanyID, StorerID, StockID, StorerCode, StorerName, SubAreaID, StorerKind) VALUES
    ('E1', 'E-A1', 'E-OS1', 'A-01', N'拣货位一', 'E-SA1', '2'), ('E1', 'E-A2', 'E-OS1', 'A-02', N'拣货位二', 'E-SA1', '2'),
    ('E1', 'E-R1', 'E-OS1', 'B-01', N'存储位一', 'E-SA2', '2'), ('E1', 'E-R2', 'E-OS1', 'B-02', N'存储位二', 'E-SA2', '2'),
    ('E1', 'E-EW', 'E-OS1', 'EW', N'出库位', '', '10'), ('E1', 'E-PL', 'E-OS1', 'PL', N'补货中转位', '', '2')
INSERT INTO SD_Mat_Material (MaterialID, MaterialCode, MaterialShortName) VALUES
    ('E-M1', 'EM1', N'T恤'), ('E-M2', 'EM2', N'短裤'), ('E-M3', 'EM3', N'帽子'), ('E-M4', 'EM4', N'袜子'), ('E-M5', 'EM5', N'外套')
INSERT INTO SD_Mat_Size (SizeID, SizeCode, SizeName) VALUES ('E-SZ1', 'S', 'S'), ('E-SZ2', 'M', 'M')
INSERT INTO SD_Mat_MaterialSize (MaterialID, SizeID, BarCode) VALUES
    ('E-M1', 'E-SZ1', 'E690011'), ('E-M1', 'E-SZ2', 'E690012'), ('E-M2', 'E-SZ1', 'E690021'),
    ('E-M3', 'E-SZ1', 'E690031'), ('E-M4', 'E-SZ1', 'E690041'), ('E-M5', 'E-SZ1', 'E690051')
INSERT INTO Wms_Inv_MaterialStorer (CompanyID, StockID, StorerID, MaterialID, SizeID, StorerQty) VALUES
    ('E1', 'E-OS1', 'E-A1', 'E-M1', 'E-SZ1', 5), ('E1', 'E-OS1', 'E-A1', 'E-M1', 'E-SZ2', 1),
    ('E1', 'E-OS1', 'E-R1', 'E-M1', 'E-SZ1', 10), ('E1', 'E-OS1', 'E-R2', 'E-M1', 'E-SZ1', 4),
    ('E1', 'E-OS1', 'E-A1', 'E-M3', 'E-SZ1', 3), ('E1', 'E-OS1', 'E-EW', 'E-M4', 'E-SZ1', 2), ('E1', 'E-OS1', 'E-R1', 'E-M5', 'E-SZ1', 6),
    ('E1', 'E-OS1', 'E-EW', 'E-M2', 'E-SZ1', 2), ('E1', 'E-OS1', 'E-PL', 'E-M2', 'E-SZ1', 1)
-- Orders on the claimed pick bills of wave E-WV2: E-PK2 by order (E-OUT-2, E-OUT-3), E-PK4 in bulk by
-- wuser (E-OUT-4, E-OUT-5), E-PK5 with the order E-OUT-6 cancelled after its pick, E-PK6 picked (E-OUT-7)
INSERT INTO EWS_Out_OrderMaster (OutBillID, CompanyID, StockID, OrderBillNo, WarehouseCode, WmsStatus) VALUES
    (9104, 'E1', 'E-OS1', 'E-ORD-4', 'EWH1', 2), (9105, 'E1', 'E-OS1', 'E-ORD-5', 'EWH1', 2),
    (9106, 'E1', 'E-OS1', 'E-ORD-6', 'EWH1', -2), (9107, 'E1', 'E-OS1', 'E-ORD-7', 'EWH1', 2)
INSERT INTO EWS_Out_WaveBillMaster (CompanyID, WaveBillNo, StockID, WaveBillDate, WaveBillStatus) VALUES ('E1', 'E-WV2', 'E-OS1', '2026-12-01', 1)
INSERT INTO EWS_Out_PickBillMaster (CompanyID, PickBillNo, WaveBillNo, StockID, PickBillType, PickBillStatus, PickUserID, PickPersonnelID) VALUES
    ('E1', 'E-PK2', 'E-WV2', 'E-OS1', 1, 1, 'WU1', 'WP1'), ('E1', 'E-PK4', 'E-WV2', 'E-OS1', 0, 1, 'WU1', 'WP1'),
    ('E1', 'E-PK5', 'E-WV2', 'E-OS1', 1, 2, 'WU1', 'WP1'), ('E1', 'E-PK6', 'E-WV2', 'E-OS1', 1, 2, 'WU1', 'WP1')
INSERT INTO EWS_Out_PickBillDetail (CompanyID, PickBillNo, OutBillID, orderOutNo, OutStatus, PickTime) VALUES
    ('E1', 'E-PK2', 9104, 'E-OUT-2', 0, NULL), ('E1', 'E-PK2', 9105, 'E-OUT-3', 0, NULL),
    ('E1', 'E-PK4', 9104, 'E-OUT-4', 0, NULL), ('E1', 'E-PK4', 9105, 'E-OUT-5', 0, NULL),
    ('E1', 'E-PK5', 9106, 'E-OUT-6', -1, '2026-12-01 10:00:00'), ('E1', 'E-PK6', 9107, 'E-OUT-7', 1, '2026-12-01 11:00:00')
INSERT INTO EWS_Out_PickBillSize (CompanyID, PickBillNo, orderOutNo, MaterialID, SizeID, Qty, PickStatus, PickStorerID) VALUES
    ('E1', 'E-PK2', 'E-OUT-2', 'E-M1', 'E-SZ1', 2, 0, 'E-A1'), ('E1', 'E-PK2', 'E-OUT-3', 'E-M1', 'E-SZ2', 9, 0, 'E-A1'),
    ('E1', 'E-PK4', 'E-OUT-4', 'E-M3', 'E-SZ1', 1, 0, 'E-A1'), ('E1', 'E-PK4', 'E-OUT-5', 'E-M3', 'E-SZ1', 1, 0, 'E-A1'),
    ('E1', 'E-PK5', 'E-OUT-6', 'E-M4', 'E-SZ1', 2, 2, 'E-A1'), ('E1', 'E-PK6', 'E-OUT-7', 'E-M1', 'E-SZ2', 1, 2, 'E-A1')
-- E-PK7: the order E-OUT-8 asks one of each size of E-M6, both at A-01
INSERT INTO SD_Mat_Material (MaterialID, MaterialCode, MaterialShortName) VALUES ('E-M6', 'EM6', N'围巾')
INSERT INTO SD_Mat_MaterialSize (MaterialID, SizeID, BarCode) VALUES ('E-M6', 'E-SZ1', 'E690061'), ('E-M6', 'E-SZ2', 'E690062')
INSERT INTO Wms_Inv_MaterialStorer (CompanyID, StockID, StorerID, MaterialID, SizeID, StorerQty) VALUES
    ('E1', 'E-OS1', 'E-A1', 'E-M6', 'E-SZ1', 1), ('E1', 'E-OS1', 'E-A1', 'E-M6', 'E-SZ2', 1)
INSERT INTO EWS_Out_OrderMaster (OutBillID, CompanyID, StockID, OrderBillNo, WarehouseCode, WmsStatus) VALUES (9108, 'E1', 'E-OS1', 'E-ORD-8', 'EWH1', 2)
INSERT INTO EWS_Out_PickBillMaster (CompanyID, PickBillNo, WaveBillNo, StockID, PickBillType, PickBillStatus, PickUserID, PickPersonnelID) VALUES
    ('E1', 'E-PK7', 'E-WV2', 'E-OS1', 1, 1, 'WU1', 'WP1')
INSERT INTO EWS_Out_PickBillDetail (CompanyID, PickBillNo, OutBillID, orderOutNo, OutStatus) VALUES ('E1', 'E-PK7', 9108, 'E-OUT-8', 0)
INSERT INTO EWS_Out_PickBillSize (CompanyID, PickBillNo, orderOutNo, MaterialID, SizeID, Qty, PickStatus, PickStorerID) VALUES
    ('E1', 'E-PK7', 'E-OUT-8', 'E-M6', 'E-SZ1', 1, 0, 'E-A1'), ('E1', 'E-PK7', 'E-OUT-8', 'E-M6', 'E-SZ2', 1, 0, 'E-A1')
INSERT INTO EWS_Out_OrderReceiverInfo (OutBillID, BuyerName, Mobile, City, DetailAddress) VALUES (9107, N'李四', '13900000000', N'杭州', N'文二路2号')
-- Replenishment bills: E-RP1 to take down (12 of E-M1 S; 3 of E-M2 S, held only by EW and PL), E-RP2 claimed
-- and taken down (E-M1 M, E-M2 S), E-RP3 claimed (E-M5 S)
INSERT INTO EWS_Bill_ReplenishMaster (CompanyID, BillNo, StockID, BillDate, SignStatus) VALUES
    ('E1', 'E-RP1', 'E-OS1', '2026-12-01', 0), ('E1', 'E-RP2', 'E-OS1', '2026-12-01', 1), ('E1', 'E-RP3', 'E-OS1', '2026-12-01', 1)
INSERT INTO EWS_Bill_ReplenishDetail (CompanyID, BillNo, MaterialID, SizeID, Qty, PickQty, UpQty) VALUES
    ('E1', 'E-RP1', 'E-M1', 'E-SZ1', 12, 0, 0), ('E1', 'E-RP2', 'E-M1', 'E-SZ2', 3, 3, 0), ('E1', 'E-RP2', 'E-M2', 'E-SZ1', 2, 2, 0),
    ('E1', 'E-RP3', 'E-M5', 'E-SZ1', 4, 0, 0), ('E1', 'E-RP1', 'E-M2', 'E-SZ1', 3, 0, 0)
