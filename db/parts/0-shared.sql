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

-- Item views: ItAll adds the unit name; ItMastUnit (price lists) adds the group name, pipe-class names NULL here.
CREATE VIEW ItAll AS
  SELECT ItMast.*, Unit.UnitName FROM ItMast LEFT OUTER JOIN Unit ON ItMast.UnitId = Unit.UnitId;
CREATE VIEW ItMastUnit AS
  SELECT ItMast.ItMastId, ItMast.ItName, ItMast.CitCode, ItMast.ItParentId, ItGrp.ItName AS ItGrpName, ItMast.Type,
    ItMast.UnitId, Unit.UnitName, ItMast.PipeProductId, ItMast.PipeDimId, ItMast.PipeSizeId, ItMast.PipeGaugeId,
    ItMast.MakeMastId, CAST(NULL AS varchar(100)) AS ProductName, CAST(NULL AS varchar(100)) AS DimName,
    CAST(NULL AS varchar(100)) AS SizeName, CAST(NULL AS varchar(100)) AS GaugeName,
    CAST(NULL AS varchar(100)) AS MakeName, ItMast.ItVatGrpId, ItMast.R, ItMast.T
  FROM ItMast INNER JOIN Unit ON ItMast.UnitId = Unit.UnitId AND Unit.R = 0
    LEFT OUTER JOIN ItMast ItGrp ON ItMast.ItParentId = ItGrp.ItMastId
  WHERE ItMast.R = 0;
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
