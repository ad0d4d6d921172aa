using System;
using System.Collections.Generic;

namespace Galmeria.Office.Standalone {

	/// <summary>
	/// This class handles the column names of a single column table, offering
	/// easy and more or less graphical access instead of irregular ordinal
	/// numbers and intensive copy/pasting.
	/// </summary>
	internal class ColumnInfoList : List<TableColumnInfo> {

		/// <summary>
		/// Registers a column info object.
		/// The names of columns that are registered with this method
		/// can then be used to access columns in data
		/// objects like DbDataRecord.
		/// </summary>
		public void Register (TableColumnInfo info)
		{
			// Stores the column both in order and by name; registering the same name twice leaves
			// two list entries but only the last in the name lookup.
			Add(info);
			name2info[info.ColumnName] = info;
		}

		/// <summary>
		/// Returns the TextColumn info object for the
		/// given column name.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public TextColumn GetTextColumnInfo(string name)
		{
			// An unregistered name throws KeyNotFoundException from the dictionary, not the
			// InvalidOperationException below.
			TextColumn textColumn = name2info[name] as TextColumn;
			if (textColumn != null)
			{
				return textColumn;
			}
			throw new InvalidOperationException("No TextColumn named: " + name);
		}

		private Dictionary<string/*ColumnName*/, TableColumnInfo> name2info = new Dictionary<string, TableColumnInfo>();
	}
}
