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
