/*
 * Tests the document DB classes (delivery orders, quotations, orders, Form 515, provisions and
 * rate entries) against the shared database. The static constructor inserts once the master rows
 * that doc, det and rates build on: a unit, an item group with two items, one batch, a party
 * account and location DA-L with prefix "A". Each test then posts documents through its DB class,
 * reloads them with fillByID and checks the generated numbers, lists and lookups against values
 * worked out from those rows. The col and scalar calls are Db's, brought in by using static.
 */
using System;
using System.Data;
using Common;
using Xunit;
using static DataAccess.Tests.Db;

namespace DataAccess.Tests
{
	[Collection("db")]
	public class DocumentATests
	{
		/// <summary>
		/// D is 1 April 2024; later dates are offsets from it, so D.AddDays(10) is 11 April and
		/// D.AddDays(20) is 21 April.
		/// </summary>
		static readonly DateTime D = new DateTime(2024, 4, 1);

		/// <summary>
		/// Runs once, before this class's first test, so every test here shares these rows.
		/// </summary>
		static DocumentATests()
		{
			Db.insert("Unit", "UnitId", "DA-U", "UnitName", "Box DA");
			Db.insert("ItMast", "ItMastId", "DA-G", "ItName", "Tools DA", "Type", 1);
			Db.insert("ItMast", "ItMastId", "DA-I", "ItName", "Widget DA", "CitCode", "W-DA", "ItParentId", "DA-G", "Type", 2, "UnitId", "DA-U");
			Db.insert("ItMast", "ItMastId", "DA-J", "ItName", "Gadget DA", "CitCode", "G-DA", "ItParentId", "DA-G", "Type", 2, "UnitId", "DA-U");
			Db.insert("ItSub", "ItSubId", "DA-S", "ItMastId", "DA-I", "BatchNo", "B-DA");
			Db.insert("AcMast", "AcMastId", "DA-C", "Account", "Party DA", "Name", "Party DA", "AcType", 2, "CstNo", "CST-DA");
			// DA-L's prefix "A" comes first in the numbers of documents at that location, for
			// example "ABDO/005/24".
			Db.insert("LocSec", "LocSecId", "DA-L", "Name", "Loc DA", "BrPfix", "A");
		}

		/// <summary>A DOMast or QuotMast row (location DA-L, branch prefix "A").</summary>
		static DataRow doc(DataSet ds, string table, string id, string noMastId, int entryType, string secId, string pfix, string vcNo, string sfix)
		{
			// Values go in the mast table's column order: location DA-L, date D, the three
			// manual-number parts, account DA-C twice, and MId "M" plus id, which the
			// getentityproperty checks read back.
			return ds.Tables[table].Rows.Add(id, noMastId, entryType, "DA-L", secId, D, null, pfix, vcNo, sfix, "#V", null, "DA-C", "DA-C", "M" + id, 0, 0);
		}

		static void det(DataSet ds, string table, string mastId, string id, int slNo, string item, string sub)
		{
			// Each detail uses unit DA-U, head DA-H and account DA-C; the quotation test reads
			// DA-H back as AcHeadId.
			ds.Tables[table].Rows.Add(id, mastId, slNo, item, sub, "DA-U", "DA-H", "DA-C", 5m, 2m, 10m, 0m, 0m, 5m, 0.5m, 0, 0);
		}

		static DODS newDO(string id, string noMastId, int entryType, string secId, string pfix, string vcNo, string sfix)
		{
			DODS ds = new DODS();
			doc(ds, "DOMast", id, noMastId, entryType, secId, pfix, vcNo, sfix);
			return ds;
		}

