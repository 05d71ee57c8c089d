/*
 * Tests the remaining master data-access classes against the database: language dictionary, PL
 * codes, places, favorites, meta tables, export maps, stock books, document types, element
 * accounts, company settings, one-time scripts and the back log. Helpers build single-row typed
 * DataSets for the masters posted through their DB class, and other tests set up rows directly
 * under an id prefix such as J17. Save tests post New, reload with fillByID, edit, post Modify and
 * then check the lookups, often checking the LogMast entry that Modify writes. One test swaps the
 * static Settings.locationInfo and restores it in finally.
 */
using System;
using System.Data;
using Common;
using Npgsql;
using Xunit;
using static DataAccess.Tests.Db;

namespace DataAccess.Tests
{
	/// <summary>
	/// The "db" collection keeps these tests from running in parallel with the item tests, which
	/// use the same database.
	/// </summary>
	[Collection("db")]
	public class MasterOtherTests
	{
		/// <summary>
		/// Builds an unsaved LangDictDS row for the language "English" with the given English and
		/// local words.
		/// </summary>
		private static LangDictDS word(string id, string engWord, string langWord)
		{
			LangDictDS ds = new LangDictDS();
			ds.Tables["LangDict"].Rows.Add(id, engWord, langWord, "English", 0, 0);
			return ds;
		}

		/// <summary>
		/// Builds an unsaved PLCodeMast row from the given parent, entity, type and string code,
		/// plus a value formed from name with " K" appended.
		/// </summary>
		private static PlCodeMastDS plCode(string id, string name, string parentId, string entityId, int type, string strCode)
		{
			PlCodeMastDS ds = new PlCodeMastDS();
			ds.Tables["PLCodeMast"].Rows.Add(id, name, parentId, entityId, null, 1, strCode, null, name + " K", 0, type, null, 0, 0);
			return ds;
		}

		/// <summary>
		/// Builds an unsaved PlaceMast row under the given parent with LocId "L1".
		/// </summary>
		private static PlaceMastDS place(string id, string name, string parentId)
		{
			PlaceMastDS ds = new PlaceMastDS();
			ds.Tables["PlaceMast"].Rows.Add(id, name, parentId, "L1", 0, 0);
			return ds;
		}

		[Fact]
		public void langDictSaveLoadAndWordLookup()
		{
			LangDictDB langDictDB = new LangDictDB();
			Assert.True(langDictDB.post(word("J13A", "J13 bill", "Bil"), EntryEnum.New));
			// This entry has Lang "Hindi" rather than "English", and the English lookup below
			// returns an empty string for it.
			Db.insert("LangDict", "LangDictId", "J13B", "EngWord", "J13 tax", "LangWord", "Kar", "Lang", "Hindi");
			LangDictDS ds = new LangDictDS();
			langDictDB.fillByID(ds, "J13A");
			ds.Tables["LangDict"].Rows[0]["LangWord"] = "Bill";
			Assert.True(langDictDB.post(ds, EntryEnum.Modify));

			// The lookup returns the LangWord as changed by the Modify, 'Bill' rather than 'Bil'.
			Assert.Equal("Bill", langDictDB.getWordByEnglisth("J13 bill"));
			Assert.Equal(string.Empty, langDictDB.getWordByEnglisth("J13 tax"));
		}

