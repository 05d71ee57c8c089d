using System;

namespace Common.Model
{
	/// <summary>
	/// A document number: no = pPfix + vcNo + sPfix.
	/// </summary>
	public class Number
	{
		public string no = string.Empty;
		public string pPfix = string.Empty;
		public string vcNo = string.Empty;
		public string sPfix = string.Empty;
	}
}
