-- Made-up data of the QUAVABEX tests (tests/QuavabexTests.cs): companies Q1 and Q2, user qshop
-- (password q123) with a role in both but a user row in Q1 only; stock, sign-off, check, receiving, return, transfer
-- and packing bills, the shop's cashier data.
-- Loaded once per test class: it first removes what an earlier load left.
DELETE FROM Bas_Company WHERE CompanyID IN ('Q1', 'Q2');
DELETE FROM Sys_User WHERE UserID IN ('QU1', 'QU2');
DELETE FROM Sys_User_Role WHERE UserID IN ('QU1', 'QU2');
DELETE FROM Bas_Personnel WHERE CompanyID = 'Q1';
DELETE FROM Bas_Shop WHERE CompanyID = 'Q1';
DELETE FROM Bas_Stock WHERE CompanyID = 'Q1';
DELETE FROM SDI_ClientVersion WHERE ClientType = 'QUAVABEX';
DELETE FROM SD_Inv_MoveMaster WHERE CompanyID = 'Q1';
DELETE FROM SD_Inv_BillSign WHERE CompanyID = 'Q1';
DELETE FROM SD_Inv_CheckMaster WHERE CompanyID = 'Q1';
DELETE FROM SD_Inv_CheckDetail WHERE CompanyID = 'Q1';
DELETE FROM SD_Inv_CheckSize WHERE CompanyID = 'Q1';
DELETE FROM SD_Inv_CheckFirstRegionSize WHERE CompanyID = 'Q1';
DELETE FROM SD_Inv_MaterialDetailSize WHERE CompanyID = 'Q1';
DELETE FROM SD_Mat_MaterialParam WHERE CompanyID = 'Q1';
DELETE FROM SD_Mat_Material WHERE MaterialID IN ('QM1', 'QM2');
DELETE FROM SD_Mat_Size WHERE SizeID IN ('QS1', 'QS2');
DELETE FROM SD_Mat_MaterialSize WHERE MaterialID IN ('QM1', 'QM2');
DELETE FROM SD_Mat_Color WHERE ColorID = 'QC1';
DELETE FROM SD_Pur_ReceiptDetail WHERE CompanyID = 'Q1';
DELETE FROM SD_Pur_ReceiptSize WHERE CompanyID = 'Q1';
DELETE FROM SD_Inv_CheckProjectMaster WHERE CompanyID = 'Q1';
GO
INSERT INTO Bas_Company (CompanyID, Lan, CompanyCode, CompanyName, AllowUsed) VALUES
    ('Q1', 0, 'Q1', N'青禾服饰', 1),
    ('Q2', 0, 'Q2', N'青禾二店', 1);
INSERT INTO Sys_User (UserID, CompanyID, UserCode, UserName, UserPassword, PersonnelID, AllowUsed) VALUES
    ('QU1', 'Q1', 'qshop', N'店长', 'q123', 'QP1', 1),
    ('QU2', 'Q1', 'qoff', N'离职', 'q123', NULL, 0);
INSERT INTO Sys_User_Role (CompanyID, UserID, RoleID) VALUES
    ('Q1', 'QU1', 'R1'), ('Q2', 'QU1', 'R1'), ('Q1', 'QU2', 'R1');
INSERT INTO Bas_Personnel (CompanyID, PersonnelID, PersonnelCode, PersonnelName, ShopID, StockID, IsAssistant, IsSDCashier) VALUES
    ('Q1', 'QP1', 'P1', N'王店长', 'QSH1', NULL, 1, 1);
INSERT INTO Bas_Shop (ShopID, CompanyID, ShopCode, ShopName, StockID) VALUES
    ('QSH1', 'Q1', 'SH1', N'一号店', 'QST1');