		[Fact]
		public void plCodeSaveLoadAndLists()
		{
			PLCodeMastDB plCodeDB = new PLCodeMastDB();
			// The Type 1 row J14G is the parent of the two Type 2 salutes that follow, which use
			// entity #SALUTE.
			Assert.True(plCodeDB.post(plCode("J14G", "J14 Salutes", null, "J14E", 1, null), EntryEnum.New));
			Assert.True(plCodeDB.post(plCode("J14A", "J14 Mr", "J14G", "#SALUTE", 2, "MR"), EntryEnum.New));
			Assert.True(plCodeDB.post(plCode("J14B", "J14 Dr", "J14G", "#SALUTE", 2, "DR"), EntryEnum.New));
			PlCodeMastDS ds = new PlCodeMastDS();
			plCodeDB.fillByID(ds, "J14A");
			ds.Tables["PLCodeMast"].Rows[0]["NameK"] = "Shri";
			Assert.True(plCodeDB.post(ds, EntryEnum.Modify));

			Assert.Equal("J14 Mr", plCodeDB.getentityproperty("J14A").Tables[0].Rows[0]["PLCodeName"]);
			Assert.Equal("J14 Dr", plCodeDB.getPlCodeNameByID("J14B"));
			// Lookups by entity J14E find only J14G, because the salutes are under #SALUTE.
			Assert.Equal("J14G", mine(plCodeDB.getPlParentListByPlEntityID("J14E"), "PLCodeMastId", ""));
			Assert.Equal("J14G", mine(plCodeDB.getPLEntityList("PLEntityId = 'J14E'"), "PLCodeMastId", ""));
			Assert.Equal("J14B,J14A", mine(plCodeDB.getPLCodeMastListByCondi("PLParentId = 'J14G'"), "PLCodeMastId", ""));
			Assert.Equal("Shri", plCodeDB.getNameKByCondi("PLCodeMastId = 'J14A'"));
			// Salute codes come back as DR then MR, with or without the extra IS NOT NULL filter.
			Assert.Equal("DR,MR", mine(plCodeDB.getSaluteByPLGrpCode("PLParentId = 'J14G'"), "StrCode", ""));
			Assert.Equal("DR,MR", mine(plCodeDB.getSaluteByPLGrpCode("PLParentId = 'J14G' AND StrCode IS NOT NULL"), "StrCode", ""));
		}

		[Fact]
		public void plCodeListFromTheCachedCodes()
		{
			Db.insert("PLCodeMast", "PLCodeMastId", "J15A", "PLCodeName", "J15 One", "PLEntityId", "J15E", "Type", 2, "IntCode", 1, "StrCode", "O");
			Db.insert("PLCodeMast", "PLCodeMastId", "J15B", "PLCodeName", "J15 Two", "PLEntityId", "J15E", "Type", 2, "IntCode", 2, "StrCode", "T");
			Db.insert("PLCodeMast", "PLCodeMastId", "J15C", "PLCodeName", "J15 Off", "PLEntityId", "J15E", "Type", 2, "IntCode", 3, "T", 1);
			Db.insert("PLCodeMast", "PLCodeMastId", "J15G", "PLCodeName", "J15 Group", "PLEntityId", "J15E", "Type", 1, "IntCode", 4);
			PLCodeMastDB plCodeDB = new PLCodeMastDB();

			// Of the four rows, J15C (T = 1) and J15G (Type 1) are left out, so two remain; the
			// view is sorted by name so the checks do not rest on row order.
			DataTable list = plCodeDB.getPLCodeList("PLEntityId = 'J15E'", "IntCode").Tables["PLCode"];
			list.DefaultView.Sort = "PLCodeName";
			Assert.Equal(2, list.Rows.Count);
			Assert.Equal(new object[] { 1, "J15 One", 2, "J15 Two" }, new object[] { list.DefaultView[0]["IntCode"],
				list.DefaultView[0]["PLCodeName"], list.DefaultView[1]["IntCode"], list.DefaultView[1]["PLCodeName"] });
			// A narrower condition with StrCode as the second argument returns J15B's code T.
			list = plCodeDB.getPLCodeList("PLEntityId = 'J15E' AND IntCode = 2", "StrCode").Tables["PLCode"];
			Assert.Equal("T", list.Rows[0]["StrCode"]);
		}

		[Fact]
		public void placeSaveLoadAndLookups()
		{
			PlaceMastDB placeDB = new PlaceMastDB();
			Assert.True(placeDB.post(place("J16A", "J16 Town", "J16P"), EntryEnum.New));
			PlaceMastDS ds = new PlaceMastDS();
			placeDB.fillByID(ds, "J16A");
			// The New post assigns a TNO before the row is edited.
			Assert.NotEqual(DBNull.Value, ds.Tables["PlaceMast"].Rows[0]["TNO"]);
			ds.Tables["PlaceMast"].Rows[0]["PlaceName"] = "J16 City";
			Assert.True(placeDB.post(ds, EntryEnum.Modify));

			// The parent narrows the match: the right parent or an empty one finds J16A, and a
			// wrong parent gives null.
			Assert.Equal("J16A", placeDB.getIdByName("J16 City", "J16P"));
			Assert.Equal("J16A", placeDB.getIdByName("J16 City", string.Empty));
			Assert.Null(placeDB.getIdByName("J16 City", "J16X"));
			// getByID returns the parent id, not the name.
			Assert.Equal("J16P", placeDB.getByID("J16A"));
			Assert.Equal("J16 City", placeDB.getPlaceNameById("J16A"));
			Assert.Equal("J16 City", Db.scalar("SELECT LogDesc FROM LogMast WHERE FactId = 'J16A' AND Entry = 'Modify'"));
			// A name containing a single quote must save and be found again.
			Assert.True(placeDB.post(place("J16B", "St. Mary's Colony", "J16P"), EntryEnum.New));
			Assert.Equal("J16B", placeDB.getIdByName("St. Mary's Colony", "J16P"));
		}