		/// <summary>Saves a rate entry of a price list: item, unit, batch, rate per detail row.</summary>
		static void rates(string id, string list, DateTime dt, params object[] dets)
		{
			PriceDS ds = new PriceDS();
			// The rate entry's id is also its number, and it is saved at location L1.
			ds.Tables["RateMast"].Rows.Add(id, list, id, dt, "U1", "L1", "M" + id, 0, 0);
			// dets is read four values at a time (item, unit, batch, rate); each detail id is id
			// plus its offset (J45R0, J45R4), and the value after the two 1m is rate / 10, so a
			// rate of 12 gives 1.2.
			for (int i = 0; i < dets.Length; i += 4)
				ds.Tables["RateDet"].Rows.Add(id + i, id, list, dt, i, dets[i], dets[i + 1], dets[i + 2], dets[i + 3], 1m, 1m, (decimal)dets[i + 3] / 10, 0m, 0, 0);
			Assert.True(new PriceDB().post(ds, EntryEnum.New));
		}

		[Fact]
		public void deliveryOrderTakesTheNextNumberOfItsSectionAndLoads()
		{
			// Number master: "DO/" + counter of width 3 + "/24".
			Db.insert("NoMast", "NoMastId", "J29N", "Pfix", "DO/", "Sfix", "/24", "NoWidth", 3);
			// The counter for DA-L and section J29S already stands at 4, so the next number there
			// is 5. Section J29T has no counter row and starts at 1.
			Db.insert("NoCounter", "NoMastId", "J29N", "LocId", "DA-L", "SecId", "J29S", "LastNo", 4L);
			Db.insert("LocSec", "LocSecId", "J29S", "BrPfix", "B");
			Db.insert("LocSec", "LocSecId", "J29T", "BrPfix", "C");
			DODB dodb = new DODB();
			// Entry type 0 with null number parts has its number generated from J29N: "A" (DA-L) +
			// "B" (J29S) + "DO/" + "005" + "/24" gives "ABDO/005/24", and J29T gives
			// "ACDO/001/24".
			DODS ds = newDO("J29A", "J29N", 0, "J29S", null, null, null);
			det(ds, "DODet", "J29A", "J29A1", 1, "DA-I", null);
			Assert.True(dodb.post(ds, EntryEnum.New));
			Assert.True(dodb.post(newDO("J29B", "J29N", 0, "J29T", null, null, null), EntryEnum.New));

			DODS a = new DODS();
			dodb.fillByID(a, "J29A");
			DataRow m = a.Tables["DOMast"].Rows[0];
			Assert.Equal(new object[] { "ABDO/005/24", "ABDO/", "005", "/24" }, new object[] { m["BillNo"], m["Pfix"], m["VcNo"], m["Sfix"] });
			Assert.Equal("J29A1", a.Tables["DODet"].Rows[0]["DODetId"]);
			Assert.Empty(a.Tables["LogMast"].Rows);
			Assert.Equal("ACDO/001/24", Db.scalar("SELECT BillNo FROM DOMast WHERE DOMastId = 'J29B'"));

			// Modify keeps the number: only VcTypeId changes, and the Modify log entry takes the
			// bill number as its description.
			m["VcTypeId"] = "#V2";
			Assert.True(dodb.post(a, EntryEnum.Modify));
			Assert.Equal("ABDO/005/24", Db.scalar("SELECT BillNo FROM DOMast WHERE DOMastId = 'J29A' AND VcTypeId = '#V2'"));
			Assert.Equal("ABDO/005/24", Db.scalar("SELECT LogDesc FROM LogMast WHERE FactId = 'J29A' AND Entry = 'Modify'"));
		}

