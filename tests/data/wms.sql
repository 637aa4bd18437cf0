-- Made-up data of the api/WMS and api/RFID tests: company W1, warehouse WK1, user wuser / wpass
INSERT INTO Bas_Company (CompanyID, Lan, CompanyCode, CompanyName, AllowUsed, IsAccount) VALUES ('W1', 0, 'W1', N'仓储测试公司', 1, 1)
GO
INSERT INTO Sys_User (UserID, CompanyID, UserCode, UserName, UserPassword, PersonnelID, AllowUsed) VALUES ('WU1', 'W1', 'wuser', N'仓管员', 'wpass', 'WP1', 1)
GO
INSERT INTO Sys_User_Role (CompanyID, UserID, RoleID) VALUES ('W1', 'WU1', 'R1')
GO
INSERT INTO Bas_Personnel (CompanyID, PersonnelID, PersonnelName, StockID) VALUES ('W1', 'WP1', N'张三', 'WK1')
GO
INSERT INTO Bas_Stock (StockID, Lan, CompanyID, StockCode, StockName, AllowUsed, IsStorer) VALUES
    ('WK1', 0, 'W1', 'WK1', N'一号仓', 1, 1), ('WK2', 0, 'W1', 'WK2', N'旧仓', 0, 1), ('WK3', 0, 'W1', 'WK3', N'门店仓', 1, 0)
GO
INSERT INTO SDI_ClientVersion (ClientType, ClientVersion, DownloadUrl, UpdateInfo, ModifyDTM) VALUES
    ('W-PDA', '1.0', 'http://127.0.0.1/w10.apk', N'旧版', '2026-01-05 08:00:00'), ('W-PDA', '1.1', 'http://127.0.0.1/w11.apk', N'新版', '2026-03-01 09:30:15')
GO
INSERT INTO Wms_UseStock (CompanyID, StockID, ManagerUserID, DBID) VALUES ('W1', 'WK1', 'WU1', 'DB-W1')
GO
-- Locations: WS2 is a pallet on WS1, F-01 is frozen, SW-01 is a sowing position
INSERT INTO Wms_Bas_Storer (CompanyID, StorerID, StockID, StorerCode, StorerName, ParentStorerID, StorerKind, IsFrozen) VALUES
    ('W1', 'WS1', 'WK1', 'A-01', N'一排一位', NULL, '2', 0), ('W1', 'WS2', 'WK1', 'P-01', N'托盘', 'WS1', '0', 0),
    ('W1', 'WS3', 'WK1', 'F-01', N'冻结位', NULL, '2', 1), ('W1', 'WSW1', 'WK1', 'SW-01', N'播种位', NULL, '0', 0)
GO
INSERT INTO SD_Mat_Card (CardID, CardCode, CardName) VALUES ('WC1', 'WC1', N'上衣')
GO
INSERT INTO SD_Mat_Material (MaterialID, MaterialCode, MaterialShortName, CardID) VALUES ('WM1', 'WMAT1', N'衬衫', 'WC1')
GO
INSERT INTO SD_Mat_Size (SizeID, SizeCode, SizeName) VALUES ('WZ1', 'L', 'L')
GO
INSERT INTO SD_Mat_MaterialSize (MaterialID, SizeID, BarCode) VALUES ('WM1', 'WZ1', 'W690001')
GO
-- Receiving wave: WP1 receives, one line still open
INSERT INTO Wms_PickTaskMaster (CompanyID, BillNo, StockID, ProjectType, PickType, Classify, InRule, SowingType) VALUES ('W1', 'WV-IN1', 'WK1', '0', '0', '0', '5', '0')
GO
INSERT INTO Wms_PickTaskPerson (CompanyID, BillNo, Sequence, TaskType, PersonnelID, TaskStatus) VALUES ('W1', 'WV-IN1', 1, '0', 'WP1', '1')
GO
INSERT INTO Wms_PickTaskReceiptDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, MaterialID, SizeID, Qty, InQty, ReceiptStatus, CreateType)
    VALUES ('W1', 'WV-IN1', 1, 'WPO1', 'Pur_Receipt', 'WM1', 'WZ1', 10, 0, '0', '0')