		[Fact]
		public void placeHierarchyListsAndLookups()
		{
			// Each place's parent is the one before it in the chain, so country J17C sits under
			// #ROOT and the villages added next sit under taluk J17T.
			string[] chain = { "#ROOT", "J17C", "J17S", "J17D", "J17T" };
			for (int i = 1; i < chain.Length; i++)
				Db.insert("PlaceMast", "PlaceMastId", chain[i], "PlaceName", chain[i] + " name", "PlaceParentId", chain[i - 1]);
			Db.insert("PlaceMast", "PlaceMastId", "J17V2", "PlaceName", "J17 Kalady", "PlaceParentId", "J17T", "LocId", "J17L");
			Db.insert("PlaceMast", "PlaceMastId", "J17V1", "PlaceName", "J17 Aluva", "PlaceParentId", "J17T");
			// J17V3 has R = 1 and is absent from every village list checked below.
			Db.insert("PlaceMast", "PlaceMastId", "J17V3", "PlaceName", "J17 Gone", "PlaceParentId", "J17T", "R", 1);
			PlaceMastDB placeDB = new PlaceMastDB();

			Assert.Equal("J17V1,J17V2", mine(placeDB.getVillageList(), "villageId", "J17"));
			Assert.Equal("J17V1,J17V2", mine(placeDB.getVillageTqDistList(), "villageId", "J17", null, true));
			Assert.Equal("J17V1", mine(placeDB.getVillageListByName("J17 A"), "villageId", ""));
			Assert.Equal("J17V2", mine(placeDB.getVillageListByLocId("J17L"), "villageId", ""));
			Assert.Equal("J17V2", mine(placeDB.getByVillageName("J17 Kalady"), "villageId", ""));
			Assert.Equal("J17V1,J17V2", mine(placeDB.getVillageListByTalukID("J17T"), "villageId", ""));
			Assert.Equal("J17V1", mine(placeDB.getVillageListByID("J17V1"), "villageId", ""));
			DataRow village = placeDB.getVillageListByCondi("villageId = 'J17V2'").Tables[0].Rows[0];
			// One village row carries the ids and names of all four ancestors, from taluk up to
			// country.
			Assert.Equal("J17T J17D J17S J17C J17T name J17D name J17S name J17C name", string.Join(" ", village["talukid"], village["DistrictId"],
				village["StateId"], village["CountryId"], village["talukname"], village["districtname"], village["statename"], village["countryname"]));
			Assert.Equal("J17 Aluva", placeDB.getVillageList("J17V1").Tables[0].Rows[0]["PlaceName"]);
			Assert.Equal("J17T", placeDB.getTalukIDByPlaceMastID("J17V1"));
			Assert.Equal("J17D", placeDB.getDistictIDByPlaceMastID("J17V1"));

			// Each level's list finds the place at that level of the chain, whether it is searched
			// by parent id, its own id or its name.
			Assert.Equal("J17C", mine(placeDB.getCountryList(), "countryid", "J17"));
			Assert.Equal("J17S", mine(placeDB.getStateList(), "StateId", "J17"));
			Assert.Equal("J17S", mine(placeDB.getStateListByCountryID("J17C"), "StateId", ""));
			Assert.Equal("J17S", mine(placeDB.getStateListByID("J17S"), "StateId", ""));
			Assert.Equal("J17D", mine(placeDB.getDistrictList(), "DistrictId", "J17"));
			Assert.Equal("J17D", mine(placeDB.getDistrictListByStateID("J17S"), "DistrictId", ""));
			Assert.Equal("J17D", mine(placeDB.getDistrictListByID("J17D"), "DistrictId", ""));
			Assert.Equal("J17T", mine(placeDB.getTalukList(), "talukid", "J17"));
			Assert.Equal("J17T", mine(placeDB.getTalukListByName("J17T"), "talukid", ""));
			Assert.Equal("J17T", mine(placeDB.getTalukListByDistrictID("J17D"), "talukid", ""));
			Assert.Equal("J17T", mine(placeDB.getTalukListByID("J17T"), "talukid", ""));
		}

