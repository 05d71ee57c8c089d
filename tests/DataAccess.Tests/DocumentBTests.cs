/*
 * Tests the purchase order, PO clearance, goods note and trade bill data classes against one
 * shared database. Each test builds a typed DataSet with the po, goods or trade helper and posts
 * it in a transaction through run. It then checks the rows it reads back, both through the class's
 * own queries and through direct SQL. The static constructor seeds the unit, item, account,
 * location, section, voucher type and number series rows that the helpers point at. Each test keys
 * its rows with its own id prefix (J34 to J43, RB, MN), so rows left by other tests do not change
 * its counts or orderings.
 */
using System;
using System.Data;
using Common;
using Xunit;
using static DataAccess.Tests.Db;

namespace DataAccess.Tests
{
	/// <summary>
	/// xUnit runs tests of the same collection one after another, so these posts and id-scoped
	/// queries do not run in parallel with others in the "db" collection.
	/// </summary>
	[Collection("db")]
	public class DocumentBTests
	{
		/// <summary>
		/// Shared document date for masters and trade lines; the report tests shift it by one or
		/// two days to make a later document inside the same month window.
		/// </summary>
		private static readonly DateTime D = new DateTime(2024, 3, 5);

		/// <summary>
		/// Runs once before the first test of the class, so every helper's foreign ids exist.
		/// </summary>
		static DocumentBTests()
		{
			Db.insert("Unit", "UnitId", "B2U", "UnitName", "Box B2");
			// TaxRate 5 is the TaxRate that getPOPendingList is expected to report for item B2I.
			Db.insert("ItVatGrp", "ItVatGrpId", "B2V", "TaxRate", 5m);
			Db.insert("ItMast", "ItMastId", "B2I", "ItName", "Item B2", "CitCode", "C-B2", "Type", 2, "UnitId", "B2U", "BasicUnitId", "B2U", "ItVatGrpId", "B2V", "TradeCode", "TC");
			Db.insert("ItSub", "ItSubId", "B2S", "ItMastId", "B2I", "BatchNo", "BT-B2");
			// Pfix PB2 is expected as AcPfix in the tran lists and at the front of PARTICULARS in
			// the daily report.
			Db.insert("AcMast", "AcMastId", "B2A", "Account", "Party B2", "Pfix", "PB2", "LinkSub", 1);
			Db.insert("AcMast", "AcMastId", "B2SA", "Account", "Sub B2", "AcType", 2);
			// BrPfix L and E on this location and section match the LE that expected automatic
			// bill numbers carry ahead of the NoMast prefix, as in LEPO/0001/24.
			Db.insert("LocSec", "LocSecId", "B2L", "Name", "Loc B2", "BrPfix", "L");
			Db.insert("LocSec", "LocSecId", "B2E", "Name", "Sec B2", "BrPfix", "E");
			Db.insert("VoucherBillType", "VoucherBillTypeId", "B2T", "Name", "Purchase B2", "Pfix", "PUR");
			// Pfix VG is the VcPfix that fillLastTran is expected to return.
			Db.insert("VoucherBillTypeGrp", "VoucherBillTypeId", "B2G", "Pfix", "VG");
			// Series used by masters built with a manual VcNo; its Abrv MAN is the Abrv expected
			// in the reports.
			Db.insert("NoMast", "NoMastId", "B2N", "Abrv", "MAN");
		}

		[Fact]
		public void purchaseOrderPostLoadAndModify()
		{
			// Prefix PO/, suffix /24, width 4: the first number is expected as 0001 and the bill
			// number as LEPO/0001/24.
			Db.insert("NoMast", "NoMastId", "J34N", "Pfix", "PO/", "Sfix", "/24", "NoWidth", 4);
			PODB poDB = new PODB();
			PODS ds = po("J34P", "J34N", null);
			// TNO is read only after replanceTranNo, so tno is the value that post writes; the
			// loaded master and PORefMast row are expected to carry it.
			poDB.replanceTranNo(ds);
			string tno = (string)ds.Tables["POMast"].Rows[0]["TNO"];
			run(true, (t, db) => poDB.post(ds, EntryEnum.New, t, db));

			PODS loaded = new PODS();
			poDB.fillByID(loaded, "J34P");
			DataRow m = loaded.Tables["POMast"].Rows[0];
			Assert.Equal(new object[] { "LEPO/0001/24", "LEPO/", "0001", "/24", tno }, new object[] { m["BillNo"], m["Pfix"], m["VcNo"], m["Sfix"], m["TNO"] });
			DataRow r = loaded.Tables["PORefMast"].Rows[0];
			// The helper set PORefMast TrackNo to OWN; this RefType 0 row is expected to come back
			// holding the bill number, with the single PORefDet line and Qty 10 intact.
			Assert.Equal(new object[] { "LEPO/0001/24", tno, 10m, 1 }, new object[] { r["TrackNo"], r["TNO"], loaded.Tables["PODet"].Rows[0]["Qty"], loaded.Tables["PORefDet"].Rows.Count });
			// fillByID leaves the LogMast table empty, while post is expected to have written a
			// log row whose LogDesc is the bill number.
			Assert.Empty(loaded.Tables["LogMast"].Rows);
			Assert.Equal("LEPO/0001/24", Db.scalar("SELECT LogDesc FROM LogMast WHERE FactId = 'J34P'"));

			// Modify reposts the loaded DataSet, so only the changed Remark needs checking in the
			// table.
			m["Remark"] = "Changed";
			run(true, (t, db) => poDB.post(loaded, EntryEnum.Modify, t, db));
			Assert.Equal("Changed", Db.scalar("SELECT Remark FROM POMast WHERE POMastId = 'J34P'"));
		}