GO
-- A second receiving wave, all received
INSERT INTO Wms_PickTaskMaster (CompanyID, BillNo, StockID, ProjectType, PickType, Classify, InRule, SowingType) VALUES ('W1', 'WV-IN2', 'WK1', '0', '0', '0', '5', '0')
GO
INSERT INTO Wms_PickTaskPerson (CompanyID, BillNo, Sequence, TaskType, PersonnelID, TaskStatus) VALUES ('W1', 'WV-IN2', 1, '0', 'WP1', '1')
GO
INSERT INTO Wms_PickTaskReceiptDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, MaterialID, SizeID, Qty, InQty, ReceiptStatus, CreateType)
    VALUES ('W1', 'WV-IN2', 1, 'WPO2', 'Pur_Receipt', 'WM1', 'WZ1', 5, 5, '2', '0')
GO
INSERT INTO Wms_Bas_BoxPrefix (CompanyID, StockID, BoxPrefixCode, BoxPrefixType) VALUES ('W1', 'WK1', 'WR', 2)
GO
-- Picking wave: WP1 picks source bill WSO1, nothing picked yet
INSERT INTO Wms_PickTaskMaster (CompanyID, BillNo, StockID, ProjectType, PickType, Classify, InRule, SowingType) VALUES ('W1', 'WV-PK1', 'WK1', '2', '0', '0', '0', '0')
GO
INSERT INTO Wms_PickTaskPerson (CompanyID, BillNo, Sequence, TaskType, SourceBillNo, SourceBillTypeID, PersonnelID, TaskStatus) VALUES ('W1', 'WV-PK1', 1, '2', 'WSO1', 'Sal_Ship', 'WP1', '1')
GO
INSERT INTO Wms_PickTaskPickDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, PersonnelID, StorerID, MaterialID, SizeID, Qty, PickQty, SowingQty, OutStatus)
    VALUES ('W1', 'WV-PK1', 1, 'WSO1', 'Sal_Ship', 'WP1', 'WS1', 'WM1', 'WZ1', 3, 0, 0, '0')
GO
-- Sowing wave WV-SW1: the line of vendor WCU9 at sowing position WSW1 is not picked yet
INSERT INTO Wms_PickTaskMaster (CompanyID, BillNo, StockID, ProjectType, PickType, Classify, InRule, SowingType) VALUES ('W1', 'WV-SW1', 'WK1', '2', '0', '0', '0', '1')
GO
INSERT INTO Wms_PickTaskPickDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, VendCustID, SowingStorerID, StorerID, MaterialID, SizeID, Qty, PickQty, SowingQty, OutStatus)
    VALUES ('W1', 'WV-SW1', 1, 'WSO9', 'Sal_Ship', 'WCU9', 'WSW1', 'WS1', 'WM1', 'WZ1', 2, 0, 0, '0')
GO
-- Outbound wave: packed boxes WBOX1, WBOX2 of source bill WSO2, weighed once for consignee WCU1
INSERT INTO Wms_MaterialBoxMaster (CompanyID, BoxID, BoxCode, StockID, BillNo) VALUES ('W1', 'WB1', 'WBOX1', 'WK1', 'WV-OUT1'), ('W1', 'WB2', 'WBOX2', 'WK1', 'WV-OUT1')
GO
INSERT INTO Wms_MaterialBoxDetail (CompanyID, BoxID, Sequence, WaveBillNo, BoxType, SourceBillNo, SourceBillTypeID, MaterialID, SizeID, BarCode, Qty)
    VALUES ('W1', 'WB1', 1, 'WV-OUT1', '3', 'WSO2', 'Sal_Ship', 'WM1', 'WZ1', 'W690001', 2), ('W1', 'WB2', 1, 'WV-OUT1', '3', 'WSO2', 'Sal_Ship', 'WM1', 'WZ1', 'W690001', 2)
