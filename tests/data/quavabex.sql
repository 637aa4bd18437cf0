-- Made-up data of the QUAVABEX tests (tests/QuavabexTests.cs): companies Q1 and Q2, user qshop
-- (password q123) with a role in both but a user row in Q1 only; stock, sign-off, check and receiving bills.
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
GO
INSERT INTO Bas_Company (CompanyID, Lan, CompanyCode, CompanyName, AllowUsed) VALUES
    ('Q1', 0, 'Q1', N'青禾服饰', 1),
    ('Q2', 0, 'Q2', N'青禾二店', 1);
INSERT INTO Sys_User (UserID, CompanyID, UserCode, UserName, UserPassword, PersonnelID, AllowUsed) VALUES
    ('QU1', 'Q1', 'qshop', N'店长', 'q123', 'QP1', 1),
    ('QU2', 'Q1', 'qoff', N'离职', 'q123', NULL, 0);
INSERT INTO Sys_User_Role (CompanyID, UserID, RoleID) VALUES
    ('Q1', 'QU1', 'R1'), ('Q2', 'QU1', 'R1'), ('Q1', 'QU2', 'R1');
INSERT INTO Bas_Personnel (CompanyID, PersonnelID, PersonnelName, ShopID, StockID) VALUES
    ('Q1', 'QP1', N'王店长', 'QSH1', NULL);
INSERT INTO Bas_Shop (ShopID, CompanyID, ShopCode, ShopName, StockID) VALUES
    ('QSH1', 'Q1', 'SH1', N'一号店', 'QST1');
INSERT INTO Bas_Stock (StockID, Lan, CompanyID, StockCode, StockName) VALUES
    ('QST1', 0, 'Q1', 'ST1', N'一号店仓'),
    ('QST9', 0, 'Q1', 'ST9', N'总仓');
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
INSERT INTO SD_Inv_CheckMaster (CompanyID, BillNo, StockID, BillDate, BillStatus, FirstAuditBillStatus, CallbackAuditBillStatus) VALUES
    ('Q1', 'QCK1', 'QST1', '2024-05-01', '4', '0', '0'),
    ('Q1', 'QCK2', 'QST1', '2024-05-01', '0', '0', '0');
INSERT INTO SD_Inv_CheckDetail (CompanyID, BillNo, Sequence, MaterialID, MaterialCode, MaterialShortName, FirstQty, CurrentQty) VALUES
    ('Q1', 'QCK1', 1, 'QM1', 'QA100', N'衬衫', 0, 5);
INSERT INTO SD_Inv_CheckSize (CompanyID, BillNo, Sequence, MaterialID, SizeID, FirstQty, CurrentQty) VALUES
    ('Q1', 'QCK1', 1, 'QM1', 'QS1', 2, 3),
    ('Q1', 'QCK1', 1, 'QM1', 'QS2', 1, 2);
INSERT INTO SD_Inv_CheckFirstRegionSize (CompanyID, BillNo, RegionID, MaterialID, SizeID, BarCode, Qty, RecordStatus) VALUES
    ('Q1', 'QCK1', 'R1', 'QM1', 'QS1', 'Q690001', 2, 0),
    ('Q1', 'QCK1', 'R2', 'QM1', 'QS2', 'Q690002', 1, 1);

-- 货品：QM1 (QA100 衬衫, 两个尺码, 有库存)，QM2 (QA120 长裤, 停用价格)
INSERT INTO SD_Mat_Color (ColorID, ColorCode, ColorName) VALUES ('QC1', 'C1', N'白');
INSERT INTO SD_Mat_Material (MaterialID, MaterialCode, MaterialShortName, ColorID, ProRetailPrice) VALUES
    ('QM1', 'QA100', N'衬衫', 'QC1', 199),
    ('QM2', 'QA120', N'长裤', 'QC1', 299);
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
