/*
 * Tests the item-master data-access classes against the database: units, location kinds, item
 * batches, items, consumer items and pipe item classes. Each test sets up its own rows under a
 * unique id prefix such as J07 or MILC. It adds them either directly or by posting a typed DataSet
 * through the class under test, then reads them back through the lookup methods and compares ids
 * or column values. The save tests follow one order: post a new DataSet, fillByID into a fresh
 * one, edit a column, post again as Modify, then query.
 */
using System;
using System.Data;
using System.Linq;
using Common;
using Common.Model;
using Xunit;
using static DataAccess.Tests.Db;

namespace DataAccess.Tests
{
	/// <summary>
	/// The xUnit "db" collection stops these tests running in parallel with other classes in the
	/// same collection, which matters because they all write to and read from the same tables.
	/// </summary>
	[Collection("db")]
	public class MasterItemTests
	{
		/// <summary>
		/// Sets up an ItMast row with the given id, name, code and Type 2; the extra column/value
		/// pairs in more are appended after these fixed pairs, so callers can add parent, unit,
		/// rack or account columns.
		/// </summary>
		private static void item(string id, string name, string code, params object[] more)
		{
			Db.insert("ItMast", new object[] { "ItMastId", id, "ItName", name, "CitCode", code, "Type", 2 }.Concat(more).ToArray());
		}

		/// <summary>
		/// Builds an unsaved ItmastDS holding one ItMast row with Type 2 and LocId "L1" for tests
		/// that go through ItmastDB.post instead of setting rows up directly.
		/// </summary>
		private static ItmastDS newItem(string id, string name, string code)
		{
			ItmastDS ds = new ItmastDS();
			DataRow row = ds.Tables["ItMast"].NewRow();
			row["ItMastId"] = id;
			row["ItName"] = name;
			row["CitCode"] = code;
			row["Type"] = 2;
			row["LocId"] = "L1";
			ds.Tables["ItMast"].Rows.Add(row);
			return ds;
		}

		[Fact]
		public void unitLookups()
		{
			// J02C converts to 50 of J02S; J02T looks like J02S but has T = 1, and most lookups
			// below are expected to leave it out.
			Db.insert("Unit", "UnitId", "J02S", "UnitName", "J02 Kg", "UnitTypeId", "#S1", "ConvQty", 1m);
			Db.insert("Unit", "UnitId", "J02C", "UnitName", "J02 Bag", "UnitTypeId", "#C1", "ConvQty", 50m, "ConvUnitId", "J02S", "StockUnitId", "J02S");
			Db.insert("Unit", "UnitId", "J02T", "UnitName", "J02 Old", "UnitTypeId", "#S1", "ConvQty", 1m, "T", 1);
			Db.insert("ItUnit", "ItUnitId", "J02I", "ItMastId", "J02M", "UnitId", "J02C");
			UnitDB unitDB = new UnitDB();
			// getUnit without a condition returns J02C and J02S but not J02T; with a condition it
			// narrows further, here to J02S.
			Assert.Equal("J02C,J02S", mine(unitDB.getUnit(), "UnitId", "J02"));
			Assert.Equal("J02S", mine(unitDB.getUnit("Unit.UnitId <> 'J02C'"), "UnitId", "J02"));
			// getUnitListByCondi applies only the given condition, so J02T is included, and the T
			// column reads 0, 0, 1 across the three rows.
			Assert.Equal("J02C,J02S,J02T", mine(unitDB.getUnitListByCondi("UnitName LIKE 'J02%'"), "UnitId", "J02"));
			Assert.Equal("0,0,1", mine(unitDB.getUnitListByCondi("UnitName LIKE 'J02%'"), "UnitId", "J02", "T"));
			Assert.Equal("J02C,J02S", mine(unitDB.getUnitList(), "UnitId", "J02", null, true));
			// Only J02S comes back: J02C has a different UnitTypeId and J02T has T = 1.
			Assert.Equal("J02S", mine(unitDB.getSimpleUnit(), "UnitId", "J02"));
			// The expected order puts the simple unit J02S ahead of J02C, which converts to it.
			Assert.Equal("J02S,J02C", mine(unitDB.getCompUnitListbySimpID("J02S"), "UnitId", "J02"));
			Assert.Equal("J02C,J02S", mine(unitDB.getByConvUnitId("J02S"), "UnitId", "J02", null, true));
			Assert.Equal("J02C", unitDB.getByName("J02 Bag"));
			Assert.Equal("J02 Bag", unitDB.getNameByUnitId("J02C"));
			Assert.Equal("J02S", unitDB.getListByUnitId("J02C").Tables[0].Rows[0]["ConvUnitId"]);
			// A unit id with no row yields 0 rather than null or an exception.
			Assert.Equal(50m, unitDB.getConvQtyByUnitId("J02C"));
			Assert.Equal(0m, unitDB.getConvQtyByUnitId("J02X"));
			// getentityproperty resolves the ItUnit row J02I and returns the item it belongs to.
			Assert.Equal("J02M", unitDB.getentityproperty("J02I").Tables[0].Rows[0]["ItMastId"]);
		}