GO
INSERT INTO Wms_MaterialOutTranMaster (CompanyID, LogID, StockID, WaveBillNo, SourceBillNo, SourceBillTypeID, PersonnelID, TaskStatus) VALUES ('W1', 'WLOG1', 'WK1', 'WV-OUT1', 'WSO2', 'Sal_Ship', 'WP1', '0')
GO
INSERT INTO Wms_MaterialWeightMaster (CompanyID, BillNo, StockID, WaveBillNo, ConsigneeID, ConsigneeType, OperatorID, SourceBoxSum) VALUES ('W1', 'WW1', 'WK1', 'WV-OUT1', 'WCU1', '1', 'WU1', 2)
GO
INSERT INTO Wms_MaterialWeightDetail (CompanyID, BillNo, Sequence, Weight, BoxCount) VALUES ('W1', 'WW1', 1, 12.5, 1)
GO
-- Handovers of wave WV-OUT2: one open, one confirmed
INSERT INTO Wms_MaterialOutTranMaster (CompanyID, LogID, StockID, WaveBillNo, SourceBillNo, SourceBillTypeID, PersonnelID, TaskStatus) VALUES
    ('W1', 'WLOG2', 'WK1', 'WV-OUT2', 'WSO4', 'Sal_Ship', 'WP1', '0'), ('W1', 'WLOG3', 'WK1', 'WV-OUT2', 'WSO5', 'Sal_Ship', 'WP1', '1')
GO
INSERT INTO Wms_MaterialOutTranDetail (CompanyID, LogID, BoxID, BoxCode) VALUES ('W1', 'WLOG2', 'WB4', 'WBOX4'), ('W1', 'WLOG3', 'WB5', 'WBOX5')
GO
-- Check (packing) wave of the RFID packing: sowing position SW-01, WP1 packs
INSERT INTO Wms_PickTaskMaster (CompanyID, BillNo, StockID, ProjectType, PickType, Classify, InRule, SowingType, CheckType, Operator) VALUES ('W1', 'WV-CK1', 'WK1', '2', '0', '0', '0', '0', '0', 'WU1')
GO
INSERT INTO Wms_PickTaskPerson (CompanyID, BillNo, Sequence, TaskType, SourceBillNo, SourceBillTypeID, PersonnelID, TaskStatus) VALUES ('W1', 'WV-CK1', 1, '5', 'WSO3', 'Sal_Ship', 'WP1', '1')
GO
INSERT INTO Wms_PickTaskPickDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, PersonnelID, StorerID, SowingStorerID, MaterialID, SizeID, Qty, PickQty, SowingQty, OutStatus)
    VALUES ('W1', 'WV-CK1', 1, 'WSO3', 'Sal_Ship', 'WP1', 'WS1', 'WSW1', 'WM1', 'WZ1', 2, 2, 2, '0')
GO
-- Arrival bills to receive by box: WPO7 (api/WMS), WPO8 with the supplier's delivery number DLV-8 (api/RFID)
INSERT INTO SD_Pur_ReceiptMaster (CompanyID, BillNo, BillTypeID, StockID, Chooser, BillStatus, WmsStatus) VALUES
    ('W1', 'WPO7', 'Pur_Receipt', 'WK1', '', 4, '0'), ('W1', 'WPO8', 'Pur_Receipt', 'WK1', 'DLV-8', 4, '0')
GO
INSERT INTO SD_Pur_ReceiptSize (CompanyID, BillNo, Sequence, MaterialID, SizeID, Qty) VALUES ('W1', 'WPO7', 1, 'WM1', 'WZ1', 2), ('W1', 'WPO8', 1, 'WM1', 'WZ1', 5)
GO
-- Picking wave WV-PK2: WSO6 picked, nothing packed; location check wave WV-PK3: location WS1 not yet given to anyone
INSERT INTO Wms_PickTaskMaster (CompanyID, BillNo, StockID, ProjectType, PickType, Classify, InRule, SowingType) VALUES
    ('W1', 'WV-PK2', 'WK1', '2', '0', '0', '0', '0'), ('W1', 'WV-PK3', 'WK1', '3', '0', '0', '0', '0')
GO
INSERT INTO Wms_PickTaskPickDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, PersonnelID, StorerID, MaterialID, SizeID, Qty, PickQty, SowingQty, OutStatus) VALUES
    ('W1', 'WV-PK2', 1, 'WSO6', 'Sal_Ship', 'WP1', 'WS1', 'WM1', 'WZ1', 3, 3, 0, '0')