-- 二号仓 QST2 只收货（IsObject 0：不从它发货）
INSERT INTO Bas_Stock (StockID, Lan, CompanyID, StockCode, StockName, IsObject) VALUES
    ('QST1', 0, 'Q1', 'ST1', N'一号店仓', 1),
    ('QST2', 0, 'Q1', 'ST2', N'二号仓', 0),
    ('QST9', 0, 'Q1', 'ST9', N'总仓', 1);
INSERT INTO SDI_ClientVersion (ClientType, ClientVersion, DownloadUrl, UpdateInfo, ModifyDTM) VALUES
    ('QUAVABEX', '2.1', 'http://127.0.0.1/q.apk', N'新版', '2024-03-01');

-- 调出单：QMO1、QMO2、QMO4 已出库到一号店仓（QMO4 已签收），QMO3 未出库
INSERT INTO SD_Inv_MoveMaster (CompanyID, BillNo, BillTypeID, OutDate, OutStockID, InStockID, OutBillStatus) VALUES
    ('Q1', 'QMO1', 'Inv_MovOut', '2024-05-02 10:00:00', 'QST9', 'QST1', '4'),
    ('Q1', 'QMO2', 'Inv_MovOut', '2024-05-03 10:00:00', 'QST9', 'QST1', '4'),
    ('Q1', 'QMO3', 'Inv_MovOut', '2024-05-03 11:00:00', 'QST9', 'QST1', '0'),
    ('Q1', 'QMO4', 'Inv_MovOut', '2024-05-04 10:00:00', 'QST9', 'QST1', '4');
INSERT INTO SD_Inv_BillSign (SignTime, CompanyID, BillNo, BillTypeID, StockID, BoxCount, Operator) VALUES
    ('2024-05-05 09:00:00', 'Q1', 'QMO4', 'Inv_MovOut', 'QST1', 2, 'QU1');

-- 盘点单：QCK1 已生效、初盘未送审，分区 R2 已冻结；QCK2 未生效
INSERT INTO SD_Inv_CheckMaster (CompanyID, BillNo, SourceBillNo, StockID, BillDate, BillStatus, FirstAuditBillStatus, CallbackAuditBillStatus) VALUES
    ('Q1', 'QCK1', 'QCP1', 'QST1', '2024-05-01', '4', '0', '0'),
    ('Q1', 'QCK2', NULL, 'QST1', '2024-05-01', '0', '0', '0');
-- 盘点方案 QCP1 只盘品牌 QCD1 的货品
INSERT INTO SD_Inv_CheckProjectMaster (CompanyID, BillNo, CheckBound, CheckMaterialPropertyEN) VALUES ('Q1', 'QCP1', '1', ' AND CardID = ''QCD1''');
INSERT INTO SD_Inv_CheckDetail (CompanyID, BillNo, Sequence, MaterialID, MaterialCode, MaterialShortName, FirstQty, CurrentQty) VALUES
    ('Q1', 'QCK1', 1, 'QM1', 'QA100', N'衬衫', 0, 5);
INSERT INTO SD_Inv_CheckSize (CompanyID, BillNo, Sequence, MaterialID, SizeID, FirstQty, CurrentQty) VALUES
    ('Q1', 'QCK1', 1, 'QM1', 'QS1', 2, 3),
    ('Q1', 'QCK1', 1, 'QM1', 'QS2', 1, 2);
INSERT INTO SD_Inv_CheckFirstRegionSize (CompanyID, BillNo, RegionID, MaterialID, SizeID, BarCode, Qty, RecordStatus) VALUES
    ('Q1', 'QCK1', 'R1', 'QM1', 'QS1', 'Q690001', 2, 0),
    ('Q1', 'QCK1', 'R2', 'QM1', 'QS2', 'Q690002', 1, 1);

-- 货品：QM1 (QA100 衬衫, 品牌 QCD1, 两个尺码, 有库存)，QM2 (QA120 长裤, 停用价格)
INSERT INTO SD_Mat_Color (ColorID, ColorCode, ColorName) VALUES ('QC1', 'C1', N'白');
INSERT INTO SD_Mat_Material (MaterialID, MaterialCode, MaterialShortName, CardID, ColorID, ProRetailPrice) VALUES
    ('QM1', 'QA100', N'衬衫', 'QCD1', 'QC1', 199),
    ('QM2', 'QA120', N'长裤', NULL, 'QC1', 299);