		[Fact]
		public void locationKindSaveLoadAndLookups()
		{
			LocKindDB kindDB = new LocKindDB();
			KindDS ds = new KindDS();
			// The fourth value is 0 here and 1 for J04B; J04B later gets no row from
			// getentityproperty, while getKindListByCondi still lists it.
			ds.Tables["LocKind"].Rows.Add("J04A", "Store J04", "M4", 0, 0);
			Assert.True(kindDB.post(ds, EntryEnum.New));
			ds = new KindDS();
			ds.Tables["LocKind"].Rows.Add("J04B", "Depot J04", "M5", 1, 0);
			Assert.True(kindDB.post(ds, EntryEnum.New));

			KindDS loaded = new KindDS();
			kindDB.fillByID(loaded, "J04A");
			// The New post fills TNO, so the reloaded row must have it before it is edited.
			Assert.NotEqual(DBNull.Value, loaded.Tables["LocKind"].Rows[0]["TNO"]);
			loaded.Tables["LocKind"].Rows[0]["Name"] = "Yard J04";
			Assert.True(kindDB.post(loaded, EntryEnum.Modify));
			// The Modify post writes a LogMast row for the fact id with Entry 'Modify' and the new
			// Name as LogDesc.
			Assert.Equal("Yard J04", Db.scalar("SELECT LogDesc FROM LogMast WHERE FactId = 'J04A' AND Entry = 'Modify'"));
			Assert.Equal("M4", kindDB.getentityproperty("J04A").Tables[0].Rows[0]["MId"]);
			Assert.Empty(kindDB.getentityproperty("J04B").Tables[0].Rows);
			Assert.Equal("Depot J04,Yard J04", mine(kindDB.getKindListByCondi("Name LIKE '%J04'"), "LocKindId", "J04", "Name"));
		}

		[Fact]
		public void itemBatchSaveLoadAndLookups()
		{
			ItBatchDB batchDB = new ItBatchDB();
			ItBatchDS ds = new ItBatchDS();
			// The sixth value is 0 for J05A and 1 for J05B; every list method checked below except
			// getItBacthListByCondi skips J05B.
			ds.Tables["ItSub"].Rows.Add("J05A", "J05M", "J05-1", new DateTime(2030, 1, 31), null, 0, 0);
			// New batches are posted with EntryEnum.save, where the other masters use
			// EntryEnum.New.
			Assert.True(batchDB.post(ds, EntryEnum.save));
			ds = new ItBatchDS();
			ds.Tables["ItSub"].Rows.Add("J05B", "J05M", "J05-2", null, null, 1, 0);
			Assert.True(batchDB.post(ds, EntryEnum.save));

			ItBatchDS loaded = new ItBatchDS();
			batchDB.fillByID(loaded, "J05A");
			loaded.Tables["ItSub"].Rows[0]["BatchNo"] = "J05-1A";
			Assert.True(batchDB.post(loaded, EntryEnum.Modify));
			Assert.Equal("J05A", batchDB.getByBatchNo("J05-1A"));
			// After the Modify the old batch number no longer matches, and a miss returns an empty
			// string.
			Assert.Equal("", batchDB.getByBatchNo("J05-1"));
			Assert.Equal("J05A", mine(batchDB.getItBacthList(), "ItSubId", "J05"));
			Assert.Equal("J05A", mine(batchDB.getItBatchNoList(), "ItSubId", "J05"));
			Assert.Equal("J05A", mine(batchDB.getBatchListByItMastId("J05M"), "ItSubId", "J05"));
			// Only the raw condition applies, so both batches match, and the expected order is
			// J05B before J05A.
			Assert.Equal("J05B,J05A", mine(batchDB.getItBacthListByCondi("BatchNo LIKE 'J05%'"), "ItSubId", "J05"));
			DataRow prop = batchDB.getentityproperty("J05A").Tables[0].Rows[0];
			// The property lookup gives the owning item and the expiry date exactly as they were
			// saved.
			Assert.Equal(new object[] { "J05M", new DateTime(2030, 1, 31) }, new object[] { prop["ItMastID"], prop["ExpDt"] });
		}