GO
INSERT INTO Wms_PickTaskCheckDetail (CompanyID, BillNo, Sequence, PersonnelID, SourceBillNo, SourceBillTypeID, StorerID, StorerCode, ConfirmStatus)
    VALUES ('W1', 'WV-PK3', '00001', '', 'WCK8', 'Inv_Check', 'WS1', 'A-01', 0)
GO
-- Wave picked by customer (SowingType 1): WCU1 at SW-01 has goods to pick, WCU2 at A-01 is all picked
INSERT INTO Wms_PickTaskMaster (CompanyID, BillNo, StockID, ProjectType, PickType, Classify, InRule, SowingType, CheckType) VALUES ('W1', 'WV-CU1', 'WK1', '2', '0', '0', '0', '1', '1')
GO
INSERT INTO Wms_PickTaskPerson (CompanyID, BillNo, Sequence, TaskType, PersonnelID, TaskStatus) VALUES ('W1', 'WV-CU1', 1, '2', 'WP1', '1')
GO
INSERT INTO Wms_PickTaskPickDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, PersonnelID, StorerID, SowingStorerID, VendCustID, MaterialID, SizeID, Qty, PickQty, SowingQty, OutStatus) VALUES
    ('W1', 'WV-CU1', 1, 'WSO11', 'Sal_Ship', 'WP1', 'WS1', 'WSW1', 'WCU1', 'WM1', 'WZ1', 4, 1, 0, '0'),
    ('W1', 'WV-CU1', 2, 'WSO12', 'Sal_Ship', 'WP1', 'WS1', 'WS1', 'WCU2', 'WM1', 'WZ1', 2, 2, 0, '0')
GO
-- A handed-over box of wave WV-OUT3 whose source bill has no handover yet
INSERT INTO Wms_MaterialBoxMaster (CompanyID, BoxID, BoxCode, StockID, BillNo) VALUES ('W1', 'WB7', 'WBOX7', 'WK1', 'WV-OUT3')
GO
INSERT INTO Wms_MaterialBoxDetail (CompanyID, BoxID, Sequence, WaveBillNo, BoxType, SourceBillNo, SourceBillTypeID, VendCustID, MaterialID, SizeID, BarCode, Qty)
    VALUES ('W1', 'WB7', 1, 'WV-OUT3', '3', 'WSO7', 'Sal_Ship', 'WCU1', 'WM1', 'WZ1', 'W690001', 3), ('W1', 'WB5', 1, 'WV-OUT2', '3', 'WSO5', 'Sal_Ship', 'WCU1', 'WM1', 'WZ1', 'W690001', 1)
GO
INSERT INTO Wms_MaterialBoxMaster (CompanyID, BoxID, BoxCode, StockID, BillNo) VALUES ('W1', 'WB5', 'WBOX5', 'WK1', 'WV-OUT2')
GO
-- Data interface modules and members
INSERT INTO DI_Bas_Module (ModuleCode, TableName, OrderField) VALUES ('WMS_Wave', 'Wms_PickTaskMaster', 'BillNo'), ('WMS_WavePick', 'Wms_PickTaskPickDetail', 'Sequence')
GO
INSERT INTO CRM_VipCard (CompanyID, CardCode, CustomerName, Tel, ShopID, Points) VALUES ('W1', 'V001', N'李四', '13800000001', 'S1', 10), ('W1', 'V002', N'王五', '13900000002', 'S1', 20)
GO
-- A box handed over (WLOG4) and already loaded onto a car
INSERT INTO Wms_MaterialBoxMaster (CompanyID, BoxID, BoxCode, StockID, BillNo) VALUES ('W1', 'WB6', 'WBOX6', 'WK1', 'WV-OUT4')
GO
INSERT INTO Wms_MaterialOutTranMaster (CompanyID, LogID, StockID, WaveBillNo, SourceBillNo, SourceBillTypeID, PersonnelID, TaskStatus) VALUES ('W1', 'WLOG4', 'WK1', 'WV-OUT4', 'WSO9', 'Sal_Ship', 'WP1', '1')
GO
INSERT INTO Wms_MaterialOutTranDetail (CompanyID, LogID, BoxID, BoxCode) VALUES ('W1', 'WLOG4', 'WB6', 'WBOX6')
GO
INSERT INTO Wms_MaterialLoadCardTranDetail (CompanyID, LogID, BoxID, BoxCode, WaveBillNo, Driver, CarCode) VALUES ('W1', 'WLC1', 'WB6', 'WBOX6', 'WV-OUT4', N'老赵', 'A-12345')
GO
-- Wave WV-IN3: all received, its picking still open
INSERT INTO Wms_PickTaskMaster (CompanyID, BillNo, StockID, ProjectType, PickType, Classify, InRule, SowingType) VALUES ('W1', 'WV-IN3', 'WK1', '1', '0', '0', '0', '0')
GO
INSERT INTO Wms_PickTaskReceiptDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, MaterialID, SizeID, Qty, InQty, ReceiptStatus, CreateType)
    VALUES ('W1', 'WV-IN3', 1, 'WPO3', 'Pur_Receipt', 'WM1', 'WZ1', 1, 1, '2', '0')
