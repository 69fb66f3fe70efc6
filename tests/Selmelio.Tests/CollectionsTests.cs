/*
 * Exercises the collection types against a live database. DbItems is tested with children,
 * cross-references and reads typed by a stored class name. OfItems is tested with lookups, groups,
 * categories, children and links kept in step through create, update, failed update and delete.
 * Serializables is tested with Sync, and ItemsLookups over a plain list. Each database test makes
 * tables with NewName and drops them when done. The nested item, data and collection classes are
 * the fixtures, and their JSON property names are the columns written.
 */
using Newtonsoft.Json;
using Selmelio.Core;
using Selmelio.Database;
using Selmelio.Database.Collections;
using Xunit;
using Ado = Selmelio.Database.Ado;
using Record = Selmelio.Database.Record;

namespace Selmelio.Tests;

public class CollectionsTests
{
	/// <summary>
	/// The first 8 hex digits of a fresh GUID make table names unlikely to clash between runs.
	/// </summary>
	static string NewName(string prefix) => prefix + Guid.NewGuid().ToString("N")[..8];

	public class Thing : DbItem
	{
		public Thing(Record record) : base(record) { }
	}

	public class ThingData : DbItemData<Thing>
	{
		[JsonProperty("name")] public string Name { get; set; }
		[JsonProperty("code")] public string Code { get; set; }
		[JsonProperty("parentid")] public int? ParentId { get; set; }
		/// <summary>
		/// Stores the class name under the key DbItemsAbstracts reads. Mixed below relies on this
		/// to build a Special.
		/// </summary>
		[JsonProperty(DbItemsAbstracts<Thing, ThingData>.TypeNameKey)] public string TypeName { get; set; }
	}

	public class Things : DbItems<Thing, ThingData>
	{
		public Things(Ado.Database database, string tableName) : base(database, tableName)
		{
			// Prepare adds any listed column the table lacks. Mixed calls it too, since it opens
			// the same table on its own.
			Prepare(Table);
			ByCode = Lookups.Create<string>("code");
		}

		public static void Prepare(Ado.DatabaseTable table)
		{
			foreach (var column in new[] { "name", OfItemListOrders.Key, DbItemsAbstracts<Thing, ThingData>.TypeNameKey })
				table.CreateColumnIfNecessary<string>(column);
			table.CreateColumnIfNecessary<bool>("active");
			table.CreateColumnIfNecessary<int>("parentid");
		}

		public DbItemsLookup<string> ByCode { get; }
	}

	/// <summary>
	/// The children are the Things whose parentid is the parent's id. SetParentId stamps that id on
	/// each model created through this view.
	/// </summary>
	class Children(Thing parent, Things master) : DbItemChildren<Thing, Things, Thing, ThingData>(parent, master, "parentid")
	{
		protected override void SetParentId(ThingData model, int key) => model.ParentId = key;
	}

	public class Special : Thing
	{
		public Special(Record record) : base(record) { }
	}

	class Mixed : DbItemsAbstracts<Thing, ThingData>
	{
		public Mixed(Ado.Database database, string tableName) : base(database, tableName, null) => Things.Prepare(Table);
	}

