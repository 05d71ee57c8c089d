using System;
using System.Data;
using Common;
using Common.Model;
using Xunit;

namespace DataAccess.Tests
{
	[Collection("db")]
	public class CoreTests
	{
		/// <summary>
		/// Builds a one-row UnitDS for post, with values in the Unit table's column order.
		/// convUnitId fills two columns, and a null leaves both at their default.
		/// </summary>
		private static UnitDS newUnit(string id, string name, string type, string convUnitId)
		{
			UnitDS ds = new UnitDS();
			ds.Tables["Unit"].Rows.Add(id, name, type, 1m, convUnitId, convUnitId, null, 0, 0);
			return ds;
		}

		[Fact]
		public void unitSaveLoadAndModifyRenamesCompoundUnits()
		{
			UnitDB unitDB = new UnitDB();
			// The base unit "Kg" is saved first because the compound unit refers to it by id J01S.
			Assert.True(unitDB.post(newUnit("J01S", "Kg", "#S1", null), EntryEnum.New));
			Assert.True(unitDB.post(newUnit("J01C", "Bag of 50 Kg", "#C1", "J01S"), EntryEnum.New));

			UnitDS ds = new UnitDS();
			unitDB.fillByID(ds, "J01S");
			Assert.Single(ds.Tables["Unit"].Rows);
			// fillByID also fills LogMast, but a load is expected to leave it empty.
			Assert.Empty(ds.Tables["LogMast"].Rows);
			ds.Tables["Unit"].Rows[0]["UnitName"] = "Kilo";
			// Renaming the base unit and posting it as Modify also renames J01C, whose name holds
			// the old name: "Bag of 50 Kg" becomes "Bag of 50 Kilo".
			Assert.True(unitDB.post(ds, EntryEnum.Modify));

			Assert.Equal("Kilo", unitDB.getNameByUnitId("J01S"));
			Assert.Equal("Bag of 50 Kilo", unitDB.getNameByUnitId("J01C"));
			// The Modify is logged with the new name as its description.
			Assert.Equal("Kilo", Db.scalar("SELECT LogDesc FROM LogMast WHERE FactId = 'J01S' AND Entry = 'Modify'"));
		}

		[Fact]
		public void rackSaveLoadAndLookups()
		{
			RackDB rackDB = new RackDB();
			RackDS ds = new RackDS();
			ds.Tables["Rack"].Rows.Add("J03A", "Shelf J03", 2, "M1", 0, 0);
			Assert.True(rackDB.post(ds, EntryEnum.New));
			ds = new RackDS();
			ds.Tables["Rack"].Rows.Add("J03B", "Bin J03", 1, "M2", 1, 0);
			Assert.True(rackDB.post(ds, EntryEnum.New));

			RackDS loaded = new RackDS();
			rackDB.fillByID(loaded, "J03A");
			Assert.Equal("Shelf J03", loaded.Tables["Rack"].Rows[0]["Name"]);
			// TNO is not given in the row added above, so post must set it.
			Assert.NotEqual(DBNull.Value, loaded.Tables["Rack"].Rows[0]["TNO"]);
			Assert.Equal("M1", rackDB.getentityproperty("J03A").Tables[0].Rows[0]["MId"]);
			// J03B was saved with 1 in its fifth column instead of 0, and both lookups pass over
			// it: no entity property rows, and an empty id for its name.
			Assert.Equal(0, rackDB.getentityproperty("J03B").Tables[0].Rows.Count);
			Assert.Equal("J03A", rackDB.getRackIDByRackName("Shelf J03"));
			Assert.Equal(string.Empty, rackDB.getRackIDByRackName("Bin J03"));
			// The condition list still returns J03B, and it is expected before J03A.
			DataTable list = rackDB.getRackListByCondi("Name LIKE '%J03'").Tables[0];
			Assert.Equal(new object[] { "Bin J03", "Shelf J03" }, new object[] { list.Rows[0]["Name"], list.Rows[1]["Name"] });
		}

		[Fact]
		public void fillDatasetByIdFillsOnlyTheRowsOfThatId()
		{
			Db.insert("Unit", "UnitId", "FB1", "UnitName", "One");
			Db.insert("Unit", "UnitId", "FB2", "UnitName", "Two");
			UnitDS ds = new UnitDS();
			new UnitDB().fillByID(ds, "FB2");
			Assert.Single(ds.Tables["Unit"].Rows);
			Assert.Equal("Two", ds.Tables["Unit"].Rows[0]["UnitName"]);
			Assert.Empty(ds.Tables["LogMast"].Rows);
		}