		[Fact]
		public void itemSaveLoad()
		{
			ItmastDB itmastDB = new ItmastDB();
			ItmastDS ds = newItem("J06A", "J06 Pipe", "J06-P");
			// The ItUnit child row links unit J06V to the new item, so one post stores both
			// tables.
			ds.Tables["ItUnit"].Rows.Add("J06I", "J06A", "J06V", 0, 0);
			Assert.True(itmastDB.post(ds, EntryEnum.New));

			ItmastDS loaded = new ItmastDS();
			itmastDB.fillByID(loaded, "J06A");
			Assert.Equal("J06V", loaded.Tables["ItUnit"].Rows[0]["UnitId"]);
			// The TNO stored on the item row must equal the TNO of the LogMast entry that the New
			// post wrote for the same FactId.
			Assert.Equal(Db.scalar("SELECT TNO FROM LogMast WHERE FactId = 'J06A'"), loaded.Tables["ItMast"].Rows[0]["TNO"]);
			loaded.Tables["ItMast"].Rows[0]["ItName"] = "J06 Tube";
			Assert.True(itmastDB.post(loaded, EntryEnum.Modify));
			Assert.Equal("J06 Tube", itmastDB.getItNameByItmastId("J06A"));
		}

		[Fact]
		public void itemPostRefusesANewItemWithACodeAlreadySaved()
		{
			ItmastDB itmastDB = new ItmastDB();
			Assert.True(itmastDB.post(newItem("MIRC1", "MIRC Valve", "MIRC-V"), EntryEnum.New));
			// A second New item that reuses code MIRC-V makes post return false instead of
			// throwing, and the code still resolves to the first item.
			Assert.False(itmastDB.post(newItem("MIRC2", "MIRC Valve 2", "MIRC-V"), EntryEnum.New));
			Assert.Equal("MIRC1", itmastDB.getItCodeByCitCode("MIRC-V"));
		}