	[Fact]
	public void DbItemsCreateGetLookUpUpdateAndDelete()
	{
		var db = new Ado.PostgreSQL(AdoTests.ConnectionString);
		var things = new Things(db, NewName("dbi_"));
		var a = things.Create(new ThingData { Name = "a", Code = "x1" });
		Assert.True(a.IsSuccessful, a.ErrorMessage);
		var b = things.Create(new ThingData { Name = "b", Code = "x2" }).Data;
		// Repeated Get calls for one id return the same instance.
		Assert.Same(things.Get(a.Data.Id), things.Get(a.Data.Id));
		Assert.True(things.ByCode.TryGetValue("x2", out var byCode));
		Assert.Equal(b.Id, byCode.Id);
		Assert.False(things.ByCode.TryGetValue("none", out _));

		Assert.True(things.Update(a.Data, new ThingData { Name = "a2", Code = "x1" }, out var error), error);
		// The test expects false when the model leaves Code unset.
		Assert.False(things.Update(a.Data, new ThingData { Name = "a2" }, out _));
		a.Data.IsEnabled = true;
		// The test expects IsEnabled to reach the active column, since the query finds exactly
		// this item, already renamed to a2.
		var fresh = Assert.Single(things.Query("active", true));
		Assert.Equal("a2", fresh.Name);
		Assert.Equal(16, things.GenerateNewToken("code", 16).Length);

		var children = new Children(a.Data, things);
		Assert.True(children.Create(new ThingData { Name = "k1" }).IsSuccessful);
		Assert.True(children.Create(new ThingData { Name = "k2" }).IsSuccessful);
		Assert.Equal(new[] { "k1", "k2" }, children.Ordered.Select(k => k.Name));
		// Children created in turn get list orders 1 and 2 under the listorder key.
		Assert.Equal(new[] { 1, 2 }, children.Ordered.Select(k => k.ListOrders.Get("listorder")));
		Assert.True(children.Lookups.Create<string>("name").TryGetValue("k2", out var k2));
		// A lookup built through b's children sees only b's children, so a's child k2 is not
		// found.
		Assert.False(new Children(b, things).Lookups.Create<string>("name").TryGetValue("k2", out _));

		var xrefs = new DbItemsXrefs<Thing, ThingData, Thing, ThingData>(db, () => things, () => things, NewName("dbx_"), "thing1", "thing2");
		var category = new DbItemsCategoryXrefsAs1<Thing, ThingData, Thing, ThingData>(a.Data, xrefs);
		category.Add(b);
		// Adding b a second time leaves a single cross-reference, as the next assert shows.
		category.Add(b);
		Assert.Equal(b.Id, Assert.Single(category.All()).Id);
		Assert.True(xrefs.GetXref(a.Data, b, out _));
		category.Remove(b);
		Assert.False(xrefs.GetXref(a.Data, b, out _));
		Assert.Empty(category.All());

		Assert.True(things.Delete(b, out error), error);
		Assert.Null(things.Get(b.Id));

		var mixed = new Mixed(db, things.Table.Name);
		Assert.True(mixed.Create(new ThingData { Name = "s", TypeName = typeof(Special).FullName }).IsSuccessful);
		// Mixed reads the table things writes to and builds the class named in the stored type
		// name.
		Assert.IsType<Special>(Assert.Single(mixed.Query(new Dictionary<string, string> { { "name", "s" } })));
		// The test expects a row without a stored type name, such as a2, not to appear through
		// Mixed.
		Assert.Empty(mixed.Query(new Dictionary<string, string> { { "name", "a2" } }));
		db.Execute($"drop table {things.Table.Name}; drop table {xrefs.Table.Name}", out _);
		// With the tables dropped, Delete must return false and report an error rather than throw.
		Assert.False(things.Delete(new[] { a.Data }, out error));
		Assert.False(error.IsEmpty());
	}

	public class Fruit : OfItem
	{
		public Fruit(Record record) : base(record) { }
		/// <summary>
		/// Reads basketid straight from the record's data.
		/// </summary>
		public int BasketId => Data.Get<int>("basketid");
	}

	public class FruitModel : OfItemData<Fruit>
	{
		[JsonProperty("name")] public string Name { get; set; }
		[JsonProperty("basketid")] public int? BasketId { get; set; }
		/// <summary>
		/// Extra has no JsonProperty, yet the test later reads its colour entry through Data.Get.
		/// </summary>
		public Dictionary<string, string> Extra { get; set; }
	}

	public class Fruits : OfItems<Fruit, FruitModel>
	{
		public Fruits(Selmelio.Database.Database database, string tableName) : base(database, tableName)
		{
			ByName = Lookups.Create(f => f.Name);
			ByBasket = Lookups.CreateGroup(f => f.BasketId);
			// basketname is not a model property. It is read from the item's data, and
			// BasketChildren groups by it.
			ByBasketName = Lookups.CreateGroup(f => f.Data.Get("basketname"));
		}

		public OfItemsLookupGroup<string> ByBasketName { get; }

		public OfItemsLookup<string> ByName { get; }
		public OfItemsLookupGroup<int> ByBasket { get; }
	}

	public class Basket : OfItem
	{
		public Basket(Record record) : base(record) { }
	}

	public class BasketModel : OfItemData<Basket>
	{
		[JsonProperty("name")] public string Name { get; set; }
	}

	public class Baskets(Selmelio.Database.Database database, string tableName) : OfItems<Basket, BasketModel>(database, tableName);

	/// <summary>
	/// The fruits whose basketid equals the basket's id.
	/// </summary>
	public class BasketFruits(Basket basket, Fruits fruits) : OfItemsCategory<Basket, Fruit>(basket, fruits, "basketid");

