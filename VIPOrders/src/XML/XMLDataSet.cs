using System;
using System.Data;

namespace VIPOrders.XML
{
	/// <summary>A dataset of the order server's XML messages; its tables are made by the derived classes.</summary>
	public class XMLDataSet : DataSet
	{
		public XMLDataSet(string name) : base(name)
		{
		}

		/// <summary>Adds table name with string columns (a column "NAME:Type" gets that type).</summary>
		protected DataTable AddTable(DataTable table, params string[] columns)
		{
			foreach (string column in columns)
			{
				string[] parts = column.Split(':');
				table.Columns.Add(parts[0], parts.Length > 1 ? Type.GetType("System." + parts[1]) : typeof(string));
			}
			Tables.Add(table);
			return table;
		}

		protected DataTable AddTable(string name, params string[] columns)
		{
			return AddTable(new DataTable(name), columns);
		}
	}

	/// <summary>A table whose rows are reached by index, as typed dataset tables are.</summary>
	public class XMLTable : DataTable
	{
		public XMLTable(string name) : base(name)
		{
		}

		public DataRow this[int index]
		{
			get { return Rows[index]; }
		}
	}
}