INSERT INTO SD_Mat_Size (SizeID, SizeCode, SizeName) VALUES ('QS1', 'M', 'M'), ('QS2', 'L', 'L');
INSERT INTO SD_Mat_MaterialSize (MaterialID, SizeID, BarCode) VALUES
    ('QM1', 'QS1', 'Q690001'), ('QM1', 'QS2', 'Q690002'), ('QM2', 'QS1', 'Q690003');
INSERT INTO SD_Mat_MaterialParam (CompanyID, MaterialID, RetailPrice, AllowUsed) VALUES
    ('Q1', 'QM1', 199, 1), ('Q1', 'QM2', 299, 0);
INSERT INTO SD_Inv_MaterialDetailSize (CompanyID, StockID, MaterialID, SizeID, ActualQty) VALUES
    ('Q1', 'QST1', 'QM1', 'QS1', 7), ('Q1', 'QST1', 'QM1', 'QS2', 4), ('Q1', 'QST1', 'QM2', 'QS1', 9);

-- 采购入库单 QPR1
INSERT INTO SD_Pur_ReceiptDetail (CompanyID, BillNo, Sequence, MaterialID, MaterialCode, MaterialShortName, Qty) VALUES
    ('Q1', 'QPR1', 1, 'QM1', 'QA100', N'衬衫', 6);
INSERT INTO SD_Pur_ReceiptSize (CompanyID, BillNo, Sequence, MaterialID, SizeID, Qty) VALUES
    ('Q1', 'QPR1', 1, 'QM1', 'QS2', 6);