	/// <summary>
	/// Children are tied to the basket when their basketname equals the basket's name, through
	/// Fruits.ByBasketName. They are keyed by their code, lowercased. That is why a code "Kiwi" is
	/// found as "KIWI" and "kiwi".
	/// </summary>
	class BasketChildren(Basket basket, Fruits fruits) : Selmelio.Database.Collections.ByString.OfItemChildren<Basket, Fruits, Fruit, FruitModel>(basket, fruits, f => f.ByBasketName, b => b.Data.Get("name"), f => f.Data.Get("code"), code => code.ToLower());

	public class Link(Record data) : OfItemXref<Basket, Fruit>(data);

	/// <summary>
	/// Links keeps a basket and a fruit per row, in columns named basket and fruit.
	/// </summary>
	public class Links(Selmelio.Database.Database database, string tableName) : OfItemsXrefs<Basket, Fruit, Link>(database, tableName, "basket", "fruit");

	public class Favourites(Basket basket, Fruits fruits, Links links) : OfItemsCategoryXrefsAs1<Basket, Fruit, Link>(basket, fruits, links);

	[Fact]
	public void OfItemsKeepLookupsGroupsAndCategoriesInStep()
	{
		var db = TablesTests.NewDatabase();
		var baskets = new Baskets(db, NewName("ofb_"));
		var fruits = new Fruits(db, NewName("off_"));
		var basket = baskets.Create(new BasketModel { Name = "basket" });
		Assert.Same(basket, baskets.All[basket.Id]);
		var second = baskets.Create(new BasketModel { Name = "second" });
		var inBasket = new BasketFruits(basket, fruits);
		var inSecond = new BasketFruits(second, fruits);
		Assert.Empty(inBasket.All);
		Assert.Empty(inSecond.All);

		var seen = new List<string>();
		// The callbacks record create, update, delete and refresh in order; the fourth is ignored
		// here.
		fruits.Subscribe(new OfItemOnCrud<Fruit>(f => seen.Add("create " + f.Name), f => seen.Add("update " + f.Name), ids => seen.Add("delete"), f => { }, () => seen.Add("refresh")));
		// CustomData and Extra go with the model: origin is read back after a reload, and colour
		// through Data.Get.
		var apple = fruits.Create(new FruitModel { Name = "apple", BasketId = basket.Id, CustomData = { { "origin", "BC" } }, Extra = new() { { "colour", "red" } } });
		var pear = fruits.Create(new FruitModel { Name = "pear", BasketId = basket.Id });
		Assert.True(fruits.ByName.TryGetValue("apple", out var found));
		Assert.Same(apple, found);
		Assert.True(fruits.ByBasket.TryGetValue(basket.Id, out var grouped));
		Assert.Equal(2, grouped.Length);
		Assert.Equal(new[] { "apple", "pear" }, inBasket.All.Select(f => f.Name).OrderBy(n => n));
		Assert.Equal("red", apple.Data.Get("colour"));

		pear.ListOrder = 0;
		apple.ListOrder = 1;
		Assert.Equal(new[] { "pear", "apple" }, inBasket.Ordered.Select(f => f.Name));
		// With pear at 0 and apple at 1, SetListOrder(pear, apple) puts apple ahead of pear.
		inBasket.SetListOrder(pear, apple);
		Assert.Equal(new[] { "apple", "pear" }, inBasket.Ordered.Select(f => f.Name));
		var inBasketByName = inBasket.Lookups.Create(f => f.Name);
		var inBasketByColour = inBasket.Lookups.CreateGroup(f => f.Data.Get("colour"));
		Assert.True(inBasketByName.TryGetValue("pear", out _));
		Assert.True(inBasketByColour.TryGetValue("red", out _));

		// An item that moves to another parent leaves this one whole and joins the other.
		Assert.True(fruits.Update(pear, new FruitModel { BasketId = second.Id }));
		Assert.Same(apple, Assert.Single(inBasket.All));
		Assert.Equal(new[] { "apple" }, inBasket.Ordered.Select(f => f.Name));
		Assert.False(inBasketByName.TryGetValue("pear", out _));
		Assert.Same(pear, Assert.Single(inSecond.All));

		// A changed key moves an item in the lookups and groups, and a new key starts a group.
		Assert.True(fruits.Update(apple, new FruitModel { Name = "green apple", CustomFields = { { "colour", "green" } } }));
		// Renaming apple to green apple removes the apple key from both the category's and the
		// collection's lookups.
		Assert.False(inBasketByName.TryGetValue("apple", out _));
		Assert.False(fruits.ByName.TryGetValue("apple", out _));
		Assert.True(inBasketByColour.TryGetValue("green", out var greens) && greens.Single() == apple);
		// The red group stays as an empty array once its last item leaves.
		Assert.True(inBasketByColour.TryGetValue("red", out var reds) && reds.Length == 0);

		// A failed write stops the update before custom data and the hooks.
		Assert.False(fruits.Update(apple, new FruitModel { CustomFields = { { "bad name", "x" } }, CustomData = { { "kept", "no" } } }));
		// kept came only with the failed update, so it must not be stored.
		Assert.True(apple.CustomData.Get("kept").IsEmpty());

		// A second Fruits over the same table reads fresh from the database.
		var reread = new Fruits(db, fruits.Table.Name).All[apple.Id];
		Assert.Equal("BC", reread.CustomData.Get("origin"));
		// Apple's list order reads back from the database as 0.
		Assert.Equal(0, reread.ListOrder);

		var links = new Links(db, NewName("ofx_"));
		var favourites = new Favourites(basket, fruits, links);
		favourites.Add(pear);
		// Adding to Favourites writes a Links row, and removing through links clears it.
		Assert.True(links.IsLinked(basket, pear));
		Assert.Same(pear, Assert.Single(favourites.All));
		Assert.True(links.Remove(basket, pear, out var error), error);
		Assert.False(links.IsLinked(basket, pear));

		Assert.True(fruits.Delete(apple, out error), error);
		Assert.False(fruits.ByName.TryGetValue("apple", out _));
		Assert.Empty(inBasket.All);
		fruits.Table.Refresh();
		// Refresh fires the refresh callback. The failed update recorded nothing, and a single
		// delete shows for apple.
		Assert.Equal(new[] { "create apple", "create pear", "update pear", "update green apple", "delete", "refresh" }, seen);
		db.Execute($"drop table {baskets.Table.Name}; drop table {fruits.Table.Name}; drop table {links.Table.Name}", out _);
	}

