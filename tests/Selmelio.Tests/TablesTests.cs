/*
 * Runs the table layer against a live PostgreSQL database reached through
 * AdoTests.ConnectionString, and each test creates uniquely named tables and drops them at its
 * end. Every PostgreSQL object gets its own settings file in the temp folder, so table
 * configuration written in one test stays separate from the others. The tests cover insert, query,
 * update and delete, column growth on flex inserts, indexes, export and import, de-duplication,
 * the id field setting, read-only mode, and typed items through TableItems.
 */
using Newtonsoft.Json;
using Selmelio.Database;
using Xunit;

namespace Selmelio.Tests;

public class TablesTests
{
	/// <summary>
	/// Eight lowercase hex characters from a GUID keep names unique between runs and still valid as
	/// unquoted SQL identifiers.
	/// </summary>
	static string NewName(string prefix) => prefix + Guid.NewGuid().ToString("N")[..8];

	public static PostgreSQL NewDatabase(bool isReadOnly = false) => new(AdoTests.ConnectionString, Path.Combine(Path.GetTempPath(), NewName("settings_") + ".json"), isReadOnly);

	[Fact]
	public void TablesCreateInsertQueryUpdateDeleteAndExport()
	{
		var db = NewDatabase();
		var name = NewName("tbl_");
		Assert.True(db.Tables.Create(name, new() { { "name", DatabaseTableColumnTypes.String }, { "rank", DatabaseTableColumnTypes.Integer } }, out var table, out var error), error);
		// The test expects Get to return the very instance that Create produced.
		Assert.Same(table, db.Tables.Get(name));
		Assert.True(table.IsEmpty());

		var notices = new List<DatabaseTableRecordCallbackTypes>();
		table.Subscribe(n => notices.Add(n.Type));
		var created = new List<int>();
		// The database-level hook must fire for inserts through both Records.Insert and
		// Table.Insert, in order.
		db.OnCreate = u => created.Add(u.Id);
		Assert.True(table.Records.Insert(new() { { "name", "first" }, { "rank", "1" } }, TableInsertOptions.Default, out var first, out error), error);
		Assert.True(table.Insert(new() { { "name", "second" }, { "rank", "2" } }, out var second, out error), error);
		Assert.Equal(new[] { first.Id, second.Id }, created);
		Assert.False(table.IsEmpty());
		Assert.Equal("second", Assert.Single(table.Query(new Dictionary<string, string> { { "rank", "2" } })).Get("name"));
		// A null filter with an order clause returns every row, here sorted by rank descending.
		Assert.Equal(new[] { "second", "first" }, table.Query(null, "rank desc", null).Select(r => r.Get("name")));

		Assert.True(first.Update(new() { { "rank", "7" } }, out error), error);
		// Refresh rereads the row, so the test sees the stored rank of 7.
		first.Refresh();
		Assert.Equal(7, first.Get<int>("rank"));
		Assert.True(table.Records.Get(first.Id, out var again));
		Assert.Equal("first", again.Get("name"));

		// A value the column can't hold fails the update, and the row keeps its values.
		db.Execute($"alter table {name} add code uuid", out _);
		// A fresh database object loads the table including the newly added uuid column.
		Assert.True(NewDatabase().Tables.Get(name).Records.Get(first.Id, out var withCode));
		Assert.False(withCode.Update(new() { { "code", "not a uuid" }, { "rank", "8" } }, out error));
		first.Refresh();
		Assert.Equal(7, first.Get<int>("rank"));

		// a flex insert adds the missing column and widens the text column
		var longName = new string('n', 300);
		// Plain Insert doesn't widen the column, so the 300-character name fails.
		Assert.False(table.Insert(new() { { "name", longName } }, out _, out _));
		Assert.True(table.InsertQuick(new Dictionary<string, string> { { "name", longName }, { "colour", "red" } }, out error), error);
		Assert.True(table.Columns.Get("colour", out _));
		Assert.True(table.Columns.Get("name", out var nameColumn));
		// The test expects the widened size to be 301 for a 300-character value.
		Assert.Equal(301, nameColumn.Size);
		var third = Assert.Single(table.Query(new Dictionary<string, string> { { "colour", "red" } }));
		Assert.Equal(longName, third.Get("name"));
		// A column name containing a space can't be created, and the error names Columns.Ensure as
		// the step that failed.
		Assert.False(table.InsertQuick(new Dictionary<string, string> { { "bad name", "x" } }, out error));
		Assert.Contains("Columns.Ensure failed", error);
		Assert.False(table.Columns.Ensure(new Dictionary<string, string> { { "bad name", "x" } }, out _));

		Assert.True(table.CreateIndex("ix_" + name, new[] { "rank" }, out error), error);
		Assert.Equal(1, db.ExecuteScalar($"select count(*) from pg_indexes where indexname = 'ix_{name}'", out _));
		Assert.Equal(new[] { second.Id }, table.FetchRecords(1, 1, row => row.Get<int>("id")));

		var export = table.Export();
		Assert.Contains(export.Columns, c => c.Name == "rank");
		var copyName = NewName("tbl_");
		// Renaming the export before import creates a copy instead of clashing with the original
		// table.
		export.Name = copyName;
		Assert.True(db.Tables.Import(JsonConvert.SerializeObject(export), out var copy, out error), error);
		Assert.True(copy.Insert(new() { { "name", "copied" }, { "rank", "3" } }, out _, out error), error);
		// Column types survive export and import, so rank comes back as Integer.
		Assert.Equal(DatabaseTableColumnTypes.Integer, db.TableDataFor(copyName).Columns.Single(c => c.Name == "rank").Type);

		Assert.True(table.Insert(new() { { "name", "second" }, { "rank", "2" } }, out _, out error), error);
		// A second row named "second" was just inserted, so de-duplicating on name removes exactly
		// one row.
		Assert.Equal(1, table.DeDupe(new List<string> { "name" }, row => row.Get<string>("name")));

		Assert.True(table.Delete(second.Id, out error), error);
		Assert.False(table.Records.Get(second.Id, out _));

		table.Refresh();
		// By this point the subscriber has seen exactly one Added and one Refreshed notice, even
		// though several rows were inserted, updated and deleted.
		Assert.Equal(new[] { DatabaseTableRecordCallbackTypes.Added, DatabaseTableRecordCallbackTypes.Refreshed }, notices);
		db.Execute($"drop table {name}; drop table {copyName}", out _);
	}

