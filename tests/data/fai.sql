-- Made-up data of the FAI tests (tests/FaiTests.cs): company F1, user fcheck (password f123), the
-- base data of the card check in Chinese (Lan 0) and traditional Chinese (Lan 1), two check plans.
-- Loaded once per test class: it first removes what an earlier load left.
DELETE FROM Bas_Company WHERE CompanyID = 'F1';
DELETE FROM Sys_User WHERE UserID = 'FU1';
DELETE FROM Sys_User_Role WHERE UserID = 'FU1';
DELETE FROM Bas_Personnel WHERE CompanyID = 'F1';
DELETE FROM SDI_ClientVersion WHERE ClientType IN ('FAI', 'OMS') AND ClientVersion LIKE 'F%';
DELETE FROM FIFA_Bas_AssetState WHERE CompanyID = 'F1';
DELETE FROM FIFA_Bas_AssetType WHERE CompanyID = 'F1';
DELETE FROM FIFA_Bas_UseState WHERE CompanyID = 'F1';
DELETE FROM Bas_DepartMent WHERE CompanyID = 'F1';
DELETE FROM FAI_NewCard_H WHERE CompanyID = 'F1';
DELETE FROM FIFA_CHK_CardCheckScheme_M WHERE CompanyID = 'F1';
DELETE FROM FIFA_CHK_CardCheckScheme_D WHERE CompanyID = 'F1';
DELETE FROM Sys_Role_Right WHERE CompanyID = 'F1';
GO
INSERT INTO Bas_Company (CompanyID, Lan, CompanyCode, CompanyName, AllowUsed) VALUES ('F1', 0, 'F1', N'丰源资产', 1);
INSERT INTO Sys_User (UserID, CompanyID, UserCode, UserName, UserPassword, PersonnelID, AllowUsed) VALUES
    ('FU1', 'F1', 'fcheck', N'盘点员', 'f123', 'FP1', 1);
INSERT INTO Sys_User_Role (CompanyID, UserID, RoleID) VALUES ('F1', 'FU1', 'R1');
INSERT INTO Bas_Personnel (CompanyID, PersonnelID, Lan, PersonnelCode, PersonnelName, ModifyDTM) VALUES
    ('F1', 'FP1', 0, 'P01', N'赵盘点', '2024-01-10'),
    ('F1', 'FP2', 0, 'P02', N'钱保管', '2024-04-10');
INSERT INTO SDI_ClientVersion (ClientType, ClientVersion, DownloadUrl, UpdateInfo, ModifyDTM) VALUES
    ('FAI', 'F3.0', 'http://127.0.0.1/fai.apk', N'盘点', '2024-03-01'),
    ('OMS', 'F9.9', 'http://127.0.0.1/oms.apk', N'订货', '2024-03-02');

INSERT INTO FIFA_Bas_AssetState (AssetStateID, Lan, CompanyID, AssetStateCode, AssetStateName, ModifyDTM) VALUES
    ('FAS1', 0, 'F1', 'S1', N'在用', '2024-01-01'), ('FAS1', 1, 'F1', 'S1', N'在用', '2024-01-01');
INSERT INTO FIFA_Bas_AssetType (AssetTypeID, Lan, CompanyID, AssetTypeCode, AssetTypeName, ModifyDTM) VALUES
    ('FAT1', 0, 'F1', 'T1', N'电脑', '2024-01-01'), ('FAT2', 0, 'F1', 'T2', N'家具', '2024-04-01');
INSERT INTO FIFA_Bas_UseState (UseStateID, Lan, CompanyID, UseStateCode, UseStateName, ModifyDTM) VALUES
    ('FUS1', 0, 'F1', 'U1', N'正常', '2024-01-01');
INSERT INTO Bas_DepartMent (DepartMentID, Lan, CompanyID, DepartMentCode, DepartMentName, ModifyDTM) VALUES
    ('FD1', 0, 'F1', 'D1', N'财务部', '2024-01-01'), ('FD1', 1, 'F1', 'D1', N'財務部', '2024-01-01');
INSERT INTO FAI_NewCard_H (CardID, Lan, CompanyID, CardCode, CardName, AssetTypeID, AdscDpt, UseDept, Model, KeepUser, LocationName, ModifyDTM) VALUES
    ('FC1', 0, 'F1', 'A001', N'笔记本电脑', 'FAT1', 'FD1', 'FD1', 'X1', 'FP2', N'三楼', '2024-01-01'),
    ('FC2', 0, 'F1', 'A002', N'办公桌', 'FAT2', 'FD1', 'FD1', '', 'FP2', N'三楼', '2024-04-01'),
    ('FC1', 1, 'F1', 'A001', N'筆記本電腦', 'FAT1', 'FD1', 'FD1', 'X1', 'FP2', N'三樓', '2024-01-01');

-- 盘点方案：FCS1 已生效（卡片 FC1、FC2），FCS2 未生效
INSERT INTO FIFA_CHK_CardCheckScheme_M (CompanyID, BillNo, BillDate, ccsCode, ccsName, BillStatus, ModifyDTM) VALUES
    ('F1', 'FCS1', '2024-05-01', 'CS1', N'年中盘点', '4', '2024-05-01'),
    ('F1', 'FCS2', '2024-05-02', 'CS2', N'年末盘点', '0', '2024-05-02');
INSERT INTO FIFA_CHK_CardCheckScheme_D (CompanyID, BillNo, Sequence, AssetCardID) VALUES
    ('F1', 'FCS1', 1, 'FC1'), ('F1', 'FCS1', 2, 'FC2'), ('F1', 'FCS2', 1, 'FC1');

-- 角色 R1 的权限：盘点可浏览、新增，盘点方案可浏览、删除
INSERT INTO Sys_Role_Right (CompanyID, RoleID, ModuleCode, FuncItemID) VALUES
    ('F1', 'R1', 'CardCheck', 'Browse'), ('F1', 'R1', 'CardCheck', 'Insert'),
    ('F1', 'R1', 'CardCheckScheme', 'Browse'), ('F1', 'R1', 'CardCheckScheme', 'Delete');