		[Fact]
		public void favoritesSaveLoadAndLookups()
		{
			Db.insert("MenuItem", "MenuItemId", "J18M1", "MenuName", "Bills", "SoftwareId", "J18SW");
			Db.insert("MenuItem", "MenuItemId", "J18M2", "MenuName", "Stock", "SoftwareId", "J18OT");
			Db.insert("MenuItem", "MenuItemId", "J18M3", "MenuName", "Items", "SoftwareId", "J18SW");
			FavoriteDB favoriteDB = new FavoriteDB();
			// fillByID on an empty DataSet gives the Favorite table its columns, so new rows can
			// be added to it before posting.
			DataSet ds = favoriteDB.fillByID(new DataSet(), "J18U");
			// The fourth value is PrintOrder: rows added with 2, 1, 3 load back as J18F2, J18F1,
			// J18F3.
			ds.Tables["Favorite"].Rows.Add("J18F1", "J18M1", "J18U", 2);
			ds.Tables["Favorite"].Rows.Add("J18F2", "J18M2", "J18U", 1);
			ds.Tables["Favorite"].Rows.Add("J18F3", "J18M3", "J18U", 3);
			Assert.True(favoriteDB.post(ds, EntryEnum.New));

			ds = favoriteDB.fillByID(new DataSet(), "J18U");
			Assert.Equal("J18F2,J18F1,J18F3", mine(ds, "FavoriteId", ""));
			Assert.NotEqual(DBNull.Value, ds.Tables["Favorite"].Rows[0]["TNO"]);
			// Raising J18F2's PrintOrder to 9 moves it to the end after the Modify post.
			ds.Tables["Favorite"].Rows[0]["PrintOrder"] = 9;
			Assert.True(favoriteDB.post(ds, EntryEnum.Modify));
			Assert.Equal("J18F1,J18F3,J18F2", mine(favoriteDB.fillByID(new DataSet(), "J18U"), "FavoriteId", ""));
			// Only favorites whose menu item belongs to J18SW are returned, so J18F2, whose menu
			// is under J18OT, is dropped.
			Assert.Equal("J18F1,J18F3", mine(favoriteDB.getFavoriteByappUserID("J18U", "J18SW"), "FavoriteId", ""));
			Assert.Equal("J18F2", favoriteDB.getByMenuItemId("J18M2"));
			Assert.Equal("J18F1", favoriteDB.getFavoriteMenuIsExist("J18M1", "J18U"));
			// The same menu checked for another user gives an empty string.
			Assert.Equal(string.Empty, favoriteDB.getFavoriteMenuIsExist("J18M1", "J18X"));
		}

