-- Masters, other: language dictionary, PL codes, places, favorites, meta tables, export maps, document
-- transaction types, element accounts, company and financial periods, one-time scripts, the back log.

CREATE TABLE LangDict (
  LangDictId varchar(40) PRIMARY KEY, EngWord varchar(250), LangWord varchar(250), Lang varchar(50),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

-- PL codes: groups (entities) are Type 1, codes Type 2.
CREATE TABLE PLCodeMast (
  PLCodeMastId varchar(40) PRIMARY KEY, PLCodeName varchar(100), PLParentId varchar(40), PLEntityId varchar(40),
  PLCode varchar(40), IntCode int, StrCode varchar(50), DecValue numeric(18,4), NameK varchar(100), IsAllow int DEFAULT 0,
  Type int NOT NULL DEFAULT 0, Remark varchar(250), T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0,
  TNO varchar(20), EDT timestamp);

-- Places: countries are the children of '#ROOT', then states, districts, taluks and villages, one level each.
CREATE TABLE PlaceMast (
  PlaceMastId varchar(40) PRIMARY KEY, PlaceName varchar(100), PlaceParentId varchar(40), LocId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);
CREATE VIEW Country AS
  SELECT PlaceMastId AS CountryId, PlaceName, PlaceParentId, LocId FROM PlaceMast WHERE PlaceParentId = '#ROOT' AND R = 0;
CREATE VIEW State AS
  SELECT p.PlaceMastId AS StateId, p.PlaceName, p.PlaceParentId, p.LocId, c.CountryId, c.PlaceName AS CountryName
  FROM PlaceMast p INNER JOIN Country c ON p.PlaceParentId = c.CountryId WHERE p.R = 0;
CREATE VIEW District AS
  SELECT p.PlaceMastId AS DistrictId, p.PlaceName, p.PlaceParentId, p.LocId, s.StateId, s.PlaceName AS StateName,
    s.CountryId, s.CountryName
  FROM PlaceMast p INNER JOIN State s ON p.PlaceParentId = s.StateId WHERE p.R = 0;
CREATE VIEW Taluk AS
  SELECT p.PlaceMastId AS TalukId, p.PlaceName, p.PlaceParentId, p.LocId, d.DistrictId, d.PlaceName AS DistrictName,
    d.StateId, d.StateName, d.CountryId, d.CountryName
  FROM PlaceMast p INNER JOIN District d ON p.PlaceParentId = d.DistrictId WHERE p.R = 0;
CREATE VIEW Village AS
  SELECT p.PlaceMastId AS VillageId, p.PlaceName, p.PlaceParentId, p.LocId, t.TalukId, t.PlaceName AS TalukName,
    t.DistrictId, t.DistrictName, t.StateId, t.StateName, t.CountryId, t.CountryName
  FROM PlaceMast p INNER JOIN Taluk t ON p.PlaceParentId = t.TalukId WHERE p.R = 0;

-- Menus and users (favorites, back log).
CREATE TABLE MenuItem (
  MenuItemId varchar(40) PRIMARY KEY, MenuName varchar(100), SoftwareId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE AppUser (
  AppUserId varchar(40) PRIMARY KEY, AppUserName varchar(100),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE Favorite (
  FavoriteId varchar(40) PRIMARY KEY, MenuItemId varchar(40), AppUserId varchar(40), PrintOrder int DEFAULT 0,
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

-- Meta tables and their fields; Metacol: the columns of a general master (AllMast).
CREATE TABLE MetaTable (
  MetaTableId varchar(40) PRIMARY KEY, MetaTableName varchar(100), FieldListType varchar(10), MId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE MetaField (
  MetaFieldId varchar(40) PRIMARY KEY, MetaTableId varchar(40), FieldName varchar(100), DisplayName varchar(100),
  FieldType varchar(10), SlNo int DEFAULT 0, T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0);

CREATE TABLE Metacol (
  MetaColId varchar(40) PRIMARY KEY, AllMastId varchar(40), FieldName varchar(100), DisplayName varchar(100),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

-- Interop export maps: a master and its column map.
CREATE TABLE IntExportMast (
  IntExportMastId varchar(40) PRIMARY KEY, Name varchar(100), FileName varchar(250),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE IntExportDet (
  IntExportDetId varchar(40) PRIMARY KEY, IntExportMastId varchar(40), FieldName varchar(100), ColName varchar(100),
  ColOrder int DEFAULT 0, T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0);

-- Document transaction types: documents are Type 2.
CREATE TABLE DocTrType (
  DocTrTypeId varchar(40) PRIMARY KEY, Name varchar(100), Pfix varchar(20), DocEntityId varchar(40),
  NoMastId varchar(40), Type int NOT NULL DEFAULT 0,
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

-- Elements and the accounts of each element.
CREATE TABLE Element (
  ElementId varchar(40) PRIMARY KEY, ElementName varchar(100),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE ElementAc (
  ElementAcId varchar(40) PRIMARY KEY, ElementId varchar(40), AcSuperId varchar(40), VoAcMastId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

-- The company and its financial periods.
CREATE TABLE Company (
  CompanyId varchar(40) PRIMARY KEY, CompanyName varchar(100), ActivePhId varchar(40), AddLockDt timestamp,
  EditLockDt timestamp, SoftwareId varchar(40), MajorVer varchar(20), ScriptVer varchar(20), VersionDt timestamp,
  SendTNo varchar(20), LastSendTNo varchar(20),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE FinPeriod (
  FinPeriodId varchar(40) PRIMARY KEY, YearStartDt timestamp, YearEndDt timestamp, LocId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE OneTimeScript (
  OneTimeScriptId varchar(40) PRIMARY KEY, ScriptName varchar(250),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

-- The back log lives in the companion database "<database>_P": a schema here (the database is dataaccess).
CREATE SCHEMA IF NOT EXISTS dataaccess_p;
CREATE TABLE dataaccess_p.BackLog (
  BackLogId varchar(40) PRIMARY KEY, FactId varchar(40), MId varchar(40), UId varchar(40), LogDesc varchar(250),
  CDt timestamp, LocId varchar(40), XmlDs text,
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);