	[Fact]
	public void OfItemChildrenFollowTheirParent()
	{
		var db = TablesTests.NewDatabase();
		var baskets = new Baskets(db, NewName("ofb_"));
		var fruits = new Fruits(db, NewName("off_"));
		var children = new BasketChildren(baskets.Create(new BasketModel { Name = "basket" }), fruits);
		var kiwi = children.Create(new FruitModel { Name = "kiwi", CustomFields = { { "basketname", "basket" }, { "code", "Kiwi" }, { "colour", "green" } } });
		// The normaliser lowercases keys, so lookups ignore case.
		Assert.True(children.Contains("KIWI"));
		Assert.Same(kiwi, children.Get("kiwi"));

		var byColour = children.Lookups.Create(f => f.Data.Get("colour"));
		Assert.True(byColour.TryGetValue("green", out _));
		Assert.True(children.Update(kiwi, new FruitModel { CustomFields = { { "colour", "brown" } } }));
		Assert.False(byColour.TryGetValue("green", out _));
		Assert.True(byColour.TryGetValue("brown", out _));

		Assert.Same(kiwi, Assert.Single(children.Ordered));
		// Changing basketname through the master collection drops kiwi from this basket's children
		// and their lookups. Setting it back restores kiwi.
		fruits.Update(kiwi, new FruitModel { CustomFields = { { "basketname", "other" } } });
		Assert.Empty(children.Ordered);
		Assert.False(byColour.TryGetValue("brown", out _));
		fruits.Update(kiwi, new FruitModel { CustomFields = { { "basketname", "basket" } } });
		Assert.True(children.Contains("kiwi"));
		db.Execute($"drop table {baskets.Table.Name}; drop table {fruits.Table.Name}", out _);
	}

	public class Note : Serializable
	{
		public string Text { get; set; }
	}

	public class Notes(Selmelio.Database.Database database, string tableName) : Serializables<Note>(database, tableName);