		[Fact]
		public void metaTableSaveLoadListsAndMetacols()
		{
			MetaDB metaDB = new MetaDB();
			MetaTableDS ds = new MetaTableDS();
			ds.Tables["MetaTable"].Rows.Add("J19A", "J19 Party", "U", "J19M", 0, 0);
			ds.Tables["MetaField"].Rows.Add("J19F1", "J19A", "Name", "Party name", "U", 1, 0, 0);
			ds.Tables["MetaField"].Rows.Add("J19F2", "J19A", "Add1", "Address", "U", 2, 0, 0);
			// The header and both field rows, which point to J19A, are stored in one post that
			// uses EntryEnum.Add rather than New.
			Assert.True(metaDB.post(ds, EntryEnum.Add));
			Db.insert("MetaTable", "MetaTableId", "J19B", "MetaTableName", "J19 Old", "T", 1);
			ds = new MetaTableDS();
			metaDB.fillByID(ds, "J19A");
			Assert.NotEqual(DBNull.Value, ds.Tables["MetaTable"].Rows[0]["TNO"]);
			Assert.Equal(2, ds.Tables["MetaField"].Rows.Count);
			ds.Tables["MetaTable"].Rows[0]["MetaTableName"] = "J19 Parties";
			Assert.True(metaDB.post(ds, EntryEnum.Modify));

			// fillByCondi loads the matching header and its fields, one row and two rows.
			ds = (MetaTableDS)metaDB.fillByCondi(new MetaTableDS(), "MetaTableId = 'J19A'");
			Assert.Equal(new int[] { 1, 2 }, new int[] { ds.Tables["MetaTable"].Rows.Count, ds.Tables["MetaField"].Rows.Count });
			Assert.Equal("J19A", mine(metaDB.getMetaTableList(), "MetaTableID", "J19"));
			// Without an argument the list gives J19A; with 1 it gives the T = 1 row J19B.
			Assert.Equal("J19B", mine(metaDB.getMetaTableList(1), "MetaTableID", "J19"));
			Assert.Equal("J19A", metaDB.getByName("J19 Parties"));
			Assert.Equal("J19M", metaDB.getentityproperty("J19A").Tables[0].Rows[0]["mid"]);
			// builtFieldType's table has I, U, P and an empty entry in its first column, in that
			// order.
			Assert.Equal("I,U,P,", string.Join(",", Array.ConvertAll(metaDB.builtFieldType().Select(), r => r[0])));

			Db.insert("Metacol", "MetaColId", "J19C1", "AllMastId", "J19AM", "FieldName", "Rate", "DisplayName", "Rate");
			// The T = 1 metacol J19C2 is skipped by getMetacolList.
			Db.insert("Metacol", "MetaColId", "J19C2", "AllMastId", "J19AM", "FieldName", "Qty", "T", 1);
			MetacolDB metacolDB = new MetacolDB();
			Assert.Equal("J19C1", mine(metacolDB.getMetacolList("J19AM"), "MetaColId", ""));
			Assert.Equal("J19AM", metacolDB.getByMetaColId("J19C1").Tables[0].Rows[0]["AllMastId"]);
		}

		[Fact]
		public void exportMapSaveLoadAndLists()
		{
			InteropDataExportDB exportDB = new InteropDataExportDB();
			InteropDataExportDS ds = new InteropDataExportDS();
			ds.Tables["IntExportMast"].Rows.Add("J20M", "J20 Tally", "tally.xml", 0, 0);
			// The fifth values 2 and 1 order the detail rows, so the list returns J20D2 before
			// J20D1.
			ds.Tables["IntExportDet"].Rows.Add("J20D1", "J20M", "BillNo", "VCH", 2, 0, 0);
			ds.Tables["IntExportDet"].Rows.Add("J20D2", "J20M", "Dt", "DATE", 1, 0, 0);
			Assert.True(exportDB.post(ds, EntryEnum.New));
			ds = new InteropDataExportDS();
			exportDB.fillByID(ds, "J20M");
			Assert.Equal(2, ds.Tables["IntExportDet"].Rows.Count);
			ds.Tables["IntExportMast"].Rows[0]["Name"] = "J20 Tally 9";
			Assert.True(exportDB.post(ds, EntryEnum.Modify));

			Assert.Equal("J20 Tally 9", mine(exportDB.getExportMasterList(), "Name", "J20"));
			Assert.Equal("J20D2,J20D1", mine(exportDB.getExportMapDetList("J20M"), "IntExportDetId", ""));
			// The mapped column names come back as DATE and VCH.
			Assert.Equal("DATE,VCH", mine(exportDB.getExportMasterListByID("J20M"), "IntExportDetId", "", "ColName", true));
			Assert.Equal("J20 Tally 9", Db.scalar("SELECT LogDesc FROM LogMast WHERE FactId = 'J20M' AND Entry = 'Modify'"));
		}

