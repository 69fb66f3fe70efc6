using System.Data;
using System.Data.Common;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Selmelio.Database.Collections;
using Selmelio.Database.SqlStatements;

namespace Selmelio.Database
{
	/// <summary>
	/// Contract for a database backend; the bool-returning members report failure through their
	/// errorMessage out parameter instead of throwing.
	/// </summary>
	public interface Database
	{
		public bool StrictMode { get; set; }
		public bool IsFlexEnabled { get; set; }

		public bool IsReadOnly { get; set; }
		
		public Ado.Database AdoDatabase { get; }

		public void Log(string text);

		public IEnumerable<DatabaseTableData> Definitions();

		public IEnumerable<Dictionary<string, string>> Select(Select selectStatement);

		public bool Execute(string sql, out string errorMessage);

		public int ExecuteScalar(string sql, out string errorMessage);

		public bool Update(DatabaseTable table, int id, ColumnValues values, out string errorMessage);

		/// <summary>
		/// Returns SQL text only; the caller runs it through Execute.
		/// </summary>
		public string AlterTableAddFieldStatement(string table, string columnName, DatabaseTableColumnTypes type, int size);

		public string AlterTableAlterColumnStatement(string table, string columnName, DatabaseTableColumnTypes type, int size);

		public string AlterTableAlterColumnStatement(string table, string columnName, DatabaseTableColumnTypes type);

		public string CreateTableStatement(string table, DatabaseTableColumnData[] columns);

		/// <summary>
		/// The clause is placed into the statement as given, so callers must build it with values
		/// already passed through QuoteValue.
		/// </summary>
		public string DeleteFromStatement(string table, string clause);

		/// <summary>
		/// Quoting depends on the column type, so the same text may be quoted differently for
		/// String than for Integer.
		/// </summary>
		public string QuoteValue(DatabaseTableColumnTypes columnType, string value);

		/// <summary>
		/// Size applies to sized types such as String; the overload without size is used where the
		/// type takes none.
		/// </summary>
		public string ToType(DatabaseTableColumnTypes type, int size);

		public DatabaseTableColumnTypes ToType(string columnType);

		public Settings Settings { get; }

		public void Trace(string text);

		public DatabaseTables Tables { get; }

		/// <summary>
		/// Like Execute, but also reports how many rows the statement touched, which Execute does
		/// not return.
		/// </summary>
		public bool ExecuteWithRowsAffected(string sqlStatement, out int rowsAffected, out string errorMessage);

		public UpdateQueue UpdateQueue { get; }

		public Action<Update.Serializable> OnCreate { get; set; }

		public Action<Update.Serializable> OnDelete { get; set; }

		public IEnumerable<T> Select<T>(string selectStatement, Func<DataRow, T> producer);

		public void Flush();

		public void Shutdown();

		/// <summary>
		/// The With methods hand the callback a live connection, command or reader that is only
		/// valid during the callback; do not keep references to it.
		/// </summary>
		public bool WithConnection(Action<DbConnection> callback, out string errorMessage);

		public bool WithCommand(string sqlStatement, Action<DbCommand> callback, out string errorMessage);

		public bool WithDataReader(string sqlStatement, Action<DbDataReader> callback, out string errorMessage);

		public bool WithDataReader(string sqlStatement, CommandBehavior behavior, Action<DbDataReader> callback, out string errorMessage);

		public bool WithDataRow(Select selectStatement, Action<DataRow> callback, out string errorMessage);

		/// <summary>
		/// On success id holds the new record's key.
		/// </summary>
		public bool Insert(Insert statement, out int id, out string errorMessage);

		public int GetRecordsCount(DatabaseTable table);
	}

	/// <summary>
	/// Same member names and order as the Ado enum, so a value converts between the two by name or
	/// underlying integer; keep both in step.
	/// </summary>
	public enum DatabaseTableColumnTypes
	{
		String, Integer, Float, LongString, Date, Boolean
	}

	public enum DatabaseTableRecordCallbackTypes
	{
		/// <summary>
		/// Multiple variants describe one notification covering several records, as with the array
		/// overloads of Delete.
		/// </summary>
		Added, Deleted, MultipleAdded, MultipleDeleted, Refreshed
	}

	/// <summary>
	/// A single table; Records and Lookups are in-memory views that Notify, Refresh and the Receive
	/// methods keep in line with the stored rows.
	/// </summary>
	public interface DatabaseTable
	{
		string AllFields { get; }
		DatabaseTableColumns Columns { get; }
		TableConfiguration Configuration { get; }
		DatabaseTableData Data { get; }
		Selmelio.Database.Database Database { get; }
		string IdField { get; set; }
		bool IsLazy { get; set; }
		string Name { get; }		
		DatabaseTableRecords Records { get; }
		DatabaseTableLookups Lookups { get; }
		bool Delete(int id);
		bool Delete(int[] ids);
		bool Delete(int id, out string errorMessage);
		bool Delete(int[] ids, out string errorMessage);
		
		DatabaseTableData Export();
		
		/// <summary>
		/// Paging by perPage rows and pageNumber; the producer maps each DataRow so callers avoid
		/// building dictionaries.
		/// </summary>
		IEnumerable<T> FetchRecords<T>(int perPage, int pageNumber, Func<DataRow, T> producer);
		IEnumerable<DatabaseTableRecord> Query();
		IEnumerable<DatabaseTableRecord> Query(Dictionary<string, string> query);
		