GO
-- Bills made by the procedures of db/51_quavabex_procs.sql: stock of material QM3 (QB300 外套) in warehouses of
-- their own per test (QST3..QST9); company Q2 checks the stock before it ships (H0002); company HK has net orders.
DELETE FROM Sys_ParameterDetail WHERE CompanyID IN ('Q1', 'Q2');
DELETE FROM Bas_Stock WHERE CompanyID IN ('Q2', 'HK');
DELETE FROM SD_Inv_MaterialDetailSize WHERE CompanyID IN ('Q2', 'HK');
DELETE FROM SD_Mat_MaterialParam WHERE CompanyID = 'Q2';
DELETE FROM SD_Mat_Material WHERE MaterialID = 'QM3';
DELETE FROM SD_Mat_MaterialSize WHERE MaterialID = 'QM3';
DELETE FROM SD_Mat_Card WHERE CardID = 'QCD1';
DELETE FROM SD_Inv_MoveMaster WHERE CompanyID = 'Q2';
DELETE FROM SD_Inv_MoveDetail WHERE CompanyID IN ('Q1', 'Q2');
DELETE FROM SD_Inv_MoveSize WHERE CompanyID IN ('Q1', 'Q2');
DELETE FROM SD_Inv_MoveReqMaster WHERE CompanyID IN ('Q1', 'Q2');
DELETE FROM SD_Inv_MoveReqDetail WHERE CompanyID IN ('Q1', 'Q2');
DELETE FROM SD_Inv_MoveReqSize WHERE CompanyID IN ('Q1', 'Q2');
DELETE FROM SD_Inv_BillSignDetail WHERE SignID NOT IN (SELECT SignID FROM SD_Inv_BillSign);
DELETE FROM SD_Pur_ReceiptMaster WHERE CompanyID = 'Q1';
DELETE FROM SD_Inv_TransMaster WHERE CompanyID = 'Q1';
DELETE FROM SD_Inv_TransSize WHERE CompanyID = 'Q1';
DELETE FROM SD_Sal_ShipMaster WHERE CompanyID = 'Q1';
DELETE FROM SD_Sal_ShipDetail WHERE CompanyID = 'Q1';
DELETE FROM SD_Sal_ShipSize WHERE CompanyID = 'Q1';
DELETE FROM SD_Sal_OrderMaster WHERE CompanyID = 'Q1';
DELETE FROM SD_Sal_OrderDetail WHERE CompanyID = 'Q1';
DELETE FROM SD_Sal_OrderSize WHERE CompanyID = 'Q1';
DELETE FROM QUAVABEX_BillCreateLog WHERE CompanyID IN ('Q1', 'Q2');
DELETE FROM SD_Inv_PickUpMaster WHERE CompanyID = 'Q1';
DELETE FROM SD_Inv_PickUpDetail WHERE CompanyID = 'Q1';
DELETE FROM SD_Inv_PickUpSize WHERE CompanyID = 'Q1';
DELETE FROM SD_Inv_PickUpBoxUp WHERE CompanyID = 'Q1';
DELETE FROM SD_Inv_PickUpBoxUpSub WHERE CompanyID = 'Q1';
DELETE FROM MP_POS_SaleMaster WHERE CompanyID = 'Q1';
DELETE FROM MP_POS_SaleDetail WHERE CompanyID = 'Q1';
DELETE FROM MP_POS_SaleReceiptDetail WHERE CompanyID = 'Q1';
DELETE FROM MP_POS_ShopParam WHERE CompanyID = 'Q1';
DELETE FROM Bas_Class WHERE CompanyID = 'Q1';
DELETE FROM CRM_VipCard WHERE CompanyID = 'Q1';
DELETE FROM BC_Sal_OrderMaster WHERE CompanyID = 'HK';
DELETE FROM BC_Sal_OrderDetail WHERE CompanyID = 'HK';
DELETE FROM BC_Sal_OrderSize WHERE CompanyID = 'HK';
DELETE FROM Bas_InterCompany WHERE VendCustID IN ('QV1', 'QV2', 'QV4');
DELETE FROM SD_Pur_RejectMaster WHERE CompanyID = 'Q1';
DELETE FROM SD_Pur_RejectDetail WHERE CompanyID = 'Q1';
DELETE FROM SD_Pur_RejectSize WHERE CompanyID = 'Q1';
DELETE FROM SD_Inv_PackNoMaster WHERE CompanyID = 'Q1';
DELETE FROM SD_Inv_PackNoDetail WHERE CompanyID = 'Q1';
DELETE FROM Wms_OutBoxMaster WHERE CompanyID = 'Q1';
DELETE FROM SD_Bas_Account WHERE CompanyID = 'Q1';
DELETE FROM SD_Bas_MoveMode WHERE MoveModeID = 'QMM1';
DELETE FROM SD_Bas_Package WHERE CompanyID = 'Q1';
DELETE FROM Bas_CheckoutCounter WHERE CompanyID = 'Q1';
DELETE FROM SD_Pos_OnDuty WHERE CompanyID = 'Q1';
DELETE FROM Bas_ReceiptType WHERE ReceiptTypeID = 'QRT1';
DELETE FROM EM_Bas_SportCity WHERE SportCityID = 'QSC1';
DELETE FROM Wms_Bas_Storer WHERE CompanyID = 'Q1';
DELETE FROM Wms_Inv_MaterialStorer WHERE CompanyID = 'Q1';
GO
INSERT INTO Sys_ParameterDetail (CompanyID, SysParaCode, SysParaValue) VALUES
    ('Q1', 'HA078', '1'), ('Q2', 'H0001', '1'), ('Q2', 'H0002', '1'), ('Q2', 'H0031', '0');
INSERT INTO Bas_Stock (StockID, Lan, CompanyID, StockCode, StockName) VALUES
    ('QST3', 0, 'Q1', 'ST3', N'三号店仓'), ('QST4', 0, 'Q1', 'ST4', N'四号店仓'), ('QST5', 0, 'Q1', 'ST5', N'五号店仓'),
    ('QST6', 0, 'Q1', 'ST6', N'发货仓'), ('QST7', 0, 'Q1', 'ST7', N'七号店仓'), ('QST8', 0, 'Q1', 'ST8', N'八号店仓'),
    ('Q2ST', 0, 'Q2', 'ST1', N'二店仓');