		[Fact]
		public void deliveryOrderLists()
		{
			DODB dodb = new DODB();
			DODS ds = newDO("J30A", null, 1, "DA-L", "J30/", "1", "");
			det(ds, "DODet", "J30A", "J30A1", 2, "DA-I", "DA-S");
			det(ds, "DODet", "J30A", "J30A2", 1, "DA-J", null);
			Assert.True(dodb.post(ds, EntryEnum.New));
			Assert.True(dodb.post(newDO("J30B", null, 1, "DA-L", "J30/", "2", ""), EntryEnum.New));

			// Entry type 1 takes the manual parts as given. The list is expected with J30B before
			// J30A.
			Assert.Equal(new object[] { "J30B", "J30A" }, col(dodb.getByCondi("DOMast.DOMastId LIKE 'J30%'", 0), "DOMastId"));
			Assert.Equal(new object[] { "W-DA", "G-DA" }, col(dodb.getItemnNoValueListByDOMastId("J30A"), "CitCode"));
			Assert.Equal(new object[] { "Box DA", "Box DA" }, col(dodb.getUnitListByDOMastId("J30A"), "UnitName"));
			Assert.Equal("MJ30A", dodb.getentityproperty("J30A").Tables[0].Rows[0]["MId"]);
			// Only J30A1 has a batch (DA-S), so the batch list has one entry.
			Assert.Equal(new object[] { "B-DA" }, col(dodb.getBatchNoListByDOMastId("J30A"), "BatchNo"));
			// One account row for each detail, both DA-C.
			Assert.Equal(new object[] { "Party DA", "Party DA" }, col(dodb.getAcSubNoListByDOMastId("J30A"), "Account"));
			// The detail query is expected to give Gadget (SlNo 1) before Widget, while the value
			// lists above keep Widget first.
			Assert.Equal(new object[] { "Gadget DA", "Widget DA" }, col(dodb.getDODetailByID("J30A"), "ItName"));
			// J30B has no details, so its detail table is empty.
			Assert.Empty(dodb.getDODetailByID("J30B").Tables[0].Rows);
		}

		[Fact]
		public void manualNumberIsBuiltFromItsPartsAndRefusedWhenUsed()
		{
			DODB dodb = new DODB();
			// A manual number is "RM/" + "7" + "/x" = "RM/7/x"; posting the same parts again
			// throws "Duplicate Number" and saves no RMB row.
			Assert.True(dodb.post(newDO("RMA", null, 1, "DA-L", "RM/", "7", "/x"), EntryEnum.New));
			Assert.Equal("RM/7/x", Db.scalar("SELECT BillNo FROM DOMast WHERE DOMastId = 'RMA'"));
			DALException ex = Assert.Throws<DALException>(() => dodb.post(newDO("RMB", null, 1, "DA-L", "RM/", "7", "/x"), EntryEnum.New));
			Assert.Contains("Duplicate Number", ex.Message);
			Assert.Null(Db.scalar("SELECT DOMastId FROM DOMast WHERE DOMastId = 'RMB'"));

			DODS a = new DODS();
			dodb.fillByID(a, "RMA");
			// Posting RMA again as Modify passes, so the check does not count the document's own
			// number against it.
			Assert.True(dodb.post(a, EntryEnum.Modify));

			QuotationDB quotDB = new QuotationDB();
			QuotationDS q = new QuotationDS();
			// Quotations refuse a repeated manual number in the same way.
			doc(q, "QuotMast", "RMQ1", null, 1, "DA-L", "RQ/", "1", "");
			Assert.True(quotDB.post(q, EntryEnum.New));
			q = new QuotationDS();
			doc(q, "QuotMast", "RMQ2", null, 1, "DA-L", "RQ/", "1", "");
			Assert.Contains("Duplicate Number", Assert.Throws<DALException>(() => quotDB.post(q, EntryEnum.New)).Message);
		}