		[Fact]
		public void poListsAndReport()
		{
			PODB poDB = new PODB();
			run(true, (t, db) => poDB.post(po("J35P", null, "35P"), EntryEnum.New, t, db));
			run(true, (t, db) => poDB.post(po("J35Q", null, "35Q"), EntryEnum.New, t, db));
			// J35X links J35Q's reference to J35P's entry and is flagged R = 1;
			// getEntryRefIdListByPORefmastIdList below expects only J35PRD.
			Db.insert("PORefDet", "PORefDetId", "J35X", "PORefMastId", "J35QR", "EntryRefId", "J35PR", "R", 1);

			// The list is expected with J35Q ahead of J35P.
			Assert.Equal(new object[] { "J35Q", "J35P" }, col(poDB.getPOListByCondi("POMast.POMastId IN ('J35P','J35Q')").Tables[0], "POMastId"));
			DataRow row = poDB.getPOListByCondi("POMast.POMastId = 'J35P'").Tables[0].Rows[0];
			Assert.Equal(new object[] { "M/35P/X", "Buyer J35P", "Party B2", "PB2" }, new object[] { row["BillNo"], row["Name"], row["Account"], row["Pfix"] });
			Assert.Equal("Item B2", one(poDB.getItemnNoValueListByPOMastId("J35P"), "ItName"));
			Assert.Equal("MJ35P", poDB.getMid("J35P"));
			Assert.Equal(D, poDB.getPODt("J35P"));
			Assert.Equal("BT-B2", one(poDB.getBatchNoListByPOMastId("J35P"), "BatchNo"));
			Assert.Equal("Box B2", one(poDB.getUnitListByPOMastId("J35P"), "UnitName"));
			Assert.Equal("B2T", one(poDB.getentityproperty("J35P"), "VcTypeSubId"));
			Assert.Equal("J35Q", poDB.getByBillNo("M/35Q/X"));
			row = poDB.getPODetailByID("J35P").Tables[0].Rows[0];
			// Amount 50 is the helper's PODet amount, 10 × 5.
			Assert.Equal(new object[] { 50m, "Item B2", "Box B2" }, new object[] { row["Amount"], row["ItName"], row["UnitName"] });
			Assert.Equal("J35PRD", one(poDB.getEntryRefIdListByPORefmastIdList("'J35PR'"), "PORefDetId"));
		}

		[Fact]
		public void poClearancePostLoadAndModify()
		{
			// Series CL with width 2 and no suffix gives LECL01 for the first clearance.
			Db.insert("NoMast", "NoMastId", "J36N", "Pfix", "CL", "NoWidth", 2);
			POClearDB clearDB = new POClearDB();
			// Clears J36P, which is not posted here; the PORefDet line points at J36PR with Qty
			// -4.
			PODS ds = po("J36C", "J36N", null, "J36P");
			// Adds a second reference row with RefType 1 and no TrackNo, so the loaded PORefMast
			// holds two rows.
			add(ds.Tables["PORefMast"], "PORefMastId", "J36CS", "POMastId", "J36C", "RefType", 1);
			run(true, (t, db) => clearDB.post(ds, EntryEnum.New, t, db));

			PODS loaded = new PODS();
			clearDB.fillByID(loaded, "J36C");
			DataRow m = loaded.Tables["POMast"].Rows[0];
			Assert.Equal("LECL01", m["BillNo"]);
			// One reference row keeps TrackNo OWN and the other is expected to hold the bill
			// number; both are expected to get the master's TNO.
			Assert.Equal(new object[] { "OWN", "LECL01" }, col(loaded.Tables["PORefMast"], "TrackNo", "PORefMastId"));
			Assert.Equal(new object[] { m["TNO"], m["TNO"] }, col(loaded.Tables["PORefMast"], "TNO"));
			// The drawn quantity stays negative, as the helper wrote it.
			Assert.Equal(-4m, loaded.Tables["PORefDet"].Rows[0]["Qty"]);
			Assert.Equal("LECL01", Db.scalar("SELECT LogDesc FROM LogMast WHERE FactId = 'J36C'"));

			// Changing a detail quantity and posting with Modify is expected to rewrite that PODet
			// row.
			loaded.Tables["PODet"].Rows[0]["Qty"] = 4m;
			run(true, (t, db) => clearDB.post(loaded, EntryEnum.Modify, t, db));
			Assert.Equal(4m, Db.scalar("SELECT Qty FROM PODet WHERE POMastId = 'J36C'"));
		}