INSERT INTO SD_Mat_Material (MaterialID, MaterialCode, MaterialShortName, CardID, ColorID, ProRetailPrice, ModifyDTM) VALUES
    ('QM3', 'QB300', N'外套', 'QCD1', 'QC1', 399, '2024-05-10 08:00:00');
INSERT INTO SD_Mat_MaterialSize (MaterialID, SizeID, BarCode) VALUES ('QM3', 'QS1', 'Q690004'), ('QM3', 'QS2', 'Q690005');
INSERT INTO SD_Mat_Card (CardID, CardCode, CardName) VALUES ('QCD1', 'QCD1', N'青禾');
INSERT INTO SD_Mat_MaterialParam (CompanyID, MaterialID, RetailPrice, AllowUsed) VALUES ('Q1', 'QM3', 399, 1);
INSERT INTO SD_Inv_MaterialDetailSize (CompanyID, StockID, MaterialID, SizeID, ActualQty) VALUES
    ('Q1', 'QST9', 'QM3', 'QS1', 10), ('Q1', 'QST9', 'QM3', 'QS2', 5), ('Q1', 'QST3', 'QM3', 'QS1', 2),
    ('Q1', 'QST6', 'QM3', 'QS2', 3), ('Q1', 'QST1', 'QM3', 'QS1', 5), ('Q2', 'Q2ST', 'QM3', 'QS1', 1),
    ('HK', 'HKST', 'QM3', 'QS1', 5);

-- 调出单：QMO5 签收箱，QMO6 已出库待入库，QMO7、QMO8 待审核（QMO8 来自申请单 QMR2）
INSERT INTO SD_Inv_MoveMaster (CompanyID, BillNo, BillTypeID, OutDate, OutStockID, InStockID, OutBillStatus, InBillStatus, OutQty, SourceBillNo, BusinessStatus, MoveModeID) VALUES
    ('Q1', 'QMO5', 'Inv_MovOut', '2024-04-10 10:00:00', 'QST9', 'QST1', '4', '0', 2, NULL, '0', NULL),
    ('Q1', 'QMO6', 'Inv_MovOut', '2024-04-11 10:00:00', 'QST9', 'QST5', '4', '0', 3, NULL, '0', NULL),
    ('Q1', 'QMO7', 'Inv_MovOut', '2024-04-12 10:00:00', 'QST9', 'QST4', '0', '0', 1, NULL, '0', 'QMM1'),
    ('Q1', 'QMO8', 'Inv_MovOut', '2024-04-12 11:00:00', 'QST9', 'QST4', '0', '0', 1, 'QMR2', '0', NULL);
INSERT INTO SD_Bas_MoveMode (MoveModeID, MoveModeName) VALUES ('QMM1', N'配送');
-- 出库箱 QBOX1 装着调出单 QMO7
INSERT INTO Wms_OutBoxMaster (CompanyID, BoxCode, OutBillNo, OutBillType, ModifyDTM) VALUES ('Q1', 'QBOX1', 'QMO7', 'Inv_MovOut', '2024-04-12 10:00:00');
INSERT INTO SD_Inv_MoveDetail (CompanyID, BillNo, Sequence, MaterialID, MaterialCode, MaterialShortName, OutQty) VALUES
    ('Q1', 'QMO6', 1, 'QM3', 'QB300', N'外套', 3), ('Q1', 'QMO7', 1, 'QM3', 'QB300', N'外套', 1), ('Q1', 'QMO8', 1, 'QM3', 'QB300', N'外套', 1);
