-- Made-up data of the LgcWMS jobs over api/WMS (after wms.sql: company W1, warehouse WK1, user wuser): person LP1,
-- material LM1 (LMAT1, size M, barcode L690001), locations LS1..LS5, sowing position LSW1, waves LV-*
INSERT INTO SD_Mat_Material (MaterialID, MaterialCode, MaterialShortName, UnitID) VALUES ('LM1', 'LMAT1', N'夹克', 'PCS')
GO
INSERT INTO SD_Mat_Size (SizeID, SizeCode, SizeName) VALUES ('LZ1', 'M', 'M')
GO
INSERT INTO SD_Mat_MaterialSize (MaterialID, SizeID, BarCode) VALUES ('LM1', 'LZ1', 'L690001')
GO
INSERT INTO Wms_Bas_Storer (CompanyID, StorerID, StockID, StorerCode, StorerKind) VALUES
    ('W1', 'LS1', 'WK1', 'L-01', '2'), ('W1', 'LS2', 'WK1', 'L-02', '2'), ('W1', 'LS3', 'WK1', 'L-03', '2'),
    ('W1', 'LS4', 'WK1', 'L-04', '2'), ('W1', 'LS5', 'WK1', 'L-05', '2'), ('W1', 'LSW1', 'WK1', 'LSW-01', '0')
GO
INSERT INTO Wms_Inv_MaterialStorer (CompanyID, StockID, StorerID, MaterialID, SizeID, StorerQty) VALUES
    ('W1', 'WK1', 'LS1', 'LM1', 'LZ1', 20), ('W1', 'WK1', 'LS2', 'LM1', 'LZ1', 6), ('W1', 'WK1', 'LS4', 'LM1', 'LZ1', 5)
GO
-- Picking wave LV-PK1: LP1 picks 5 of LM1 from L-01 for source bill LSO1
INSERT INTO Wms_PickTaskMaster (CompanyID, BillNo, StockID, ProjectType, PickType, Classify, InRule, SowingType, CheckType) VALUES
    ('W1', 'LV-PK1', 'WK1', '2', '0', '0', '0', '0', '0'), ('W1', 'LV-BX1', 'WK1', '2', '0', '0', '0', '0', '0'),
    ('W1', 'LV-SW1', 'WK1', '2', '0', '0', '0', '1', '0'), ('W1', 'LV-GP1', 'WK1', '2', '0', '0', '0', '0', '0'),
    ('W1', 'LV-IN1', 'WK1', '0', '0', '0', '0', '0', '0')
GO
INSERT INTO Wms_PickTaskPerson (CompanyID, BillNo, Sequence, TaskType, SourceBillNo, SourceBillTypeID, PersonnelID, TaskStatus) VALUES
    ('W1', 'LV-PK1', 1, '2', 'LSO1', 'Sal_Ship', 'LP1', '1'), ('W1', 'LV-BX1', 1, '5', 'LSO2', 'Sal_Ship', 'LP1', '2')
GO
-- LV-BX1: 4 picked for LSO2, none boxed; LV-SW1: 4 picked to sow onto LSW1, in receiving box LBX-S1; LV-GP1: a line of no one yet
INSERT INTO Wms_PickTaskPickDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, PersonnelID, StorerID, SowingStorerID, VendCustID,
    MaterialID, SizeID, Qty, PickQty, SowingQty, OutStatus) VALUES
    ('W1', 'LV-PK1', 1, 'LSO1', 'Sal_Ship', 'LP1', 'LS1', 'LSW1', 'LC1', 'LM1', 'LZ1', 5, 0, 0, '0'),
    ('W1', 'LV-BX1', 1, 'LSO2', 'Sal_Ship', 'LP1', 'LS1', 'LSW1', 'LC1', 'LM1', 'LZ1', 4, 4, 0, '0'),
    ('W1', 'LV-SW1', 1, 'LSO3', 'Sal_Ship', 'LP1', 'LS1', 'LSW1', 'LC1', 'LM1', 'LZ1', 4, 4, 0, '0'),
    ('W1', 'LV-GP1', 1, 'LSO4', 'Sal_Ship', NULL, 'LS1', 'LSW1', 'LC1', 'LM1', 'LZ1', 5, 0, 0, '0')