		[Fact]
		public void poClearanceListsAndPendingPOs()
		{
			POClearDB clearDB = new POClearDB();
			// J37P is a plain PO for 10 at rate 5; J37C below is a clearance drawing 4 from J37P's
			// reference J37PR.
			run(true, (t, db) => new PODB().post(po("J37P", null, "37P"), EntryEnum.New, t, db));
			PODS ds = po("J37C", null, "37C", "J37P");
			// The clearance is dated a day after the PO so that getPODt can tell the two apart.
			ds.Tables["POMast"].Rows[0]["Dt"] = D.AddDays(1);
			// The POOrder row ties the clearance to order J37P; getPOOrderNoByPOMastId is expected
			// to read the PO's bill number through it.
			add(ds.Tables["POOrder"], "POOrderId", "J37O", "POMastId", "J37C", "OrderMastId", "J37P");
			run(true, (t, db) => clearDB.post(ds, EntryEnum.New, t, db));

			Assert.Equal("J37PRD", one(clearDB.getEntryRefIdListByPORefmastIdList("'J37PR'"), "PORefDetId"));
			// Both J37PRD (the PO's own line) and J37CRD (the clearance's -4 line) point at J37PR,
			// giving 2.
			Assert.Equal(2, clearDB.getReccountByPoRefMastId("'J37PR'"));
			// For the clearance class the check is on VcTypeId B2G, where the PODB test checked
			// VcTypeSubId.
			Assert.Equal("B2G", one(clearDB.getentityproperty("J37C"), "VcTypeId"));
			Assert.Equal("MJ37C", clearDB.getMid("J37C"));
			Assert.Equal("C-B2", one(clearDB.getItemnNoValueListByPoMastId("J37C"), "CitCode"));
			Assert.Equal("Box B2", one(clearDB.getUnitListByPOMastId("J37C"), "UnitName"));
			Assert.Equal(D.AddDays(1), clearDB.getPODt("J37C"));
			Assert.Equal("BT-B2", one(clearDB.getBatchNoListByPOMastId("J37C"), "BatchNo"));
			// getAcSubNoListByPoMastId and getAcSubNoListByPOMastId differ only in case; the first
			// is checked for the sub account name, the second for AcHeadId H1 from PODet.
			Assert.Equal("Sub B2", one(clearDB.getAcSubNoListByPoMastId("J37C"), "Account"));
			Assert.Equal("H1", one(clearDB.getAcSubNoListByPOMastId("J37C"), "AcHeadId"));
			Assert.Equal(10m, one(clearDB.getPODetListByPomastID("J37P"), "Qty"));
			Assert.Equal("J37C", clearDB.getByBillNo("M/37C/X"));
			// The id list is passed without its outer quotes; J37X has no master, so only two ids
			// come back.
			Assert.Equal(new object[] { "J37C", "J37P" }, col(clearDB.getByPoMastID("J37P','J37C','J37X").Tables[0], "POMastId", "POMastId"));
			Assert.Equal(new object[] { "J37C", "J37P" }, col(clearDB.showHistory("pomast.pomastid IN ('J37P','J37C')").Tables[0], "POMastId"));
			DataRow order = clearDB.getPOOrderNoByPOMastId("J37C").Tables[0].Rows[0];
			// PartyBillNo PBJ37C is the clearance's own PoAdd value, while BillNo belongs to the
			// ordered PO.
			Assert.Equal(new object[] { "J37P", "M/37P/X", "PBJ37C" }, new object[] { order["OrderMastId"], order["BillNo"], order["PartyBillNo"] });

			// Filtered to J37 ids because other tests leave pending orders with the same type and
			// accounts; only J37P is expected, with 6 of its 10 still open.
			DataRow[] pending = clearDB.getOrdNoPendingList("B2G", "B2A", "B2SA").Tables[0].Select("OrderMastId LIKE 'J37%'");
			Assert.Equal("M/37P/X", Assert.Single(pending)["BillNo"]);
			// An empty sub account id matches no pending order.
			Assert.Empty(clearDB.getOrdNoPendingList("B2G", "B2A", string.Empty).Tables[0].Rows);
			DataRow line = (DataRow)Assert.Single(clearDB.getPOPendingList("B2G", "J37P','J37C", "B2A", "B2SA", "B2I").Tables[0].Rows);
			// BalQty 6 is the PO's 10 less the clearance's 4; AvgRate is the line rate 5, and
			// TaxRate is the 5 of VAT group B2V.
			Assert.Equal(new object[] { "J37PR", 6m, 5m, "Item B2", "Box B2", "BT-B2", 5m },
				new object[] { line["PORefMastId"], line["BalQty"], line["AvgRate"], line["ItName"], line["UnitName"], line["BatchNo"], line["TaxRate"] });
		}

		[Fact]
		public void goodsNotePostLoadAndModify()
		{
			// Prefix GRN- with width 3 gives LEGRN-001.
			Db.insert("NoMast", "NoMastId", "J38N", "Pfix", "GRN-", "NoWidth", 3);
			GoodsDB goodsDB = new GoodsDB();
			GoodsDS ds = goods("J38G", "J38N", null);
			goodsDB.replanceTranNo(ds);
			// Posted with AddOpt; the assertions below expect the same numbering and linked rows
			// as a new post.
			run(true, (t, db) => goodsDB.post(ds, EntryEnum.AddOpt, t, db));

			GoodsDS loaded = new GoodsDS();
			goodsDB.fillByID(loaded, "J38G");
			DataRow m = loaded.Tables["GoodsMast"].Rows[0];
			Assert.Equal(new object[] { "LEGRN-001", "001" }, new object[] { m["BillNo"], m["VcNo"] });
			Assert.Equal(new object[] { "LEGRN-001", m["TNO"] }, new object[] { loaded.Tables["ItRefMast"].Rows[0]["TrackNo"], loaded.Tables["ItRefMast"].Rows[0]["TNO"] });
			Assert.Equal(m["TNO"], loaded.Tables["ItRefDet"].Rows[0]["TNO"]);
			// GoodsAdd is loaded with the master and carries the supplier name from the helper.
			Assert.Equal("Supplier J38G", loaded.Tables["GoodsAdd"].Rows[0]["Name"]);
			Assert.Equal("LEGRN-001", Db.scalar("SELECT LogDesc FROM LogMast WHERE FactId = 'J38G'"));

			m["Remark"] = "Checked";
			// The only ItRefDet row is deleted, and a new TNO is set before Modify. ItRefMast is
			// expected to take the new master TNO, and the line is expected gone, counted as a
			// long 0.
			loaded.Tables["ItRefDet"].Rows[0].Delete();
			goodsDB.replanceTranNo(loaded);
			run(true, (t, db) => goodsDB.post(loaded, EntryEnum.Modify, t, db));
			Assert.Equal("Checked", Db.scalar("SELECT Remark FROM GoodsMast WHERE GoodsMastId = 'J38G'"));
			Assert.Equal(m["TNO"], Db.scalar("SELECT TNO FROM ItRefMast WHERE GoodsMastId = 'J38G'"));
			Assert.Equal(0L, Db.scalar("SELECT COUNT(*) FROM ItRefDet WHERE GoodsMastId = 'J38G'"));
		}