INSERT INTO SD_Inv_MoveSize (CompanyID, BillNo, Sequence, MaterialID, SizeID, OutQty) VALUES
    ('Q1', 'QMO6', 1, 'QM3', 'QS1', 3), ('Q1', 'QMO7', 1, 'QM3', 'QS2', 1), ('Q1', 'QMO8', 1, 'QM3', 'QS1', 1);

-- 采购入库单 QPR2 已生效待入库，供应商 QV2，收到二号仓；采购退货单 QRJ1 已生效待出库
INSERT INTO SD_Pur_ReceiptMaster (CompanyID, BillNo, BillTypeID, StockID, BillStatus, VendCustID, BillDate, BusinessStatus) VALUES
    ('Q1', 'QPR2', 'Pur_Receipt', 'QST2', 4, 'QV2', '2024-05-08', '0');
INSERT INTO SD_Pur_RejectMaster (CompanyID, BillNo, BillTypeID, StockID, VendCustID, BillDate, BillStatus, BusinessStatus, Qty) VALUES
    ('Q1', 'QRJ1', 'Pur_Reject', 'QST9', 'QV2', '2024-05-09', '4', '0', 1);
INSERT INTO SD_Pur_RejectDetail (CompanyID, BillNo, Sequence, MaterialID, MaterialCode, MaterialShortName, Qty) VALUES
    ('Q1', 'QRJ1', 1, 'QM3', 'QB300', N'外套', 1);
INSERT INTO SD_Pur_RejectSize (CompanyID, BillNo, Sequence, MaterialID, SizeID, Qty) VALUES ('Q1', 'QRJ1', 1, 'QM3', 'QS2', 1);

-- 调拨申请单（已生效）：QMR1 总仓到八号店，QMR2 已有调出单 QMO8，Q2 的 QMR9
INSERT INTO SD_Inv_MoveReqMaster (CompanyID, BillNo, BillTypeID, BillDate, OutStockID, InStockID, BillStatus, Qty, BusinessStatus, MoveModeID) VALUES
    ('Q1', 'QMR1', 'Inv_MovReq', '2024-05-06', 'QST9', 'QST8', '4', 5, '0', 'QMM1'),
    ('Q1', 'QMR2', 'Inv_MovReq', '2024-05-06', 'QST9', 'QST4', '4', 1, '0', NULL),
    ('Q2', 'QMR9', 'Inv_MovReq', '2024-05-06', 'Q2ST', 'QST1', '4', 5, '0', NULL);
INSERT INTO SD_Inv_MoveReqDetail (CompanyID, BillNo, Sequence, MaterialID, MaterialCode, MaterialShortName, Qty) VALUES
    ('Q1', 'QMR1', 1, 'QM3', 'QB300', N'外套', 5);
INSERT INTO SD_Inv_MoveReqSize (CompanyID, BillNo, Sequence, MaterialID, SizeID, Qty) VALUES
    ('Q1', 'QMR1', 1, 'QM3', 'QS1', 4), ('Q1', 'QMR1', 1, 'QM3', 'QS2', 1);

-- 发货单：QSS1 已生效（发货仓），QSS2 未生效、表头数量未算
INSERT INTO SD_Sal_ShipMaster (CompanyID, BillNo, BillTypeID, StockID, VendCustID, BillDate, BillStatus, Qty, BusinessStatus) VALUES
    ('Q1', 'QSS1', 'Sal_Ship', 'QST6', 'QV1', '2024-05-20', '4', 3, '0'),
    ('Q1', 'QSS2', 'Sal_Ship', 'QST6', 'QV1', '2024-05-21', '0', 0, '0');
INSERT INTO SD_Sal_ShipDetail (CompanyID, BillNo, Sequence, MaterialID, MaterialCode, MaterialShortName, Qty, AccountID) VALUES
    ('Q1', 'QSS2', 1, 'QM3', 'QB300', N'外套', 4, 'QAC1');
