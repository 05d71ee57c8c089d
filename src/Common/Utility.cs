using System;
using System.Globalization;

namespace Common
{
	public class Utility
	{
		/// <summary>
		/// Trims a value typed by the user; callers escape the result themselves.
		/// </summary>
		public static string CleanString(string value)
		{
			return value == null ? string.Empty : value.Trim();
		}

		/// <summary>
		/// A date string the SQL can compare: yyyy-MM-dd.
		/// </summary>
		public static string CleanDate(string value)
		{
			return DateTime.Parse(value, CultureInfo.CurrentCulture).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
		}
	}
}