		[Fact]
		public void quotationSaveLoadAndLists()
		{
			// No suffix and width 2; J31S has no LocSec row, so only DA-L's "A" goes in front:
			// "AQ31/01", then "AQ31/02".
			Db.insert("NoMast", "NoMastId", "J31N", "Pfix", "Q31/", "NoWidth", 2);
			QuotationDB quotDB = new QuotationDB();
			QuotationDS ds = new QuotationDS();
			doc(ds, "QuotMast", "J31A", "J31N", 0, "J31S", null, null, null);
			det(ds, "QuotDet", "J31A", "J31A1", 2, "DA-I", "DA-S");
			det(ds, "QuotDet", "J31A", "J31A2", 1, "DA-J", null);
			Assert.True(quotDB.post(ds, EntryEnum.New));
			ds = new QuotationDS();
			doc(ds, "QuotMast", "J31B", "J31N", 0, "J31S", null, null, null);
			Assert.True(quotDB.post(ds, EntryEnum.New));

			QuotationDS a = new QuotationDS();
			quotDB.fillByID(a, "J31A");
			// Both details come back with the loaded quotation.
			Assert.Equal("AQ31/01", a.Tables["QuotMast"].Rows[0]["BillNo"]);
			Assert.Equal(2, a.Tables["QuotDet"].Rows.Count);
			Assert.Equal(new object[] { "J31B", "J31A" }, col(quotDB.getByCondi("QuotMast.QuotMastId LIKE 'J31%'", 0), "QuotMastId"));
			Assert.Equal(new object[] { "AQ31/02", "AQ31/01" }, col(quotDB.getByCondi("QuotMast.QuotMastId LIKE 'J31%'", 0), "BillNo"));
			Assert.Equal(new object[] { "Widget DA", "Gadget DA" }, col(quotDB.getItemnNoValueListByQuotMastId("J31A"), "ItName"));
			Assert.Equal(new object[] { "DA-U", "DA-U" }, col(quotDB.getUnitListByQuotMastId("J31A"), "UnitId"));
			Assert.Equal("J31N", quotDB.getentityproperty("J31A").Tables[0].Rows[0]["NoMastId"]);
			Assert.Equal(new object[] { "B-DA" }, col(quotDB.getBatchNoListByQuotMastId("J31A"), "BatchNo"));
			Assert.Equal(new object[] { "DA-H", "DA-H" }, col(quotDB.getAcSubNoListByQuotmstId("J31A"), "AcHeadId"));
			Assert.Equal(new object[] { "Gadget DA", "Widget DA" }, col(quotDB.getQuotDetailByID("J31A"), "ItName"));
		}

		[Fact]
		public void orderSaveLoadTrackNumbersAndLists()
		{
			Db.insert("NoMast", "NoMastId", "J32N", "Pfix", "O32/", "Sfix", "/24", "NoWidth", 3);
			OrderDB orderDB = new OrderDB();
			OrderDS ds = new OrderDS();
			// The order is at location J32L and section J32S, neither with a LocSec row, so its
			// number has no prefix letters: "O32/001/24".
			ds.Tables["OrderMast"].Rows.Add("J32A", "J32N", 0, "J32L", "J32S", D, null, null, null, null, "#O", null, "DA-C", "DA-C", "PB-32", "M32", 0, 0);
			ds.Tables["OrderDet"].Rows.Add("J32D1", "J32A", 1, "DA-I", "DA-S", "DA-U", 4m, 3m, 12m, 0, 0);
			ds.Tables["OrdTrackMast"].Rows.Add("J32T1", "J32A", "J32D1", "DA-I", null, "DA-U", 4m, "#O", "DA-C", "DA-C", null, null, D, 0, 0);
			ds.Tables["OrdTrackMast"].Rows.Add("J32T2", "J32A", "J32D1", "DA-I", null, "DA-U", 1m, "#O", "DA-C", "DA-C", null, null, D, 0, 0);
			Assert.True(orderDB.post(ds, EntryEnum.New));

			OrderDS a = new OrderDS();
			orderDB.fillByID(a, "J32A");
			Assert.Equal("O32/001/24", a.Tables["OrderMast"].Rows[0]["BillNo"]);
			// Both track rows take the order's new number as TrackNo when the order is posted.
			Assert.Equal(2, a.Tables["OrdTrackMast"].Select("TrackNo = 'O32/001/24'").Length);
			Assert.Equal("J32D1", a.Tables["OrderDet"].Rows[0]["OrderDetId"]);
			// getByBillNo maps the number back to the order id.
			Assert.Equal("J32A", orderDB.getByBillNo("O32/001/24"));
			Assert.Equal(new object[] { "J32A" }, col(orderDB.getByCondi("OrderMast.OrderMastId LIKE 'J32%'", 0), "OrderMastId"));
			Assert.Equal(new object[] { "W-DA" }, col(orderDB.getItemnNoValueListByOrderMastId("J32A"), "CitCode"));
			Assert.Equal(new object[] { "Box DA" }, col(orderDB.getUnitListByOrderMastId("J32A"), "UnitName"));
			Assert.Equal(new object[] { "B-DA" }, col(orderDB.getBatchNoListByOrderMastId("J32A"), "BatchNo"));
			Assert.Equal("M32", orderDB.getentityproperty("J32A").Tables[0].Rows[0]["MId"]);

			// Three track details: two on J32T1, one of them with R = 1, and one on J32T2.
			Db.insert("OrdTrackDet", "OrdTrackDetId", "J32X1", "OrdTrackMastId", "J32T1");
			Db.insert("OrdTrackDet", "OrdTrackDetId", "J32X2", "OrdTrackMastId", "J32T2");
			Db.insert("OrdTrackDet", "OrdTrackDetId", "J32X3", "OrdTrackMastId", "J32T1", "R", 1);
			// The ids go in already quoted and comma-separated; 2 rather than 3 means the row with
			// R = 1 is not counted.
			Assert.Equal(2, orderDB.getReccountByOrderTrackMastId("'J32T1','J32T2'"));
		}