INSERT INTO SD_Sal_ShipSize (CompanyID, BillNo, Sequence, MaterialID, SizeID, Qty) VALUES ('Q1', 'QSS2', 1, 'QM3', 'QS1', 4);
INSERT INTO SD_Bas_Account (AccountID, CompanyID, AccountName, IsCredit) VALUES ('QAC1', 'Q1', N'现金账户', 0);
-- 往来单位：客户 QV1，供应商 QV2，快递公司 QV4
INSERT INTO Bas_InterCompany (VendCustID, Lan, CompanyID, VendCustCode, VendCustName, ShortName, IsVendor, IsCustomer, VendProperty, CustProperty) VALUES
    ('QV1', 0, 'Q1', 'V1', N'青禾批发', N'批发', 0, 1, NULL, '1'),
    ('QV2', 0, 'Q1', 'V2', N'青禾制衣厂', N'制衣厂', 1, 0, '1', NULL),
    ('QV4', 0, 'Q1', 'V4', N'青禾快递', N'快递', 1, 0, '4', NULL);

-- 出库拣货单 QPU1（装箱）、QPU2（已有箱 P0）
INSERT INTO SD_Inv_PickUpMaster (CompanyID, BillNo, BillDate, StockID, BillStatus, Qty, ScanQty) VALUES
    ('Q1', 'QPU1', '2024-05-07', 'QST9', '0', 3, 0), ('Q1', 'QPU2', '2024-05-07', 'QST9', '0', 2, 1);
INSERT INTO SD_Inv_PickUpDetail (CompanyID, BillNo, Sequence, MaterialID, MaterialCode, MaterialShortName, Qty, ScanQty, RetailPrice) VALUES
    ('Q1', 'QPU1', 1, 'QM3', 'QB300', N'外套', 3, 0, 399), ('Q1', 'QPU2', 1, 'QM3', 'QB300', N'外套', 2, 1, 399);
INSERT INTO SD_Inv_PickUpSize (CompanyID, BillNo, Sequence, MaterialID, SizeID, Qty, ScanQty) VALUES
    ('Q1', 'QPU1', 1, 'QM3', 'QS1', 2, 0), ('Q1', 'QPU1', 1, 'QM3', 'QS2', 1, 0), ('Q1', 'QPU2', 1, 'QM3', 'QS1', 2, 1);
INSERT INTO SD_Inv_PickUpBoxUp (CompanyID, BillNo, PackageNo, PackageID, UserID, IsBoxing, PickUserID) VALUES ('Q1', 'QPU2', 'P0', 'QPG1', 'QU1', 0, 'QP1');
INSERT INTO SD_Bas_Package (PackageID, CompanyID, PackageCode, PackageName) VALUES ('QPG1', 'Q1', 'PK1', N'纸箱');
INSERT INTO SD_Inv_PickUpBoxUpSub (CompanyID, BillNo, PackageNo, Sequence, MaterialID, MaterialCode, SizeID, Qty) VALUES
    ('Q1', 'QPU2', 'P0', 0, 'QM3', 'QB300', 'QS1', 1);

-- 收银：一号店的班次方案、会员卡
INSERT INTO MP_POS_ShopParam (CompanyID, ShopID, ClassProjectID) VALUES ('Q1', 'QSH1', 'CP1');
INSERT INTO Bas_Class (CompanyID, ClassProjectID, ClassID, ClassName) VALUES ('Q1', 'CP1', 'C1', N'早班');
INSERT INTO CRM_VipCard (CompanyID, CardCode, CustomerName, Tel, ShopID, Points) VALUES ('Q1', 'VIP001', N'张三', '13800000001', 'QSH1', 100);
-- 一号店的收银台 QCC1（王店长当前收银，早班）、收银员 QU1 早班的当班号 D1、各公司通用的卡券收款方式
INSERT INTO EM_Bas_SportCity (SportCityID, SportCityCode, SportCityName) VALUES ('QSC1', 'SC1', N'青禾广场');
INSERT INTO Bas_CheckoutCounter (CompanyID, CheckCounterID, CheckCounterCode, CheckCounterName, ShopID, SportCityID, CurCasherID, CurClassID) VALUES
    ('Q1', 'QCC1', 'CC1', N'一号收银台', 'QSH1', 'QSC1', 'QP1', 'C1');