GO
INSERT INTO Wms_PickTaskPickDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, PersonnelID, StorerID, MaterialID, SizeID, Qty, PickQty, SowingQty, OutStatus)
    VALUES ('W1', 'WV-IN3', 1, 'WSO13', 'Sal_Ship', 'WP1', 'WS1', 'WM1', 'WZ1', 1, 0, 0, '0')
GO
-- Receiving by scan into crate WRC01 (arrival bill WPO9), and by-goods wave WV-IN4 of arrival bill WPO10
INSERT INTO Wms_Bas_Storer (CompanyID, StorerID, StockID, StorerCode, StorerName, StorerKind, ExtentCode) VALUES ('W1', 'WSC1', 'WK1', 'WRC01', N'胶框', '0', '4')
GO
INSERT INTO SD_Pur_ReceiptMaster (CompanyID, BillNo, BillTypeID, StockID, Chooser, BillStatus, WmsStatus) VALUES
    ('W1', 'WPO9', 'Pur_Receipt', 'WK1', '', 4, '0'), ('W1', 'WPO10', 'Pur_Receipt', 'WK1', '', 4, '0')
GO
INSERT INTO SD_Pur_ReceiptSize (CompanyID, BillNo, Sequence, MaterialID, SizeID, Qty) VALUES ('W1', 'WPO9', 1, 'WM1', 'WZ1', 3), ('W1', 'WPO10', 1, 'WM1', 'WZ1', 3)
GO
INSERT INTO Wms_PickTaskMaster (CompanyID, BillNo, StockID, ProjectType, PickType, Classify, InRule, SowingType) VALUES ('W1', 'WV-IN4', 'WK1', '1', '0', '0', '0', '0')
GO
INSERT INTO Wms_PickTaskReceiptDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, MaterialID, SizeID, Qty, InQty, ReceiptStatus, CreateType)
    VALUES ('W1', 'WV-IN4', 1, 'WPO10', 'Pur_Receipt', 'WM1', 'WZ1', 3, 0, '0', '0')
GO
INSERT INTO Wms_PickTaskContainBillList (CompanyID, BillNo, SourceBillNo, SourceBillTypeID, Direction) VALUES ('W1', 'WV-IN4', 'WPO10', 'Pur_Receipt', 0)
GO
-- Check wave WV-CK2, sown at the check and packed by customer (CheckType 1): WCU3 at SW-02, goods come from OC
INSERT INTO Wms_Bas_Storer (CompanyID, StorerID, StockID, StorerCode, StorerName, StorerKind) VALUES ('W1', 'WSO', 'WK1', 'OC', N'出货区', '0'), ('W1', 'WSW2', 'WK1', 'SW-02', N'播种位2', '0')
GO
INSERT INTO Wms_PickTaskMaster (CompanyID, BillNo, StockID, ProjectType, PickType, Classify, InRule, SowingType, CheckType, Operator) VALUES ('W1', 'WV-CK2', 'WK1', '2', '1', '0', '0', '1', '1', 'WU1')
GO
INSERT INTO Wms_PickTaskPerson (CompanyID, BillNo, Sequence, TaskType, SourceBillNo, SourceBillTypeID, PersonnelID, TaskStatus) VALUES
    ('W1', 'WV-CK2', 1, '3', '', '', 'WP1', '1'), ('W1', 'WV-CK2', 2, '5', 'WSO20', 'Sal_Ship', 'WP1', '1')