		[Fact]
		public void stockBookLookups()
		{
			Db.insert("StockBook", "StockBookId", "J21A", "Name", "J21 Main", "StockBookActId", "J21ACT", "WorkId", "J21W");
			// J21B has T = 1: getStockBook and getByActId skip it, but getName still finds it by
			// id.
			Db.insert("StockBook", "StockBookId", "J21B", "Name", "J21 Closed", "StockBookActId", "J21ACT", "T", 1);
			StockBookDB stockBookDB = new StockBookDB();

			Assert.Equal("J21A", mine(stockBookDB.getStockBook(), "StockBookId", "J21"));
			Assert.Equal("J21 Closed", stockBookDB.getName("J21B"));
			DataTable byAct = stockBookDB.getByActId("J21ACT").Tables[0];
			Assert.Equal("J21A J21W", byAct.Rows[0]["StockBookId"] + " " + byAct.Rows[0]["WorkId"]);
			Assert.Single(byAct.Rows);
			Assert.Equal("J21ACT", stockBookDB.getStockBookActId("J21A"));
			// An unknown id yields an empty string.
			Assert.Equal(string.Empty, stockBookDB.getStockBookActId("J21X"));
		}

		[Fact]
		public void docTrTypeLookups()
		{
			Db.insert("DocTrType", "DocTrTypeId", "J22A", "Name", "J22 Sale", "DocEntityId", "J22E", "NoMastId", "J22N", "Type", 2);
			// J22B is a Type 1 group and J22C is a Type 2 row with T = 1.
			Db.insert("DocTrType", "DocTrTypeId", "J22B", "Name", "J22 Group", "DocEntityId", "J22E", "Type", 1);
			Db.insert("DocTrType", "DocTrTypeId", "J22C", "Name", "J22 Off", "DocEntityId", "J22E", "Type", 2, "T", 1);
			DocTrTypeDB docTrTypeDB = new DocTrTypeDB();

			// Only the Type 2 row without T set passes this lookup.
			Assert.Equal("J22A", mine(docTrTypeDB.getByDocEntityIDCondiString("DocEntityId = 'J22E'"), "DocTrTypeID", ""));
			// The condition may end with ORDER BY; the group is included, giving J22B before J22A
			// by name, while J22C is left out.
			Assert.Equal("J22B,J22A", mine(docTrTypeDB.getByCondi("DocEntityId = 'J22E' ORDER BY Name"), "DocTrTypeID", ""));
			Assert.Equal("J22N", docTrTypeDB.getNoID("J22A"));
			// A row without NoMastId yields an empty string.
			Assert.Equal(string.Empty, docTrTypeDB.getNoID("J22B"));
			// getByID returns the row even though its T is 1.
			Assert.Equal("J22 Off", docTrTypeDB.getByID("J22C").Tables[0].Rows[0]["Name"]);
		}

		[Fact]
		public void elementAccountsSaveAndLists()
		{
			Db.insert("Element", "ElementId", "J23E", "ElementName", "J23 Cost");
			Db.insert("Element", "ElementId", "J23X", "ElementName", "J23 Gone", "R", 1);
			ElementAcDB elementAcDB = new ElementAcDB();
			DataSet ds = new DataSet();
			// The argument is a quoted, comma-separated id list; the call on an empty DataSet
			// creates the ElementAc table that the new rows are added to.
			elementAcDB.fillByAcSuperIDList(ds, "'J23S'");
			ds.Tables["ElementAc"].Rows.Add("J23A", "J23E", "J23S", "J23AC");
			// J23B points to element J23X, which has R = 1, and the element list below skips it.
			ds.Tables["ElementAc"].Rows.Add("J23B", "J23X", "J23S", "J23AC");
			Assert.True(elementAcDB.post(ds, EntryEnum.New));

			ds = new DataSet();
			elementAcDB.fillByAcSuperIDList(ds, "'J23S', 'J23Z'");
			// Both saved rows come back even though the second listed id has none.
			Assert.Equal(2, ds.Tables["ElementAc"].Rows.Count);
			DataSet list = elementAcDB.getElementList();
			Assert.Equal("J23A", mine(list, "elementAcId", "J23"));
			// DataRow column lookup falls back to a case-insensitive match, so ELEMENTNAME works
			// whatever case the query gave the column.
			Assert.Equal("J23 Cost", list.Tables[0].Select("elementAcId = 'J23A'")[0]["ELEMENTNAME"]);
		}