		[Fact]
		public void form515SaveLoadAndLists()
		{
			Db.insert("NoMast", "NoMastId", "J33N", "Pfix", "F33/", "NoWidth", 2);
			Db.insert("LocSec", "LocSecId", "J33S", "Name", "Sec 33");
			// J33GA has bill J33B and is the goods row the form below is written for; J33GB (#17)
			// and J33GC (#5) have no bill.
			Db.insert("GoodsMast", "GoodsMastId", "J33GA", "BillMastId", "J33B", "SecId", "J33S", "AcSubId", "DA-C", "VcTypeId", "#3", "BillNo", "G-33A");
			Db.insert("GoodsMast", "GoodsMastId", "J33GB", "SecId", "J33S", "AcSubId", "DA-C", "VcTypeId", "#17", "BillNo", "G-33B");
			Db.insert("GoodsMast", "GoodsMastId", "J33GC", "SecId", "J33S", "AcSubId", "DA-C", "VcTypeId", "#5", "BillNo", "G-33C");
			Db.insert("BillMast", "BillMastId", "J33B", "BillNo", "B-33");
			Db.insert("BillAdd", "BillAddId", "J33B", "BillMastId", "J33B", "Name", "Buyer 33", "TotNetAmt", 99m);
			Db.insert("AllMast", "AllMastId", "J33V", "Name", "Sale 515", "Type", 2, "EntityId", "#99");
			Db.insert("AllMast", "AllMastId", "J33W", "Name", "Other", "Type", 2, "EntityId", "#98");
			// Only J33V's bill type has Form515 = 1, and getF515Vctype is expected to return it
			// alone.
			Db.insert("BillTypeSet", "BillTypeSetId", "J33V", "AllMastId", "J33V", "Form515", 1);
			Db.insert("BillTypeSet", "BillTypeSetId", "J33W", "AllMastId", "J33W", "Form515", 0);

			Form515DB formDB = new Form515DB();
			Form515DS ds = new Form515DS();
			// Numbered from J33N as "F33/" + width 2. The row is at DA-L, whose prefix is "A", yet
			// the form number is expected without it.
			ds.Tables["Form515"].Rows.Add("J33F", "J33GA", "J33N", "DA-L", "J33S", D, null, null, null, null, "Buyer 33", "Street 1", null, null, "Post 33",
				"600033", "DC-33", D, "TN-33", "Rice", "none", 99m, 4m, 2m, "M33", 0, 0);
			Assert.True(formDB.post(ds, EntryEnum.New));

			Form515DS a = new Form515DS();
			formDB.fillByID(a, "J33F");
			Assert.Equal("F33/01", a.Tables["Form515"].Rows[0]["Form515No"]);
			Assert.NotEqual(DBNull.Value, a.Tables["Form515"].Rows[0]["TNO"]);
			Assert.Equal("DC-33", formDB.getentityproperty("J33F").Tables[0].Rows[0]["DcNo"]);
			// A lower-case column name works because PostgreSQL folds unquoted names.
			Assert.Equal(new object[] { "F33/01" }, col(formDB.getForm515ListByCondi("form515id LIKE 'J33%'"), "Form515No"));
			Assert.Equal("TN-33", formDB.getByForm515Id("J33F").Tables[0].Rows[0]["VehicleNo"]);
			Assert.Equal("Rice", formDB.getForm515Reg("form515id = 'J33F'").Tables[0].Rows[0]["GoodsDesc"]);
			// Only G-33B is expected pending: J33GA now has a form, and J33GC, of type #5, is left
			// out.
			Assert.Equal(new object[] { "G-33B" }, col(formDB.getPendingList("goodsmast.goodsmastid LIKE 'J33%'"), "BillNo"));
			DataRow g = formDB.getByGoodsMastId("J33GA").Tables[0].Rows[0];
			// The bill number comes from BillMast, TotNetAmt 99 from BillAdd comes back as
			// TotAmount, and the CST number comes from party DA-C.
			Assert.Equal(new object[] { "B-33", 99m, "CST-DA" }, new object[] { g["BillNo"], g["TotAmount"], g["CstNo"] });
			DataRow[] types = formDB.getF515Vctype().Tables[0].Select("AllMastId LIKE 'J33%'");
			Assert.Equal(new object[] { "J33V" }, Array.ConvertAll(types, r => r["AllMastId"]));
		}

