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
