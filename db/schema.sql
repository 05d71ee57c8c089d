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

-- Shared tables: items, batches, stock books, voucher types, bills, goods notes, item references, orders.

-- Item masters: groups are Type 1, items Type 2; StockCount is '', 'M' or 'T' (which quantity counts stock).
CREATE TABLE ItMast (
  ItMastId varchar(40) PRIMARY KEY, ItName varchar(100), CitCode varchar(50), ItParentId varchar(40),
  Type int NOT NULL DEFAULT 0, UnitId varchar(40), BasicUnitId varchar(40), StockUnitId varchar(40),
  HasMultiUnit int DEFAULT 0, HasItSub int DEFAULT 0, IsBatch int DEFAULT 0, StockCount varchar(10),
  ItVatGrpId varchar(40), TradeCode varchar(40), RackId varchar(40),
  sAcmastId varchar(40), pAcmastId varchar(40), tpAcmastId varchar(40), tsAcmastId varchar(40),
  sRtnAcmastId varchar(40), pRtnAcmastId varchar(40),
  PipeProductId varchar(40), PipeDimId varchar(40), PipeSizeId varchar(40), PipeGaugeId varchar(40),
  MakeMastId varchar(40), PipeMtr numeric(18,4), PipeKg numeric(18,4), PipeTon numeric(18,4),
  LocId varchar(40), T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE ItSub (
  ItSubId varchar(40) PRIMARY KEY, ItMastId varchar(40), BatchNo varchar(50), ExpDt timestamp, ManufactDt timestamp,
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE ItUnit (
  ItUnitId varchar(40) PRIMARY KEY, ItMastId varchar(40), UnitId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE ItVatGrp (
  ItVatGrpId varchar(40) PRIMARY KEY, TaxRate numeric(18,4),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE StockBook (
  StockBookId varchar(40) PRIMARY KEY, Name varchar(100), StockBookActId varchar(40), WorkId varchar(40),
  ParentId varchar(40), T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

-- Item views: ItAll adds the unit name.
CREATE VIEW ItAll AS
  SELECT ItMast.*, Unit.UnitName FROM ItMast LEFT OUTER JOIN Unit ON ItMast.UnitId = Unit.UnitId;
CREATE VIEW ItemGrp AS SELECT * FROM ItMast WHERE Type = 1;
CREATE VIEW Item AS SELECT * FROM ItMast WHERE Type = 2;

-- Voucher types (VcTypeId -> VoucherBillTypeGrp, VcTypeSubId -> VoucherBillType), general masters, narrations.
CREATE TABLE VoucherBillTypeGrp (
  VoucherBillTypeId varchar(40) PRIMARY KEY, Name varchar(100), Pfix varchar(20),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE VoucherBillType (
  VoucherBillTypeId varchar(40) PRIMARY KEY, Name varchar(100), Pfix varchar(20),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE AllMast (
  AllMastId varchar(40) PRIMARY KEY, Name varchar(100), Type int NOT NULL DEFAULT 0, EntityId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE Narration (
  NarrationId varchar(40) PRIMARY KEY, BillMastId varchar(40), Narration varchar(500),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0);

CREATE TABLE Voucher (
  VoucherId varchar(40) PRIMARY KEY, BillMastId varchar(40), Dt timestamp, AcMastId varchar(40),
  AcHeadId varchar(40), AcSubId varchar(40), Dr numeric(18,2), Cr numeric(18,2), LocId varchar(40), SecId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0);

-- Trade bills: BillNo = Pfix + VcNo + Sfix; NoEntryType 0 = automatic number.
CREATE TABLE BillMast (
  BillMastId varchar(40) PRIMARY KEY, NoMastId varchar(40), NoEntryType int DEFAULT 0, LocId varchar(40),
  SecId varchar(40), Dt timestamp, BillNo varchar(50), Pfix varchar(20), VcNo varchar(20), Sfix varchar(20),
  RefNo varchar(50), VcTypeId varchar(40), VcTypeSubId varchar(40), AcMastId varchar(40), AcSubId varchar(40),
  TotDr numeric(18,2), TotCr numeric(18,2), MId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE BillDet (
  BillDetId varchar(40) PRIMARY KEY, BillMastId varchar(40), SlNo int, Dt timestamp, ItMastId varchar(40),
  ItSubId varchar(40), UnitId varchar(40), AcHeadId varchar(40), AcSubId varchar(40),
  Qty numeric(18,4), MQty numeric(18,4), TQty numeric(18,4), PurchQty numeric(18,4), MPurchQty numeric(18,4),
  TPurchQty numeric(18,4), SalesQty numeric(18,4), MSalesQty numeric(18,4), TSalesQty numeric(18,4),
  Rate numeric(18,4), StdRate numeric(18,4), Amount numeric(18,2), DisRate numeric(18,4), Discount numeric(18,2),
  SdRate numeric(18,4), Sd numeric(18,2), EdRate numeric(18,4), EdAmount numeric(18,2), CessRate numeric(18,4),
  CessAmt numeric(18,2), OtherAmt numeric(18,2), TaxRate numeric(18,4), Tax numeric(18,2), TD numeric(18,2),
  Remark varchar(500), T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0);

CREATE TABLE BillAdd (
  BillAddId varchar(40) PRIMARY KEY, BillMastId varchar(40), Name varchar(100), Add1 varchar(100),
  Add2 varchar(100), Add3 varchar(100), Post varchar(100), PinCode varchar(20), TinNo varchar(50),
  PartyBillNo varchar(50), PartyDt timestamp, DeliName varchar(100), DeliAdd1 varchar(100), DeliAdd2 varchar(100),
  DeliAdd3 varchar(100), VehicleNo varchar(50), TotQty numeric(18,4), TotMQty numeric(18,4), TotTQty numeric(18,4),
  TotNetAmt numeric(18,2), T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0);

-- Goods notes (GRN/DN); BillMastId is the trade bill that carries one.
CREATE TABLE GoodsMast (
  GoodsMastId varchar(40) PRIMARY KEY, BillMastId varchar(40), NoMastId varchar(40), NoEntryType int DEFAULT 0,
  LocId varchar(40), SecId varchar(40), Dt timestamp, BillNo varchar(50), Pfix varchar(20), VcNo varchar(20),
  Sfix varchar(20), RefNo varchar(50), VcTypeId varchar(40), VcTypeSubId varchar(40), AcMastId varchar(40),
  AcSubId varchar(40), AcHeadId varchar(40), TotAmt numeric(18,2), Remark varchar(500), MId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE GoodsDet (
  GoodsDetId varchar(40) PRIMARY KEY, GoodsMastId varchar(40), SlNo int, ItMastId varchar(40), ItSubId varchar(40),
  UnitId varchar(40), Qty numeric(18,4), MQty numeric(18,4), TQty numeric(18,4), PurchQty numeric(18,4),
  MPurchQty numeric(18,4), TPurchQty numeric(18,4), SalesQty numeric(18,4), MSalesQty numeric(18,4),
  TSalesQty numeric(18,4), Rate numeric(18,4), Amount numeric(18,2), DisRate numeric(18,4), Discount numeric(18,2),
  TaxRate numeric(18,4), Tax numeric(18,2), T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0);

CREATE TABLE GoodsAdd (
  GoodsAddId varchar(40) PRIMARY KEY, GoodsMastId varchar(40), Name varchar(100), Add1 varchar(100),
  Add2 varchar(100), Add3 varchar(100), Post varchar(100), PinCode varchar(20), PhoneCode varchar(20),
  PhoneNo varchar(50), PartyBillNo varchar(50), PartyDt timestamp, StockAge int DEFAULT 0,
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0);

-- Item (stock) references: one ItRefMast per tracked lot, ItRefDet its movements (ItRefBaseId = the lot it draws on).
CREATE TABLE ItRefMast (
  ItRefMastId varchar(40) PRIMARY KEY, ItRefBaseId varchar(40), GoodsMastId varchar(40), BillMastId varchar(40),
  MandiMastId varchar(40), ItMastId varchar(40), ItBatchMastId varchar(40), UnitId varchar(40),
  StockBookId varchar(40), VcTypeId varchar(40), AcMastId varchar(40), AcSubId varchar(40), LocId varchar(40),
  TrackNo varchar(50), PartyBillNo varchar(50), Dt timestamp, AgeDt timestamp, RefType int DEFAULT 0,
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE ItRefDet (
  ItRefDetId varchar(40) PRIMARY KEY, ItRefMastId varchar(40), ItRefBaseId varchar(40), EntryRefId varchar(40),
  GoodsMastId varchar(40), GoodsDetId varchar(40), BillMastId varchar(40), BillDetId varchar(40),
  MandiMastId varchar(40), MandiDetId varchar(40), ItMastId varchar(40), VcTypeId varchar(40), AcMastId varchar(40),
  AcSubId varchar(40), LocId varchar(40), RackId varchar(40), WorkId varchar(40), TUnitId varchar(40), Dt timestamp,
  SlNo int, Rate numeric(18,4), Amount numeric(18,2), Qty numeric(18,4), MQty numeric(18,4), TQty numeric(18,4),
  EntryTQty numeric(18,4), PurchQty numeric(18,4), MPurchQty numeric(18,4), TPurchQty numeric(18,4),
  SalesQty numeric(18,4), MSalesQty numeric(18,4), TSalesQty numeric(18,4), Flag int DEFAULT 0, RefType int DEFAULT 0,
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20));

-- Orders: PrdTypeId 0 = automatic number; OrdTrackMast = a tracked order line, OrdTrackDet its fulfilment by bills.
CREATE TABLE OrderMast (
  OrderMastId varchar(40) PRIMARY KEY, NoMastId varchar(40), PrdTypeId int DEFAULT 0, LocId varchar(40),
  SecId varchar(40), Dt timestamp, BillNo varchar(50), Pfix varchar(20), VcNo varchar(20), Sfix varchar(20),
  VcTypeId varchar(40), VcTypeSubId varchar(40), AcMastId varchar(40), AcSubId varchar(40), PartyBillNo varchar(50),
  MId varchar(40), T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE OrderDet (
  OrderDetId varchar(40) PRIMARY KEY, OrderMastId varchar(40), SlNo int, ItMastId varchar(40), ItSubId varchar(40),
  UnitId varchar(40), Qty numeric(18,4), Rate numeric(18,4), Amount numeric(18,2),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0);

CREATE TABLE OrdTrackMast (
  OrdTrackMastId varchar(40) PRIMARY KEY, OrderMastId varchar(40), OrderDetId varchar(40), ItMastId varchar(40),
  ItBatchMastId varchar(40), UnitId varchar(40), Qty numeric(18,4), VcTypeId varchar(40), AcMastId varchar(40),
  AcSubId varchar(40), TrackNo varchar(50), PartyBillNo varchar(50), Dt timestamp,
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE OrdTrackDet (
  OrdTrackDetId varchar(40) PRIMARY KEY, OrdTrackMastId varchar(40), BillMastId varchar(40), BillDetId varchar(40),
  Qty numeric(18,4), T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0);

-- Masters and items: location kinds, consumer items, pipe classes (product, dimension, size, gauge, make).

CREATE TABLE LocKind (
  LocKindId varchar(40) PRIMARY KEY, Name varchar(100), MId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

-- Consumer items (export delivery): groups Type 1, items Type 2, as ItMast.
CREATE TABLE ConsItem (
  ConsItemId varchar(40) PRIMARY KEY, ItName varchar(100), CitCode varchar(50), ItParentId varchar(40),
  Type int NOT NULL DEFAULT 0, UnitId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

-- Pipe classes of an item (ItMast.PipeProductId ... MakeMastId); products of Type 2 are listed for selection.
CREATE TABLE PipeProduct (
  PipeProductId varchar(40) PRIMARY KEY, Name varchar(100), Code varchar(50), StockCount varchar(10),
  Mcolumn varchar(50), Tcolumn varchar(50), Type int NOT NULL DEFAULT 0, ParentId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE PipeDim (
  PipeDimId varchar(40) PRIMARY KEY, Name varchar(100), Code varchar(50), Type int NOT NULL DEFAULT 0,
  ParentId varchar(40), T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE PipeSize (
  PipeSizeId varchar(40) PRIMARY KEY, Name varchar(100), Code varchar(50), SizePara numeric(18,4),
  Type int NOT NULL DEFAULT 0, ParentId varchar(40), PipeDimId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE PipeGauge (
  PipeGaugeId varchar(40) PRIMARY KEY, Name varchar(100), Code varchar(50), GaugePara numeric(18,4),
  Type int NOT NULL DEFAULT 0, ParentId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE MakeMast (
  MakeMastId varchar(40) PRIMARY KEY, Name varchar(100), Code varchar(50), Type int NOT NULL DEFAULT 0,
  ParentId varchar(40), T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

-- ItMastUnit (price lists): items with their unit, group and pipe-class names.
CREATE VIEW ItMastUnit AS
  SELECT ItMast.ItMastId, ItMast.ItName, ItMast.CitCode, ItMast.ItParentId, ItGrp.ItName AS ItGrpName, ItMast.Type,
    ItMast.UnitId, Unit.UnitName, ItMast.PipeProductId, ItMast.PipeDimId, ItMast.PipeSizeId, ItMast.PipeGaugeId,
    ItMast.MakeMastId, CAST(PipeProduct.Name AS varchar(100)) AS ProductName, CAST(PipeDim.Name AS varchar(100)) AS DimName,
    CAST(PipeSize.Name AS varchar(100)) AS SizeName, CAST(PipeGauge.Name AS varchar(100)) AS GaugeName,
    CAST(MakeMast.Name AS varchar(100)) AS MakeName, ItMast.ItVatGrpId, ItMast.R, ItMast.T
  FROM ItMast INNER JOIN Unit ON ItMast.UnitId = Unit.UnitId AND Unit.R = 0
    LEFT OUTER JOIN ItMast ItGrp ON ItMast.ItParentId = ItGrp.ItMastId
    LEFT OUTER JOIN PipeProduct ON ItMast.PipeProductId = PipeProduct.PipeProductId
    LEFT OUTER JOIN PipeDim ON ItMast.PipeDimId = PipeDim.PipeDimId
    LEFT OUTER JOIN PipeSize ON ItMast.PipeSizeId = PipeSize.PipeSizeId
    LEFT OUTER JOIN PipeGauge ON ItMast.PipeGaugeId = PipeGauge.PipeGaugeId
    LEFT OUTER JOIN MakeMast ON ItMast.MakeMastId = MakeMast.MakeMastId
  WHERE ItMast.R = 0;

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

-- Documents A: delivery orders, quotations, Form 515, provision transactions, rate entries (price lists).
-- Orders use the shared OrderMast, OrderDet and OrdTrackMast.

-- Delivery orders and quotations: BillNo = Pfix + VcNo + Sfix; NoEntryType 0 = automatic number.
CREATE TABLE DOMast (
  DOMastId varchar(40) PRIMARY KEY, NoMastId varchar(40), NoEntryType int DEFAULT 0, LocId varchar(40),
  SecId varchar(40), Dt timestamp, BillNo varchar(50), Pfix varchar(20), VcNo varchar(20), Sfix varchar(20),
  VcTypeId varchar(40), VcTypeSubId varchar(40), AcMastId varchar(40), AcSubId varchar(40), MId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE DODet (
  DODetId varchar(40) PRIMARY KEY, DOMastId varchar(40), SlNo int, ItMastId varchar(40), ItSubId varchar(40),
  UnitId varchar(40), AcHeadId varchar(40), AcSubId varchar(40), Qty numeric(18,4), Rate numeric(18,4),
  Amount numeric(18,4), DisRate numeric(18,4), Discount numeric(18,4), TaxRate numeric(18,4), Tax numeric(18,4),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0);

CREATE TABLE QuotMast (
  QuotMastId varchar(40) PRIMARY KEY, NoMastId varchar(40), NoEntryType int DEFAULT 0, LocId varchar(40),
  SecId varchar(40), Dt timestamp, BillNo varchar(50), Pfix varchar(20), VcNo varchar(20), Sfix varchar(20),
  VcTypeId varchar(40), VcTypeSubId varchar(40), AcMastId varchar(40), AcSubId varchar(40), MId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE QuotDet (
  QuotDetId varchar(40) PRIMARY KEY, QuotMastId varchar(40), SlNo int, ItMastId varchar(40), ItSubId varchar(40),
  UnitId varchar(40), AcHeadId varchar(40), AcSubId varchar(40), Qty numeric(18,4), Rate numeric(18,4),
  Amount numeric(18,4), DisRate numeric(18,4), Discount numeric(18,4), TaxRate numeric(18,4), Tax numeric(18,4),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0);

-- Form 515 (a goods note's transport form); BillTypeSet.Form515 = 1 on a voucher type (AllMast) that issues one.
CREATE TABLE Form515 (
  Form515Id varchar(40) PRIMARY KEY, GoodsMastId varchar(40), NoMastId varchar(40), LocId varchar(40),
  SecId varchar(40), Dt timestamp, Form515No varchar(50), Pfix varchar(20), VcNo varchar(20), Sfix varchar(20),
  Name varchar(100), Add1 varchar(100), Add2 varchar(100), Add3 varchar(100), Post varchar(100), PinCode varchar(20),
  DcNo varchar(50), DcDate timestamp, VehicleNo varchar(50), GoodsDesc varchar(250), Remark varchar(500),
  Net numeric(18,4), TotQty numeric(18,4), TotTQty numeric(18,4), MId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE BillTypeSet (
  BillTypeSetId varchar(40) PRIMARY KEY, AllMastId varchar(40), Form515 int NOT NULL DEFAULT 0,
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

-- Provision transactions (#401); a ProvTrDet moves an amount between a balance-sheet and an income/expense account.
CREATE TABLE ProvTrMast (
  ProvTrMastId varchar(40) PRIMARY KEY, VcTypeId varchar(40), FromDt timestamp, ToDt timestamp, LocId varchar(40),
  SecId varchar(40), MId varchar(40), T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE ProvTrDet (
  ProvTrDetId varchar(40) PRIMARY KEY, ProvTrMastId varchar(40), SlNo int, BalsheetAcMastId varchar(40),
  BalsheetAcSubId varchar(40), IncomeExpAcMastId varchar(40), IncomeExpAcSubId varchar(40), Amount numeric(18,4),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0);

-- Rate entries of a price list (PriceListId = an AllMast row); RateDet repeats the list and date of its RateMast.
CREATE TABLE RateMast (
  RateMastId varchar(40) PRIMARY KEY, PriceListId varchar(40), RtNo varchar(20), Dt timestamp, UId varchar(40),
  LocId varchar(40), MId varchar(40), T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE RateDet (
  RateDetId varchar(40) PRIMARY KEY, RateMastId varchar(40), PriceListId varchar(40), Dt timestamp, SlNo int,
  ItMastId varchar(40), ItSaleUnitId varchar(40), ItSubId varchar(40), Rate numeric(18,4), RatePer numeric(18,4),
  RatePerItem numeric(18,4), DiscountRate numeric(18,4), DiscountAmt numeric(18,4),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0);

-- PriceDB.getPriceList: each item's latest rate (per sale unit and batch) of the price list on or before dt.
CREATE FUNCTION GetRateList(p_pricelistid text, p_dt timestamp)
  RETURNS TABLE (ItMastId varchar(40), ItName varchar(100), CitCode varchar(50), ItSaleUnitId varchar(40),
    UnitName varchar(100), ItSubId varchar(40), Dt timestamp, Rate numeric(18,4), RatePer numeric(18,4))
LANGUAGE sql STABLE AS $$
  SELECT l.* FROM (
    SELECT DISTINCT ON (d.ItMastId, d.ItSaleUnitId, d.ItSubId) d.ItMastId, i.ItName, i.CitCode, d.ItSaleUnitId,
      u.UnitName, d.ItSubId, d.Dt, d.Rate, d.RatePer
    FROM RateDet d INNER JOIN RateMast m ON d.RateMastId = m.RateMastId AND m.R = 0 AND m.T = 0
      LEFT OUTER JOIN ItMast i ON d.ItMastId = i.ItMastId LEFT OUTER JOIN Unit u ON d.ItSaleUnitId = u.UnitId
    WHERE d.R = 0 AND d.T = 0 AND m.PriceListId = p_pricelistid AND d.Dt <= p_dt
    ORDER BY d.ItMastId, d.ItSaleUnitId, d.ItSubId, d.Dt DESC, m.TNO DESC) l
  ORDER BY l.ItName, l.ItMastId;
$$;

-- Documents B: purchase orders and their clearances (PODB, POClearDB), goods notes (GoodsDB), trade bills (TradeDB).

-- Purchase orders and PO clearances (both POMast); BillNo = Pfix + VcNo + Sfix, NoEntryType 0 = automatic number.
CREATE TABLE POMast (
  POMastId varchar(40) PRIMARY KEY, NoMastId varchar(40), NoEntryType int DEFAULT 0, LocId varchar(40),
  SecId varchar(40), Dt timestamp, BillNo varchar(50), Pfix varchar(20), VcNo varchar(20), Sfix varchar(20),
  RefNo varchar(50), VcTypeId varchar(40), VcTypeSubId varchar(40), AcMastId varchar(40), AcSubId varchar(40),
  TotAmt numeric(18,2), Remark varchar(500), MId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE PODet (
  PODetId varchar(40) PRIMARY KEY, POMastId varchar(40), SlNo int, ItMastId varchar(40), ItSubId varchar(40),
  UnitId varchar(40), AcHeadId varchar(40), AcSubId varchar(40), Qty numeric(18,4), MQty numeric(18,4),
  TQty numeric(18,4), Rate numeric(18,4), Amount numeric(18,2), DisRate numeric(18,4), Discount numeric(18,2),
  TaxRate numeric(18,4), Tax numeric(18,2), T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0);

CREATE TABLE PoAdd (
  PoAddId varchar(40) PRIMARY KEY, POMastId varchar(40), Name varchar(100), Add1 varchar(100), Add2 varchar(100),
  Add3 varchar(100), Post varchar(100), PinCode varchar(20), PhoneCode varchar(20), PhoneNo varchar(50),
  PartyBillNo varchar(50), PartyDt timestamp, StockAge int DEFAULT 0, T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0);

-- The orders (POMastId of the cleared POs) a PO clearance settles.
CREATE TABLE POOrder (
  POOrderId varchar(40) PRIMARY KEY, POMastId varchar(40), OrderMastId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0);

-- PO references: one PORefMast per ordered line, PORefDet its movements: Qty etc. + on the PO, - on a clearance
-- (PORefMastId = the PO line drawn on, POMastId = the document that wrote the row).
CREATE TABLE PORefMast (
  PORefMastId varchar(40) PRIMARY KEY, PORefBaseId varchar(40), POMastId varchar(40), ItMastId varchar(40),
  ItSubId varchar(40), UnitId varchar(40), StockBookId varchar(40), VcTypeId varchar(40), AcMastId varchar(40),
  AcSubId varchar(40), LocId varchar(40), TrackNo varchar(50), PartyBillNo varchar(50), Dt timestamp,
  RefType int DEFAULT 0, T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE PORefDet (
  PORefDetId varchar(40) PRIMARY KEY, PORefMastId varchar(40), PORefBaseId varchar(40), EntryRefId varchar(40),
  POMastId varchar(40), PODetId varchar(40), ItMastId varchar(40), SlNo int, Dt timestamp, Rate numeric(18,4),
  Qty numeric(18,4), MQty numeric(18,4), TQty numeric(18,4),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20));

-- The PO lines still open: ordered less cleared quantity, per PO reference.
CREATE VIEW PendingPO AS
  SELECT m.PORefMastId, m.PORefBaseId, m.POMastId, m.ItMastId, m.ItSubId, m.StockBookId, m.VcTypeId, m.AcMastId,
    m.AcSubId, m.LocId, m.TrackNo, m.PartyBillNo, m.Dt, d.SlNo, d.BalQty, d.BalMQty, d.BalTQty, d.AvgRate,
    ItMast.ItName, ItMast.CitCode, ItMast.BasicUnitId, ItMast.TradeCode, ItMast.ItVatGrpId, Unit.UnitName
  FROM PORefMast m
    INNER JOIN (SELECT PORefMastId, MAX(SlNo) AS SlNo, SUM(COALESCE(Qty, 0)) AS BalQty,
        SUM(COALESCE(MQty, 0)) AS BalMQty, SUM(COALESCE(TQty, 0)) AS BalTQty, AVG(Rate) FILTER (WHERE Qty > 0) AS AvgRate
      FROM PORefDet WHERE R = 0 GROUP BY PORefMastId) d ON d.PORefMastId = m.PORefMastId
    INNER JOIN ItMast ON m.ItMastId = ItMast.ItMastId
    LEFT OUTER JOIN Unit ON ItMast.BasicUnitId = Unit.UnitId
  WHERE m.R = 0 AND m.T = 0 AND d.BalQty > 0;

-- Account references a trade bill opens (RefNo = the bill's number) and their settlements.
CREATE TABLE AcRefMast (
  AcRefMastId varchar(40) PRIMARY KEY, BillMastId varchar(40), AcMastId varchar(40), AcSubId varchar(40),
  LocId varchar(40), RefNo varchar(50), Dt timestamp, Amount numeric(18,2), RefType int DEFAULT 0,
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE AcRefDet (
  AcRefDetId varchar(40) PRIMARY KEY, AcRefMastId varchar(40), AcRefBaseId varchar(40), BillMastId varchar(40),
  Dt timestamp, Dr numeric(18,2), Cr numeric(18,2), T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20));

-- The orders and goods notes a trade bill is made against.
CREATE TABLE BillOrder (
  BillOrderId varchar(40) PRIMARY KEY, BillMastId varchar(40), OrderMastId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0);

CREATE TABLE BillGoods (
  BillGoodsId varchar(40) PRIMARY KEY, BillMastId varchar(40), GoodsMastId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0);

-- Tracking and stock: goods-note tracking, mandi arrivals, debit note terms, and the stock and pending summaries.
-- Balances are in-quantity minus out-quantity over the live (R = 0, T = 0) detail rows.

-- Goods notes tracked until billed: a goods-note row carries GoodsQty (GoodsDetId), a bill row FulFillQty (BillDetId).
CREATE TABLE GoodsTrack (
  GoodsTrackId varchar(40) PRIMARY KEY, ItRefMastId varchar(40), ItRefBaseId varchar(40), GoodsMastId varchar(40),
  GoodsDetId varchar(40), BillMastId varchar(40), BillDetId varchar(40), MandiMastId varchar(40),
  ItMastId varchar(40), ItSubId varchar(40), UnitId varchar(40), TUnitId varchar(40), RackId varchar(40),
  PhId varchar(40), VcTypeId varchar(40), VcTypeSubId varchar(40), AcMastId varchar(40), AcSubId varchar(40),
  LocId varchar(40), SecId varchar(40), Dt timestamp, Rate numeric(18,4), Amount numeric(18,2),
  Qty numeric(18,4), MQty numeric(18,4), TQty numeric(18,4), GoodsQty numeric(18,4), MGoodsQty numeric(18,4),
  TGoodsQty numeric(18,4), FulFillQty numeric(18,4), MFulFillQty numeric(18,4), TFulFillQty numeric(18,4),
  Remark varchar(500), T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

CREATE TABLE MandiMast (
  MandiMastId varchar(40) PRIMARY KEY, NoMastId varchar(40), LocId varchar(40), SecId varchar(40), Dt timestamp,
  BillNo varchar(50), VcTypeId varchar(40), AcMastId varchar(40), AcSubId varchar(40), MId varchar(40),
  T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0, TNO varchar(20), EDT timestamp);

-- Debit note terms: QuotMastId holds the debit note's master id (the name DNoteTermDB filters on).
CREATE TABLE DNoteTerm (
  DNoteTermId varchar(40) PRIMARY KEY, QuotMastId varchar(40), AcMastId varchar(40), AcHeadId varchar(40),
  AcSubId varchar(40), Amount numeric(18,2), T int NOT NULL DEFAULT 0, R int NOT NULL DEFAULT 0,
  TNO varchar(20), EDT timestamp);

-- Transaction locations are the locations (LocSec); batches are the item subs (ItSub).
CREATE VIEW TranLoc AS SELECT LocSecId AS TranLocId, Name AS TranLocName, R, T FROM LocSec;
CREATE VIEW ItBatchMast AS
  SELECT ItSubId AS ItBatchMastId, ItMastId, BatchNo, ExpDt, ManufactDt, T, R FROM ItSub;

-- Goods-note lots (ItRefMast) with what is still unbilled: goods quantity minus fulfilled quantity.
CREATE VIEW goodsTrackCurSum AS
  SELECT m.ItRefMastId, m.ItRefBaseId, m.GoodsMastId, m.MandiMastId, m.ItMastId, m.ItBatchMastId AS ItSubId,
    m.StockBookId, m.VcTypeId, m.AcMastId, m.AcSubId, m.LocId, m.TrackNo, m.PartyBillNo, m.Dt,
    SUM(COALESCE(g.GoodsQty, 0) - COALESCE(g.FulFillQty, 0)) AS BalQty,
    SUM(COALESCE(g.MGoodsQty, 0) - COALESCE(g.MFulFillQty, 0)) AS BalMQty,
    SUM(COALESCE(g.TGoodsQty, 0) - COALESCE(g.TFulFillQty, 0)) AS BalTQty,
    AVG(CASE WHEN COALESCE(g.GoodsQty, 0) <> 0 THEN g.Rate END) AS AvgRate, MAX(d.SlNo) AS SlNo
  FROM GoodsTrack g INNER JOIN ItRefMast m ON g.ItRefMastId = m.ItRefMastId AND m.R = 0
    LEFT OUTER JOIN GoodsDet d ON g.GoodsDetId = d.GoodsDetId
  WHERE g.R = 0 AND g.T = 0
  GROUP BY m.ItRefMastId;
CREATE VIEW MandiTrackCurSum AS SELECT * FROM goodsTrackCurSum WHERE MandiMastId IS NOT NULL;

-- Goods notes with unbilled quantity, with the names the pending lists show.
CREATE VIEW PendingGrn AS
  SELECT c.*, gm.SecId, i.ItName, i.CitCode, i.TradeCode, i.BasicUnitId, i.ItVatGrpId, u.UnitName,
    s.Account, s.Name, v.Name AS VcTypeGrpName, v.Pfix AS VcPfix
  FROM goodsTrackCurSum c INNER JOIN GoodsMast gm ON c.GoodsMastId = gm.GoodsMastId AND gm.R = 0
    LEFT OUTER JOIN ItMast i ON c.ItMastId = i.ItMastId
    LEFT OUTER JOIN Unit u ON i.BasicUnitId = u.UnitId
    LEFT OUTER JOIN AcMast s ON c.AcSubId = s.AcMastId
    LEFT OUTER JOIN VoucherBillTypeGrp v ON c.VcTypeId = v.VoucherBillTypeId
  WHERE c.BalQty <> 0 OR c.BalMQty <> 0 OR c.BalTQty <> 0;

-- Unbilled stock per lot and movement date (the lot's party and voucher type).
CREATE VIEW goodsTrackSum AS
  SELECT g.ItRefMastId, g.ItMastId, g.LocId, g.Dt, m.VcTypeId, m.AcMastId, m.AcSubId,
    SUM(COALESCE(g.GoodsQty, 0) - COALESCE(g.FulFillQty, 0)) AS StockQty,
    SUM(COALESCE(g.MGoodsQty, 0) - COALESCE(g.MFulFillQty, 0)) AS StockMQty,
    SUM(COALESCE(g.TGoodsQty, 0) - COALESCE(g.TFulFillQty, 0)) AS StockTQty
  FROM GoodsTrack g INNER JOIN ItRefMast m ON g.ItRefMastId = m.ItRefMastId AND m.R = 0
  WHERE g.R = 0 AND g.T = 0
  GROUP BY g.ItRefMastId, g.ItMastId, g.LocId, g.Dt, m.VcTypeId, m.AcMastId, m.AcSubId;

-- Tracked order lines with the quantity not yet fulfilled by bills.
CREATE VIEW PendingOrdListView AS
  SELECT o.OrdTrackMastId, o.OrderMastId, o.OrderDetId, o.ItMastId, o.ItBatchMastId, o.UnitId AS UnitIdToCovert,
    o.VcTypeId, o.AcMastId, o.AcSubId, o.TrackNo, o.PartyBillNo, o.Dt, o.Qty,
    COALESCE(o.Qty, 0) - COALESCE(SUM(d.Qty), 0) AS BalQty
  FROM OrdTrackMast o LEFT OUTER JOIN OrdTrackDet d ON o.OrdTrackMastId = d.OrdTrackMastId AND d.R = 0 AND d.T = 0
  WHERE o.R = 0 AND o.T = 0
  GROUP BY o.OrdTrackMastId;

-- Item-reference lots with the party, stock book and voucher type names.
CREATE VIEW ItRefMastAll AS
  SELECT m.*, a.Name, sb.Name AS StockBookName
  FROM ItRefMast m LEFT OUTER JOIN AcMast a ON m.AcSubId = a.AcMastId
    LEFT OUTER JOIN StockBook sb ON m.StockBookId = sb.StockBookId
  WHERE m.R = 0;

-- Item-reference balances (purchase minus sales quantity) per lot, base lot, item, rack and location.
CREATE VIEW ItRefSum AS
  SELECT d.ItRefMastId, d.ItRefBaseId, d.ItMastId, d.RackId, r.Name AS RackName, d.WorkId, d.LocId, m.Dt,
    SUM(COALESCE(d.PurchQty, 0) - COALESCE(d.SalesQty, 0)) AS BalQty,
    SUM(COALESCE(d.MPurchQty, 0) - COALESCE(d.MSalesQty, 0)) AS BalMQty,
    SUM(COALESCE(d.TPurchQty, 0) - COALESCE(d.TSalesQty, 0)) AS BalTQty
  FROM ItRefDet d LEFT OUTER JOIN ItRefMast m ON d.ItRefMastId = m.ItRefMastId
    LEFT OUTER JOIN Rack r ON d.RackId = r.RackId
  WHERE d.R = 0 AND d.T = 0
  GROUP BY d.ItRefMastId, d.ItRefBaseId, d.ItMastId, d.RackId, r.Name, d.WorkId, d.LocId, m.Dt;

CREATE VIEW ItRefAgainstCurSum AS
  SELECT d.ItRefMastId, d.ItRefBaseId, d.ItMastId, d.RackId, r.Name AS RackName, d.LocId, m.StockBookId,
    SUM(COALESCE(d.PurchQty, 0) - COALESCE(d.SalesQty, 0)) AS BalQty,
    SUM(COALESCE(d.MPurchQty, 0) - COALESCE(d.MSalesQty, 0)) AS BalMQty,
    SUM(COALESCE(d.TPurchQty, 0) - COALESCE(d.TSalesQty, 0)) AS BalTQty
  FROM ItRefDet d LEFT OUTER JOIN ItRefMast m ON d.ItRefMastId = m.ItRefMastId
    LEFT OUTER JOIN Rack r ON d.RackId = r.RackId
  WHERE d.R = 0 AND d.T = 0
  GROUP BY d.ItRefMastId, d.ItRefBaseId, d.ItMastId, d.RackId, r.Name, d.LocId, m.StockBookId;

-- Job-work balances: per lot, the party of the movement (job worker) and the work.
CREATE VIEW ItRefJobSum AS
  SELECT d.ItRefMastId, d.ItRefBaseId, d.ItMastId, d.RackId, r.Name AS RackName, d.WorkId, d.LocId,
    d.AcMastId, d.AcSubId, m.MandiMastId, m.StockBookId, m.TrackNo, m.PartyBillNo,
    SUM(COALESCE(d.PurchQty, 0) - COALESCE(d.SalesQty, 0)) AS BalQty,
    SUM(COALESCE(d.MPurchQty, 0) - COALESCE(d.MSalesQty, 0)) AS BalMQty,
    SUM(COALESCE(d.TPurchQty, 0) - COALESCE(d.TSalesQty, 0)) AS BalTQty
  FROM ItRefDet d LEFT OUTER JOIN ItRefMast m ON d.ItRefMastId = m.ItRefMastId
    LEFT OUTER JOIN Rack r ON d.RackId = r.RackId
  WHERE d.R = 0 AND d.T = 0
  GROUP BY d.ItRefMastId, d.ItRefBaseId, d.ItMastId, d.RackId, r.Name, d.WorkId, d.LocId, d.AcMastId, d.AcSubId,
    m.MandiMastId, m.StockBookId, m.TrackNo, m.PartyBillNo;

-- Physical stock now (per item and location) and per day, from the item-reference movements.
CREATE VIEW Trig_CurItem AS
  SELECT ItMastId, LocId, SUM(COALESCE(PurchQty, 0) - COALESCE(SalesQty, 0)) AS PhyBalQty,
    SUM(COALESCE(MPurchQty, 0) - COALESCE(MSalesQty, 0)) AS PhyBalMQty,
    SUM(COALESCE(TPurchQty, 0) - COALESCE(TSalesQty, 0)) AS PhyBalTQty
  FROM ItRefDet WHERE R = 0 AND T = 0
  GROUP BY ItMastId, LocId;
CREATE VIEW Trig_DayItem AS
  SELECT ItMastId, LocId, date_trunc('day', Dt) AS Dt, SUM(COALESCE(PurchQty, 0)) AS PurchQty,
    SUM(COALESCE(SalesQty, 0)) AS SalesQty
  FROM ItRefDet WHERE R = 0 AND T = 0
  GROUP BY ItMastId, LocId, date_trunc('day', Dt);

-- Billed quantities per item, location and bill day.
CREATE VIEW BillSum AS
  SELECT d.ItMastId, b.LocId, date_trunc('day', b.Dt) AS Dt,
    SUM(COALESCE(d.PurchQty, 0)) AS PurchQty, SUM(COALESCE(d.SalesQty, 0)) AS SalesQty,
    SUM(COALESCE(d.MPurchQty, 0)) AS MPurchQty, SUM(COALESCE(d.MSalesQty, 0)) AS MSalesQty,
    SUM(COALESCE(d.TPurchQty, 0)) AS TPurchQty, SUM(COALESCE(d.TSalesQty, 0)) AS TSalesQty
  FROM BillDet d INNER JOIN BillMast b ON d.BillMastId = b.BillMastId AND b.R = 0 AND b.T = 0
  WHERE d.R = 0 AND d.T = 0
  GROUP BY d.ItMastId, b.LocId, date_trunc('day', b.Dt);
