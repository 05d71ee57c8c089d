/*
 * Runs the data-access layer end to end. It registers StandInFactory with DbProviderFactories and
 * points Settings at it, then saves two units and a rack as new entries through UnitDB and RackDB.
 * It reads each one back by its id and prints it, then prints the unit list and the racks that
 * match a condition string.
 */
using System;
using System.Data;
using System.Data.Common;
using Common;
using DataAccess;
using SqlServerStandIn;

namespace DataAccess.Example
{
	/// <summary>
	/// Saves two units and a rack through UnitDB and RackDB, reads them back and prints them.
	/// </summary>
	public class Program
	{
		public static void Main(string[] args)
		{
			// This must run before any UnitDB or RackDB work, because every DataBase() reads
			// Settings.dbProviderName and looks the factory up by that name.
			DbProviderFactories.RegisterFactory(StandInFactory.ProviderName, StandInFactory.Instance);
			Settings.dbProviderName = StandInFactory.ProviderName;
			Settings.dbConnectionString = Environment.GetEnvironmentVariable("DATAACCESS_CONNECTION")
				?? "Host=localhost;Username=dal;Password=dal;Database=dataaccess";

			UnitDB unitDB = new UnitDB();
			UnitDS kg = new UnitDS();
			// The values fill the Unit columns in order (UnitId, UnitName, UnitTypeId, ConvQty),
			// and the columns not given stay DBNull.
			kg.Tables["Unit"].Rows.Add("U-KG", "Kg", "#S1", 1m);
			unitDB.post(kg, EntryEnum.New);
			UnitDS bag = new UnitDS();
			// ConvQty is 50 and both ConvUnitId and StockUnitId point at U-KG, so this unit prints
			// as "Bag of 50 Kg (50 x U-KG, ...)".
			bag.Tables["Unit"].Rows.Add("U-BAG", "Bag of 50 Kg", "#C1", 50m, "U-KG", "U-KG");
			unitDB.post(bag, EntryEnum.New);

			RackDB rackDB = new RackDB();
			RackDS rack = new RackDS();
			rack.Tables["Rack"].Rows.Add("R-A1", "Rack A1", 2);
			rackDB.post(rack, EntryEnum.New);

			foreach (string unitId in new string[] { "U-KG", "U-BAG" })
			{
				UnitDS unit = new UnitDS();
				unitDB.fillByID(unit, unitId);
				// Rows[0] throws when fillByID found no row for the id.
				DataRow row = unit.Tables["Unit"].Rows[0];
				Console.WriteLine("Unit {0}: {1} ({2} x {3}, TNo {4})", row["UnitId"], row["UnitName"], row["ConvQty"], row["StockUnitId"], row["TNO"]);
			}
			RackDS loaded = new RackDS();
			rackDB.fillByID(loaded, "R-A1");
			Console.WriteLine("Rack {0}: {1}", loaded.Tables["Rack"].Rows[0]["RackId"], loaded.Tables["Rack"].Rows[0]["Name"]);

			Console.WriteLine("getUnitList:");
			foreach (DataRow row in unitDB.getUnitList().Tables[0].Rows)
				Console.WriteLine("  {0} {1}", row["UnitId"], row["UnitName"]);
			Console.WriteLine("getRackListByCondi(\"T = 0\"):");
			foreach (DataRow row in rackDB.getRackListByCondi("T = 0").Tables[0].Rows)
				Console.WriteLine("  {0} {1}", row["RackId"], row["Name"]);
		}
	}
}