		[Fact]
		public void goodsLists()
		{
			GoodsDB goodsDB = new GoodsDB();
			run(true, (t, db) => goodsDB.post(goods("J39G", null, "39G"), EntryEnum.New, t, db));
			GoodsDS ds = goods("J39H", null, "39H");
			// J39H differs from J39G only by a discount of 5 against the helper's 3.
			ds.Tables["GoodsDet"].Rows[0]["Discount"] = 5m;
			run(true, (t, db) => goodsDB.post(ds, EntryEnum.New, t, db));
			// J39X sits under J39G's reference with J39HR as its base; J39Y is another J39G line,
			// flagged R = 1.
			Db.insert("ItRefDet", "ItRefDetId", "J39X", "ItRefMastId", "J39GR", "ItRefBaseId", "J39HR", "EntryRefId", "J39E");
			Db.insert("ItRefDet", "ItRefDetId", "J39Y", "ItRefMastId", "J39GR", "R", 1);

			Assert.Equal(new object[] { "J39H", "J39G" }, col(goodsDB.getGoodsListByCondi("GoodsMast.GoodsMastId LIKE 'J39%'").Tables[0], "GoodsMastId"));
			DataRow row = goodsDB.getGoodsListByCondi("GoodsMast.GoodsMastId = 'J39G'").Tables[0].Rows[0];
			Assert.Equal(new object[] { "M/39G/X", "Supplier J39G", "Party B2", 40m }, new object[] { row["BillNo"], row["Name"], row["Account"], row["TotAmt"] });
			Assert.Equal("Item B2", one(goodsDB.getItemnNoValueListByGoodsMastId("J39G"), "ItName"));
			Assert.Equal("MJ39G", goodsDB.getMid("J39G"));
			Assert.Equal(D, goodsDB.getGrnDnDt("J39G"));
			Assert.Equal("BT-B2", one(goodsDB.getBatchNoListByGoodsMastId("J39G"), "BatchNo"));
			// Expects J39HRD and J39X, the two lines whose ItRefBaseId is J39HR, even though J39X
			// sits under J39GR.
			Assert.Equal(new object[] { "J39HRD", "J39X" }, col(goodsDB.getEntryRefIdListByItRefmastIdList("'J39HR'").Tables[0], "ItRefDetId", "ItRefDetId"));
			// Three lines are expected: J39GRD, J39HRD and J39X; J39Y is not counted.
			Assert.Equal(3, goodsDB.getReccountByItRefMastId("'J39GR','J39HR'"));
			Assert.Equal("Box B2", one(goodsDB.getUnitListByGoodsMastId("J39G"), "UnitName"));
			Assert.Equal("B2T", one(goodsDB.getentityproperty("J39G"), "VcTypeSubId"));
			Assert.Equal("J39H", goodsDB.getByBillNo("M/39H/X"));
			row = goodsDB.getGoodsDetailByID("J39G").Tables[0].Rows[0];
			Assert.Equal(new object[] { 40m, "C-B2" }, new object[] { row["Amount"], row["CitCode"] });
			// 4 is the mean of the two discounts, (3 + 5) / 2, not their sum of 8. With no
			// matching rows, the result is expected as 0 rather than null.
			Assert.Equal(4m, goodsDB.getDiscountByCondi("GoodsDet.GoodsMastId LIKE 'J39%'"));
			Assert.Equal(0m, goodsDB.getDiscountByCondi("GoodsDet.GoodsMastId = 'J39-NONE'"));
		}