GO
INSERT INTO Wms_MaterialBoxMaster (CompanyID, BoxID, BoxCode, StockID, BillNo) VALUES ('W1', 'LBS1', 'LBX-S1', 'WK1', 'LV-SW1'), ('W1', 'LBR1', 'LR0001', 'WK1', 'LV-IN1')
GO
INSERT INTO Wms_MaterialBoxDetail (CompanyID, BoxID, Sequence, WaveBillNo, BoxType, SourceBillNo, SourceBillTypeID, MaterialID, SizeID, BarCode, Qty, StorerID) VALUES
    ('W1', 'LBS1', 1, 'LV-SW1', '1', 'LSO3', 'Sal_Ship', 'LM1', 'LZ1', 'L690001', 4, 'LS1'),
    ('W1', 'LBR1', 1, 'LV-IN1', '0', 'LPO1', 'Pur_Receipt', 'LM1', 'LZ1', 'L690001', 4, NULL)
GO
-- Receiving wave LV-IN1: 4 of 10 received by LP1 in box LR0001
INSERT INTO Wms_PickTaskReceiptDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, MaterialID, SizeID, Qty, InQty, ReceiptStatus, CreateType)
    VALUES ('W1', 'LV-IN1', 1, 'LPO1', 'Pur_Receipt', 'LM1', 'LZ1', 10, 4, '1', '0')
GO
INSERT INTO Wms_PickTaskPerson (CompanyID, BillNo, Sequence, TaskType, PersonnelID, InQty, TaskStatus) VALUES ('W1', 'LV-IN1', 1, '0', 'LP1', 4, '1')
GO
-- Shipping bills LSH1 (for a new wave) and LSH2 (its state synchronised)
INSERT INTO SD_Sal_ShipMaster (CompanyID, BillNo, BillTypeID, StockID, VendCustID, BillStatus, WmsStatus) VALUES
    ('W1', 'LSH1', 'Sal_Ship', 'WK1', 'LC1', '4', 0), ('W1', 'LSH2', 'Sal_Ship', 'WK1', 'LC1', '4', 1)
GO
INSERT INTO SD_Sal_ShipSize (CompanyID, BillNo, Sequence, MaterialID, SizeID, Qty) VALUES ('W1', 'LSH1', 1, 'LM1', 'LZ1', 2)
GO
-- Boxes LBOX1 (handed over, to load on a car) and LBOX2 (packed for LSO5 of wave LV-OUT1, to hand over)
INSERT INTO Wms_MaterialBoxMaster (CompanyID, BoxID, BoxCode, StockID, BillNo) VALUES ('W1', 'LBO1', 'LBOX1', 'WK1', 'LV-OUT1'), ('W1', 'LBO2', 'LBOX2', 'WK1', 'LV-OUT1')
GO
INSERT INTO Wms_MaterialBoxDetail (CompanyID, BoxID, Sequence, WaveBillNo, BoxType, SourceBillNo, SourceBillTypeID, MaterialID, SizeID, BarCode, Qty) VALUES
    ('W1', 'LBO1', 1, 'LV-OUT1', '3', 'LSO6', 'Sal_Ship', 'LM1', 'LZ1', 'L690001', 1), ('W1', 'LBO2', 1, 'LV-OUT1', '3', 'LSO5', 'Sal_Ship', 'LM1', 'LZ1', 'L690001', 3)
GO
INSERT INTO Wms_MaterialOutTranMaster (CompanyID, LogID, StockID, WaveBillNo, SourceBillNo, SourceBillTypeID, PersonnelID, TaskStatus) VALUES ('W1', 'LLOG1', 'WK1', 'LV-OUT1', 'LSO6', 'Sal_Ship', 'LP1', '1')
GO
INSERT INTO Wms_MaterialOutTranDetail (CompanyID, LogID, BoxID, BoxCode) VALUES ('W1', 'LLOG1', 'LBO1', 'LBOX1')
GO
INSERT INTO Wms_PickTaskPickDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, MaterialID, SizeID, Qty, PickQty, OutStatus)
    VALUES ('W1', 'LV-OUT1', 1, 'LSO5', 'Sal_Ship', 'LM1', 'LZ1', 3, 3, '0')
