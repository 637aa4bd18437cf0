-- Made-up data of the api/OMS tests (company O1): users of the meetings, three ordering meetings (OE1
-- and OE2 with a batch in progress, OE0 whose only batch has ended), styles on show, orders, favourites,
-- notices. The tests log in; no session row is made here.
INSERT INTO Bas_Company (CompanyID, Lan, CompanyCode, CompanyName, AllowUsed, IsAccount) VALUES ('O1', 0, 'O1', N'订货会测试公司', 1, 1)
INSERT INTO Sys_User (UserID, CompanyID, UserCode, UserName, UserPassword) VALUES ('OU1', 'O1', 'ou1', N'订货员', 'pw'),
    ('OU2', 'O1', 'ou2', N'第二批客户', 'pw2')

INSERT INTO SD_Web_OrderingMeeting (CompanyID, ExhibitionID, ExhibitionCode, ExhibitionName, IsCurrent) VALUES
    ('O1', 'OE1', 'OE1', N'2027春夏订货会', 1),
    ('O1', 'OE0', 'OE0', N'2000秋冬订货会', 0),
    ('O1', 'OE2', 'OE2', N'2027秋冬订货会', 1)
INSERT INTO SD_Web_OrderingMeetingDetail (CompanyID, ExhibitionID, Sequence, BatchNo, FirstStartTime, SecondEndTime) VALUES
    ('O1', 'OE1', 1, 'B1', '2026-01-01 00:00:00', '2099-12-31 23:59:59'),
    ('O1', 'OE1', 2, 'B2', '2026-01-01 00:00:00', '2099-12-31 23:59:59'),
    ('O1', 'OE2', 1, 'B1', '2026-01-01 00:00:00', '2099-12-31 23:59:59'),
    ('O1', 'OE0', 1, 'B0', '2000-01-01 00:00:00', '2000-01-31 23:59:59')

INSERT INTO SD_Mat_Card (CardID, CardCode, CardName) VALUES ('OC1', 'C1', N'主牌')
INSERT INTO SD_Mat_ClothesVersion (ClothesVersionID, ClothesVersionCode, ClothesVersionName) VALUES ('OV1', 'V1', N'修身')
INSERT INTO SD_Mat_Sex (SexID, SexCode, SexName) VALUES ('OX1', 'X1', N'女')
INSERT INTO SD_Mat_Kind (KindID, KindCode, KindName) VALUES ('OK1', 'K1', N'T恤'), ('OK2', 'K2', N'长裤'), ('OK9', 'K9', N'皮鞋')
INSERT INTO SD_Mat_Series (SeriesID, SeriesCode, SeriesName) VALUES ('OS1', 'S1', N'都市')
INSERT INTO SD_Mat_Model (ModelID, ModelCode, ModelName) VALUES ('OM1', 'M1', N'基础款')
INSERT INTO SD_Mat_Season (SeasonID, SeasonCode, SeasonName) VALUES ('OQ1', 'Q1', N'春')
INSERT INTO SD_Mat_Item (ItemID, ItemCode, ItemName) VALUES ('OI1', 'I1', N'上衣')
INSERT INTO SD_Web_OrderingMeetingStyle (CompanyID, ExhibitionID, StyleID, IsStyle, StyleCode, CardID, ClothesVersionID, SexID, KindID, SeriesID, ModelID, SeasonID, ItemID, SizeTypeID, Seq, VendCustID, RetailPrice, BalaPrice, ProSaleDate) VALUES
    ('O1', 'OE1', 'OST1', '1', 'ST1', 'OC1', 'OV1', 'OX1', 'OK1', 'OS1', 'OM1', 'OQ1', 'OI1', 'OTS1', 1, NULL, 99, 80, '2027-03-01 00:00:00'),
    ('O1', 'OE1', 'OST2', '1', 'ST2', 'OC1', 'OV1', 'OX1', 'OK2', 'OS1', 'OM1', 'OQ1', 'OI1', 'OTS1', 2, NULL, 199, 150, '2027-03-01 00:00:00'),
    ('O1', 'OE1', 'OMT1', '0', 'MT1', 'OC1', 'OV1', 'OX1', 'OK1', 'OS1', 'OM1', 'OQ1', 'OI1', NULL, 3, NULL, 59, 50, '2027-03-01 00:00:00'),
    ('O1', 'OE1', 'OST3', '1', 'ST3', 'OC1', 'OV1', 'OX1', 'OK1', 'OS1', 'OM1', 'OQ1', 'OI1', 'OTS1', 0, 'OCU2', 99, 80, '2027-03-01 00:00:00'),
    ('O1', 'OE0', 'OST9', '1', 'ST9', 'OC1', 'OV1', 'OX1', 'OK9', 'OS1', 'OM1', 'OQ1', 'OI1', 'OTS1', 1, NULL, 99, 80, '2000-09-01 00:00:00'),
    ('O1', 'OE2', 'OST1', '1', 'ST1', 'OC1', 'OV1', 'OX1', 'OK1', 'OS1', 'OM1', 'OQ1', 'OI1', 'OTS1', 1, NULL, 99, 80, '2027-09-01 00:00:00'),
    ('O1', 'OE2', 'OST2', '1', 'ST2', 'OC1', 'OV1', 'OX1', 'OK2', 'OS1', 'OM1', 'OQ2', 'OI1', 'OTS1', 2, NULL, 199, 150, '2027-09-01 00:00:00')