GO
INSERT INTO Wms_PickTaskPickDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, PersonnelID, StorerID, SowingStorerID, VendCustID, MaterialID, SizeID, Qty, PickQty, SowingQty, OutStatus)
    VALUES ('W1', 'WV-CK2', 1, 'WSO20', 'Sal_Ship', 'WP1', 'WS1', 'WSW2', 'WCU3', 'WM1', 'WZ1', 2, 2, 0, '0')
GO
-- Quality check wave WV-CK3 (ProjectType 1): sown at SW-03 from QC, 2 of WSO31 picked into pick box WCB30
INSERT INTO Wms_Bas_Storer (CompanyID, StorerID, StockID, StorerCode, StorerName, StorerKind) VALUES ('W1', 'WQC', 'WK1', 'QC', N'质检区', '0'), ('W1', 'WSW3', 'WK1', 'SW-03', N'播种位3', '0')
GO
INSERT INTO Wms_PickTaskMaster (CompanyID, BillNo, StockID, ProjectType, PickType, Classify, InRule, SowingType, CheckType, Operator) VALUES ('W1', 'WV-CK3', 'WK1', '1', '1', '0', '0', '0', '0', 'WU1')
GO
INSERT INTO Wms_PickTaskPerson (CompanyID, BillNo, Sequence, TaskType, SourceBillNo, SourceBillTypeID, PersonnelID, TaskStatus) VALUES
    ('W1', 'WV-CK3', 1, '3', '', '', 'WP1', '1'), ('W1', 'WV-CK3', 2, '5', 'WSO31', 'Sal_Ship', 'WP1', '1')
GO
INSERT INTO Wms_PickTaskPickDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, PersonnelID, StorerID, SowingStorerID, MaterialID, SizeID, Qty, PickQty, SowingQty, OutStatus)
    VALUES ('W1', 'WV-CK3', 1, 'WSO31', 'Sal_Ship', 'WP1', 'WS1', 'WSW3', 'WM1', 'WZ1', 2, 2, 0, '0')
GO
INSERT INTO Wms_MaterialBoxMaster (CompanyID, BoxID, BoxCode, StockID, BillNo) VALUES ('W1', 'WPB3', 'WCB30', 'WK1', 'WV-CK3')
GO
INSERT INTO Wms_MaterialBoxDetail (CompanyID, BoxID, Sequence, WaveBillNo, BoxType, SourceBillNo, SourceBillTypeID, MaterialID, SizeID, BarCode, Qty, SowingQty, SowBoxQty)
    VALUES ('W1', 'WPB3', 1, 'WV-CK3', '5', 'WSO31', 'Sal_Ship', 'WM1', 'WZ1', 'W690001', 2, 0, 0)
GO
-- Task wave WV-TK1, which also holds ship bill WSO19 going out
INSERT INTO Wms_PickTaskMaster (CompanyID, BillNo, StockID, ProjectType, PickType, Classify, InRule, SowingType) VALUES ('W1', 'WV-TK1', 'WK1', '2', '0', '0', '0', '0')
GO
INSERT INTO Wms_PickTaskContainBillList (CompanyID, BillNo, SourceBillNo, SourceBillTypeID, Direction) VALUES ('W1', 'WV-TK1', 'WSO19', 'Sal_Ship', 1)
GO
INSERT INTO SD_Sal_ShipMaster (CompanyID, BillNo, StockID) VALUES ('W1', 'WSO19', 'WK1')
GO
-- Pick-and-pack wave WV-PP1 (CheckType 0): 2 of WSO30 picked from two locations into pick box WPP01 for SW-01, logged, not yet packed
INSERT INTO Wms_PickTaskMaster (CompanyID, BillNo, StockID, ProjectType, PickType, Classify, InRule, SowingType, CheckType) VALUES ('W1', 'WV-PP1', 'WK1', '2', '0', '0', '0', '0', '0')
GO
INSERT INTO Wms_PickTaskPerson (CompanyID, BillNo, Sequence, TaskType, SourceBillNo, SourceBillTypeID, PersonnelID, TaskStatus) VALUES ('W1', 'WV-PP1', 1, '5', 'WSO30', 'Sal_Ship', 'WP1', '1')
GO
INSERT INTO Wms_PickTaskPickDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, PersonnelID, StorerID, SowingStorerID, MaterialID, SizeID, Qty, PickQty, SowingQty, OutStatus)
    VALUES ('W1', 'WV-PP1', 1, 'WSO30', 'Sal_Ship', 'WP1', 'WS1', 'WSW1', 'WM1', 'WZ1', 1, 1, 0, '0'), ('W1', 'WV-PP1', 2, 'WSO30', 'Sal_Ship', 'WP1', 'WS2', 'WSW1', 'WM1', 'WZ1', 1, 1, 0, '0')