GO
INSERT INTO Wms_PickTaskOutDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, MaterialID, SizeID, Qty, OutQty, OutStatus)
    VALUES ('W1', 'LV-OUT1', 1, 'LSO5', 'Sal_Ship', 'LM1', 'LZ1', 3, 0, '0')
GO
INSERT INTO SD_Sal_ShipMaster (CompanyID, BillNo, BillTypeID, StockID, VendCustID, BillStatus, WmsStatus) VALUES ('W1', 'LSO5', 'Sal_Ship', 'WK1', 'LC1', '4', 1)
GO
-- Stock check LCK1 (plan LCP1, by the wave's locations): wave LV-CK2 gives L-01 to LP1; wave LV-CK1 (large goods) the same;
-- wave LV-CK3 is confirmed
INSERT INTO SD_Inv_CheckMaster (CompanyID, BillNo, SourceBillNo, StockID) VALUES ('W1', 'LCK1', 'LCP1', 'WK1')
GO
INSERT INTO SD_Inv_CheckProjectMaster (CompanyID, BillNo, CheckBound, CheckMaterialPropertyEN) VALUES ('W1', 'LCP1', '0', 'BarCode')
GO
INSERT INTO Wms_PickTaskMaster (CompanyID, BillNo, StockID, ProjectType, ProjectStatus) VALUES ('W1', 'LV-CK1', 'WK1', '3', 0), ('W1', 'LV-CK2', 'WK1', '3', 0), ('W1', 'LV-CK3', 'WK1', '3', 1)
GO
INSERT INTO Wms_PickTaskPerson (CompanyID, BillNo, Sequence, TaskType, SourceBillNo, SourceBillTypeID, PersonnelID, InQty, TaskStatus) VALUES
    ('W1', 'LV-CK1', 1, '11', 'LCK1', 'Inv_Check', 'LP1', 0, '0'), ('W1', 'LV-CK2', 1, '11', 'LCK1', 'Inv_Check', 'LP1', 0, '0')
GO
INSERT INTO Wms_PickTaskCheckDetail (CompanyID, BillNo, Sequence, PersonnelID, SourceBillNo, SourceBillTypeID, StorerID, StorerCode, ConfirmStatus)
    VALUES ('W1', 'LV-CK2', '00001', 'LP1', 'LCK1', 'Inv_Check', 'LS1', 'L-01', 0)
GO
INSERT INTO Wms_PickTaskStockCheckSourceBillNo (CompanyID, BillNo, SourceBillNo, SourceBillTypeID) VALUES ('W1', 'LV-CK1', 'LCK1', 'Inv_Check'), ('W1', 'LV-CK3', 'LCK1', 'Inv_Check')
GO
INSERT INTO Wms_PickTaskStockCheckPerson (CompanyID, BillNo, Sequence, StorerID, StorerCode, PersonnelID, ConfirmStatus) VALUES ('W1', 'LV-CK1', '00001', 'LS1', 'L-01', 'LP1', 0)
GO
-- Receiving wave LV-IN2: 5 of LM1 to receive (by style)
INSERT INTO Wms_PickTaskMaster (CompanyID, BillNo, StockID, ProjectType, PickType, Classify, InRule, SowingType) VALUES ('W1', 'LV-IN2', 'WK1', '0', '0', '0', '0', '0')
GO
INSERT INTO Wms_PickTaskPerson (CompanyID, BillNo, Sequence, TaskType, PersonnelID, TaskStatus) VALUES ('W1', 'LV-IN2', 1, '0', 'LP2', '1')
GO
INSERT INTO Wms_PickTaskReceiptDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, MaterialID, SizeID, Qty, InQty, ReceiptStatus, CreateType)
    VALUES ('W1', 'LV-IN2', 1, 'LPO2', 'Pur_Receipt', 'LM1', 'LZ1', 5, 0, '0', '0')
GO
-- Picking waves LV-PK2..LV-PK4 as LV-PK1, for the other picking labels
INSERT INTO Wms_PickTaskMaster (CompanyID, BillNo, StockID, ProjectType, PickType, Classify, InRule, SowingType, CheckType) VALUES
    ('W1', 'LV-PK2', 'WK1', '2', '0', '0', '0', '0', '0'), ('W1', 'LV-PK3', 'WK1', '2', '0', '0', '0', '0', '0'), ('W1', 'LV-PK4', 'WK1', '2', '0', '0', '0', '0', '0')