		[Fact]
		public void provisionSavesProvTrMastOrBillMastFor403AndLists()
		{
			Db.insert("AcMast", "AcMastId", "J44B", "Account", "Prepaid 44", "AcType", 2);
			Db.insert("AcMast", "AcMastId", "J44E", "Account", "Rent 44", "AcType", 2);
			ProvTranDB provDB = new ProvTranDB();
			ProvTrDS ds = new ProvTrDS();
			// Voucher type #401, running from D to D+29 (30 April), with one detail of 500 that
			// moves between the J44B and J44E accounts.
			ds.Tables["ProvTrMast"].Rows.Add("J44P", "#401", D, D.AddDays(29), "DA-L", null, null, 0, 0);
			ds.Tables["ProvTrDet"].Rows.Add("J44D", "J44P", 1, "J44BH", "J44B", "J44EH", "J44E", 500m, 0, 0);
			Assert.True(provDB.post(ds, EntryEnum.New));

			ProvTrDS a = new ProvTrDS();
			provDB.fillByID(a, "J44P");
			// A #401 entry fills ProvTrMast and ProvTrDet, and BillMast stays empty.
			Assert.Equal(new int[] { 1, 1, 0 }, new int[] { a.Tables["ProvTrMast"].Rows.Count, a.Tables["ProvTrDet"].Rows.Count, a.Tables["BillMast"].Rows.Count });
			Assert.Equal("#401", provDB.getentityproperty("J44P").Tables[0].Rows[0]["VcTypeId"]);
			Assert.Equal(new object[] { "J44P" }, col(provDB.getByCondi("ProvTrMast.ProvTrMastId = 'J44P'", "#401"), "ProvTrMastId"));
			// Without a voucher type, getByCondi is expected to return the detail's Amount.
			Assert.Equal(new object[] { 500m }, col(provDB.getByCondi("ProvTrMast.ProvTrMastId = 'J44P'"), "Amount"));
			Assert.Equal(new object[] { D }, col(provDB.getProvisionMastList("ProvTrMast.ProvTrMastId = 'J44P'"), "FromDt"));
			DataSet subs = provDB.getSubNoValuelistByProvTrMastId("J44P");
			// Both accounts of the detail come back, each with the head given in the detail row;
			// J44BH and J44EH are not inserted as masters here.
			Assert.Equal(new object[] { "Prepaid 44", "Rent 44" }, col(subs, "Account"));
			Assert.Equal(new object[] { "J44BH", "J44EH" }, col(subs, "AcHeadId"));

			ds = new ProvTrDS();
			// A #403 entry needs only the mast's id and type; what gets saved and logged is the
			// BillMast row, with its Narration.
			ds.Tables["ProvTrMast"].Rows.Add("J44Q", "#403");
			ds.Tables["BillMast"].Rows.Add("J44M", null, 0, "DA-L", null, D, "P-44");
			ds.Tables["Narration"].Rows.Add("J44N", "J44M", "Provision April", 0, 0);
			Assert.True(provDB.post(ds, EntryEnum.New));
			// The log entry names BillMast as its table.
			Assert.Equal("BillMast", Db.scalar("SELECT TableName FROM LogMast WHERE FactId = 'J44M'"));
			a = new ProvTrDS();
			// A #403 entry is loaded by its BillMast id, so the key column is passed explicitly.
			provDB.fillByID(a, "J44M", "BillMastId");
			Assert.Equal("P-44", a.Tables["BillMast"].Rows[0]["BillNo"]);
			Assert.Equal(new object[] { "Provision April" }, col(provDB.getByCondi("BillMast.BillMastId = 'J44M'", "#403"), "Narration"));
		}

