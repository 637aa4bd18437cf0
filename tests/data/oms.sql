-- Made-up data of the api/OMS tests (company O1): a user with a session, two ordering meetings
-- (OE1 with a batch in progress, OE0 whose only batch has ended), styles on show, notices.
INSERT INTO Bas_Company (CompanyID, Lan, CompanyCode, CompanyName, AllowUsed, IsAccount) VALUES ('O1', 0, 'O1', N'订货会测试公司', 1, 1)
INSERT INTO Sys_User (UserID, CompanyID, UserCode, UserName, UserPassword) VALUES ('OU1', 'O1', 'ou1', N'订货员', 'pw')
INSERT INTO SDI_Session (SessionKey, CompanyID, UserID, APIKey, State, CreateDTM, ModifyDTM) VALUES ('O-SESSION-1', 'O1', 'OU1', 'O-APIKEY-1', 1, GETDATE(), GETDATE())

INSERT INTO SD_Web_OrderingMeeting (CompanyID, ExhibitionID, ExhibitionCode, ExhibitionName, IsCurrent) VALUES
    ('O1', 'OE1', 'OE1', N'2027春夏订货会', 1),
    ('O1', 'OE0', 'OE0', N'2000秋冬订货会', 0)
INSERT INTO SD_Web_OrderingMeetingDetail (CompanyID, ExhibitionID, Sequence, BatchNo, FirstStartTime, SecondEndTime) VALUES
    ('O1', 'OE1', 1, 'B1', '2026-01-01 00:00:00', '2099-12-31 23:59:59'),
    ('O1', 'OE0', 1, 'B0', '2000-01-01 00:00:00', '2000-01-31 23:59:59')

INSERT INTO SD_Mat_Card (CardID, CardCode, CardName) VALUES ('OC1', 'C1', N'主牌')
INSERT INTO SD_Mat_ClothesVersion (ClothesVersionID, ClothesVersionCode, ClothesVersionName) VALUES ('OV1', 'V1', N'修身')
INSERT INTO SD_Mat_Sex (SexID, SexCode, SexName) VALUES ('OX1', 'X1', N'女')
INSERT INTO SD_Mat_Kind (KindID, KindCode, KindName) VALUES ('OK1', 'K1', N'T恤'), ('OK2', 'K2', N'长裤'), ('OK9', 'K9', N'皮鞋')
INSERT INTO SD_Mat_Series (SeriesID, SeriesCode, SeriesName) VALUES ('OS1', 'S1', N'都市')
INSERT INTO SD_Mat_Model (ModelID, ModelCode, ModelName) VALUES ('OM1', 'M1', N'基础款')
INSERT INTO SD_Mat_Season (SeasonID, SeasonCode, SeasonName) VALUES ('OQ1', 'Q1', N'春')
INSERT INTO SD_Mat_Item (ItemID, ItemCode, ItemName) VALUES ('OI1', 'I1', N'上衣')
INSERT INTO SD_Web_OrderingMeetingStyle (CompanyID, ExhibitionID, StyleID, IsStyle, StyleCode, CardID, ClothesVersionID, SexID, KindID, SeriesID, ModelID, SeasonID, ItemID, ProSaleDate) VALUES
    ('O1', 'OE1', 'OST1', 1, 'ST1', 'OC1', 'OV1', 'OX1', 'OK1', 'OS1', 'OM1', 'OQ1', 'OI1', '2027-03-01 00:00:00'),
    ('O1', 'OE1', 'OST2', 1, 'ST2', 'OC1', 'OV1', 'OX1', 'OK2', 'OS1', 'OM1', 'OQ1', 'OI1', '2027-03-01 00:00:00'),
    ('O1', 'OE1', 'OMT1', 0, 'MT1', 'OC1', 'OV1', 'OX1', 'OK1', 'OS1', 'OM1', 'OQ1', 'OI1', '2027-03-01 00:00:00'),
    ('O1', 'OE0', 'OST9', 1, 'ST9', 'OC1', 'OV1', 'OX1', 'OK9', 'OS1', 'OM1', 'OQ1', 'OI1', '2000-09-01 00:00:00')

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
-- A second session of OU1, ended by the logout test
INSERT INTO SDI_Session (SessionKey, CompanyID, UserID, APIKey, State, CreateDTM, ModifyDTM) VALUES ('O-SESSION-2', 'O1', 'OU1', 'O-APIKEY-3', 1, GETDATE(), GETDATE())