GO
INSERT INTO Wms_PickTaskPickDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, PersonnelID, StorerID, SowingStorerID, VendCustID,
    MaterialID, SizeID, Qty, PickQty, SowingQty, OutStatus) VALUES
    ('W1', 'LV-PK2', 1, 'LSO1', 'Sal_Ship', 'LP1', 'LS1', 'LSW1', 'LC1', 'LM1', 'LZ1', 5, 0, 0, '0'),
    ('W1', 'LV-PK3', 1, 'LSO1', 'Sal_Ship', 'LP1', 'LS1', 'LSW1', 'LC1', 'LM1', 'LZ1', 5, 0, 0, '0'),
    ('W1', 'LV-PK4', 1, 'LSO1', 'Sal_Ship', 'LP1', 'LS1', 'LSW1', 'LC1', 'LM1', 'LZ1', 5, 0, 0, '0')
GO
-- Wave LV-FB1 (LP3): LSO7 picked and packed in box LBF1 (customer LC2 at LSW1), its pick and box-up tasks open; LSO8 picked,
-- not packed; LSO9 handed over
INSERT INTO Wms_PickTaskMaster (CompanyID, BillNo, StockID, ProjectType, PickType, Classify, InRule, SowingType, CheckType) VALUES ('W1', 'LV-FB1', 'WK1', '2', '0', '0', '0', '0', '0')
GO
INSERT INTO Wms_PickTaskPerson (CompanyID, BillNo, Sequence, TaskType, SourceBillNo, SourceBillTypeID, PersonnelID, TaskStatus) VALUES
    ('W1', 'LV-FB1', 1, '2', 'LSO7', 'Sal_Ship', 'LP3', '1'), ('W1', 'LV-FB1', 2, '5', 'LSO7', 'Sal_Ship', 'LP3', '1'), ('W1', 'LV-FB1', 3, '5', 'LSO8', 'Sal_Ship', 'LP3', '1')
GO
INSERT INTO Wms_PickTaskPickDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, PersonnelID, StorerID, SowingStorerID, VendCustID,
    MaterialID, SizeID, Qty, PickQty, SowingQty, OutStatus) VALUES
    ('W1', 'LV-FB1', 1, 'LSO7', 'Sal_Ship', 'LP3', 'LS1', 'LSW1', 'LC2', 'LM1', 'LZ1', 2, 2, 0, '0'),
    ('W1', 'LV-FB1', 2, 'LSO8', 'Sal_Ship', 'LP3', 'LS1', 'LSW1', 'LC2', 'LM1', 'LZ1', 2, 2, 0, '0'),
    ('W1', 'LV-FB1', 3, 'LSO9', 'Sal_Ship', 'LP3', 'LS1', 'LSW1', 'LC2', 'LM1', 'LZ1', 1, 1, 0, '0')
GO
INSERT INTO Wms_MaterialBoxMaster (CompanyID, BoxID, BoxCode, StockID, BillNo) VALUES ('W1', 'LBF1', 'LV-FB1-001', 'WK1', 'LV-FB1')
GO
INSERT INTO Wms_MaterialBoxDetail (CompanyID, BoxID, Sequence, WaveBillNo, BoxType, SourceBillNo, SourceBillTypeID, VendCustID, MaterialID, SizeID, BarCode, Qty, SowingStorerID)
    VALUES ('W1', 'LBF1', 1, 'LV-FB1', '3', 'LSO7', 'Sal_Ship', 'LC2', 'LM1', 'LZ1', 'L690001', 2, 'LSW1')
GO
INSERT INTO Wms_MaterialOutTranMaster (CompanyID, LogID, StockID, WaveBillNo, SourceBillNo, SourceBillTypeID, PersonnelID, TaskStatus) VALUES ('W1', 'LLOG2', 'WK1', 'LV-FB1', 'LSO9', 'Sal_Ship', 'LP3', '1')
GO
INSERT INTO SD_Sal_ShipMaster (CompanyID, BillNo, BillTypeID, StockID, VendCustID, BillStatus, WmsStatus) VALUES ('W1', 'LSO7', 'Sal_Ship', 'WK1', 'LC2', '4', 1)
GO