		[Fact]
		public void goodsReports()
		{
			// A second location lets both reports be filtered down to one of the two notes.
			Db.insert("LocSec", "LocSecId", "J40L", "Name", "Loc J40");
			GoodsDB goodsDB = new GoodsDB();
			run(true, (t, db) => goodsDB.post(goods("J40A", null, "40A"), EntryEnum.New, t, db));
			GoodsDS ds = goods("J40B", null, "40B");
			ds.Tables["GoodsMast"].Rows[0]["LocId"] = "J40L";
			ds.Tables["GoodsMast"].Rows[0]["Dt"] = D.AddDays(2);
			run(true, (t, db) => goodsDB.post(ds, EntryEnum.New, t, db));

			// #ALL in the location slot leaves location unfiltered while section is B2E. The last
			// two arguments are a condition and an ordering by descending date, so the later J40B
			// comes first.
			DataTable daily = goodsDB.getVchWiseDailyTransaction("2024-03-01", "2024-03-31", "#ALL", "B2E", "BillMast.MId LIKE 'MJ40%'", "BillMast.Dt DESC").Tables[0];
			Assert.Equal(new object[] { "J40B", "J40A" }, col(daily, "GoodsMastId"));
			DataRow a = daily.Rows[1];
			// PARTICULARS joins the party Pfix and the GoodsAdd name with a hyphen; CR is the
			// note's 40.
			Assert.Equal(new object[] { "PB2-Supplier J40A", "Sub B2", "MAN", "Purchase B2", "Loc B2", "Sec B2", 40m },
				new object[] { a["PARTICULARS"], a["SUBNO"], a["Abrv"], a["VcSubName"], a["LOCNAME"], a["SecName"], a["CR"] });
			// Location B2L keeps J40A and drops J40B, which was moved to J40L.
			Assert.Equal(new object[] { "J40A" }, col(goodsDB.getVchWiseDailyTransaction("2024-03-01", "2024-03-31", "B2L", "#ALL", "BillMast.MId LIKE 'MJ40%'", "BillMast.Dt").Tables[0], "GoodsMastId"));

			// With an empty ordering string, the notes are expected as J40A then J40B.
			DataTable all = goodsDB.getGoodsTranList("2024-03-01", "2024-03-31", "#ALL", "#ALL", "billmast.MId LIKE 'MJ40%'", "").Tables[0];
			Assert.Equal(new object[] { "J40A", "J40B" }, col(all, "GoodsMastId"));
			a = all.Rows[0];
			// Qty 8 is the GoodsDet quantity; VcSubTypePfix PUR is the Pfix of voucher type B2T.
			Assert.Equal(new object[] { 8m, "Item B2", "Box B2", "PB2", "PBJ40A", "MAN", "PUR" },
				new object[] { a["Qty"], a["ItName"], a["UnitName"], a["AcPfix"], a["PartyBillNo"], a["Abrv"], a["VcSubTypePfix"] });
			Assert.Equal(new object[] { "J40B" }, col(goodsDB.getGoodsTranList("2024-03-01", "2024-03-31", "J40L", "#ALL", "billmast.MId LIKE 'MJ40%'", "").Tables[0], "GoodsMastId"));
		}

		[Fact]
		public void tradeBillPostPassesItsNumberOnAndLoads()
		{
			// Prefix TR, suffix -A and width 2 give LETR01-A.
			Db.insert("NoMast", "NoMastId", "J41N", "Pfix", "TR", "Sfix", "-A", "NoWidth", 2);
			TradeDB tradeDB = new TradeDB();
			TradeDS ds = trade("J41B", "J41N", null);
			// tno is read before post, with no replanceTranNo, and is still expected on the linked
			// goods and reference rows.
			string tno = (string)ds.Tables["BillMast"].Rows[0]["TNO"];
			run(true, (t, db) => tradeDB.post(ds, EntryEnum.New, t, db));

			TradeDS loaded = new TradeDS();
			tradeDB.fillByID(loaded, "J41B");
			Assert.Equal("LETR01-A", loaded.Tables["BillMast"].Rows[0]["BillNo"]);
			DataRow g = loaded.Tables["GoodsMast"].Rows[0];
			// The helper set only the ids on this GoodsMast row; post is expected to copy the
			// bill's number parts and TNO into it.
			Assert.Equal(new object[] { "LETR01-A", "LETR", "01", "-A", tno }, new object[] { g["BillNo"], g["Pfix"], g["VcNo"], g["Sfix"], g["TNO"] });
			Assert.Equal(new object[] { "LETR01-A", tno }, new object[] { loaded.Tables["AcRefMast"].Rows[0]["RefNo"], loaded.Tables["ItRefMast"].Rows[0]["TNO"] });
			// One of the two ItRefMast rows keeps OWN, and the other is expected to hold the bill
			// number.
			Assert.Equal(new object[] { "OWN", "LETR01-A" }, col(loaded.Tables["ItRefMast"], "TrackNo", "ItRefMastId"));
			Assert.Equal(new object[] { 42m, "Sold J41B" }, new object[] { loaded.Tables["BillDet"].Rows[0]["Amount"], loaded.Tables["Narration"].Rows[0]["Narration"] });
			Assert.Equal("LETR01-A", Db.scalar("SELECT LogDesc FROM LogMast WHERE FactId = 'J41B'"));

			loaded.Tables["BillMast"].Rows[0]["RefNo"] = "R2";
			// After RefNo is changed and the bill reposted with Modify, the goods master's bill
			// number must be unchanged.
			run(true, (t, db) => tradeDB.post(loaded, EntryEnum.Modify, t, db));
			Assert.Equal("R2", Db.scalar("SELECT RefNo FROM BillMast WHERE BillMastId = 'J41B'"));
			Assert.Equal("LETR01-A", Db.scalar("SELECT BillNo FROM GoodsMast WHERE BillMastId = 'J41B'"));
		}