		[Fact]
		public void companySaveLoadAndSettings()
		{
			CompanyDB companyDB = new CompanyDB();
			CompanyDS ds = new CompanyDS();
			// The positional values include the active PH id J24PH, major version "3", script
			// version "17", the version date and send TNO "0000000042", all read back below.
			ds.Tables["Company"].Rows.Add("J24C", "J24 Traders", "J24PH", null, null, "SW0", "3", "17", new DateTime(2024, 5, 1), "0000000042", null, 0, 0);
			Assert.True(companyDB.post(ds, EntryEnum.New));
			ds = new CompanyDS();
			companyDB.fillByID(ds, "J24C");
			Assert.Equal("J24 Traders", ds.Tables["Company"].Rows[0]["CompanyName"]);

			Assert.Equal("J24C", mine(companyDB.getCompanyInfo(), "CompanyId", "J24"));
			companyDB.updateSoftwareID("J24SW");
			Assert.Equal("J24SW", Db.scalar("SELECT SoftwareId FROM Company WHERE CompanyId = 'J24C'"));
			Assert.Equal("3", companyDB.getMajorVer("CompanyId = 'J24C'"));
			Assert.Equal("17", companyDB.getScriptVer("CompanyId = 'J24C'"));
			Assert.Equal("0000000042", companyDB.getSendTno());
			// The version date comes back as DateTime.ToString() text, so the expected value is
			// formatted the same way under the current culture.
			Assert.Equal(new DateTime(2024, 5, 1).ToString(), companyDB.getVersionDt());
			Assert.Equal("J24PH", companyDB.getActivePhID());

			// Once T = 1 is posted, getCompanyListByCondi still returns the row but getCompanyInfo
			// no longer lists it.
			ds.Tables["Company"].Rows[0]["T"] = 1;
			Assert.True(companyDB.post(ds, EntryEnum.Modify));
			Assert.Equal(1, companyDB.getCompanyListByCondi("CompanyId = 'J24C'").Tables[0].Rows[0]["T"]);
			Assert.Equal(string.Empty, mine(companyDB.getCompanyInfo(), "CompanyId", "J24"));
		}

		[Fact]
		public void financialYearAddsItsPeriodOnce()
		{
			Db.insert("LocSec", "LocSecId", "J25L", "Name", "J25 Branch");
			// Settings.locationInfo is static, so the test swaps in a fresh LocationInfo for J25L
			// and puts the original back in finally, whatever the asserts do.
			Settings.LocationInfo saved = Settings.locationInfo;
			Settings.locationInfo = new Settings.LocationInfo();
			Settings.locationInfo.locationID = "J25L";
			Settings.locationInfo.yearStartDt = "2091-04-01";
			Settings.locationInfo.yearEndDt = "2092-03-31";
			try
			{
				// Posting twice must succeed both times yet leave one FinPeriod row for the
				// location, with LocSec's YearEndDt set to the configured year end.
				Assert.True(new CompanyDB().post());
				Assert.True(new CompanyDB().post());
			}
			finally
			{
				Settings.locationInfo = saved;
			}
			Assert.Equal(1L, Db.scalar("SELECT COUNT(*) FROM FinPeriod WHERE FinPeriodId = '#F9192' AND LocId = 'J25L'"));
			Assert.Equal(new DateTime(2092, 3, 31), Db.scalar("SELECT YearEndDt FROM LocSec WHERE LocSecId = 'J25L'"));
		}

		[Fact]
		public void lastSentTNoWithAndWithoutConnectionString()
		{
			Db.insert("Company", "CompanyId", "J26A", "LastSendTNo", "0000000007");
			Db.insert("Company", "CompanyId", "J26B", "LastSendTNo", "0000000009");
			// J26C's larger value is on a T = 1 row and must not win, which leaves J26B's
			// 0000000009 as the highest of the rest.
			Db.insert("Company", "CompanyId", "J26C", "LastSendTNo", "0000000099", "T", 1);
			try
			{
				Assert.Equal("0000000009", new CompanyDB().getLastSendTNo(Db.ConnectionString));
				// A null connection string must give the same answer as the test database's own
				// string.
				Assert.Equal("0000000009", new CompanyDB().getLastSendTNo(null));
			}
			finally
			{
				// Runs in finally, so the J26 rows get R = 1 even when an assertion fails.
				Db.scalar("UPDATE Company SET R = 1 WHERE CompanyId LIKE 'J26%'");
			}
		}