	[Fact]
	public void ReadOnlyIdFieldAndBatchedDeletes()
	{
		var db = NewDatabase();
		var table = db.Tables.GetOrCreate(NewName("tbl_"));
		// All 1200 ids are deleted in a single call, and afterwards the table must be empty.
		Assert.True(table.InsertMany(new[] { "name" }, Enumerable.Range(0, 1200).Select(i => new[] { "n" + i }).ToList(), out var error), error);
		var ids = table.Query().Select(r => r.Id).ToArray();
		Assert.Equal(1200, ids.Length);
		Assert.True(table.Delete(ids, out error), error);
		Assert.True(table.IsEmpty());

		// The apostrophe must be stored and read back unchanged.
		Assert.True(table.InsertQuick(new Dictionary<string, string> { { "name", "it's" } }, out error), error);
		Assert.Equal("it's", Assert.Single(table.Query()).Get("name"));

		db.Execute($"alter table {table.Name} add code integer", out _);
		// Setting IdField is written to the settings file, which a fresh Settings object reading
		// the same path confirms.
		table.IdField = "code";
		Assert.Equal("code", new Settings(db.Settings.Path).GetTableConfiguration(table.Name).IdField);
		table.IdField = "id";

		// A read-only object over the same database can still read the table, but each write fails
		// with a fixed message.
		var readOnly = NewDatabase(isReadOnly: true);
		var sameTable = readOnly.Tables.Get(table.Name);
		Assert.False(sameTable.Insert(new() { { "name", "x" } }, out _, out error));
		Assert.Equal("Database is in read-only mode", error);
		Assert.False(sameTable.Delete(1, out _));
		Assert.False(sameTable.Columns.Create("other", DatabaseTableColumnTypes.String, out _, out _));
		db.Execute($"drop table {table.Name}", out _);
	}

	public class Person : TableItem
	{
		public Person(DatabaseTableRecord record) : base(record) { }
		/// <summary>
		/// Values are read from the wrapped record's Data by column name, with age converted to
		/// int.
		/// </summary>
		public string Name => Data.Get("name");
		public int Age => Data.Get<int>("age");
	}

	public class PersonModel : TableItemModel<Person>
	{
		[JsonProperty("name")] public string Name { get; set; }
		[JsonProperty("age")] public int? Age { get; set; }
	}

	class People : TableItems<Person, PersonModel>
	{
		public People(DatabaseTable table) : base(table) { }
		/// <summary>
		/// The factory TableItems uses to wrap each record as a Person.
		/// </summary>
		public override Person CreateInstance(DatabaseTableRecord record) => new(record);
	}

	[Fact]
	public void TableItemsCreateAndGet()
	{
		var db = NewDatabase();
		var people = new People(db.Tables.GetOrCreate(NewName("tbl_")));
		Assert.True(people.Create(new PersonModel { Name = "Ann", Age = 30 }, out var ann, out var error), error);
		Assert.True(people.Get(ann.Data.Id, out var found));
		Assert.Equal(("Ann", 30), (found.Name, found.Age));
		// ToUpdate lists only the columns that differ from the stored Person: the name is still
		// Ann, so only age 31 appears.
		Assert.Equal(new Dictionary<string, string> { { "age", "31" } }, new PersonModel { Name = "Ann", Age = 31 }.ToUpdate(found));
		Assert.True(people.Create(new[] { new PersonModel { Name = "Bo", Age = 2 }, new PersonModel { Name = "Cy", Age = 3 } }, out error), error);
		Assert.Equal(3, people.Table.Query().Count());
		// A negative id finds nothing.
		Assert.False(people.Get(-1, out _));
		db.Execute($"drop table {people.Table.Name}", out _);
	}
}
