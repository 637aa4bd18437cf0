-- Ordering-meeting (trade fair) tables read and written by the plain SQL of 009 ZalbeRen (api/OMS):
-- meetings and their notices, the styles on show with the attributes the filters list, order bills
-- and favourites. Batches of a meeting: SD_Web_OrderingMeetingDetail (11_login.sql).

-- Ordering meetings; IsCurrent 1 marks the ones open now
CREATE TABLE SD_Web_OrderingMeeting (
    CompanyID nvarchar(50) NOT NULL,
    ExhibitionID nvarchar(50) NOT NULL,
    ExhibitionCode nvarchar(50) NOT NULL,
    ExhibitionName nvarchar(200) NULL,
    IsCurrent bit NOT NULL DEFAULT 0,
    PRIMARY KEY (CompanyID, ExhibitionID)
);

-- Notices of a meeting, for one batch or (empty BatchID) every batch; IsAllReceiver 1: to everyone,
-- else to the receivers listed in SD_Web_OrderingMeeting_NotifyReceiver
CREATE TABLE SD_Web_OrderingMeeting_Notify (
    NotifyID int NOT NULL PRIMARY KEY,
    CompanyID nvarchar(50) NOT NULL,
    ExhibitionID nvarchar(50) NOT NULL,
    BatchID nvarchar(50) NULL,
    Title nvarchar(200) NULL,
    Content nvarchar(2000) NULL,
    IsAllReceiver bit NULL,
    AllowUsed bit NOT NULL DEFAULT 1,
    ModifyDTM datetime NULL
);

CREATE TABLE SD_Web_OrderingMeeting_NotifyReceiver (
    NotifyID int NOT NULL,
    ReceiverType nvarchar(20) NOT NULL,
    ReceiverID nvarchar(50) NOT NULL,
    AllowUsed bit NOT NULL DEFAULT 1,
    PRIMARY KEY (NotifyID, ReceiverType, ReceiverID)
);

-- Style attributes the filters of the meeting list (value, code, name)
CREATE TABLE SD_Mat_Card (
    CardID nvarchar(50) NOT NULL PRIMARY KEY,
    CardCode nvarchar(50) NOT NULL,
    CardName nvarchar(100) NULL,
    AllowUsed bit NOT NULL DEFAULT 1
);

CREATE TABLE SD_Mat_ClothesVersion (
    ClothesVersionID nvarchar(50) NOT NULL PRIMARY KEY,
    ClothesVersionCode nvarchar(50) NOT NULL,
    ClothesVersionName nvarchar(100) NULL
);

CREATE TABLE SD_Mat_Sex (
    SexID nvarchar(50) NOT NULL PRIMARY KEY,
    SexCode nvarchar(50) NOT NULL,
    SexName nvarchar(100) NULL
);

CREATE TABLE SD_Mat_Kind (
    KindID nvarchar(50) NOT NULL PRIMARY KEY,
    KindCode nvarchar(50) NOT NULL,
    KindName nvarchar(100) NULL
);

CREATE TABLE SD_Mat_Series (
    SeriesID nvarchar(50) NOT NULL PRIMARY KEY,
    SeriesCode nvarchar(50) NOT NULL,
    SeriesName nvarchar(100) NULL
);

CREATE TABLE SD_Mat_Model (
    ModelID nvarchar(50) NOT NULL PRIMARY KEY,
    ModelCode nvarchar(50) NOT NULL,
    ModelName nvarchar(100) NULL
);

CREATE TABLE SD_Mat_Season (
    SeasonID nvarchar(50) NOT NULL PRIMARY KEY,
    SeasonCode nvarchar(50) NOT NULL,
    SeasonName nvarchar(100) NULL
);

CREATE TABLE SD_Mat_Item (
    ItemID nvarchar(50) NOT NULL PRIMARY KEY,
    ItemCode nvarchar(50) NOT NULL,
    ItemName nvarchar(100) NULL
);

-- Styles on show at a meeting: a style (IsStyle 1) or a single material (IsStyle 0, StyleID holds
-- the MaterialID), with its attributes
CREATE TABLE SD_Web_OrderingMeetingStyle (
    CompanyID nvarchar(50) NOT NULL,
    ExhibitionID nvarchar(50) NOT NULL,
    StyleID nvarchar(50) NOT NULL,
    IsStyle bit NOT NULL DEFAULT 1,
    StyleCode nvarchar(50) NOT NULL,
    ShortCode nvarchar(50) NULL,
    CardID nvarchar(50) NULL,
    ClothesVersionID nvarchar(50) NULL,
    SexID nvarchar(50) NULL,
    KindID nvarchar(50) NULL,
    SeriesID nvarchar(50) NULL,
    ModelID nvarchar(50) NULL,
    SeasonID nvarchar(50) NULL,
    ItemID nvarchar(50) NULL,
    SizeTypeID nvarchar(50) NULL,
    ProSaleDate datetime NULL,
    PRIMARY KEY (CompanyID, ExhibitionID, StyleID, IsStyle)
);
GO
CREATE VIEW vwOMS_Bas_Style AS
SELECT CompanyID, ExhibitionID, StyleID, IsStyle, StyleCode, ShortCode, CardID, ClothesVersionID, SexID,
       KindID, SeriesID, ModelID, SeasonID, ItemID, SizeTypeID, ProSaleDate
FROM   SD_Web_OrderingMeetingStyle;
GO

-- Order bills of a meeting: one per operator (customer or staff, SourceType), lines per style or
-- material and colour, quantities per size
CREATE TABLE SD_Web_OrderMaster (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    ExhibitionID nvarchar(50) NOT NULL,
    BatchID nvarchar(50) NULL,
    Operator nvarchar(50) NOT NULL,
    SourceType nvarchar(10) NOT NULL,
    VendCustID nvarchar(50) NULL,
    ModifyDTM datetime NULL,
    PRIMARY KEY (CompanyID, BillNo)
);

CREATE TABLE SD_Web_OrderDetail (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    ExhibitionID nvarchar(50) NOT NULL,
    StyleID nvarchar(50) NULL,
    MaterialID nvarchar(50) NULL,
    ColorID nvarchar(50) NULL,
    Qty int NOT NULL DEFAULT 0,
    PRIMARY KEY (CompanyID, BillNo, Sequence)
);

CREATE TABLE SD_Web_OrderSize (
    CompanyID nvarchar(50) NOT NULL,
    BillNo nvarchar(50) NOT NULL,
    Sequence int NOT NULL,
    SizeID nvarchar(50) NOT NULL,
    Qty int NOT NULL DEFAULT 0,
    PRIMARY KEY (CompanyID, BillNo, Sequence, SizeID)
);

-- Favourites of a user at a meeting (a style, or a material with an empty StyleID)
CREATE TABLE SD_Web_MyCollection (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CompanyID nvarchar(50) NOT NULL,
    ExhibitionID nvarchar(50) NOT NULL,
    UserID nvarchar(50) NOT NULL,
    SourceType nvarchar(10) NOT NULL,
    StyleID nvarchar(50) NULL,
    MaterialID nvarchar(50) NULL,
    ModifyDTM datetime NULL
);
