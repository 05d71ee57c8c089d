/*
 * Builds an empty Company table keyed by CompanyId, plus the LogMast table that
 * DataBase.TrackUpdate fills with the change record.
 */
using System;
using System.Data;

namespace Common
{
	public class CompanyDS : DataSet
	{
		public CompanyDS()
		{
			DataSetName = "CompanyDS";
			DataSetTables.add(this, "Company", "CompanyId, CompanyName, ActivePhId, AddLockDt:d, EditLockDt:d, SoftwareId, MajorVer, ScriptVer, VersionDt:d, SendTNo, LastSendTNo, T:i, R:i, TNO, EDT:d");
			DataSetTables.addLogMast(this);
		}
	}
}