	[Fact]
	public void SerializablesCreateGetAndSync()
	{
		var db = TablesTests.NewDatabase();
		var notes = new Notes(db, NewName("ser_"));
		Assert.True(notes.Create(new Note { Id = 5, Name = "five", Text = "t5" }, out var error), error);
		Assert.True(notes.Create(new Note { Id = 6, Name = "six", Text = "t6" }, out error), error);
		Assert.True(new Notes(db, notes.Table.Name).Get(5, out var five));
		Assert.Equal("t5", five.Text);

		var progress = new List<double>();
		// Sync leaves only the given notes: 5 goes, 6 is updated and 7 is added. The percentages
		// reported for the two items are 0 and 50.
		notes.Sync(new[] { new Note { Id = 6, Name = "six", Text = "changed" }, new Note { Id = 7, Name = "seven" } }, (pct, text) => progress.Add(pct));
		Assert.Equal(new[] { 0d, 50d }, progress);
		var reread = new Notes(db, notes.Table.Name);
		Assert.Equal(new[] { 6, 7 }, reread.All.Keys.OrderBy(k => k));
		Assert.Equal("changed", reread.All[6].Text);
		db.Execute($"drop table {notes.Table.Name}", out _);
	}

	record Item(int Id, string Name, int Group)
	{
		/// <summary>
		/// Only Name is settable, so a rename happens in place, while a group change needs a new
		/// instance made with with.
		/// </summary>
		public string Name { get; set; } = Name;
	}

	[Fact]
	public void ItemsLookupsFollowAPlainList()
	{
		var list = new List<Item> { new(1, "a", 10), new(2, "B", 10), new(3, "c", 20) };
		// Items are identified by Id. After each list change the test calls OnCreate, OnDelete or
		// OnUpdate.
		var lookups = new ItemsLookups<Item>(() => list, i => i.Id);
		// Keys are lowercased, so "B" is found as "b" and "d" as "D".
		var byName = lookups.Create(i => i.Name, name => name.ToLower());
		var byGroup = lookups.CreateGroup(i => i.Group);
		Assert.True(byName.TryGetValue("b", out var b));
		Assert.Equal(2, b.Id);
		Assert.True(byGroup.TryGetValue(10, out var ten));
		Assert.Equal(2, ten.Length);

		var d = new Item(4, "d", 20);
		list.Add(d);
		lookups.OnCreate(d);
		Assert.True(byName.TryGetValue("D", out _));
		Assert.Equal(2, byGroup.Count(20));

		list.Remove(d);
		lookups.OnDelete(d);
		Assert.False(byName.TryGetValue("d", out _));
		Assert.Equal(1, byGroup.Count(20));
		// The cached value is list.Count, 3 now, and reads 4 after the next OnCreate.
		var cached = lookups.AddCachedLookup(() => list.Count);
		Assert.Equal(3, cached.Value);
		list.Add(d);
		lookups.OnCreate(d);
		Assert.Equal(4, cached.Value);

		// An update moves an item to its new key and group, and a new instance replaces the stored one.
		b.Name = "E";
		lookups.OnUpdate(b);
		Assert.False(byName.TryGetValue("b", out _));
		Assert.True(byName.TryGetValue("e", out var e));
		Assert.Same(b, e);
		var c = list[2] with { Group = 30 };
		list[2] = c;
		// c is swapped for a new record in group 30. The lookup must return the new instance,
		// group 20 keeps only d, and group 30 gains c.
		lookups.OnUpdate(c);
		Assert.True(byName.TryGetValue("c", out var storedC));
		Assert.Same(c, storedC);
		Assert.Equal(1, byGroup.Count(20));
		Assert.Equal(1, byGroup.Count(30));

		// Two items that start the same new group at once both land in it.
		using var together = new Barrier(2);
		var many = new ItemsLookups<Item>(() => [], i => i.Id);
		// The barrier makes each selector call wait until both threads reach it. Groups g are
		// therefore started by both threads together.
		var byGroupMany = many.CreateGroup(i => { together.SignalAndWait(5000); return i.Group; });
		Assert.Equal(0, byGroupMany.Count(1));
		var threads = new[] { 1, -1 }.Select(sign => new Thread(() => { for (var g = 1; g <= 100; g++) many.OnCreate(new Item(sign * g, "n", g)); })).ToArray();
		foreach (var thread in threads) thread.Start();
		foreach (var thread in threads) thread.Join();
		// Items g and -g must both be counted, 2 per group and 200 in all.
		Assert.Equal(200, Enumerable.Range(1, 100).Sum(byGroupMany.Count));
	}
}
