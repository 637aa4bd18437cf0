-- Session and client bookkeeping of the web service (ZenleRix.api.LgcSDI)

-- Login sessions: State 1 valid, 0 logged out, -2 replaced by a newer login with the same APIKey
CREATE TABLE SDI_Session (
    SessionKey nvarchar(50) NOT NULL PRIMARY KEY,
    CompanyID nvarchar(50) NOT NULL,
    UserID nvarchar(50) NOT NULL,
    APIKey nvarchar(200) NOT NULL,
    IMEI nvarchar(100) NULL,
    ServiceIP nvarchar(100) NULL,
    ClientType nvarchar(50) NULL,
    ClientVersion nvarchar(50) NULL,
    State int NOT NULL,
    CreateDTM datetime NOT NULL,
    ModifyDTM datetime NOT NULL
);
CREATE INDEX IX_SDI_Session_APIKey ON SDI_Session (APIKey);

-- Every login attempt of a client
CREATE TABLE SDI_LoginAction (
    LogID nvarchar(50) NOT NULL PRIMARY KEY,
    CompanyID nvarchar(50) NULL,
    Flag nvarchar(50) NULL,
    APIKey nvarchar(200) NULL,
    IMEI nvarchar(100) NULL,
    ServiceIP nvarchar(100) NULL,
    ClientType nvarchar(50) NULL,
    ClientVersion nvarchar(50) NULL,
    ModifyDTM datetime NOT NULL
);

-- Advice sent from the clients
CREATE TABLE SDI_AdviceSubmit (
    AdviceID nvarchar(50) NOT NULL PRIMARY KEY,
    CompanyID nvarchar(50) NULL,
    UserID nvarchar(50) NULL,
    APIKey nvarchar(200) NULL,
    IMEI nvarchar(100) NULL,
    ServiceIP nvarchar(100) NULL,
    ClientType nvarchar(50) NULL,
    ClientVersion nvarchar(50) NULL,
    AdviceContent nvarchar(2000) NULL,
    ModifyDTM datetime NOT NULL
);

-- Released client versions, newest by ModifyDTM
CREATE TABLE SDI_ClientVersion (
    ClientType nvarchar(50) NOT NULL,
    ClientVersion nvarchar(50) NOT NULL,
    DownloadUrl nvarchar(500) NULL,
    UpdateInfo nvarchar(2000) NULL,
    ModifyDTM datetime NOT NULL,
    PRIMARY KEY (ClientType, ClientVersion)
);

-- Error log of the service and of the clients
CREATE TABLE SDI_Logs (
    LogID nvarchar(50) NOT NULL,
    Message nvarchar(2000) NULL,
    ModifyDTM datetime NOT NULL
);