		[Fact]
		public void tradeLists()
		{
			TradeDB tradeDB = new TradeDB();
			// The order is inserted directly, so BillOrder can point at it without posting an
			// order.
			Db.insert("OrderMast", "OrderMastId", "J42O", "BillNo", "ORD-42", "PartyBillNo", "PO-42");
			TradeDS ds = trade("J42B", null, "42B");
			add(ds.Tables["BillOrder"], "BillOrderId", "J42BO", "BillMastId", "J42B", "OrderMastId", "J42O");
			// BillGoods points at J42BG, the GoodsMast row the trade helper adds, whose bill
			// number becomes M/42B/X.
			add(ds.Tables["BillGoods"], "BillGoodsId", "J42BG", "BillMastId", "J42B", "GoodsMastId", "J42BG");
			run(true, (t, db) => tradeDB.post(ds, EntryEnum.New, t, db));
			run(true, (t, db) => tradeDB.post(trade("J42C", null, "42C"), EntryEnum.New, t, db));
			// One ItRefDet and one AcRefDet line are flagged R = 1; the queries below expect only
			// J42X and J42D, and a count of 1.
			Db.insert("ItRefDet", "ItRefDetId", "J42X", "ItRefMastId", "J42BR", "EntryRefId", "J42BR");
			Db.insert("ItRefDet", "ItRefDetId", "J42Y", "ItRefMastId", "J42BR", "EntryRefId", "J42BR", "R", 1);
			Db.insert("AcRefDet", "AcRefDetId", "J42D", "AcRefMastId", "J42BAR");
			Db.insert("AcRefDet", "AcRefDetId", "J42E", "AcRefMastId", "J42BAR", "R", 1);

			Assert.Equal(new object[] { "J42C", "J42B" }, col(tradeDB.getTradeListByCondi("BillMast.BillMastId LIKE 'J42%'").Tables[0], "BillMastId"));
			DataRow row = tradeDB.getTradeListByCondi("BillMast.BillMastId = 'J42B'").Tables[0].Rows[0];
			Assert.Equal(new object[] { "M/42B/X", "Sub B2", "Party B2", "Customer J42B", "Sold J42B" }, new object[] { row["BillNo"], row["PartyAcno"], row["Account"], row["Name"], row["Narration"] });
			Assert.Equal("J42X", one(tradeDB.getEntryRefIdListByItRefmastIdList("'J42BR'"), "ItRefDetId"));
			Assert.Equal(1, tradeDB.getReccountByItRefMastId("'J42BR'"));
			Assert.Equal("MJ42B", one(tradeDB.getentityproperty("J42B"), "MId"));
			Assert.Equal("MJ42B", tradeDB.getMid("J42B"));
			Assert.Equal("Item B2", one(tradeDB.getItemnNoValueListByBillmastId("J42B"), "ItName"));
			Assert.Equal("Box B2", one(tradeDB.getUnitListByBillmastId("J42B"), "UnitName"));
			Assert.Equal(D, tradeDB.getBillDt("J42B"));
			Assert.Equal("BT-B2", one(tradeDB.getBatchNoListByBillmastId("J42B"), "BatchNo"));
			Assert.Equal("Sub B2", one(tradeDB.getAcSubNoListByBillmstId("J42B"), "Account"));
			Assert.Equal("J42D", one(tradeDB.getAcRefDetListByAcRefMastId("J42BAR"), "AcRefDetId"));
			// The whole ItemArray is compared, so the result must have exactly these three columns
			// in this order.
			Assert.Equal(new object[] { "J42O", "PO-42", "ORD-42" }, tradeDB.getBillOrderNoByBillmastID("J42B").Tables[0].Rows[0].ItemArray);
			Assert.Equal("M/42B/X", one(tradeDB.getBillGRNDNNoByBillmastID("J42B"), "BillNo"));
			Assert.Equal(6m, one(tradeDB.getBillDetListByBillmastID("J42B"), "Qty"));
			Assert.Equal("J42C", tradeDB.getByBillNo("M/42C/X"));
			Assert.Equal(new object[] { "J42B", "J42C" }, col(tradeDB.getBillDetailByID("J42B','J42C").Tables[0], "BillMastId"));
			// J42Z matches no bill, so two rows come back.
			Assert.Equal(2, tradeDB.getByBillMastID("J42B','J42C','J42Z").Tables[0].Rows.Count);
		}

		[Fact]
		public void tradeHistoryAndReports()
		{
			TradeDB tradeDB = new TradeDB();
			run(true, (t, db) => tradeDB.post(trade("J43A", null, "43A"), EntryEnum.New, t, db));
			TradeDS ds = trade("J43B", null, "43B");
			// Master and line dates move on a day, and the rate changes to 8, so J43B is the later
			// transaction.
			ds.Tables["BillMast"].Rows[0]["Dt"] = ds.Tables["BillDet"].Rows[0]["Dt"] = D.AddDays(1);
			ds.Tables["BillDet"].Rows[0]["Rate"] = 8m;
			run(true, (t, db) => tradeDB.post(ds, EntryEnum.New, t, db));

			Assert.Equal(new object[] { "J43B", "J43A" }, col(tradeDB.showHistory("billdet.itmastid = 'B2I' AND billmast.billmastid LIKE 'J43%'").Tables[0], "BillMastId"));
			DataTable list = tradeDB.getTradeTranList("2024-03-01", "2024-03-31", "B2L", "#ALL", "Billmast.MId LIKE 'MJ43%'", "").Tables[0];
			Assert.Equal(new object[] { "J43A", "J43B" }, col(list, "BillMastId"));
			DataRow a = list.Rows[0];
			// GoodsmastId comes back as an empty string, and Remark carries the narration text.
			Assert.Equal(new object[] { "", 6m, "Item B2", "PB2", "PBJ43A", "MAN", "PUR", "Sold J43A" },
				new object[] { a["GoodsmastId"], a["Qty"], a["ItName"], a["AcPfix"], a["PartyBillNo"], a["Abrv"], a["VcSubTypePfix"], a["Remark"] });
			// B2L is a location, not these bills' section (B2E), so filtering the section by it
			// gives no rows.
			Assert.Empty(tradeDB.getTradeTranList("2024-03-01", "2024-03-31", "#ALL", "B2L", "Billmast.MId LIKE 'MJ43%'", "").Tables[0].Rows);

			DataSet last = new DataSet();
			// Expected to fill a table named xx with one row, the latest bill J43B. VcPfix VG
			// comes from voucher type group B2G.
			tradeDB.fillLastTran(last, "Billmast.BillmastId LIKE 'J43%'");
			a = (DataRow)Assert.Single(last.Tables["xx"].Rows);
			Assert.Equal(new object[] { "J43B", 8m, "Party B2", "VG" }, new object[] { a["BillMastId"], a["Rate"], a["Account"], a["VcPfix"] });
		}

