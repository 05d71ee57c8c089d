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
