using System;

namespace Common.Model
{
	/// <summary>
	/// The account and sub-account an item posts to.
	/// </summary>
	public class BillItem
	{
		public string acmastID = string.Empty;
		public string acsubID = string.Empty;
	}
}
