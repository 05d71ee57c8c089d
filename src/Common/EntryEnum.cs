using System;

namespace Common
{
	/// <summary>
	/// The kind of entry a post saves. Add, ADD, AddNew, AddOpt and save are other names of New.
	/// </summary>
	public enum EntryEnum
	{
		New,
		Modify,
		Add = New,
		ADD = New,
		AddNew = New,
		AddOpt = New,
		save = New
	}
}