		[Fact]
		public void itemLookups()
		{
			Db.insert("Unit", "UnitId", "J07U", "UnitName", "J07 Pc");
			// J07G is the Type 1 group that J07A and J07B point to through ItParentId; J07B also
			// has T = 1.
			Db.insert("ItMast", "ItMastId", "J07G", "ItName", "J07 Group", "Type", 1);
			item("J07A", "J07 Bolt", "J07-B", "ItParentId", "J07G", "UnitId", "J07U", "StockCount", "M", "IsBatch", 1, "HasMultiUnit", 1, "PipeMtr", 6m, "BasicUnitId", "J07U");
			item("J07B", "J07 Nut", "J07-N", "ItParentId", "J07G", "T", 1);
			Db.insert("ItSub", "ItSubId", "J07S", "ItMastId", "J07A", "BatchNo", "J07-b1");
			Db.insert("PipeProduct", "PipeProductId", "J07P", "Name", "J07 Prod", "Type", 2);
			Db.insert("PipeProduct", "PipeProductId", "J07Q", "Name", "J07 Class", "Type", 1);
			ItmastDB itmastDB = new ItmastDB();

			// The argument selects by that flag: 0 gives J07A and 1 gives the T = 1 row J07B.
			Assert.Equal("J07A", mine(itmastDB.getItemList(0), "ItMastId", "J07"));
			Assert.Equal("J07B", mine(itmastDB.getItemList(1), "ItMastId", "J07"));
			// Both children, J07B included, come back with their parent's name in ItParentName.
			Assert.Equal("J07 Group,J07 Group", mine(itmastDB.getItemListWithGroupName(), "ItMastId", "J07", "ItParentName", true));
			Assert.Equal("J07A", mine(itmastDB.getItemNameList(), "ItMastId", "J07"));
			// The same method matches J07A either by its code or by its full name.
			Assert.Equal("J07A", mine(itmastDB.getIdItemNameByCodeORItname("J07-B"), "ItMastId", "J07"));
			Assert.Equal("J07A", mine(itmastDB.getIdItemNameByCodeORItname("J07 Bolt"), "ItMastId", "J07"));
			Assert.Equal("J07-B", mine(itmastDB.getByName("J07 Bolt"), "ItMastId", "J07", "CitCode"));
			Assert.Equal("J07 Bolt", mine(itmastDB.getByCitCode("J07-B"), "ItMastId", "J07", "ItName"));
			Assert.Equal("J07A", itmastDB.getItCodeByItName("J07 Bolt"));
			Assert.Equal("J07 Bolt", itmastDB.getItNameByItmastId("J07A"));
			Assert.Equal("J07A", itmastDB.getItCodeByCitCode("J07-B"));
			// Partial text matches: 'J07 B' finds J07 Bolt, and J07B's code J07-N also starts with
			// 'J07-' yet only J07A is returned.
			Assert.Equal("J07A", mine(itmastDB.getItemListByName("J07 B"), "ItMastId", "J07"));
			Assert.Equal("J07A", mine(itmastDB.getItemListByCode("J07-"), "ItMastId", "J07"));
			Assert.Equal("J07 Pc", mine(itmastDB.getByItMastID("J07A"), "ItMastId", "J07", "UnitName"));
			// Only the Type 1 row counts as a group.
			Assert.Equal("J07G", mine(itmastDB.getItemGroup(), "ItMastId", "J07"));
			DataRow feature = itmastDB.getItemFeature("J07A").Tables[0].Rows[0];
			Assert.Equal(new object[] { 1, 2 }, new object[] { feature["HasMultiUnit"], feature["Type"] });
			// A raw condition returns the group and J07A but not the T = 1 item J07B.
			Assert.Equal("J07A,J07G", mine(itmastDB.getByCondi("ItMast.ItMastId LIKE 'J07%'"), "ItMastId", "J07", null, true));
			DataRow all = itmastDB.getItAllListByCondi("ItMastId = 'J07A'").Tables[0].Rows[0];
			// The joined row carries the unit name, PipeMtr with four decimals (6 becomes 6.0000)
			// and StockCount.
			Assert.Equal("J07 Pc|6.0000|M", all["UnitName"] + "|" + all["pipemtr"] + "|" + all["StockCount"]);
			Assert.Equal("M", itmastDB.getStockCount("J07A"));
			// The row for J07A includes the batch number J07-b1 from its ItSub row.
			Assert.Equal("J07-b1", mine(itmastDB.GetAllByCondi("ItAll.ItMastId = 'J07A'"), "ItMastId", "J07", "BatchNo"));
			// Only the Type 2 product J07P is listed; the Type 1 row J07Q is not.
			Assert.Equal("J07P", mine(itmastDB.getProductList(), "PipeProductId", "J07"));
			Assert.Equal(1, itmastDB.getIsBatch("J07A"));
			DataRow prop = itmastDB.getentityproperty("J07A").Tables[0].Rows[0];
			Assert.Equal(new object[] { "J07G", "J07U" }, new object[] { prop["ItParentId"], prop["BasicUnitId"] });
		}

		[Fact]
		public void itemListByCodeOrNameTriesTheNameThenTheCodeThenAll()
		{
			item("MILC1", "MILCX Gear", "MILCY-1");
			item("MILC2", "MILCY Shaft", "MILCX-2");
			ItmastDB itmastDB = new ItmastDB();
			string by;
			// 'MILCX' matches MILC1's name, so the name result wins with by = ITNAME even though
			// MILC2's code also contains MILCX.
			Assert.Equal("MILC1", mine(itmastDB.getListByCodeOrItName("MILCX", out by), "ItMastId", "MILC"));
			Assert.Equal("ITNAME", by);
			// No name matches 'MILCY-', so the code search finds MILCY-1 and reports CITCODE.
			Assert.Equal("MILC1", mine(itmastDB.getListByCodeOrItName("MILCY-", out by), "ItMastId", "MILC"));
			Assert.Equal("CITCODE", by);
			// When neither search matches, all items are returned and by is the empty string.
			Assert.Equal("MILC1,MILC2", mine(itmastDB.getListByCodeOrItName("MILCZ", out by), "ItMastId", "MILC", null, true));
			Assert.Equal("", by);
		}