		[Fact]
		public void rateEntrySaveLoadAndLists()
		{
			// J45R has two details (DA-I with batch DA-S, and DA-J) and J45S has one, both on list
			// J45L.
			rates("J45R", "J45L", D, "DA-I", "DA-U", "DA-S", 10m, "DA-J", "DA-U", null, 20m);
			rates("J45S", "J45L", D, "DA-I", "DA-U", null, 11m);
			PriceDB priceDB = new PriceDB();
			PriceDS a = new PriceDS();
			priceDB.fillByID(a, "J45R");
			// Loading fills the mast and both details, with no log rows.
			Assert.Equal(new int[] { 1, 2, 0 }, new int[] { a.Tables["RateMast"].Rows.Count, a.Tables["RateDet"].Rows.Count, a.Tables["LogMast"].Rows.Count });

			// Both entries of J45L are listed, J45S first.
			Assert.Equal(new object[] { "J45S", "J45R" }, col(priceDB.getPriceEntryList("J45L"), "RateMastId"));
			// Only J45R has a rate for DA-J.
			Assert.Equal(new object[] { "J45R" }, col(priceDB.getPriceEntryListByItmastId("J45L", "DA-J"), "RateMastId"));
			Assert.Equal(new object[] { "Widget DA", "Gadget DA" }, col(priceDB.getItemnNoValueListByRatemastId("J45R"), "ItName"));
			Assert.Equal(new object[] { "Box DA", "Box DA" }, col(priceDB.getUnitListByRatemastId("J45R"), "UnitName"));
			Assert.Equal(new object[] { "B-DA" }, col(priceDB.getBatchListByRatemastId("J45R"), "BatchNo"));
			Assert.Equal(new object[] { "W-DA", "G-DA" }, col(priceDB.getCitListByRatemastId("J45R"), "CitCode"));
			Assert.Equal("MJ45R", priceDB.getentityproperty("J45R").Tables[0].Rows[0]["MId"]);
		}

