-- DataAccess database schema (PostgreSQL dialect). Ids and TNo are text, dates timestamp,
-- quantities and amounts numeric; R (removed) and T (inactive) are 0 on live rows.

-- Core: transaction numbers, the change log, numbering masters, locations, accounts.
CREATE TABLE TranCounter (LastNo bigint NOT NULL);
INSERT INTO TranCounter (LastNo) VALUES (0);

CREATE TABLE LogMast (
  LogMastId varchar(40) PRIMARY KEY, FactId varchar(40), TableName varchar(50), Entry varchar(10),
  TNO varchar(20), EDT timestamp, LocId varchar(40), LogDesc varchar(250));

CREATE TABLE NoMast (
  NoMastId varchar(40) PRIMARY KEY, Name varchar(100), Abrv varchar(20), Pfix varchar(20), Sfix varchar(20),
  NoWidth int NOT NULL DEFAULT 0, T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE NoCounter (
  NoMastId varchar(40) NOT NULL, LocId varchar(40) NOT NULL, SecId varchar(40) NOT NULL, LastNo bigint NOT NULL,
  PRIMARY KEY (NoMastId, LocId, SecId));

CREATE TABLE LocSec (
  LocSecId varchar(40) PRIMARY KEY, Name varchar(100), BrPfix varchar(20), YearStartDt timestamp, YearEndDt timestamp,
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

-- Accounts (AcType 1) and sub-accounts (AcType 2); LinkSub = 1 on an account that keeps sub-accounts.
CREATE TABLE AcMast (
  AcMastId varchar(40) PRIMARY KEY, Account varchar(100), Name varchar(100), Pfix varchar(50), AcParentId varchar(40),
  AcType int NOT NULL DEFAULT 1, LinkSub int NOT NULL DEFAULT 0, CstNo varchar(50),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);
CREATE VIEW Account AS SELECT * FROM AcMast WHERE AcType = 1;
CREATE VIEW AcSub AS SELECT * FROM AcMast WHERE AcType = 2;

CREATE TABLE TradeItConfig (
  TradeItConfigId varchar(40) PRIMARY KEY, ItVatGrpId varchar(40), VcTypeId varchar(40), VcTypeSubId varchar(40),
  AcmastId varchar(40), AcSubId varchar(40), T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0);

-- Masters
CREATE TABLE Unit (
  UnitId varchar(40) PRIMARY KEY, UnitName varchar(100), UnitTypeId varchar(10), ConvQty numeric(18,4),
  ConvUnitId varchar(40), StockUnitId varchar(40), MId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE Rack (
  RackId varchar(40) PRIMARY KEY, Name varchar(100), Type int NOT NULL DEFAULT 0, MId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);