		[Fact]
		public void isBatchIsZeroForAPlainOrMissingItem()
		{
			item("MIIB1", "MIIB Plain", "MIIB-1");
			Assert.Equal(0, new ItmastDB().getIsBatch("MIIB1"));
			// A missing item gives 0, the same as an item without IsBatch set.
			Assert.Equal(0, new ItmastDB().getIsBatch("MIIBX"));
		}

		[Fact]
		public void itemUnitsAndRack()
		{
			Db.insert("Unit", "UnitId", "J08U", "UnitName", "J08 Kg");
			Db.insert("Unit", "UnitId", "J08V", "UnitName", "J08 Bag");
			Db.insert("Rack", "RackId", "J08R", "Name", "Shelf J08");
			item("J08A", "J08 Rice", "J08-R", "UnitId", "J08U", "HasMultiUnit", 1, "RackId", "J08R");
			item("J08B", "J08 Salt", "J08-S", "UnitId", "J08U");
			Db.insert("ItUnit", "ItUnitId", "J08I", "ItMastId", "J08A", "UnitId", "J08V");
			ItmastDB itmastDB = new ItmastDB();

			// Each row's values are joined with '|': unit id, unit name and a third column holding
			// 1.
			Assert.Equal("J08U|J08 Kg|1", string.Join("|", itmastDB.getSingleUnit("J08A").Tables[0].Rows[0].ItemArray));
			// getMultiUnit takes the extra unit from ItUnit, not the item's own UnitId.
			Assert.Equal("J08V|J08 Bag|1", string.Join("|", itmastDB.getMultiUnit("J08A").Tables[0].Rows[0].ItemArray));
			Assert.Equal("J08R|Shelf J08", string.Join("|", itmastDB.getRackByItmastID("J08A").Tables[0].Rows[0].ItemArray));
			Assert.Equal("Shelf J08", itmastDB.getRackName("J08A"));
			// An item without a RackId gets an empty rack name.
			Assert.Equal("", itmastDB.getRackName("J08B"));
		}

		[Fact]
		public void itemTradeAccounts()
		{
			item("J09A", "J09 Oil", "J09-O", "ItVatGrpId", "J09V", "sAcmastId", "J09S", "pAcmastId", "J09P");
			// The trade config is keyed by the item's VAT group together with VcTypeId and
			// VcTypeSubId.
			Db.insert("TradeItConfig", "TradeItConfigId", "J09T", "ItVatGrpId", "J09V", "VcTypeId", "#3", "VcTypeSubId", "J09B", "AcmastId", "J09AC", "AcSubId", "J09SB");
			ItmastDB itmastDB = new ItmastDB();
			Assert.Equal("J09V", itmastDB.getItVatGrpID("J09A"));
			BillItem bill = itmastDB.getItemAcmastId("J09A", "#3", "J09B");
			Assert.Equal(new[] { "J09AC", "J09SB" }, new[] { bill.acmastID, bill.acsubID });
			// With another VcTypeId no config matches, and acmastID comes back as an empty string,
			// not null.
			Assert.Equal("", itmastDB.getItemAcmastId("J09A", "#4", "J09B").acmastID);
			// For VcTypeId #3 the trade head is the item's sAcmastId.
			Assert.Equal("J09S", itmastDB.getTradeHead("J09A", "#3"));
		}

		[Fact]
		public void tradeHeadIsThePurchaseAccountForBothPurchaseTypes()
		{
			item("MITH1", "MITH Oil", "MITH-O", "sAcmastId", "MITHS", "pAcmastId", "MITHP", "sRtnAcmastId", "MITHSR", "pRtnAcmastId", "MITHPR");
			ItmastDB itmastDB = new ItmastDB();
			// Both #4 and #41 give pAcmastId, the return accounts are not chosen for these codes,
			// and #5 gets an empty string.
			Assert.Equal("MITHP", itmastDB.getTradeHead("MITH1", "#4"));
			Assert.Equal("MITHP", itmastDB.getTradeHead("MITH1", "#41"));
			Assert.Equal("", itmastDB.getTradeHead("MITH1", "#5"));
		}

