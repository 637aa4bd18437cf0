-- Made-up data of tests/CommonProcTests.cs (the common procedures): rights of role R1 of company W1 (user
-- wuser of tests/data/wms.sql), a user CU1 of company CQ1 with role CR1, the parameter WM0002 (repeated
-- receiving) of companies CW2 and CW3, a transfer bill CMV-1 of W1 sent out (logistics bill CFL-1) and waiting to be
-- signed by warehouse WK2
INSERT INTO Sys_Role_Right (CompanyID, RoleID, ModuleCode, FuncItemID) VALUES
    ('W1', 'R1', 'Wms_Bas_Stock', 'Browse'), ('W1', 'R1', 'Wms_Bas_Stock', 'Edit'), ('W1', 'R1', 'WMS_StorerUp', 'Browse'),
    ('W1', 'R1', 'WMS_NotOnTheHandheld', 'Browse'),
    ('CQ1', 'CR1', 'SD_INV_SalOut', 'Browse'), ('CQ1', 'CR1', 'SD_INV_SalOut', 'Insert'), ('CQ1', 'CR1', 'SD_INV_SalOutX', 'Insert')
INSERT INTO Sys_User_Role (CompanyID, UserID, RoleID) VALUES ('CQ1', 'CU1', 'CR1')
INSERT INTO Sys_ParameterDetail (CompanyID, SysParaCode, SysParaValue, SysParaName) VALUES
    ('CW2', 'WM0002', '1', N'允许多次收货'), ('CW3', 'WM0002', '0', N'允许多次收货')
INSERT INTO SD_Inv_MoveMaster (CompanyID, BillNo, BillTypeID, OutStockID, InStockID, OutBillStatus, LogisticsCompany, OutChecker, OutRemark) VALUES
    ('W1', 'CMV-1', 'Inv_MovOut', 'WK1', 'WK2', '4', N'顺丰', 'WP1', N'易碎')
INSERT INTO SD_Inv_MoveSize (CompanyID, BillNo, Sequence, MaterialID, SizeID, OutQty) VALUES ('W1', 'CMV-1', 1, 'WM1', 'WZ1', 3)
INSERT INTO SD_Inv_FollowMoveReqMaster (CompanyID, BillNo, ReqBillNo, BoxNum, FollowState, FollowBillNo) VALUES ('W1', 'CFL-0', 'CMV-1', 3, 1, 'CFL-1')
INSERT INTO Wms_Bas_StockDetail (CompanyID, StockID, SDStockID) VALUES ('W1', 'WK2', 'WK2')