INSERT INTO SD_Pos_OnDuty (CompanyID, OnDutyNo, ShopID, ClassID, CashierID) VALUES ('Q1', 'D1', 'QSH1', 'C1', 'QU1');
INSERT INTO Bas_ReceiptType (ReceiptTypeID, CompanyID, ReceiptTypeCode, ReceiptTypeName, SystemDefID) VALUES ('QRT1', '00000000', 'RT1', N'购物券', '2');

-- 网销订单（公司 HK）：HKO1 已审核待发货，HKO2 未审核
INSERT INTO BC_Sal_OrderMaster (CompanyID, BillNo, BillTypeID, BillDate, CheckDate, VendCustID, BillStatus, OperStatus, SaleType, IsHide, Qty) VALUES
    ('HK', 'HKO1', 'BC_NetSalOrder', '2024-05-10 09:00:00', '2024-05-11 09:00:00', 'QV1', '4', '3', '0', 0, 1),
    ('HK', 'HKO2', 'BC_NetSalOrder', '2024-05-12 09:00:00', NULL, 'QV1', '0', '0', '0', 0, 1);
INSERT INTO BC_Sal_OrderDetail (CompanyID, BillNo, Sequence, MaterialID, MaterialCode, MaterialShortName, ColorID, Qty) VALUES
    ('HK', 'HKO1', 1, 'QM3', 'QB300', N'外套', 'QC1', 1), ('HK', 'HKO2', 1, 'QM3', 'QB300', N'外套', 'QC1', 9);
INSERT INTO BC_Sal_OrderSize (CompanyID, BillNo, MaterialID, SizeID, Qty) VALUES
    ('HK', 'HKO1', 'QM3', 'QS1', 1), ('HK', 'HKO2', 'QM3', 'QS1', 9);

-- 储位：总仓 A-01 (S1) 与 A-02 (S2)
INSERT INTO Wms_Bas_Storer (CompanyID, StorerID, StockID, StorerCode) VALUES ('Q1', 'S1', 'QST9', 'A-01'), ('Q1', 'S2', 'QST9', 'A-02');
INSERT INTO Wms_Inv_MaterialStorer (CompanyID, StockID, StorerID, MaterialID, SizeID, StorerQty) VALUES
    ('Q1', 'QST9', 'S1', 'QM3', 'QS1', 5), ('Q1', 'QST9', 'S1', 'QM3', 'QS2', 2);

-- 装箱单 QPK1（总仓）：箱 PB1 装 QB300 的 M 两件（一号店）、L 一件（三号店），箱 PB2 装 M 一件
INSERT INTO SD_Inv_PackNoMaster (CompanyID, BillNo, BillTypeID, BillDate, StockID, BillStatus) VALUES ('Q1', 'QPK1', 'Inv_PackNo', '2024-05-12', 'QST9', '0');
INSERT INTO SD_Inv_PackNoDetail (CompanyID, BillNo, Sequence, PackBoxNo, PackBoxNoCode, MaterialID, MaterialCode, SizeID, ObjectID, ObjectCode, ObjectName, Qty, CargoQty, ReqQty) VALUES
    ('Q1', 'QPK1', 1, 'PB1', 'PBC1', 'QM3', 'QB300', 'QS1', 'O1', 'SH1', N'一号店', 2, 2, 2),
    ('Q1', 'QPK1', 2, 'PB1', 'PBC1', 'QM3', 'QB300', 'QS2', 'O2', 'SH3', N'三号店', 1, 1, 1),
    ('Q1', 'QPK1', 3, 'PB2', 'PBC2', 'QM3', 'QB300', 'QS1', 'O1', 'SH1', N'一号店', 1, 1, 1);