		[Fact]
		public void postsInTheCallersTransactionWriteNothingWhenItRollsBack()
		{
			// All four posts share series RBN, so the NoCounter check covers the number each one
			// took.
			Db.insert("NoMast", "NoMastId", "RBN", "NoWidth", 1);
			run(false, (t, db) => new PODB().post(po("RB1", "RBN", null), EntryEnum.New, t, db));
			run(false, (t, db) => new POClearDB().post(po("RB2", "RBN", null), EntryEnum.New, t, db));
			run(false, (t, db) => new GoodsDB().post(goods("RB3", "RBN", null), EntryEnum.New, t, db));
			run(false, (t, db) => new TradeDB().post(trade("RB4", "RBN", null), EntryEnum.New, t, db));
			// Every count, the series counter included, must be zero after the rollbacks. So
			// masters, references, log rows and numbering are all expected inside the caller's
			// transaction.
			Assert.Equal(0L, Db.scalar("SELECT (SELECT COUNT(*) FROM POMast WHERE POMastId LIKE 'RB%') + (SELECT COUNT(*) FROM PORefMast WHERE POMastId LIKE 'RB%')"
				+ " + (SELECT COUNT(*) FROM GoodsMast WHERE GoodsMastId LIKE 'RB%') + (SELECT COUNT(*) FROM ItRefMast WHERE ItRefMastId LIKE 'RB%')"
				+ " + (SELECT COUNT(*) FROM BillMast WHERE BillMastId LIKE 'RB%') + (SELECT COUNT(*) FROM LogMast WHERE FactId LIKE 'RB%')"
				+ " + (SELECT COUNT(*) FROM NoCounter WHERE NoMastId = 'RBN')"));
		}

		[Fact]
		public void manualNumbersAreComposedAndAUsedOneIsRefused()
		{
			// Each entry posts a master with a manual number through one of the four classes;
			// index i also picks the table checked below.
			Action<string, string>[] posts = {
				(id, no) => run(true, (t, db) => new PODB().post(po(id, null, no), EntryEnum.New, t, db)),
				(id, no) => run(true, (t, db) => new POClearDB().post(po(id, null, no), EntryEnum.New, t, db)),
				(id, no) => run(true, (t, db) => new GoodsDB().post(goods(id, null, no), EntryEnum.New, t, db)),
				(id, no) => run(true, (t, db) => new TradeDB().post(trade(id, null, no), EntryEnum.New, t, db)) };
			// POMast appears twice because both PODB and POClearDB write it; the distinct numbers
			// N0 and N1 keep them from clashing.
			string[] tables = { "POMast", "POMast", "GoodsMast", "BillMast" };
			for (int i = 0; i < posts.Length; i++)
			{
				// The spaces around the number are expected to be trimmed, giving M/N0/X from the
				// helper's M/ and /X.
				posts[i]("MN" + i + "A", " N" + i + " ");
				Assert.Equal("M/N" + i + "/X", Db.scalar("SELECT BillNo FROM " + tables[i] + " WHERE " + tables[i] + "Id = @p0", "MN" + i + "A"));
				// Reusing the number without spaces must throw DALException. Assert.Throws calls
				// the lambda at once, so it sees the current i.
				DALException e = Assert.Throws<DALException>(() => posts[i]("MN" + i + "B", "N" + i));
				Assert.Contains("Duplicate Number", e.Message);
				// The refused master must not reach the table.
				Assert.Null(Db.scalar("SELECT BillNo FROM " + tables[i] + " WHERE " + tables[i] + "Id = @p0", "MN" + i + "B"));
			}
		}

		/// <summary>
		/// Takes column names and values in alternation and stores a null value as DBNull.Value; an
		/// odd number of items fails at pairs[i + 1].
		/// </summary>
		private static DataRow add(DataTable table, params object[] pairs)
		{
			DataRow row = table.NewRow();
			for (int i = 0; i < pairs.Length; i += 2)
				row[(string)pairs[i]] = pairs[i + 1] ?? DBNull.Value;
			table.Rows.Add(row);
			return row;
		}

		// A document master (POMast, GoodsMast, BillMast): an automatic number of noMastId when vcNo is null, else M/vcNo/X.
		private static DataRow mast(DataSet ds, string table, string id, string noMastId, string vcNo)
		{
			// NoEntryType is 0 for an automatic number and 1 for a manual one, and a null noMastId
			// falls back to B2N. MId is M plus the id, the value getMid is expected to return.
			return add(ds.Tables[table], table + "Id", id, "NoMastId", noMastId ?? "B2N", "NoEntryType", vcNo == null ? 0 : 1,
				"LocId", "B2L", "SecId", "B2E", "Dt", D, "Pfix", "M/", "VcNo", vcNo, "Sfix", "/X", "VcTypeId", "B2G",
				"VcTypeSubId", "B2T", "AcMastId", "B2A", "AcSubId", "B2SA", "MId", "M" + id, "TNO", TranDB.getTranNo());
		}

