/*
 * Integration tests for the goods, order, item-reference, job-work, stock, linked-account and
 * debit-note data classes: each test seeds rows with Db.insert, calls query methods, and checks
 * the DataSets or scalars they return. Three helpers build the seed data: day fixes dates in
 * January 2024, goodsLot writes a full goods-in lot plus one billing row, and refDet writes one
 * purchase or sales movement of a lot. Each test uses its own id prefix (J48, SUB, SC, LP and so
 * on) to keep its rows apart in the shared database. Most expected balances are quantities in
 * minus quantities out, traced in the comments beside them.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;
using static DataAccess.Tests.Db;

namespace DataAccess.Tests
{
	/// <summary>
	/// xUnit runs the tests of one collection one at a time, so tests that share the database do
	/// not seed and query it in parallel.
	/// </summary>
	[Collection("db")]
	public class TrackingTests
	{
		/// <summary>
		/// n must be a valid January day (1 to 31), or the DateTime constructor throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private static DateTime day(int n)
		{
			return new DateTime(2024, 1, n);
		}

		/// <summary>
		/// Reads only the first table, so a DataSet with no tables throws here rather than giving
		/// an empty array.
		/// </summary>
		private static DataRow[] rows(DataSet ds)
		{
			return ds.Tables[0].Rows.Cast<DataRow>().ToArray();
		}

		// A goods-note lot p+"R"+n of item p+"I" in location L1: goods in on day 1, billed out on day 3.
		private static void goodsLot(string p, int n, decimal goods, decimal billed, string ac, string sub)
		{
			// Ids come from the prefix and lot number: for p = "J48" and n = 1 they are J48G1,
			// J48R1 and the item J48I shared by every lot of that prefix.
			string g = p + "G" + n, r = p + "R" + n, it = p + "I";
			// The goods master, its add-on row and its detail row all reuse the id g, so the
			// goods-in row below can point at g as both master and detail.
			Db.insert("GoodsMast", "GoodsMastId", g, "VcTypeId", p + "V", "AcMastId", ac, "AcSubId", sub, "LocId", "L1", "SecId", "S1", "Dt", day(1));
			Db.insert("GoodsAdd", "GoodsAddId", g, "GoodsMastId", g, "PartyBillNo", "PB" + n);
			Db.insert("GoodsDet", "GoodsDetId", g, "GoodsMastId", g, "SlNo", n);
			// The lot's reference carries track number p+"T"+n and stock book p+"B", which the
			// tests check or join to a StockBook row.
			Db.insert("ItRefMast", "ItRefMastId", r, "ItRefBaseId", r, "GoodsMastId", g, "ItMastId", it, "VcTypeId", p + "V", "AcMastId", ac,
				"AcSubId", sub, "LocId", "L1", "TrackNo", p + "T" + n, "PartyBillNo", "PB" + n, "Dt", day(1), "StockBookId", p + "B");
			// The goods-in row sets Qty and GoodsQty to goods at rate 2, which is where the
			// AvgRate of 2 checked later comes from.
			Db.insert("GoodsTrack", "GoodsTrackId", p + "K" + n, "ItRefMastId", r, "GoodsMastId", g, "GoodsDetId", g, "ItMastId", it,
				"VcTypeId", p + "V", "AcMastId", ac, "LocId", "L1", "Dt", day(1), "Qty", goods, "GoodsQty", goods, "Rate", 2m);
			// The billing row has no GoodsQty but FulFillQty = billed on day 3, and all lots of
			// one prefix share the bill master p+"BM". So lot 1 with goods 10 and billed 4 leaves
			// 6 pending, and lot 2 with goods 5 and billed 5 leaves 0.
			Db.insert("GoodsTrack", "GoodsTrackId", p + "F" + n, "ItRefMastId", r, "BillMastId", p + "BM", "BillDetId", p + "BD" + n,
				"ItMastId", it, "LocId", "L1", "Dt", day(3), "Qty", billed, "FulFillQty", billed);
		}

		// One item-reference movement of lot r: purchase (in) or sales (out) quantities q, m, t.
		private static void refDet(string id, string r, string item, string loc, int d, decimal q, decimal m, decimal t, bool sale, params object[] more)
		{
			// The quantities are written twice: once to the plain Qty, MQty and TQty columns, and
			// once to either the sales or the purchase set, chosen by sale. Base and entry
			// references both equal the lot id r.
			object[] pairs = new object[] { "ItRefDetId", id, "ItRefMastId", r, "ItRefBaseId", r, "EntryRefId", r, "ItMastId", item, "LocId", loc,
				"Dt", day(d), "Qty", q, "MQty", m, "TQty", t, sale ? "SalesQty" : "PurchQty", q, sale ? "MSalesQty" : "MPurchQty", m,
				sale ? "TSalesQty" : "TPurchQty", t };
			// Extra name/value pairs go after the fixed ones, so callers can add party, bill,
			// goods or mandi links.
			Db.insert("ItRefDet", pairs.Concat(more).ToArray());
		}

		[Fact]
		public void pendingGoodsNotesListOnlyUnbilledQuantities()
		{
			// Only lot 1 stays pending: 10 in less 4 billed is 6. Lot 2 is fully billed (5 less
			// 5).
			Db.insert("ItMast", "ItMastId", "J48I", "ItName", "Rice", "Type", 2, "BasicUnitId", "J48U");
			Db.insert("Unit", "UnitId", "J48U", "UnitName", "Kg");
			Db.insert("AcMast", "AcMastId", "J48A", "Name", "Party 48");
			Db.insert("VoucherBillTypeGrp", "VoucherBillTypeId", "J48V", "Name", "GRN", "Pfix", "GR");
			Db.insert("StockBook", "StockBookId", "J48B", "Name", "Main");
			goodsLot("J48", 1, 10m, 4m, "J48A", null);
			goodsLot("J48", 2, 5m, 5m, "J48A", null);
			GoodsTrackDB db = new GoodsTrackDB();

			// Only J48G1 is expected, so the goods note whose lot balance is 0 is left out.
			DataSet notes = db.getGrnDnNoPendingList("J48V", "J48A", null, "L1", "S1");
			Assert.Equal(new object[] { "J48G1" }, col(notes, "GoodsMastId"));
			Assert.Equal("PB1", rows(notes)[0]["PartyBillNo"]);
			// The goods ids arrive as one string with the inner quotes already written. J48G2 is
			// in the list, yet only one row comes back because its balance is 0.
			DataRow lot = rows(db.getGRNDNPendingList("J48V", "J48G2, 'J48G1'", "J48A", "", "J48I")).Single();
			// BalQty is 6 (10 less 4), AvgRate is the rate 2 set on the goods-in row, and UnitName
			// comes from the item's BasicUnitId J48U.
			Assert.Equal(new object[] { "J48R1", 6m, 2m, "Kg" }, new object[] { lot["ItRefMastId"], lot["BalQty"], lot["AvgRate"], lot["UnitName"] });
			lot = rows(db.getGrnDnTrackNo("J48V", "J48A", "", "J48I", "L1", "S1", "J48G1")).Single();
			Assert.Equal(new object[] { "J48T1", 6m, "Main", "GR" }, new object[] { lot["TrackNo"], lot["BalQty"], lot["StockBookName"], lot["VcPfix"] });
			// getPendingList takes a raw condition on PendingGrn. VctypeName "GRN" is the Name of
			// voucher type J48V.
			lot = rows(db.getPendingList("PendingGrn.ItMastId = 'J48I'")).Single();
			Assert.Equal(new object[] { "J48R1", 6m, "GRN" }, new object[] { lot["ItRefMastId"], lot["BalQty"], lot["VctypeName"] });
			// The condition GoodsQty > 0 matches the goods-in rows of both lots, so J48T2 is
			// listed even though it is fully billed.
			DataSet track = db.getGoodsTrackPendingList("GoodsTrack.ItMastId = 'J48I' AND GoodsTrack.GoodsQty > 0");
			Assert.Equal(new object[] { "J48T1", "J48T2" }, col(track, "TrackNo"));
			Assert.Equal("Rice", rows(track)[0]["ItemName"]);
			// The billing row of lot 1 has bill detail J48BD1, which leads back to track J48T1.
			Assert.Equal("J48T1", rows(db.getGrnDnTrackNoByBillDetId("J48BD1", "J48I")).Single()["TrackNo"]);
			// The ORDER BY is written inside the condition string. The expected balances are 6 for
			// R1 and 0 for R2.
			DataSet sums = db.getByCondi("ItRefMastId IN ('J48R1','J48R2') ORDER BY ItRefMastId");
			Assert.Equal(new object[] { 6m, 0m }, col(sums, "BalQty"));
			// Both billing rows share bill master J48BM. They are sorted here because the query's
			// row order is not fixed.
			Assert.Equal(new object[] { 4m, 5m }, col(db.getByBillMastID("J48BM"), "Qty").OrderBy(q => q).ToArray());
			Assert.Equal("J48A", rows(db.getByItRefMastID("J48R1")).Single()["AcMastId"]);
		}

		[Fact]
		public void unrealisedStockIsGoodsLessBilledUpToTheDate()
		{
			// No item, unit or account rows are seeded in this test; the unrealised-stock queries
			// are expected to work from the lot rows alone.
			goodsLot("J49", 1, 10m, 4m, "J49A", null);
			goodsLot("J49", 2, 5m, 5m, "J49A", null);
			GoodsTrackDB db = new GoodsTrackDB();

			// "#ALL" covers every location, and a null date means no cutoff. Lot 1 holds 10 less 4
			// = 6, and lot 2 drops out at 0.
			DataRow lot = rows(db.getPartyWiseUnRealisedStockList("J49I", "#ALL", null)).Single();
			Assert.Equal(new object[] { "J49R1", 6m }, new object[] { lot["ItRefMastId"], lot["StockQty"] });
			// With a cutoff of 2 January, before the day-3 billing, both lots still show their
			// full goods quantities of 10 and 5.
			Assert.Equal(new object[] { 10m, 5m }, col(db.getPartyWiseUnRealisedStockList("J49I", "L1", "2024-01-02"), "StockQty").OrderByDescending(q => q).ToArray());
			// Both lots are in L1, so asking for L2 gives no rows.
			Assert.Empty(rows(db.getPartyWiseUnRealisedStockList("J49I", "L2", null)));
			DataSet moves = db.getUnRealisedStockListByRefMastID("J49I", "J49R1", "#ALL", "");
			// Lot R1 has two movements: the goods-in row with GoodsQty 10, and the billing row
			// whose null GoodsQty is mapped to 0 before comparing.
			Assert.Equal(new object[] { 10m, 0m }, col(moves, "GoodsQty").Select(q => q == DBNull.Value ? 0m : q).ToArray());
			Assert.Equal(new object[] { DBNull.Value, 4m }, col(moves, "FulfillQty"));
			// With the cutoff before day 3, only the goods-in movement is left.
			Assert.Single(rows(db.getUnRealisedStockListByRefMastID("J49I", "J49R1", "L1", "2024-01-02")));
		}

		[Fact]
		public void pendingOrdersAreOrderedLessFulfilled()
		{
			Db.insert("ItMast", "ItMastId", "J50I", "ItName", "Oil", "Type", 2);
			Db.insert("Unit", "UnitId", "J50U", "UnitName", "Litre");
			Db.insert("ItSub", "ItSubId", "J50S", "ItMastId", "J50I", "BatchNo", "B-50");
			for (int n = 1; n <= 2; n++)
			{
				Db.insert("OrderMast", "OrderMastId", "J50O" + n, "VcTypeId", "J50V", "AcMastId", "J50A", "BillNo", "O/" + n);
				Db.insert("OrdTrackMast", "OrdTrackMastId", "J50M" + n, "OrderMastId", "J50O" + n, "ItMastId", "J50I", "ItBatchMastId", "J50S",
					"UnitId", "J50U", "Qty", 10m, "VcTypeId", "J50V", "AcMastId", "J50A", "TrackNo", "J50T" + n);
				Db.insert("OrdTrackDet", "OrdTrackDetId", "J50D" + n, "OrdTrackMastId", "J50M" + n, "BillMastId", "J50B", "BillDetId", "J50BD" + n, "Qty", n * 5m - 1);
			}
			Db.insert("OrdTrackDet", "OrdTrackDetId", "J50D3", "OrdTrackMastId", "J50M2", "Qty", 1m);
			OrderTrackDB db = new OrderTrackDB();

			// Only order O1 has an open line, so O2 is left out of the pending order numbers.
			Assert.Equal(new object[] { "J50O1" }, col(db.getOrdNoPendingList("J50V", "J50A", ""), "OrderMastId"));
			// O2 is in the id list but has no open balance. The unit, batch and item name come
			// from the Unit, ItSub and ItMast rows.
			DataRow line = rows(db.getOrdPendingList("J50V", "J50O2, 'J50O1'", "J50A", "", "J50I")).Single();
			Assert.Equal(new object[] { "J50M1", 6m, "Litre", "B-50", "Oil" }, new object[] { line["OrdTrackMastId"], line["BalQty"], line["UnitName"], line["BatchNo"], line["ItName"] });
			line = rows(db.getOrdTrackNo("J50V", "J50A", "", "J50I", "J50O1")).Single();
			Assert.Equal(new object[] { "J50T1", 6m }, new object[] { line["TrackNo"], line["BalQty"] });
			Assert.Equal("J50T2", rows(db.getOrdTrackNoByBillDetId("J50BD2")).Single()["TrackNo"]);
			// Balances in OrdTrackMastId order: M1 has 6, M2 has 0.
			Assert.Equal(new object[] { 6m, 0m }, col(db.getByCondi("OrdTrackMastId LIKE 'J50M%' ORDER BY OrdTrackMastId"), "BalQty"));
			// J50D3 has no BillMastId, so only the two billed details (4 and 9) belong to J50B.
			Assert.Equal(new object[] { 4m, 9m }, col(db.getByBillMastID("J50B"), "Qty").OrderBy(q => q).ToArray());
			Assert.Equal("J50U", rows(db.getByOrderTrackMastID("J50M1")).Single()["UnitId"]);
		}

		[Fact]
		public void itemReferencesFollowTheLotsMovements()
		{
			Db.insert("ItMast", "ItMastId", "J51I", "ItName", "Tea", "Type", 2);
			Db.insert("AcMast", "AcMastId", "J51S", "Account", "S-51", "Name", "Sub 51", "AcType", 2);
			Db.insert("Rack", "RackId", "J51K", "Name", "Rack 51");
			Db.insert("StockBook", "StockBookId", "J51B", "Name", "Main");
			Db.insert("LocSec", "LocSecId", "J51L", "Name", "Shop 51");
			Db.insert("VoucherBillTypeGrp", "VoucherBillTypeId", "J51V", "Pfix", "P51");
			Db.insert("ItRefMast", "ItRefMastId", "J51R", "ItRefBaseId", "J51R", "ItMastId", "J51I", "StockBookId", "J51B", "VcTypeId", "J51V",
				"AcMastId", "J51A", "AcSubId", "J51S", "LocId", "J51L", "TrackNo", "T51", "Dt", day(5));
			object[] common = { "AcMastId", "J51A", "AcSubId", "J51S", "RackId", "J51K", "WorkId", "J51W" };
			// Movements of lot J51R: 10 in on day 5 against a goods note, 4 out on day 7 against a
			// bill with Flag 1, then 2 in on day 9 against a mandi entry. Balance: 10 - 4 + 2 = 8.
			refDet("J51D1", "J51R", "J51I", "J51L", 5, 10m, 0m, 0m, false, common.Concat(new object[] { "GoodsMastId", "J51G", "GoodsDetId", "J51GD" }).ToArray());
			refDet("J51D2", "J51R", "J51I", "J51L", 7, 4m, 0m, 0m, true, common.Concat(new object[] { "BillMastId", "J51BM", "BillDetId", "J51BD", "Flag", 1 }).ToArray());
			refDet("J51D3", "J51R", "J51I", "J51L", 9, 2m, 0m, 0m, false, common.Concat(new object[] { "MandiMastId", "J51MM", "MandiDetId", "J51MD" }).ToArray());
			Db.insert("BillMast", "BillMastId", "J51BM", "LocId", "J51L", "Dt", day(7));
			Db.insert("BillDet", "BillDetId", "J51BD", "BillMastId", "J51BM", "ItMastId", "J51I", "SalesQty", 4m);
			ItRefDB db = new ItRefDB();

			// Besides BalQty 8, the row brings names joined from Rack, the sub-account AcMast row,
			// LocSec (as TranLocName) and the voucher type's Pfix.
			DataRow lot = rows(db.getPendingItRefList("J51I", "J51B", "J51L")).Single();
			Assert.Equal(new object[] { 8m, "Rack 51", "Sub 51", "Shop 51", "P51" }, new object[] { lot["BalQty"], lot["RackName"], lot["Name"], lot["TranLocName"], lot["VcPfix"] });
			// A 31 January cutoff takes in all three movements, so the balance stays 8.
			Assert.Equal(8m, rows(db.getAllPendingItRefList("2024-01-31", "ItAll.ItMastId = 'J51I'", "J51W", "J51L")).Single()["BalQty"]);
			// The 8 January cutoff drops the day-9 mandi purchase, leaving the day-5 and day-7
			// quantities.
			Assert.Equal(new object[] { 10m, 4m }, col(db.getItRefListByRefMastID("J51I", "J51R", "#ALL", "2024-01-08"), "Qty"));
			// The expected single row carries 4, the quantity of the day-7 sale.
			Assert.Equal(new object[] { 4m }, col(db.getListByPartyAndItem("J51A", "J51S", "J51I", "J51W", "J51L"), "BalQty"));
			Assert.Equal(2, rows(db.getPreturnListByPartyAndItem("J51A", "J51S", "J51I", "J51W", "J51L")).Length);
			// The two purchases (2 and 10) are expected as separate rows. They are sorted because
			// the row order is not fixed.
			Assert.Equal(new object[] { 2m, 10m }, col(db.getAgainstListByItem("J51I", "J51W", "J51L"), "BalQty").OrderBy(q => q).ToArray());
			Assert.Equal("T51", rows(db.getItRefListByBillDetId("J51BD", "J51I")).Single()["TrackNo"]);
			// The overload with a flag is expected to match the Flag 1 set on sale J51D2, and no
			// row when the flag is 0.
			Assert.Single(rows(db.getItRefListByBillDetId("J51BD", "J51I", 1)));
			Assert.Empty(rows(db.getItRefListByBillDetId("J51BD", "J51I", 0)));
			Assert.Equal("Rack 51", rows(db.getItRefListByGoodsDetId("J51GD", "J51I")).Single()["RackName"]);
			// Mandi detail J51MD belongs to movement J51D3, dated day 9.
			Assert.Equal(day(9), rows(db.getItRefListByMandiDetId("J51MD", "J51I")).Single()["Dt"]);
			Assert.Equal(new object[] { "J51D2" }, col(db.getByBillMastID("J51BM"), "ItRefDetId"));
			Assert.Equal(new object[] { "J51D1" }, col(db.getByGoodsMastID("J51G"), "ItRefDetId"));
			Assert.Equal(8m, rows(db.getByItRefmastId("J51R")).Single()["BalQty"]);
			Assert.Equal("Main", rows(db.getItRefMastByItRefmastId("J51R")).Single()["StockBookName"]);
			// An unknown lot gives an empty string rather than null.
			Assert.Equal(new string[] { "T51", "" }, new string[] { db.getTrackNoByItRefmastId("J51R"), db.getTrackNoByItRefmastId("J51X") });
			Assert.Equal("J51B", rows(db.getByID("J51R")).Single()["StockBookId"]);
			// The first argument names the parent column to filter on.
			Assert.Equal(new object[] { "J51R" }, col(db.getByParentIdFiled("GoodsMastId", "J51G"), "ItRefBaseId"));
			Assert.Equal(new object[] { 4m }, col(db.getListByPartyAndTrack("J51A", "J51S", "J51BM", null, null), "Qty"));
			Assert.Equal(3, rows(db.getDetRowsByItRefMastId("J51R")).Length);
			// 10 + 4 + 2 = 16, so Qty holds the sale as a positive number, not a negative one.
			Assert.Equal(16m, rows(db.getAllDetRowsByItRefMastId("J51R")).Sum(r => (decimal)r["Qty"]));
			// January's sales for the item at J51L are the single 4 sold on day 7.
			Assert.Equal(4m, rows(db.getMonthwiseRefStock("J51I", "J51L", "2024-01-01", "2024-01-31")).Single()["SalesQty"]);
			Assert.Equal("Tea", rows(db.getItemnNoValueListByBillmastId("J51BM")).Single()["ItName"]);
			Assert.Equal("S-51", rows(db.getAcSubNoListByBillmstId("J51BM")).Single()["Account"]);
		}
		[Fact]
		public void jobWorkReferencesBalancePerPartyAndWork()
		{
			Db.insert("ItMast", "ItMastId", "J52I", "ItName", "Cotton", "Type", 2, "BasicUnitId", "J52U");
			Db.insert("Unit", "UnitId", "J52U", "UnitName", "Bale");
			Db.insert("AcMast", "AcMastId", "J52S", "Name", "Worker 52", "AcType", 2);
			Db.insert("MandiMast", "MandiMastId", "J52M", "MId", "M52");
			Db.insert("ItRefMast", "ItRefMastId", "J52R", "ItRefBaseId", "J52R", "MandiMastId", "J52M", "ItMastId", "J52I", "AcMastId", "J52A",
				"AcSubId", "J52S", "LocId", "J52L", "TrackNo", "T52", "Dt", day(2));
			object[] common = { "AcMastId", "J52A", "AcSubId", "J52S", "WorkId", "J52W", "MandiMastId", "J52M" };
			// Job-work lot J52R: 9 in on day 2, 4 out on day 4, so 5 remains. Both rows carry work
			// J52W and mandi J52M.
			refDet("J52D1", "J52R", "J52I", "J52L", 2, 9m, 0m, 0m, false, common);
			refDet("J52D2", "J52R", "J52I", "J52L", 4, 4m, 0m, 0m, true, common);
			// A goods-track row with GoodsQty 9 is tied to the same lot and mandi.
			Db.insert("GoodsTrack", "GoodsTrackId", "J52K", "ItRefMastId", "J52R", "MandiMastId", "J52M", "GoodsQty", 9m);
			ItRefJobDB db = new ItRefJobDB();

			Assert.Equal(new object[] { "J52D1", "J52D2" }, col(db.getByMandiMastID("J52M"), "ItRefDetId").OrderBy(i => i).ToArray());
			Assert.Equal(new object[] { 5m }, col(db.getPendingItRefJobList("J52A", "J52S", "J52W"), "BalQty"));
			// Empty party and null sub are expected still to list J52R for work J52W, exactly
			// once.
			Assert.Single(rows(db.getPendingItRefJobList("", null, "J52W")), r => (string)r["ItRefMastId"] == "J52R");
			Assert.Equal(new object[] { 5m }, col(db.getAganistListByParty("J52A", ""), "BalQty"));
			Assert.Equal(new object[] { "J52M" }, col(db.getGrnDnNoPendingList("J52A", "J52S", "J52L"), "MandiMastId"));
			// The list string here quotes the first id, not the last. J52X matches nothing, so
			// only J52M's lot comes back.
			DataRow lot = rows(db.getGRNDNPendingList("'J52M', J52X")).Single();
			Assert.Equal(new object[] { 5m, "Bale", "T52" }, new object[] { lot["BalQty"], lot["UnitName"], lot["TrackNo"] });
			Assert.Equal(new object[] { 5m }, col(db.getPendingItRefJobListByItmastID("J52I", "J52W"), "BalQty"));
			// getMid returns the MId column of the mandi master, "M52".
			Assert.Equal("M52", db.getMid("J52M"));
			lot = rows(db.getJWAganistListByParty("J52A", "J52S", "J52I", "J52L")).Single();
			Assert.Equal(new object[] { 5m, "Worker 52" }, new object[] { lot["BalQty"], lot["Name"] });
		}

		[Fact]
		public void currentStockIsPurchasesLessSales()
		{
			Db.insert("LocSec", "LocSecId", "J53L1", "Name", "Shop");
			Db.insert("LocSec", "LocSecId", "J53L2", "Name", "Store");
			// Item J53I at J53L1 has 10 in and 3 out, so it holds 7; at J53L2 it has 5 in. Total
			// 12.
			refDet("J53D1", "J53R", "J53I", "J53L1", 2, 10m, 0m, 0m, false);
			refDet("J53D2", "J53R", "J53I", "J53L1", 4, 3m, 0m, 0m, true);
			refDet("J53D3", "J53R", "J53I", "J53L2", 6, 5m, 0m, 0m, false);
			ITStockDB db = new ITStockDB();

			Assert.Equal(12m, db.getCurrentItStock("ItMastId = 'J53I'"));
			// An item with no movements gives 0, not null or an exception.
			Assert.Equal(0m, db.getCurrentItStock("ItMastId = 'J53X'"));
			DataSet locs = db.getCurrentItStockLocWise("Trig_CurItem.ItMastId = 'J53I'");
			// Rows are sorted by LocName because the query's order is not fixed. PhyBalQty is 7 at
			// Shop and 5 at Store.
			Assert.Equal(new object[] { "Shop", 7m, "Store", 5m }, rows(locs).OrderBy(r => r["LocName"]).SelectMany(r => new object[] { r["LocName"], r["PhyBalQty"] }).ToArray());
			// A cutoff of 4 January leaves the 10 in and 3 out at Shop, since the Store purchase
			// is on day 6: 10 - 3 = 7.
			Assert.Equal(7m, db.getItAcStock("ItMastId = 'J53I' AND Dt <= '2024-01-04'"));
		}

		[Fact]
		public void linkedAccountsOfASubAccountWithOpeningBalance()
		{
			Db.insert("AcMast", "AcMastId", "J54A", "Account", "Debtors 54", "LinkSub", 1);
			Db.insert("AcMast", "AcMastId", "J54N", "Account", "Plain 54");
			// Each voucher is account, day, Dr, Cr. J54A has Cr 100 on day 1, Dr 30 on day 10, Cr
			// 50 on day 12 and Cr 7 on day 25. J54N has Cr 9 on day 10.
			object[][] vouchers = { new object[] { "J54A", 1, 0m, 100m }, new object[] { "J54A", 10, 30m, 0m }, new object[] { "J54A", 12, 0m, 50m },
				new object[] { "J54A", 25, 0m, 7m }, new object[] { "J54N", 10, 0m, 9m } };
			for (int i = 0; i < vouchers.Length; i++)
				Db.insert("Voucher", "VoucherId", "J54V" + i, "AcMastId", vouchers[i][0], "AcHeadId", "J54H", "AcSubId", "J54S", "Dt", day((int)vouchers[i][1]),
					"Dr", vouchers[i][2], "Cr", vouchers[i][3], "LocId", "L1", "SecId", "S1");

			// Only J54A has LinkSub set, and it is expected as the single row. The period runs
			// from 5 to 20 January, and the year opens on 1 January.
			DataRow ac = rows(new LinkListDB().getLinkedListByAcMastID("J54S", "2024-01-05", "2024-01-20", "2024-01-01", "L1", "S1")).Single();
			// OpBal 100 is the day-1 credit before the period. Dr 30 and Cr 50 fall inside it, and
			// the day-25 credit is left out. ClBal = 100 + 50 - 30 = 120, so credits count as
			// positive.
			Assert.Equal(new object[] { "Debtors 54", 120m, 50m, 30m, 100m }, new object[] { ac["Account"], ac["ClBal"], ac["Cr"], ac["Dr"], ac["OpBal"] });
		}

		[Fact]
		public void debitNoteTermsListTheirLiveSubAccounts()
		{
			Db.insert("AcMast", "AcMastId", "J55S", "Account", "S-55", "Name", "Sub 55", "AcType", 2);
			// Of the three terms, only T1 is expected: T2 has R set to 1, and T3 belongs to
			// another master, J55O.
			Db.insert("DNoteTerm", "DNoteTermId", "J55T1", "QuotMastId", "J55N", "AcMastId", "J55A", "AcHeadId", "J55H", "AcSubId", "J55S");
			Db.insert("DNoteTerm", "DNoteTermId", "J55T2", "QuotMastId", "J55N", "AcMastId", "J55B", "AcSubId", "J55S", "R", 1);
			Db.insert("DNoteTerm", "DNoteTermId", "J55T3", "QuotMastId", "J55O", "AcMastId", "J55C", "AcSubId", "J55S");

			DataRow term = rows(new DNoteTermDB().getSubNoValuelistByDNoteMastId("J55N")).Single();
			Assert.Equal(new object[] { "S-55", "Sub 55", "J55A", "J55H" }, new object[] { term["Account"], term["Name"], term["AcMastId"], term["AcHeadId"] });
		}

		[Fact]
		public void anAccountWithSubAccountsListsOnlyTheGivenSubAccount()
		{
			Db.insert("AcMast", "AcMastId", "SUBA", "LinkSub", 1);
			// Billed 0 leaves the full 10 pending on a lot whose account uses sub-accounts, with
			// sub-account SUBS.
			goodsLot("SUB", 1, 10m, 0m, "SUBA", "SUBS");
			Db.insert("OrderMast", "OrderMastId", "SUBO", "VcTypeId", "SUBV", "AcMastId", "SUBA", "AcSubId", "SUBS");
			Db.insert("OrdTrackMast", "OrdTrackMastId", "SUBM", "OrderMastId", "SUBO", "Qty", 3m, "VcTypeId", "SUBV", "AcMastId", "SUBA", "AcSubId", "SUBS");
			GoodsTrackDB goods = new GoodsTrackDB();
			OrderTrackDB orders = new OrderTrackDB();

			// An empty or missing sub-account is expected to hide the lots and orders of account
			// SUBA, which has LinkSub 1. Naming SUBS brings them back.
			Assert.Empty(rows(goods.getGrnDnNoPendingList("SUBV", "SUBA", "", null, null)));
			Assert.Single(rows(goods.getGrnDnNoPendingList("SUBV", "SUBA", "SUBS", null, null)));
			Assert.Empty(rows(goods.getGRNDNPendingList("SUBV", "", "SUBA", "", "")));
			Assert.Single(rows(goods.getGRNDNPendingList("SUBV", "", "SUBA", "SUBS", "")));
			Assert.Empty(rows(orders.getOrdNoPendingList("SUBV", "SUBA", "")));
			Assert.Single(rows(orders.getOrdNoPendingList("SUBV", "SUBA", "SUBS")));
		}

		[Fact]
		public void pendingItemReferencesCountTheItemsStockQuantity()
		{
			// StockCount chooses which quantity counts toward the balance. Each lot below fills
			// only one of MQty, TQty and Qty.
			Db.insert("ItMast", "ItMastId", "SCI", "Type", 2, "StockCount", "M");
			refDet("SCD1", "SCR1", "SCI", "SCL", 1, 0m, 5m, 0m, false);
			refDet("SCD2", "SCR2", "SCI", "SCL", 1, 0m, 0m, 7m, false);
			refDet("SCD3", "SCR3", "SCI", "SCL", 1, 3m, 0m, 0m, false);
			foreach (string r in new string[] { "SCR1", "SCR2", "SCR3" })
				Db.insert("ItRefMast", "ItRefMastId", r, "ItMastId", "SCI", "Dt", day(1));
			ItRefDB db = new ItRefDB();

			// With StockCount "M", only the lot with MQty 5 is pending.
			Assert.Equal(new object[] { "SCR1" }, col(db.getPendingItRefList("SCI", "", "SCL"), "ItRefMastId"));
			Db.scalar("UPDATE ItMast SET StockCount = 't' WHERE ItMastId = 'SCI'");
			// With StockCount "t", only the lot with TQty 7 is pending. Here the stock book is
			// passed as null rather than "".
			Assert.Equal(new object[] { "SCR2" }, col(db.getPendingItRefList("SCI", null, "SCL"), "ItRefMastId"));
			Db.scalar("UPDATE ItMast SET StockCount = NULL WHERE ItMastId = 'SCI'");
			// With StockCount NULL, the plain Qty 3 lot is the pending one.
			Assert.Equal(new object[] { "SCR3" }, col(db.getPendingItRefList("SCI", "", "SCL"), "ItRefMastId"));
		}

		[Fact]
		public void listByPartyTakesTheLatestTrackedLotsOfThatSubAccount()
		{
			// Each lot is id, sub-account, track number and day. LPR3 has sub-account LPS, and
			// LPR4 has an empty track number.
			string[][] lots = { new[] { "LPR1", null, "A", "1" }, new[] { "LPR2", null, "B", "3" }, new[] { "LPR3", "LPS", "C", "2" }, new[] { "LPR4", null, "", "4" } };
			foreach (string[] l in lots)
			{
				Db.insert("ItRefMast", "ItRefMastId", l[0], "AcMastId", "LPA", "AcSubId", l[1], "TrackNo", l[2], "Dt", day(int.Parse(l[3])));
				refDet(l[0] + "D", l[0], "LPI", "L1", 1, 1m, 0m, 0m, false);
			}
			// Selling 1 on day 2 nets lot LPR1 to 0.
			refDet("LPR1E", "LPR1", "LPI", "L1", 2, 1m, 0m, 0m, true);
			ItRefDB db = new ItRefDB();

			// The expected rows are B (day 3) then A (day 1), newest first. A stays in though its
			// lot nets to 0. LPR3 is left out for its sub-account and LPR4 for its empty track.
			Assert.Equal(new object[] { "B", "A" }, col(db.getListByParty("LPA", null), "TrackNo"));
			// The extra argument 1 keeps only the newest lot, B.
			Assert.Equal(new object[] { "B" }, col(db.getListByParty("LPA", null, 1), "TrackNo"));
			// Naming sub-account LPS leaves only lot LPR3, track C.
			Assert.Equal(new object[] { "C" }, col(db.getListByParty("LPA", "LPS"), "TrackNo"));
		}
	}
}