GO
INSERT INTO Wms_MaterialBoxMaster (CompanyID, BoxID, BoxCode, StockID, BillNo) VALUES ('W1', 'WPB1', 'WPP01', 'WK1', 'WV-PP1')
GO
INSERT INTO Wms_MaterialBoxDetail (CompanyID, BoxID, Sequence, WaveBillNo, BoxType, SourceBillNo, SourceBillTypeID, MaterialID, SizeID, BarCode, Qty, SowingStorerID, SowingQty, SowBoxQty)
    VALUES ('W1', 'WPB1', 1, 'WV-PP1', '5', 'WSO30', 'Sal_Ship', 'WM1', 'WZ1', 'W690001', 1, 'WSW1', 1, 0), ('W1', 'WPB1', 2, 'WV-PP1', '5', 'WSO30', 'Sal_Ship', 'WM1', 'WZ1', 'W690001', 1, 'WSW1', 1, 0)
GO
INSERT INTO Wms_LogPackPickBox (CompanyID, BillNo, SowingNo, BoxCode, PersonnelID, IsFlag) VALUES ('W1', 'WV-PP1', 'SW-01', 'WPP01', 'WP1', '0')
GO
-- The handhelds' lists: states (areas 0, 1, 4 are offered when making tasks), sub areas (A in the e-commerce pick
-- calculation), a passageway, printers, carts; WK1 keeps the goods of WK1 and WK3, WK1 and WK3 are box prefix stocks
INSERT INTO Sys_State (StateFixFlag, StateType, CNStateName, AllowUsed) VALUES
    ('ExtentCode', '0', N'存储区', 1), ('ExtentCode', '1', N'拣货区', 1), ('ExtentCode', '2', N'播种区', 1), ('ExtentCode', '4', N'周转区', 1),
    ('TaskType', '2', N'拣货', 1), ('ProjectType', '2', N'生产', 1), ('ProjectType', '9', N'停用', 0), ('WMS_StorerMoveType', '0', N'下架上架', 1)
GO
INSERT INTO Wms_Bas_SubArea (CompanyID, SubAreaID, StockID, SubAreaCode, SubAreaName, AllowEPick) VALUES ('W1', 'WA1', 'WK1', 'A', N'A区', 1), ('W1', 'WA2', 'WK1', 'B', N'B区', 0)
GO
INSERT INTO Wms_Bas_Passway (CompanyID, PasswayID, StockID, PasswayCode) VALUES ('W1', 'WPW1', 'WK1', 'P1')
GO
INSERT INTO Wms_Bas_PrintPoint (CompanyID, PrintPointID, StockID, PrintPointCode, AllowUsed) VALUES ('W1', 'WPP1', 'WK1', 'PRN-1', 1), ('W1', 'WPP2', 'WK1', 'PRN-2', 0)
GO
INSERT INTO Wms_Bas_Cart (CompanyID, CartID, CartCode) VALUES ('W1', 'WCT1', 'C-01'), ('W1', 'WCT2', 'C-02')
GO
INSERT INTO Wms_Bas_StockDetail (CompanyID, StockID, SDStockID) VALUES ('W1', 'WK1', 'WK1'), ('W1', 'WK1', 'WK3')
GO
INSERT INTO Wms_Bas_BoxPrefixDetailStock (CompanyID, StockID) VALUES ('W1', 'WK1'), ('W1', 'WK3')
GO
-- The customer of WSO2 (wave WV-OUT1)
INSERT INTO Wms_PickTaskPickDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, PersonnelID, StorerID, VendCustID, MaterialID, SizeID, Qty, PickQty, SowingQty, OutStatus)
    VALUES ('W1', 'WV-OUT1', 1, 'WSO2', 'Sal_Ship', 'WP1', 'WS1', 'WCU1', 'WM1', 'WZ1', 4, 4, 4, '0')
