// Stand-in for SQL Server's client classes (System.Data.SqlClient), the members that DemoDataLayer calls, over
// SQLite: Open makes an in-memory database named by the connection string's Database and fills it from that
// database's data files beside the program, a tab-separated file a table whose first line names the columns
// with their types.
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
	public sealed class SqlConnection : IDisposable
	{
		internal readonly SqliteConnection Connection = new SqliteConnection("Data Source=:memory:");
		private readonly string database;

		public SqlConnection(string connectionString)
		{
			database = (string)new DbConnectionStringBuilder { ConnectionString = connectionString }["Database"];
		}

		public void Open()
		{
			Connection.Open();
			foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, database), "*.tsv"))
			{
				string[] lines = File.ReadAllLines(file);
				string[] columns = lines[0].Split('\t').Select(column => column.Split(' ')).Select(c => "[" + c[0] + "] " + c[1]).ToArray();
				string table = "[" + Path.GetFileNameWithoutExtension(file) + "]";
				using (var create = new SqliteCommand("CREATE TABLE " + table + " (" + string.Join(", ", columns) + ")", Connection))
					create.ExecuteNonQuery();
				string values = string.Join(", ", columns.Select((c, i) => "@p" + i));
				foreach (string line in lines.Skip(1))
					using (var insert = new SqliteCommand("INSERT INTO " + table + " VALUES (" + values + ")", Connection))
					{
						string[] fields = line.Split('\t');
						for (int i = 0; i < fields.Length; i++) insert.Parameters.AddWithValue("@p" + i, fields[i]);
						insert.ExecuteNonQuery();
					}
			}
		}

		public void Dispose() { Connection.Dispose(); }
	}

	public sealed class SqlCommand
	{
		private readonly SqliteCommand command;

		/// <summary>T-SQL's SELECT TOP n ... becomes SQLite's ... LIMIT n.</summary>
		public SqlCommand(string sql, SqlConnection connection)
		{
			command = new SqliteCommand(Regex.Replace(sql, @"^SELECT TOP (\d+) (.*)$", "SELECT $2 LIMIT $1", RegexOptions.Singleline), connection.Connection);
			Parameters = new SqlParameterCollection(command);
		}

		public SqlParameterCollection Parameters { get; private set; }
		public SqlDataReader ExecuteReader() { return new SqlDataReader(command.ExecuteReader()); }
	}

	public sealed class SqlParameterCollection
	{
		private readonly SqliteCommand command;
		internal SqlParameterCollection(SqliteCommand command) { this.command = command; }
		public void AddWithValue(string name, object value) { command.Parameters.AddWithValue(name, value); }
	}

	public sealed class SqlDataReader : IDisposable
	{
		private readonly SqliteDataReader reader;
		internal SqlDataReader(SqliteDataReader reader) { this.reader = reader; }
		public bool Read() { return reader.Read(); }
		public object this[string name] { get { return reader[name]; } }
		public void Dispose() { reader.Dispose(); }
	}
}
