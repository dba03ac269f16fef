// The SQLite kit's database class (its DataTable and DataRow sit beside it in src), over Mono's own
// Mono.Data.Sqlite and the system libsqlite3. Values come back by storage class, as the kit reads them:
// INTEGER as int, REAL as double, TEXT as string, BLOB as byte[], NULL as null.
// transactionStart opens a connection and begins; the calls that follow run on it until
// transactionCommit or transactionRollBack ends it. Without one, each call opens and closes its own.
using System;
using System.IO;
using Mono.Data.Sqlite;

public class SqliteDatabase
{
	readonly string path;
	SqliteConnection connection;
	SqliteTransaction transaction;

	public SqliteDatabase(string dbPath)
	{
		path = dbPath;
		string dir = Path.GetDirectoryName(Path.GetFullPath(path));
		Directory.CreateDirectory(dir);
	}

	public DataTable ExecuteQuery(string query, params object[] values)
	{
		return (DataTable)Run(query, values, true);
	}

	public DataTable ExecuteQueryEx(string query, params object[] values)
	{
		return (DataTable)Run(query, values, true);
	}

	public void ExecuteNonQuery(string query, params object[] values)
	{
		Run(query, values, false);
	}

	public void ExecuteNonQueryEx(string query, params object[] values)
	{
		Run(query, values, false);
	}

	public void transactionStart()
	{
		if (transaction != null)
		{
			return;
		}
		Open();
		transaction = connection.BeginTransaction();
	}

	public void transactionCommit()
	{
		try
		{
			if (transaction != null)
			{
				transaction.Commit();
			}
		}
		finally
		{
			Close();
		}
	}

	public void transactionRollBack()
	{
		try
		{
			if (transaction != null)
			{
				transaction.Rollback();
			}
		}
		finally
		{
			Close();
		}
	}

	public void Close()
	{
		transaction = null;
		if (connection != null)
		{
			connection.Close();
			connection = null;
		}
	}

	void Open()
	{
		if (connection == null)
		{
			connection = new SqliteConnection("Data Source=" + path);
			connection.Open();
		}
	}

	// values bind to the query's "?" in order
	object Run(string query, object[] values, bool read)
	{
		bool own = connection == null;
		Open();
		try
		{
			using (SqliteCommand command = connection.CreateCommand())
			{
				command.CommandText = query;
				foreach (object value in values)
				{
					command.Parameters.Add(new SqliteParameter { Value = value });
				}
				if (!read)
				{
					command.ExecuteNonQuery();
					return null;
				}
				DataTable table = new DataTable();
				using (SqliteDataReader reader = command.ExecuteReader())
				{
					for (int i = 0; i < reader.FieldCount; i++)
					{
						table.Columns.Add(reader.GetName(i));
					}
					while (reader.Read())
					{
						object[] row = new object[reader.FieldCount];
						for (int i = 0; i < row.Length; i++)
						{
							row[i] = Cell(reader, i);
						}
						table.AddRow(row);
					}
				}
				return table;
			}
		}
		finally
		{
			if (own)
			{
				Close();
			}
		}
	}

	// Mono.Data.Sqlite converts by the declared column type; this turns it back into the storage class.
	static object Cell(SqliteDataReader reader, int i)
	{
		if (reader.IsDBNull(i))
		{
			return null;
		}
		Type type = reader.GetFieldType(i);
		if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
		{
			return reader.GetDouble(i);
		}
		if (type == typeof(DateTime))
		{
			return reader.GetString(i);
		}
		// a value past Int32 in an "int" column (an expiry date) is read whole, then cut to int below
		object value = type == typeof(int) || type == typeof(long) ? reader.GetInt64(i) : reader.GetValue(i);
		if (value is long || value is int || value is short || value is byte || value is bool)
		{
			return unchecked((int)Convert.ToInt64(value));
		}
		return value;
	}
}