-- Colours on show in batch 1 (OST1's OCR3 taken off; OST3 is kept to customer OCU2), sizes
INSERT INTO SD_Mat_Color (ColorID, ColorCode, ColorName) VALUES ('OCR1', 'R1', N'黑'), ('OCR2', 'R2', N'白'), ('OCR3', 'R3', N'红')
INSERT INTO SD_Web_OrderingMeetingStyleColor (CompanyID, ExhibitionID, BatchID, StyleID, IsStyle, ColorID, IsCancel) VALUES
    ('O1', 'OE1', '1', 'OST1', '1', 'OCR1', 0), ('O1', 'OE1', '1', 'OST1', '1', 'OCR2', 0), ('O1', 'OE1', '1', 'OST1', '1', 'OCR3', 1),
    ('O1', 'OE1', '1', 'OST2', '1', 'OCR1', 0), ('O1', 'OE1', '1', 'OMT1', '0', 'OCR1', 0), ('O1', 'OE1', '1', 'OST3', '1', 'OCR1', 0),
    ('O1', 'OE2', '1', 'OST1', '1', 'OCR1', 0), ('O1', 'OE2', '1', 'OST1', '1', 'OCR2', 1), ('O1', 'OE2', '1', 'OST2', '1', 'OCR1', 0)
INSERT INTO SD_Mat_Size (SizeID, SizeCode, SizeName) VALUES ('OSZM', 'M', 'M'), ('OSZL', 'L', 'L')
INSERT INTO SD_Mat_SizeTypeDetail (SizeTypeID, SizeID, Sequence) VALUES ('OTS1', 'OSZM', 1), ('OTS1', 'OSZL', 2)
INSERT INTO SD_Mat_MaterialSize (MaterialID, SizeID, BarCode) VALUES ('OMT1', 'OSZL', 'O690001')
-- Size ratio M:L = 1:2 of customer OCU1 for the styles of size type OTS1
INSERT INTO PM_Bas_Styles (StyleID, StyleCode, SizeTypeID) VALUES ('OST1', 'ST1', 'OTS1')
INSERT INTO SD_Web_Ordering_MatchSize (CompanyID, MatchSizeID, AllowUsed) VALUES ('O1', 'OMS1', 1)
INSERT INTO SD_Web_Ordering_MatchSize_Customer (CompanyID, MatchSizeID, VendCustID) VALUES ('O1', 'OMS1', 'OCU1')
INSERT INTO SD_Web_Ordering_MatchSize_Ratio (CompanyID, MatchSizeID, Sequence, SizeTypeID, RatioType, StyleConEN, SizeID, Ratio) VALUES
    ('O1', 'OMS1', '1', 'OTS1', 0, ' AND StyleCode = ''ST1''', 'OSZM', 1), ('O1', 'OMS1', '1', 'OTS1', 0, ' AND StyleCode = ''ST1''', 'OSZL', 2)

-- Users of the meetings: OU1 customer OCU1 in every batch, OU2 only in batch 2
INSERT INTO SD_Web_OrderingMeetingUser (CompanyID, ExhibitionID, UserID, BatchID, SourceType, VendCustID, OperationAreaID) VALUES
    ('O1', 'OE1', 'OU1', '', '1', 'OCU1', ''), ('O1', 'OE1', 'OU2', '2', '1', 'OCU2', ''), ('O1', 'OE2', 'OU1', '', '1', 'OCU1', '')
-- Orders of OE1 that the labels read (OB11), take lines out of (OB12) and replace lines of (OB13)
INSERT INTO SD_Web_OrderMaster (CompanyID, BillNo, ExhibitionID, BatchID, Operator, SourceType, VendCustID, OperationAreaID) VALUES
    ('O1', 'OB11', 'OE1', '1', 'OU5', '1', 'OCU5', ''), ('O1', 'OB12', 'OE1', '1', 'OU6', '1', 'OCU6', ''),
    ('O1', 'OB13', 'OE1', '1', 'OU7', '1', 'OCU7', '')
INSERT INTO SD_Web_OrderDetail (CompanyID, BillNo, Sequence, ExhibitionID, StyleID, MaterialID, ColorID, Qty, BalaPrice, PayAmount) VALUES
    ('O1', 'OB11', 1, 'OE1', 'OST1', '', 'OCR1', 3, 80, 240), ('O1', 'OB11', 2, 'OE1', '', 'OMT1', 'OCR1', 2, 50, 100),
    ('O1', 'OB12', 1, 'OE1', 'OST2', '', 'OCR1', 1, 150, 150), ('O1', 'OB12', 2, 'OE1', '', 'OMT1', 'OCR1', 1, 50, 50),
    ('O1', 'OB13', 1, 'OE1', 'OST1', '', 'OCR1', 1, 80, 80), ('O1', 'OB13', 2, 'OE1', 'OST1', '', 'OCR2', 1, 80, 80),
    ('O1', 'OB13', 3, 'OE1', 'OST2', '', 'OCR1', 1, 150, 150)
INSERT INTO SD_Web_OrderSize (CompanyID, BillNo, Sequence, SizeID, Qty) VALUES
    ('O1', 'OB11', 1, 'OSZM', 1), ('O1', 'OB11', 1, 'OSZL', 2), ('O1', 'OB11', 2, 'OSZL', 2),
    ('O1', 'OB12', 1, 'OSZM', 1), ('O1', 'OB12', 2, 'OSZL', 1),
    ('O1', 'OB13', 1, 'OSZM', 1), ('O1', 'OB13', 2, 'OSZM', 1), ('O1', 'OB13', 3, 'OSZM', 1)
-- Orders of OE2 for the reports: staff OU3 of area OA1, and customer OCU2 (one line of a colour taken off)
INSERT INTO SD_Web_OrderMaster (CompanyID, BillNo, ExhibitionID, BatchID, Operator, SourceType, VendCustID, OperationAreaID) VALUES
    ('O1', 'OB21', 'OE2', '1', 'OU3', '4', '', 'OA1'), ('O1', 'OB22', 'OE2', '1', 'OU4', '1', 'OCU2', '')
INSERT INTO SD_Web_OrderDetail (CompanyID, BillNo, Sequence, ExhibitionID, StyleID, MaterialID, ColorID, Qty, BalaPrice, PayAmount) VALUES
    ('O1', 'OB21', 1, 'OE2', 'OST1', '', 'OCR1', 5, 80, 400),
    ('O1', 'OB22', 1, 'OE2', 'OST1', '', 'OCR1', 2, 80, 160), ('O1', 'OB22', 2, 'OE2', 'OST1', '', 'OCR2', 1, 80, 80),
    ('O1', 'OB22', 3, 'OE2', 'OST2', '', 'OCR1', 6, 150, 900)
INSERT INTO SD_Web_OrderSize (CompanyID, BillNo, Sequence, SizeID, Qty) VALUES
    ('O1', 'OB21', 1, 'OSZM', 2), ('O1', 'OB21', 1, 'OSZL', 3), ('O1', 'OB22', 1, 'OSZM', 2), ('O1', 'OB22', 2, 'OSZM', 1),
    ('O1', 'OB22', 3, 'OSZL', 6)
-- Favourites: OU5 (the operator of OB11) keeps OST1 and the material OMT1; OU1 keeps OMT1
INSERT INTO SD_Web_MyCollection (CompanyID, ExhibitionID, UserID, SourceType, StyleID, MaterialID) VALUES
    ('O1', 'OE1', 'OU5', '1', 'OST1', ''), ('O1', 'OE1', 'OU5', '1', '', 'OMT1'), ('O1', 'OE1', 'OU1', '1', '', 'OMT1')

-- Notices of OE1 batch 1 for user OU1 (receiver type 1): 901, 902 and 905 are his
INSERT INTO SD_Web_OrderingMeeting_Notify (NotifyID, CompanyID, ExhibitionID, BatchID, Title, IsAllReceiver, AllowUsed) VALUES
    (900, 'O1', 'OE1', '1', N'已读过', 1, 1),
    (901, 'O1', 'OE1', '1', N'本批次', 1, 1),
    (902, 'O1', 'OE1', '', N'所有批次', 1, 1),
    (903, 'O1', 'OE1', '2', N'其他批次', 1, 1),
    (904, 'O1', 'OE1', '1', N'已停用', 1, 0),
    (905, 'O1', 'OE1', '1', N'给OU1', 0, 1),
    (906, 'O1', 'OE1', '1', N'给别人', 0, 1)
INSERT INTO SD_Web_OrderingMeeting_NotifyReceiver (NotifyID, ReceiverType, ReceiverID) VALUES (905, '1', 'OU1'), (906, '1', 'OU2')
