/*
 * Describes database table columns by name and kind so that two column descriptions can be
 * compared. A factory maps a SQL type name to one of four subclasses. Equality requires the same
 * column name, and for the int, double and datetime kinds also the same subclass. TextColumn can
 * additionally cut strings to an optional maximum length.
 */
#region Usings

#region System usings

using System;

#endregion

#endregion

namespace Galmeria.Office.Standalone
{
    internal abstract class TableColumnInfo
	{
        private readonly string columnName;
        public TableColumnInfo(string columnName)
		{
            this.columnName = columnName;
		}

        public static TableColumnInfo GetComparableTableColumnInfo(string columnName, string dataType)
        {
            // The type name is upper-cased invariantly, so "int", "Integer" and "INT" all give an
            // IntColumn. An unlisted type such as "NVARCHAR" returns null, and a null dataType
            // throws.
            switch (dataType.ToUpperInvariant())
            {
                case "INT":
                case "INTEGER":
                    return new IntColumn(columnName);
                case "DATETIME":
                    return new DateTimeColumn(columnName);
                case "TEXT":
                    // Created without a maximum length, so TrimValue on this column returns its
                    // input unchanged.
                    return new TextColumn(columnName);
                case "DOUBLE":
                    return new DoubleColumn(columnName);
            }
            return null;
        }

        public string ColumnName { get { return columnName; } }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            var other = obj as TableColumnInfo;
            if (other == null)
                return false;
            // Names are compared ordinally and case-sensitively, so "ClientId" and "CLIENTID" are
            // different columns.
            return other.columnName == columnName;
        }

        public override int GetHashCode()
        {
            // A constant is consistent with any Equals rule. Every column lands in the same hash
            // bucket, so hashed collections decide by Equals alone.
            return 0;
        }
    }

    internal class IntColumn : TableColumnInfo
    {
        public IntColumn(string columnName) : base(columnName) { }
        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;
            if (obj == null)
                return false;
            // Rejects a column of another kind that has the same name, e.g. a DoubleColumn named
            // "Id"; the base check then compares the names.
            if (!(obj is IntColumn))
                return false;

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    internal class DoubleColumn : TableColumnInfo
    {
        public DoubleColumn(string columnName) : base(columnName) { }
        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;
            if (obj == null)
                return false;
            if (!(obj is DoubleColumn))
                return false;

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    internal class DateTimeColumn : TableColumnInfo
    {
        public DateTimeColumn(string columnName) : base(columnName) { }
        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;
            if (obj == null)
                return false;
            if (!(obj is DateTimeColumn))
                return false;

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    internal class TextColumn : TableColumnInfo
    {
        private readonly int? maxLength;

        public TextColumn(string columnName)
            : base(columnName)
        {
        }

        public TextColumn(string columnName, int maxLength)
            : base(columnName)
        {
            this.maxLength = maxLength;
        }

        public string TrimValue(string value)
        {
            // Example: with maxLength 5, "abcdefgh" becomes "abcde". Without a limit the value is
            // returned as is, including null.
            if (maxLength != null && value.Length > maxLength.Value)
                return value.Substring(0, maxLength.Value);

            return value;
        }
    }
}
