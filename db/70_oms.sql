-- Ordering-meeting (trade fair) tables read and written by the SQL of 009 ZalbeRen (api/OMS) and by
-- its procedures (71_oms_procs.sql): meetings, their users and notices, the styles on show with their
-- colours, sizes, size ratios and the attributes the filters list, order bills and favourites. Batches
-- of a meeting: SD_Web_OrderingMeetingDetail (11_login.sql).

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

-- Styles on show at a meeting: a style (IsStyle '1') or a single material (IsStyle '0', StyleID holds
-- the MaterialID), with its attributes; Seq orders the lists, a VendCustID keeps the style to that
-- customer, prices are the ones the order lines take
CREATE TABLE SD_Web_OrderingMeetingStyle (
    CompanyID nvarchar(50) NOT NULL,
    ExhibitionID nvarchar(50) NOT NULL,
    StyleID nvarchar(50) NOT NULL,
    IsStyle char(1) NOT NULL DEFAULT '1',
    StyleCode nvarchar(50) NOT NULL,
    ShortCode nvarchar(50) NULL,
    Seq int NOT NULL DEFAULT 0,
    VendCustID nvarchar(50) NULL,
    RetailPrice decimal(18,2) NULL,
    BalaPrice decimal(18,2) NULL,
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
       KindID, SeriesID, ModelID, SeasonID, ItemID, SizeTypeID, ProSaleDate, Seq, VendCustID, RetailPrice, BalaPrice
FROM   SD_Web_OrderingMeetingStyle;
GO
-- Styles open to every customer, and those kept to one customer
CREATE VIEW vwOMS_Bas_StyleNoLimit AS
SELECT * FROM vwOMS_Bas_Style WHERE ISNULL(VendCustID, '') = '';
GO
CREATE VIEW vwOMS_Bas_StyleLimit AS
SELECT * FROM vwOMS_Bas_Style WHERE ISNULL(VendCustID, '') <> '';
GO

-- Colours of a style on show in a batch (BatchID = SD_Web_OrderingMeetingDetail.Sequence); IsCancel 1:
-- taken off the meeting
CREATE TABLE SD_Web_OrderingMeetingStyleColor (
    CompanyID nvarchar(50) NOT NULL,
    ExhibitionID nvarchar(50) NOT NULL,
    BatchID nvarchar(50) NOT NULL,
    StyleID nvarchar(50) NOT NULL,
    IsStyle char(1) NOT NULL DEFAULT '1',
    ColorID nvarchar(50) NOT NULL,
    IsCancel bit NOT NULL DEFAULT 0,
    PRIMARY KEY (CompanyID, ExhibitionID, BatchID, StyleID, IsStyle, ColorID)
);
GO
CREATE VIEW vwOMS_Bas_BatchStyleColor AS
SELECT CompanyID, ExhibitionID, BatchID, StyleID, IsStyle, ColorID, IsCancel
FROM   SD_Web_OrderingMeetingStyleColor;
GO
-- Sizes of a size type, in order
CREATE TABLE SD_Mat_SizeTypeDetail (
    SizeTypeID nvarchar(50) NOT NULL,
    SizeID nvarchar(50) NOT NULL,
    Sequence int NOT NULL DEFAULT 0,
    PRIMARY KEY (SizeTypeID, SizeID)
);

-- Users who may order at a meeting, in one batch (BatchID) or in every batch (empty BatchID); SourceType
-- 1 customer (VendCustID), 3 operation area, 4 staff (OperationAreaID)
CREATE TABLE SD_Web_OrderingMeetingUser (
    CompanyID nvarchar(50) NOT NULL,
    ExhibitionID nvarchar(50) NOT NULL,
    UserID nvarchar(50) NOT NULL,
    BatchID nvarchar(50) NOT NULL DEFAULT '',
    SourceType nvarchar(10) NOT NULL,
    VendCustID nvarchar(50) NULL,
    OperationAreaID nvarchar(50) NULL,
    PRIMARY KEY (CompanyID, ExhibitionID, UserID, BatchID)
);

-- Operation areas in three levels (ParentID: the level above)
CREATE TABLE Bas_OperationArea (
    CompanyID nvarchar(50) NOT NULL,
    OperationAreaID nvarchar(50) NOT NULL,
    [Level] int NOT NULL,
    ParentID nvarchar(50) NULL,
    PRIMARY KEY (CompanyID, OperationAreaID)
);

-- Size ratios (配比) of customers and areas: per size type, a Sequence whose rows hold each size's
-- ratio; StyleConEN / MaterialConEN: condition (SQL text) on the style or material that picks it
CREATE TABLE SD_Web_Ordering_MatchSize (
    CompanyID nvarchar(50) NOT NULL,
    MatchSizeID nvarchar(50) NOT NULL,
    AllowUsed bit NOT NULL DEFAULT 1,
    PRIMARY KEY (CompanyID, MatchSizeID)
);

CREATE TABLE SD_Web_Ordering_MatchSize_Customer (
    CompanyID nvarchar(50) NOT NULL,
    MatchSizeID nvarchar(50) NOT NULL,
    VendCustID nvarchar(50) NOT NULL,
    PRIMARY KEY (CompanyID, MatchSizeID, VendCustID)
);

CREATE TABLE SD_Web_Ordering_MatchSize_Area (
    CompanyID nvarchar(50) NOT NULL,
    MatchSizeID nvarchar(50) NOT NULL,
    AreaID nvarchar(50) NOT NULL,
    PRIMARY KEY (CompanyID, MatchSizeID, AreaID)
);

CREATE TABLE SD_Web_Ordering_MatchSize_Ratio (
    CompanyID nvarchar(50) NOT NULL,
    MatchSizeID nvarchar(50) NOT NULL,
    Sequence nvarchar(50) NOT NULL,
    SizeTypeID nvarchar(50) NOT NULL,
    RatioType int NOT NULL DEFAULT 0,
    StyleConEN nvarchar(500) NULL,
    MaterialConEN nvarchar(500) NULL,
    SizeID nvarchar(50) NOT NULL,
    Ratio int NOT NULL DEFAULT 0,
    PRIMARY KEY (CompanyID, MatchSizeID, Sequence, SizeID)
);

-- Styles of the product plan, with their size type
CREATE TABLE PM_Bas_Styles (
    StyleID nvarchar(50) NOT NULL PRIMARY KEY,
    StyleCode nvarchar(50) NOT NULL,
    SizeTypeID nvarchar(50) NULL
);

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
    OperationAreaID nvarchar(50) NULL,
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
    Price decimal(18,2) NULL,
    RetailPrice decimal(18,2) NULL,
    BalaPrice decimal(18,2) NULL,
    Discount decimal(18,4) NULL,
    PayAmount decimal(18,2) NOT NULL DEFAULT 0,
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

GO
-- The meeting's styles with the quantity ordered so far, numbered for paging (spPub_Pagination):
-- by Seq, and by the ordered quantity
CREATE VIEW vwOMS_Bas_Style2 AS
SELECT a.*, ISNULL((SELECT SUM(d.Qty) FROM SD_Web_OrderDetail d
                    WHERE d.CompanyID = a.CompanyID AND d.ExhibitionID = a.ExhibitionID
                    AND ((a.IsStyle = '1' AND d.StyleID = a.StyleID) OR (a.IsStyle = '0' AND d.MaterialID = a.StyleID))), 0) AS TotalOrderQty
FROM   vwOMS_Bas_Style a;
GO
CREATE VIEW vwOMS_Bas_Style2OrderSeq AS
SELECT ROW_NUMBER() OVER (PARTITION BY CompanyID, ExhibitionID ORDER BY Seq, StyleCode) AS rowNum, *
FROM   vwOMS_Bas_Style2;
GO
CREATE VIEW vwOMS_Bas_Style2OrderBillQty AS
SELECT ROW_NUMBER() OVER (PARTITION BY CompanyID, ExhibitionID ORDER BY TotalOrderQty DESC, Seq, StyleCode) AS rowNum, *
FROM   vwOMS_Bas_Style2;
GO
-- Order lines with their bill and style or material (reports); IsCancel 1: the colour was taken off the
-- meeting
CREATE VIEW vwOMS_Bill_OrderLine AS
SELECT m.CompanyID, m.ExhibitionID, m.BatchID, m.BillNo, m.Operator, m.SourceType, m.VendCustID, m.OperationAreaID,
       d.Sequence, s.StyleID, s.IsStyle, s.StyleCode, s.CardID, s.KindID, s.SeriesID, s.SeasonID, s.ItemID,
       d.ColorID, d.Qty, d.Price, d.BalaPrice, d.PayAmount,
       ISNULL((SELECT MAX(CAST(c.IsCancel AS int)) FROM SD_Web_OrderingMeetingStyleColor c
               WHERE c.CompanyID = d.CompanyID AND c.ExhibitionID = d.ExhibitionID AND c.StyleID = s.StyleID
               AND c.IsStyle = s.IsStyle AND c.ColorID = d.ColorID), 0) AS IsCancel
FROM   SD_Web_OrderMaster m
       INNER JOIN SD_Web_OrderDetail d ON d.CompanyID = m.CompanyID AND d.BillNo = m.BillNo
       INNER JOIN vwOMS_Bas_Style s ON s.CompanyID = d.CompanyID AND s.ExhibitionID = d.ExhibitionID
         AND ((s.IsStyle = '1' AND s.StyleID = d.StyleID) OR (s.IsStyle = '0' AND s.StyleID = d.MaterialID));
GO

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