		[Fact]
		public void itemRegisters()
		{
			Db.insert("AcMast", "AcMastId", "J10AC", "Account", "J10 Sales");
			Db.insert("ItMast", "ItMastId", "J10G", "ItName", "J10 Group", "Type", 1);
			item("J10I", "J10 Soap", "J10-S", "ItParentId", "J10G");
			// Bill i has quantity 3 × i, and its voucher is dated 3 − i, so bill 2 is a day
			// earlier; Dr/Cr are 0/100 for bill 1 and 40/0 for bill 2.
			for (int i = 1; i <= 2; i++)
			{
				Db.insert("BillMast", "BillMastId", "J10B" + i, "BillNo", "J10/" + i, "VcNo", "" + i, "VcTypeId", "#3");
				Db.insert("BillAdd", "BillAddId", "J10A" + i, "BillMastId", "J10B" + i, "Name", "J10 Cust" + i);
				Db.insert("BillDet", "BillDetId", "J10D" + i, "BillMastId", "J10B" + i, "ItMastId", "J10I", "Qty", 3m * i, "TD", 1m);
				Db.insert("Voucher", "VoucherId", "J10V" + i, "BillMastId", "J10B" + i, "AcMastId", "J10AC", "Dt", new DateTime(2024, 1, 3 - i), "Dr", 40m * (i - 1), "Cr", 100m * (2 - i));
			}
			ItmastDB itmastDB = new ItmastDB();
			// The expected order J10/2, J10/1 follows the voucher dates; drcr is Cr minus Dr, so
			// J10/2 gives 0 − 40 = −40.00 and J10/1 gives 100 − 0 = 100.00.
			DataSet acc = itmastDB.getAccountingRegister("voucher.acmastid = 'J10AC'", "");
			Assert.Equal("J10/2,J10/1", mine(acc, "BillNo", "J10", "BillNo"));
			Assert.Equal("-40.00,100.00", mine(acc, "BillNo", "J10", "drcr"));
			// Row 1 is bill J10/1: heads holds the voucher account's name and name holds the bill
			// address name.
			Assert.Equal("J10 Sales|J10 Cust1", acc.Tables[0].Rows[1]["heads"] + "|" + acc.Tables[0].Rows[1]["name"]);
			DataSet inv = itmastDB.getInvRegister("billmast.BillMastId LIKE 'J10%'", "");
			// The inventory register lists quantities 3 then 6, bills 1 then 2, so row 1 belongs
			// to J10 Cust2 and carries the item and group names.
			Assert.Equal("3.0000,6.0000", mine(inv, "BillNo", "J10", "qty"));
			Assert.Equal("J10 Soap|J10 Group|J10 Cust2", inv.Tables[0].Rows[1]["itname"] + "|" + inv.Tables[0].Rows[1]["groupname"] + "|" + inv.Tables[0].Rows[1]["name"]);
		}

		[Fact]
		public void consumerItems()
		{
			Db.insert("ConsItem", "ConsItemId", "J11A", "ItName", "J11 Tea", "CitCode", "J11-T", "Type", 2);
			// J11B has T = 1 and does not appear in any of these consumer lookups, even when the
			// search falls back to the full list.
			Db.insert("ConsItem", "ConsItemId", "J11B", "ItName", "J11 Cup", "CitCode", "J11-C", "Type", 2, "T", 1);
			ItmastDB itmastDB = new ItmastDB();
			string by;
			Assert.Equal("J11A", mine(itmastDB.getCNItemListByCodeOrItName("J11 T", out by), "ConsItemId", "J11"));
			Assert.Equal("ITNAME", by);
			Assert.Equal("J11A", mine(itmastDB.getCNItemListByCodeOrItName("J11-", out by), "ConsItemId", "J11"));
			Assert.Equal("CITCODE", by);
			// 'J11x' matches nothing, so the fallback list holds only J11A.
			Assert.Equal("J11A", mine(itmastDB.getCNItemListByCodeOrItName("J11x", out by), "ConsItemId", "J11"));
			Assert.Equal("", by);
			Assert.Equal("J11A", mine(itmastDB.getCNIdItemNameByCodeORItname("J11-T"), "ConsItemId", "J11"));
			Assert.Equal("J11A", mine(itmastDB.getCNIdItemNameByCodeORItname("J11 Tea"), "ConsItemId", "J11"));
			Assert.Equal("J11 Tea", mine(itmastDB.getByConsItemID("J11A"), "ConsItemId", "J11", "ItName"));
			// The lookup by id also skips the T = 1 row.
			Assert.Empty(itmastDB.getByConsItemID("J11B").Tables[0].Rows);
		}