		IEnumerable<DatabaseTableRecord> Query(Dictionary<string, string> query, int limit);

		IEnumerable<DatabaseTableRecord> Query(Dictionary<string, string> query, string orderBy, int? limit);

		IEnumerable<DatabaseTableRecord> Query(string selectStatement);

		DataRow First(string where, string orderBy);
		
		bool Insert(Dictionary<string, string> values, TableInsertOptions options, out string errorMessage);

		bool Insert(Dictionary<string, string> values, out DatabaseTableRecord record, out string errorMessage);

		bool Insert(Dictionary<string, string> values, TableInsertOptions options, out DatabaseTableRecord record,
			out string errorMessage);

		/// <summary>
		/// enableInsertIdentity allows an explicit value for the identity column instead of letting
		/// the database assign it.
		/// </summary>
		bool Insert(Dictionary<string, string> values, bool enableInsertIdentity, out DatabaseTableRecord record,
			out string errorMessage);

		/// <summary>
		/// Insert a number of records using TableInsertOptions.QuickSkipCache, TableInsertOptions.QuickNoNotify.
		/// </summary>
		/// <param name="columns">List of columns for all records.</param>
		/// <param name="records">List of records where each record is a string array to match the columns list.</param>
		/// <param name="errorMessage">Error message if the method fails.</param>
		/// <returns>True if no error, false if there is an error.</returns>
		bool InsertMany(string[] columns, List<string[]> records, out string errorMessage);

		/// <summary>
		/// Use this instead of Insert() to bypass all kinds of event notifications, validations and so on during the create.
		/// Use when you need raw performance because you are for example inserting a lot of records, and don't need any of the
		/// bells and whistles provided during the normal Insert() calls.
		/// </summary>
		bool InsertQuick(Dictionary<string, string> values, out string errorMessage);

		/// <summary>
		/// Use this instead of Insert() to bypass all kinds of event notifications, validations and so on during the create.
		/// Use when you need raw performance because you are for example inserting a lot of records, and don't need any of the
		/// bells and whistles provided during the normal Insert() calls.
		/// </summary>
		bool InsertQuick(Insert statement, out string errorMessage);

		void Log(string text);

		Select NewSelectStatement();
		Select NewSelectStatement(string where);
		Select NewSelectStatement(string where, string orderBy);
		Select NewSelectStatement(string where, string orderBy, int limit);
		
		void Notify(DatabaseTableRecordCallback bundle);
		
		void Refresh();
		
		void RefreshStructure();
		
		IEnumerable<Dictionary<string, string>> Select();

		IEnumerable<Dictionary<string, string>> Select(Select selectStatement);

		/// <summary>
		/// Parallel variant returns an unordered bag, so row order from the select is not
		/// preserved.
		/// </summary>
		ConcurrentBag<Dictionary<string, string>> Select(Select selectStatement, ParallelOptions parallelOptions);

		void Select(string where, string orderBy, int limit, Action<DataRow> callback);

		void Subscribe(Action<DatabaseTableRecordCallback> callback);
		
		bool Update(DatabaseTableData tableData, out string errorMessage);

		bool Update(int id, Dictionary<string, string> values, out string errorMessage);

		/// <summary>
		/// Go thru all records in the table and remove any that are duplicates as keyed by the unique key getter.
		/// This expects a specifc set of columns in selected datarows because that can help with performance
		/// when selecting all records. 
		/// </summary>
		/// <param name="columnsToSelect">The fields/columns to select from the datarows. Should be minimal set of columns required for the unique key function.</param>
		/// <param name="uniqueKeyGetter">A get for a descriminatory key that uniquely identifies the record.</param>
		/// <returns>Count of removed records.</returns>
		int DeDupe(List<string> columnsToSelect, Func<DataRow, string> uniqueKeyGetter);

		void InvalidateSchema();

		/// <summary>
		/// Callbacks for changes arriving from outside this process; the bag permits concurrent
		/// subscription.
		/// </summary>
		ConcurrentBag<DatabaseTableCallback> OnExternalNotification { get; }

		/// <summary>
		/// Applies a create made elsewhere so the local records follow it without inserting again.
		/// </summary>
		void ReceiveExternalCreate(Update.Serializable data);

		void ReceiveExternalDelete(int id);

		bool CreateIndex(CreateIndex statement, out string errorMessage);

		bool CreateIndex(string name, string[] columns, out string errorMessage);

		bool IsEmpty();
	}


	public interface DatabaseTables
	{
		/// <summary>
		/// Keyed by table name; shared across threads, so add tables through Create or GetOrCreate
		/// instead of writing here directly.
		/// </summary>
		ConcurrentDictionary<string, DatabaseTable> All { get; }

		bool Contains(string tableName);

		bool Create(DatabaseTableData tableData, out DatabaseTable table, out string errorMessage);

		DatabaseTable Create(string tableName);

		bool Create(string tableName, Dictionary<string, DatabaseTableColumnTypes> columnDefs, out DatabaseTable table, out string errorMessage);

		DatabaseTable Get(string tableName);

		bool Get(string tableName, out DatabaseTable table);

		DatabaseTable GetOrCreate(string tableName);

		/// <summary>
		/// Reads JSON as produced by DatabaseTable.Export and creates the table from it.
		/// </summary>
		bool Import(string jsonTableData, out DatabaseTable table, out string errorMessage);
	}
}