GO
INSERT INTO Bas_InterCompany (VendCustID, Lan, CompanyID, VendCustCode, VendCustName, ShortName) VALUES ('WCU1', 0, 'W1', 'WCU1', N'客户一', NULL), ('WEX1', 0, 'W1', 'WEX1', N'顺丰速运', N'顺丰')
GO
-- WEX1 is an express company of W1 (property 4)
INSERT INTO Bas_InterCompanyParam (VendCustID, CompanyID, VendProperty) VALUES ('WCU1', 'W1', '1'), ('WEX1', 'W1', '1,4')
GO
-- Cross-stock adjustment wave WV-CR1: WP1 adjusted 1 of the 2 of WSO50
INSERT INTO Wms_PickTaskMaster (CompanyID, BillNo, StockID, ProjectType, PickType, Classify, InRule, SowingType, CheckType) VALUES ('W1', 'WV-CR1', 'WK1', '2', '0', '0', '0', '0', '0')
GO
INSERT INTO Wms_PickTaskPerson (CompanyID, BillNo, Sequence, TaskType, SourceBillNo, SourceBillTypeID, PersonnelID, TaskStatus) VALUES ('W1', 'WV-CR1', 1, '13', 'WSO50', 'Sal_Ship', 'WP1', '1')
GO
INSERT INTO Wms_PickTaskCrStockDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, Qty, ConfirmQty, OutStatus) VALUES ('W1', 'WV-CR1', 1, 'WSO50', 'Sal_Ship', 2, 1, '0')
GO
-- Wave WV-SKU1 picked by goods: WP1 has 3 of WMAT1 L to pick at A-01
INSERT INTO Wms_PickTaskPickDetail (CompanyID, BillNo, Sequence, SourceBillNo, SourceBillTypeID, PersonnelID, StorerID, ExpStorerID, ExpStorerCode, MaterialID, MaterialCode, SizeID, Qty, PickQty, SowingQty, OutStatus)
    VALUES ('W1', 'WV-SKU1', 1, 'WSO40', 'Sal_Ship', 'WP1', 'WS1', 'WS1', 'A-01', 'WM1', 'WMAT1', 'WZ1', 3, 0, 0, '0')
GO
-- Boxes of prefix WT may not go to another stock: WTB01; WBOX9 may (wave WV-OUT5), packed from its pick box WB9P
INSERT INTO Wms_Bas_BoxPrefix (CompanyID, StockID, BoxPrefixCode, BoxPrefixType, IsTransfer) VALUES ('W1', 'WK1', 'WT', 3, 0)
GO
INSERT INTO Wms_MaterialBoxMaster (CompanyID, BoxID, BoxCode, StockID, BillNo) VALUES ('W1', 'WB8', 'WTB01', 'WK1', 'WV-OUT5'), ('W1', 'WB9P', 'WBOX9', 'WK1', 'WV-OUT5'), ('W1', 'WB9', 'WBOX9', 'WK1', 'WV-OUT5')
GO
INSERT INTO Wms_MaterialBoxDetail (CompanyID, BoxID, Sequence, WaveBillNo, BoxType, SourceBillNo, SourceBillTypeID, MaterialID, SizeID, BarCode, Qty)
    VALUES ('W1', 'WB8', 1, 'WV-OUT5', '3', 'WSO21', 'Sal_Ship', 'WM1', 'WZ1', 'W690001', 1), ('W1', 'WB9', 1, 'WV-OUT5', '3', 'WSO21', 'Sal_Ship', 'WM1', 'WZ1', 'W690001', 1),
    ('W1', 'WB9P', 1, 'WV-OUT5', '5', 'WSO21', 'Sal_Ship', 'WM1', 'WZ1', 'W690001', 1)
GO