		[Fact]
		public void itemClasses()
		{
			Db.insert("PipeProduct", "PipeProductId", "J12P", "Name", "J12 Prod", "Code", "P", "StockCount", "M", "Mcolumn", "Mtr", "Type", 2);
			Db.insert("PipeDim", "PipeDimId", "J12D", "Name", "J12 Dim", "Code", "D");
			// J12E has T = 1 and is missing from the dimension list below.
			Db.insert("PipeDim", "PipeDimId", "J12E", "Name", "J12 Dim2", "Code", "C", "T", 1);
			Db.insert("PipeSize", "PipeSizeId", "J12S1", "Name", "J12 Size1", "SizePara", 1.5m, "PipeDimId", "J12D");
			Db.insert("PipeSize", "PipeSizeId", "J12S2", "Name", "J12 Size2", "SizePara", 2m, "PipeDimId", "J12D");
			Db.insert("PipeGauge", "PipeGaugeId", "J12G", "Name", "J12 Gauge", "GaugePara", 3m);
			Db.insert("MakeMast", "MakeMastId", "J12K", "Name", "J12 Make", "Code", "K");
			for (int i = 1; i <= 2; i++)
				item("J12A" + i, "J12 Pipe" + i, "J12-" + i, "PipeProductId", "J12P", "PipeDimId", "J12D", "PipeSizeId", "J12S" + i, "PipeGaugeId", "J12G", "MakeMastId", "J12K", "PipeMtr", 6m * i);
			ItemClassDB classDB = new ItemClassDB();

			Assert.Equal("Mtr", mine(classDB.getProductByCondi("PipeProductId LIKE 'J12%'", "Name"), "PipeProductId", "J12", "Mcolumn"));
			Assert.Equal("J12D", mine(classDB.getDimByCondi("PipeDimId LIKE 'J12%'", "Code"), "PipeDimId", "J12"));
			// SizePara 2 sorts ahead of 1.5 under DESC, and each size carries its dimension id in
			// dimId.
			DataSet sizes = classDB.getSizeByCondi("PipeDimId = 'J12D'", "SizePara DESC");
			Assert.Equal("J12S2,J12S1", mine(sizes, "PipeSizeId", "J12"));
			Assert.Equal("J12D,J12D", mine(sizes, "PipeSizeId", "J12", "dimId"));
			// Decimals come back with four places, so GaugePara 3 reads 3.0000.
			Assert.Equal("3.0000", mine(classDB.getGaugeByCondi("PipeGaugeId = 'J12G'", "Name"), "PipeGaugeId", "J12", "GaugePara"));
			Assert.Equal("J12 Make", mine(classDB.getMakeByCondi("Code = 'K'", "Name"), "MakeMastId", "J12", "Name"));
			// The first column holds the lengths, and DESC gives 12.0000 before 6.0000.
			Assert.Equal("12.0000,6.0000", string.Join(",", classDB.getLengthByCondi("ItMastId LIKE 'J12%'", "pipemtr DESC").Tables[0].Rows.Cast<DataRow>().Select(r => r[0])));

			// The tree queries attach child ids: the dimension appears once per size, each size
			// with its dimension, the gauge per size and the make once per item.
			Assert.Equal("J12S1,J12S2", mine(classDB.getDimTree(), "PipeDimId", "J12", "sizeId", true));
			Assert.Equal("J12D", mine(classDB.getSizeTree(), "PipeSizeId", "J12S1", "dimId"));
			Assert.Equal("J12S1,J12S2", mine(classDB.getGaugeTree(), "PipeGaugeId", "J12", "sizeId", true));
			Assert.Equal("J12K,J12K", mine(classDB.getMakeTree(), "MakeMastId", "J12", "makeId"));
			// Only checks that 12 is among the lengths, not the whole list.
			Assert.Contains(12m, classDB.getLengthTree().Tables[0].Rows.Cast<DataRow>().Select(r => r[0]));
		}
	}
}