		// A PO, or with clears a clearance drawing 4 from that PO's line.
		private static PODS po(string id, string noMastId, string vcNo, string clears = null)
		{
			PODS ds = new PODS();
			mast(ds, "POMast", id, noMastId, vcNo)["Remark"] = "R" + id;
			add(ds.Tables["PoAdd"], "PoAddId", id + "A", "POMastId", id, "Name", "Buyer " + id, "PartyBillNo", "PB" + id, "StockAge", 0);
			// A line for 10 at rate 5, worth 50, with discount 2, on sub account B2SA and head H1.
			add(ds.Tables["PODet"], "PODetId", id + "D", "POMastId", id, "SlNo", 1, "ItMastId", "B2I", "ItSubId", "B2S", "UnitId", "B2U",
				"AcSubId", "B2SA", "AcHeadId", "H1", "Qty", 10m, "Rate", 5m, "Amount", 50m, "Discount", 2m);
			// RefType is 1 for a clearance's reference and 0 for a PO's own.
			add(ds.Tables["PORefMast"], "PORefMastId", id + "R", "PORefBaseId", id + "R", "POMastId", id, "ItMastId", "B2I", "ItSubId", "B2S",
				"VcTypeId", "B2G", "AcMastId", "B2A", "AcSubId", "B2SA", "LocId", "B2L", "RefType", clears == null ? 0 : 1, "TrackNo", "OWN");
			// A PO's line points at its own reference with Qty 10. A clearance's line points at
			// clears + R with Qty -4, so the cleared PO's balance is expected to drop to 6.
			add(ds.Tables["PORefDet"], "PORefDetId", id + "RD", "PORefMastId", (clears ?? id) + "R", "PORefBaseId", (clears ?? id) + "R",
				"EntryRefId", id + "R", "POMastId", id, "ItMastId", "B2I", "SlNo", 1, "Rate", 5m, "Qty", clears == null ? 10m : -4m);
			return ds;
		}

		/// <summary>
		/// A goods note for 8 at rate 5, 40 in all, matching TotAmt, with discount 3 and one
		/// reference holding a single line of 8.
		/// </summary>
		private static GoodsDS goods(string id, string noMastId, string vcNo)
		{
			GoodsDS ds = new GoodsDS();
			mast(ds, "GoodsMast", id, noMastId, vcNo)["TotAmt"] = 40m;
			add(ds.Tables["GoodsAdd"], "GoodsAddId", id + "A", "GoodsMastId", id, "Name", "Supplier " + id, "PartyBillNo", "PB" + id, "StockAge", 0);
			add(ds.Tables["GoodsDet"], "GoodsDetId", id + "D", "GoodsMastId", id, "SlNo", 1, "ItMastId", "B2I", "ItSubId", "B2S",
				"UnitId", "B2U", "Qty", 8m, "Rate", 5m, "Amount", 40m, "Discount", 3m);
			add(ds.Tables["ItRefMast"], "ItRefMastId", id + "R", "GoodsMastId", id, "ItMastId", "B2I", "RefType", 0);
			add(ds.Tables["ItRefDet"], "ItRefDetId", id + "RD", "ItRefMastId", id + "R", "ItRefBaseId", id + "R", "GoodsMastId", id, "Qty", 8m);
			return ds;
		}

		/// <summary>
		/// A trade bill for 6 at rate 7, 42, with a matching AcRefMast amount. It also adds a
		/// GoodsMast row with only its ids and two ItRefMast rows, RefType 0 and RefType 1 with
		/// TrackNo OWN.
		/// </summary>
		private static TradeDS trade(string id, string noMastId, string vcNo)
		{
			TradeDS ds = new TradeDS();
			mast(ds, "BillMast", id, noMastId, vcNo)["RefNo"] = "REF" + id;
			add(ds.Tables["BillDet"], "BillDetId", id + "D", "BillMastId", id, "SlNo", 1, "Dt", D, "ItMastId", "B2I", "ItSubId", "B2S",
				"UnitId", "B2U", "AcSubId", "B2SA", "AcHeadId", "H1", "Qty", 6m, "Rate", 7m, "Amount", 42m);
			add(ds.Tables["BillAdd"], "BillAddId", id + "A", "BillMastId", id, "Name", "Customer " + id, "PartyBillNo", "PB" + id);
			add(ds.Tables["Narration"], "NarrationId", id + "N", "BillMastId", id, "Narration", "Sold " + id);
			add(ds.Tables["GoodsMast"], "GoodsMastId", id + "G", "BillMastId", id);
			add(ds.Tables["ItRefMast"], "ItRefMastId", id + "R", "BillMastId", id, "RefType", 0);
			add(ds.Tables["ItRefMast"], "ItRefMastId", id + "K", "BillMastId", id, "RefType", 1, "TrackNo", "OWN");
			add(ds.Tables["AcRefMast"], "AcRefMastId", id + "AR", "BillMastId", id, "AcMastId", "B2A", "Amount", 42m);
			return ds;
		}

		/// <summary>
		/// Opens a connection from a new DataBase, begins a transaction and passes both to post.
		/// The test fails unless post returns true; the transaction is then committed or rolled
		/// back as commit says, and the connection is disposed.
		/// </summary>
		private static void run(bool commit, Func<IDbTransaction, DataBase, bool> post)
		{
			DataBase db = new DataBase();
			using (IDbConnection conn = db.GetConnection())
			{
				IDbTransaction tran = conn.BeginTransaction();
				Assert.True(post(tran, db));
				if (commit) tran.Commit(); else tran.Rollback();
			}
		}

		/// <summary>
		/// Fails unless the first table has exactly one row, then returns that row's value for
		/// column.
		/// </summary>
		private static object one(DataSet ds, string column)
		{
			Assert.Single(ds.Tables[0].Rows);
			return ds.Tables[0].Rows[0][column];
		}
	}
}
