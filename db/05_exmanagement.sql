-- Exception log and error texts of 003 ExManagement (ExLogInfoFacade, ErrorInfo)

-- One row per logged exception; Sequence is the ten-digit number ExLogInfoFacade counts up
CREATE TABLE Sys_ExLogInfo (
    Sequence varchar(10) NOT NULL PRIMARY KEY,
    LayerName nvarchar(50) NULL,
    ExType nvarchar(200) NULL,
    ExMessage nvarchar(4000) NULL,
    ExPosition nvarchar(4000) NULL,
    UserId nvarchar(50) NULL
);

-- Error code -> message shown for it (ErrorCodeSource="DB")
CREATE TABLE Sys_ErrorInfo (
    ExCode nvarchar(50) NOT NULL PRIMARY KEY,
    ExString nvarchar(500) NULL
);