		[Fact]
		public void updateDatasetWritesByRowStateInTheCallersTransaction()
		{
			DataBase db = new DataBase();
			Db.insert("Unit", "UnitId", "UD1", "UnitName", "Old");
			Db.insert("Unit", "UnitId", "UD2", "UnitName", "Gone");
			UnitDS ds = new UnitDS();
			// FillDataset gets its own connection, and the loaded rows start Unchanged. The edits
			// below mark UD1 Modified, UD2 Deleted and UD3 Added, and UpdateDataset writes each
			// row by that state.
			db.FillDataset(db.GetConnection(), CommandType.Text, "SELECT * FROM Unit WHERE UnitId IN ('UD1','UD2') ORDER BY UnitId", ds, "Unit");
			ds.Tables["Unit"].Rows[0]["UnitName"] = "New";
			ds.Tables["Unit"].Rows[1].Delete();
			// UD3's name is only spaces; after the commit it reads back as DBNull, and R as 0.
			ds.Tables["Unit"].Rows.Add("UD3", "  ", "#S1");

			using (IDbConnection conn = db.GetConnection())
			{
				IDbTransaction tran = conn.BeginTransaction();
				// A copy is written first, which leaves ds's own pending changes for the committed
				// pass; the rollback must then leave UD1 and UD2 as they were.
				db.UpdateDataset(ds.Copy(), EntryEnum.Modify, tran, "Unit", "UnitId");
				tran.Rollback();
			}
			Assert.Equal("Old", Db.scalar("SELECT UnitName FROM Unit WHERE UnitId = 'UD1'"));
			// 2L because Db.scalar goes straight to PostgreSQL, so COUNT is not cast to int and
			// comes back as bigint.
			Assert.Equal(2L, Db.scalar("SELECT COUNT(*) FROM Unit WHERE UnitId IN ('UD1','UD2')"));

			using (IDbConnection conn = db.GetConnection())
			{
				IDbTransaction tran = conn.BeginTransaction();
				db.UpdateDataset(ds, EntryEnum.Modify, tran, "Unit", "UnitId");
				tran.Commit();
			}
			Assert.Equal("New", Db.scalar("SELECT UnitName FROM Unit WHERE UnitId = 'UD1'"));
			Assert.Null(Db.scalar("SELECT UnitId FROM Unit WHERE UnitId = 'UD2'"));
			Assert.Equal(DBNull.Value, Db.scalar("SELECT UnitName FROM Unit WHERE UnitId = 'UD3'"));
			Assert.Equal(0, Db.scalar("SELECT R FROM Unit WHERE UnitId = 'UD3'"));
		}

		[Fact]
		public void postTracksTheChangeInLogMast()
		{
			Assert.True(new UnitDB().post(newUnit("TU1", "Litre", "#S1", null), EntryEnum.New));
			Assert.Equal("Litre", Db.scalar("SELECT LogDesc FROM LogMast WHERE FactId = 'TU1' AND Entry = 'New'"));
			// The Unit row and its LogMast row carry the same TNO.
			Assert.Equal(Db.scalar("SELECT TNO FROM Unit WHERE UnitId = 'TU1'"), Db.scalar("SELECT TNO FROM LogMast WHERE FactId = 'TU1'"));
			// L1 is the location the Db fixture puts in Settings.locationInfo.locationID.
			Assert.Equal("L1", Db.scalar("SELECT LocId FROM LogMast WHERE FactId = 'TU1'"));
		}

		[Fact]
		public void automaticNumbersFollowEachOtherPerLocation()
		{
			// Prefix "S/", suffix "/26" and width 3, so the counter is zero-padded to three
			// digits: 1 gives "S/001/26".
			Db.insert("NoMast", "NoMastId", "NM1", "Pfix", "S/", "Sfix", "/26", "NoWidth", 3);
			DataBase db = new DataBase();
			NomastDB nomastDB = new NomastDB();
			using (IDbConnection conn = db.GetConnection())
			{
				IDbTransaction tran = conn.BeginTransaction();
				Number first = nomastDB.newBillNo("NM1", "L1", "S1", "A", "B", DateTime.Today, tran, db);
				Number second = nomastDB.newBillNo("NM1", "L1", "S1", "A", "B", DateTime.Today, tran, db);
				Number other = nomastDB.newBillNo("NM1", "L2", "S1", "", "", DateTime.Today, tran, db);
				tran.Commit();
				// For L1 the extra arguments "A" and "B" go in front of the prefix, which gives
				// "ABS/001/26", and the second call in the same transaction takes 002. L2 counts
				// on its own and passes empty extras, so it starts at "S/001/26".
				Assert.Equal("ABS/001/26", first.no);
				Assert.Equal(new string[] { "ABS/", "002", "/26" }, new string[] { second.pPfix, second.vcNo, second.sPfix });
				Assert.Equal("S/001/26", other.no);
			}
		}

		[Fact]
		public void manualNumberAlreadyUsedIsRefused()
		{
			Db.insert("Rack", "RackId", "MN1", "Name", "No-7");
			DataBase db = new DataBase();
			RackDS ds = new RackDS();
			DataRow row = ds.Tables["Rack"].Rows.Add("MN2", "No-7");
			using (IDbConnection conn = db.GetConnection())
			{
				IDbTransaction tran = conn.BeginTransaction();
				// "No-7" is already the Name of rack MN1 in the database, so it is refused; "No-8"
				// is free and passes.
				Assert.False(new NomastDB().validateMannualNo(row, ds.Tables["Rack"], "Name", "Dt", tran, db));
				row["Name"] = "No-8";
				Assert.True(new NomastDB().validateMannualNo(row, ds.Tables["Rack"], "Name", "Dt", tran, db));
			}
		}

		[Fact]
		public void transactionNumbersIncrease()
		{
			string first = TranDB.getTranNo();
			string second = TranDB.getTranNo();
			// An ordinal comparison follows number order only because both numbers have the same
			// fixed width, which is checked next.
			Assert.True(string.CompareOrdinal(first, second) < 0);
			Assert.Equal(first.Length, second.Length);
		}
	}
}
