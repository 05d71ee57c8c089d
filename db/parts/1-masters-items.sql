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

-- ItMastUnit with the pipe-class names (same columns as 0-shared.sql).
CREATE OR REPLACE VIEW ItMastUnit AS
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