		[Fact]
		public void oneTimeScriptUpdated()
		{
			Db.insert("OneTimeScript", "OneTimeScriptId", "J27A", "ScriptName", "J27_a.sql");
			Db.insert("OneTimeScript", "OneTimeScriptId", "J27B", "ScriptName", "J27_b.sql", "R", 1);
			OneTimeScriptDB scriptDB = new OneTimeScriptDB();
			Assert.True(scriptDB.isScriptUpdated("J27_a.sql"));
			// The script whose row has R = 1 does not count as updated.
			Assert.False(scriptDB.isScriptUpdated("J27_b.sql"));
		}

		[Fact]
		public void backLogOfTheCompanionDatabase()
		{
			// The BackLog table name is built from the connection's database name plus "_p",
			// qualified with BackLog.
			string backLog = new NpgsqlConnectionStringBuilder(Db.ConnectionString).Database + "_p.BackLog";
			Db.insert("MenuItem", "MenuItemId", "J28M", "MenuName", "J28 Bills");
			Db.insert("AppUser", "AppUserId", "J28U", "AppUserName", "J28 Anil");
			Db.insert(backLog, "BackLogId", "J28A", "FactId", "J28F1", "MId", "J28M", "UId", "J28U", "LogDesc", "Bill ", "EDT", new DateTime(2024, 1, 2));
			Db.insert(backLog, "BackLogId", "J28B", "FactId", "J28F2", "MId", "J28M", "UId", "J28U", "LogDesc", "Bill ", "EDT", new DateTime(2024, 1, 3));
			// J28C has R = 1 and is left out of both lists.
			Db.insert(backLog, "BackLogId", "J28C", "FactId", "J28F3", "MId", "J28M", "UId", "J28U", "R", 1);
			BackLogDB backLogDB = new BackLogDB();

			DataSet ds = backLogDB.getBackLogLstByCondi("BackLog.FactId LIKE 'J28%'");
			// The later EDT comes first, so J28B precedes J28A.
			Assert.Equal("J28B,J28A", mine(ds, "BackLogId", ""));
			DataRow row = ds.Tables[0].Rows[0];
			// IdLogDesc joins LogDesc and FactId: "Bill " plus J28F2 gives "Bill J28F2"; the menu
			// and user names come from MenuItem and AppUser.
			Assert.Equal("Bill J28F2 J28 Bills J28 Anil", row["IdLogDesc"] + " " + row["MenuName"] + " " + row["AppUserName"]);
			Assert.Equal("J28B,J28A", mine(backLogDB.getBackLogList(), "BackLogId", "J28"));
		}

		[Fact]
		public void duplicateNamesAreRefused()
		{
			Assert.True(new LangDictDB().post(word("J13D1", "J13 dup", "A"), EntryEnum.New));
			// LangDict and PLCodeMast refuse a repeated name by throwing, and the test accepts any
			// exception type.
			Assert.ThrowsAny<Exception>(() => new LangDictDB().post(word("J13D2", "J13 dup", "B"), EntryEnum.New));
			Assert.True(new PLCodeMastDB().post(plCode("J14D1", "J14 dup", null, "J14E", 2, null), EntryEnum.New));
			Assert.ThrowsAny<Exception>(() => new PLCodeMastDB().post(plCode("J14D2", "J14 dup", null, "J14E", 2, null), EntryEnum.New));
			PlaceMastDB placeDB = new PlaceMastDB();
			Assert.True(placeDB.post(place("J16D1", "J16 dup", "J16P1"), EntryEnum.New));
			// PlaceMast throws DALException for a repeated name under the same parent but accepts
			// it under another parent.
			Assert.Throws<DALException>(() => placeDB.post(place("J16D2", "J16 dup", "J16P1"), EntryEnum.New));
			Assert.True(placeDB.post(place("J16D3", "J16 dup", "J16P2"), EntryEnum.New));
			// The counts confirm that refused posts added no rows: one each for the first two
			// masters and two places.
			Assert.Equal(1L, Db.scalar("SELECT COUNT(*) FROM LangDict WHERE EngWord = 'J13 dup'"));
			Assert.Equal(1L, Db.scalar("SELECT COUNT(*) FROM PLCodeMast WHERE PLCodeName = 'J14 dup'"));
			Assert.Equal(2L, Db.scalar("SELECT COUNT(*) FROM PlaceMast WHERE PlaceName = 'J16 dup'"));
		}
	}
}