		[Fact]
		public void itemRateIsTheLatestOnTheDateAndEmptyWithoutItemOrList()
		{
			// List J46L: 1 Apr rate 10; 11 Apr rate 12 without batch and 50 with batch DA-S; 21
			// Apr rate 15.
			rates("J46R", "J46L", D, "DA-I", "DA-U", null, 10m);
			rates("J46S", "J46L", D.AddDays(10), "DA-I", "DA-U", null, 12m, "DA-I", "DA-U", "DA-S", 50m);
			rates("J46T", "J46L", D.AddDays(20), "DA-I", "DA-U", null, 15m);
			PriceDB priceDB = new PriceDB();
			// On 15 April the latest entry on or before that date is 11 April's, and with no batch
			// its unbatched rate 12 is the single row.
			DataSet rate = priceDB.getItemRate("DA-I", "J46L", "DA-U", DBNull.Value, "2024-04-15");
			Assert.Equal(12m, rate.Tables["Rate"].Rows[0]["Rate"]);
			Assert.Single(rate.Tables["Rate"].Rows);
			Assert.Equal("DA-I", rate.Tables["Item"].Rows[0]["ItMastId"]);
			// On 5 April only the 1 April entry applies, giving 10.
			Assert.Equal(10m, priceDB.getItemRate("DA-I", "J46L", "DA-U", DBNull.Value, "2024-04-05").Tables["Rate"].Rows[0]["Rate"]);
			// With batch DA-S on 1 May the rate is 50: the 21 April entry has no DA-S row, so 11
			// April's batch rate is used.
			Assert.Equal(50m, priceDB.getItemRate("DA-I", "J46L", "DA-U", "DA-S", "2024-05-01").Tables["Rate"].Rows[0]["Rate"]);
			// 1.2 is 11 April's rate 12 divided by 10, the value rates stores next to it.
			Assert.Equal(1.2, priceDB.getItemDiscountRate("DA-I", "J46L", "DA-U", DBNull.Value, "2024-04-15", null));
			// With no item, or with an empty list id, the result is a DataSet with no tables.
			Assert.Empty(priceDB.getItemRate(DBNull.Value, "J46L", "DA-U", DBNull.Value, "2024-04-15").Tables);
			Assert.Empty(priceDB.getItemRate("DA-I", "", "DA-U", DBNull.Value, "2024-04-15").Tables);
		}

		[Fact]
		public void priceListOnADateTakesTheLatestRatePerItemAndUnit()
		{
			// List J47L: 1 Apr DA-I (batch DA-S) 20 and DA-J 30; 11 Apr DA-I 22; 21 Apr DA-J 35.
			rates("J47R", "J47L", D, "DA-I", "DA-U", "DA-S", 20m, "DA-J", "DA-U", null, 30m);
			rates("J47S", "J47L", D.AddDays(10), "DA-I", "DA-U", "DA-S", 22m);
			rates("J47T", "J47L", D.AddDays(20), "DA-J", "DA-U", null, 35m);
			// An entry on another list, J47K, which must not affect J47L's prices.
			rates("J47X", "J47K", D.AddDays(5), "DA-J", "DA-U", null, 99m);
			PriceDB priceDB = new PriceDB();
			DataSet list = priceDB.getPriceListByCondi("J47L", "2024-04-15", "ItMastUnit.ItMastId IN ('DA-I','DA-J') ", "DA-L", null);
			// On 15 April, DA-J takes 30 (1 Apr) and DA-I takes 22 (11 Apr). Rows are expected by
			// name, so Gadget comes first, and only DA-I has a batch.
			Assert.Equal(new object[] { "Gadget DA", "Widget DA" }, col(list, "ItName"));
			Assert.Equal(new object[] { 30m, 22m }, col(list, "Rate"));
			Assert.Equal(new object[] { DBNull.Value, "B-DA" }, col(list, "BatchNo"));
			Assert.Equal(new object[] { "Tools DA", "Tools DA" }, col(list, "ItGrpName"));
			// With a null date the latest entry of each item counts: DA-J 35, DA-I 22.
			Assert.Equal(new object[] { 35m, 22m }, col(priceDB.getPriceListByCondi("J47L", null, "ItMastUnit.ItMastId IN ('DA-I','DA-J') ", "DA-L", null), "Rate"));

			DataSet rateList = priceDB.getPriceList("J47L", "2024-04-15");
			// getPriceList is expected to list DA-J before DA-I, with the same rates as on 15
			// April.
			Assert.Equal(new object[] { "DA-J", "DA-I" }, col(rateList, "ItMastId"));
			Assert.Equal(new object[] { 30m, 22m }, col(rateList, "Rate"));
		}
	}
}
