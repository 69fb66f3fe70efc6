/*
 * Checks core helpers by their outputs: converters and number, money and date formatting, the
 * refreshable caches, and directory copying with file helpers. It also covers the retrying queue
 * and shutdown, data model column mapping, the type populator, Canadian business days and
 * holidays, settings conversion, console logging and the partner email check. The queue test calls
 * ShutdownManager.Shutdown, which disables the queue.
 */
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Nager.Date;
using Selmelio.Core;
using Selmelio.Core.BrisaTo;
using Selmelio.Core.NET8;
using Xunit;

namespace Selmelio.Tests;

public class CoreTests
{
	[Fact]
	public void ConvertersConvertValues()
	{
		Assert.Equal(TimeSpan.FromSeconds(90), Converters.ToTimeSpan("1:30"));
		// Three parts are hours, minutes and seconds, and two parts are minutes and seconds, so
		// "1:30" is 90 seconds.
		Assert.Equal(new TimeSpan(2, 1, 30), Converters.ToTimeSpan("2:1:30"));
		Assert.Equal(12, Converters.To<int>("12"));
		Assert.Equal(new[] { 1, 2 }, Converters.ToIntegerArray("1,2"));
		// Splitting on commas keeps the space, so " b" stays padded.
		Assert.Equal(new[] { "a", " b" }, Converters.ToStringArray("a, b"));
		Assert.Equal(1.5m, Converters.To<decimal>("1.5"));
		Assert.Equal(2.5f, Converters.To<float>("2.5"));
		Assert.True(Converters.IsSerializableArray(new[] { 1 }));
		Assert.True("text".IsSerializable());
		Assert.True(Converters.ToBoolean("yes"));
		Assert.False(Converters.ToBoolean("0"));
		Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Utc), Converters.ToDateTime("2024-05-01T10:00:00Z").ToUniversalTime());
		// An unparseable date gives DateTimeExtensions.Never instead of throwing.
		Assert.Equal(DateTimeExtensions.Never, Converters.ToDateTime("not a date"));
		Assert.True(Converters.IsNotEmpty("x", out var text) && text == "x");
		Assert.False(Converters.IsNotEmpty(0, out _));
		// The hash ignores case and the trailing space in "a ", and it is 32 characters long.
		Assert.Equal(Converters.ContactHash("A", "B", "1", "2", "C", "ON", "CA"), Converters.ContactHash("a ", "b", "1", "2", "c", "on", "ca"));
		Assert.Equal(32, Converters.ContactHash("A", "B", "1", "2", "C", "ON", "CA").Length);
		Assert.Null(((object)null).ToNullableString());
		Assert.Equal("1", DayOfWeek.Monday.ToNullableString());
		// Property names are lowercased and enums written as their number: Blue is 1.
		Assert.Equal(new Dictionary<string, string> { { "name", "mug" }, { "tint", "1" } }, new { Name = "mug", Tint = Colour.Blue }.ToDictionary());
	}

	[Fact]
	public void NumbersAndDatesAreFormatted()
	{
		Assert.Equal("007", 7.FormatDigits(3));
		// Pads to at least three digits but never shortens.
		Assert.Equal("1234", 1234.FormatDigits(3));
		Assert.Equal(new DateTime(2026, 3, 8, 2, 0, 0), 2026.DSTStartDate());
		// For 2026 these are the second Sunday of March and the first Sunday of November, both at
		// 2:00.
		Assert.Equal(new DateTime(2026, 11, 1, 2, 0, 0), 2026.DSTEndDate());
		Assert.Equal("id = 1 or id = 2", new List<int> { 1, 2 }.ToClause());
		Assert.Equal("id <> 1 and id <> 2", new[] { 1, 2 }.ToNotClause());
		Assert.Equal(5, 0.OrDefault(5));
		Assert.Equal("2 kb", 1536.ToFriendlySize());
		// 1536 bytes is 1.5 kb, shown as "2 kb". 1610612736 is 1.5 × 1024³, shown as "1.5 gb".
		Assert.Equal("1.5 gb", 1610612736L.ToFriendlySize());
		Assert.Equal(12.35, 12.37.PennyRound(), 6);
		// Rounds to the nearest 0.05: 12.37 gives 12.35 and 12.38 gives 12.40.
		Assert.Equal(12.40, 12.38.PennyRound(), 6);
		Assert.Equal("12.50", 12.499.ToMoneyFormat());
		// Two decimals by default; here with grouping and three decimals.
		Assert.Equal("1,234.568", 1234.5678.ToMoneyFormat(true, 3));
	}

	class Items : RefreshableDictionaryCache<int, List<string>>
	{
		public Items(Func<ConcurrentDictionary<int, List<string>>> getter) : base(getter) { }
		/// <summary>
		/// Copies the fresh list into the stale one, so anyone holding the stale list sees the new
		/// contents.
		/// </summary>
		public override void Merge(List<string> staleItem, List<string> freshItem) { staleItem.Clear(); staleItem.AddRange(freshItem); }
	}

	[Fact]
	public void RefreshableDictionaryCacheMergesInPlace()
	{
		var source = new Dictionary<int, string[]> { { 1, new[] { "a" } }, { 2, new[] { "b" } } };
		var cache = new Items(() => new ConcurrentDictionary<int, List<string>>(source.ToDictionary(p => p.Key, p => p.Value.ToList())));
		var first = cache.Value;
		var one = first[1];
		source = new Dictionary<int, string[]> { { 1, new[] { "a2" } }, { 3, new[] { "c" } } };
		Assert.Same(first, cache.Value);
		cache.Invalidate();
		Assert.Same(first, cache.Value);
		Assert.Same(one, first[1]);
		Assert.Equal(new[] { "a2" }, one);
		// After Invalidate the same dictionary and list objects remain. Key 1 is merged in place,
		// 2 is removed and 3 is added.
		Assert.Equal(new[] { 1, 3 }, first.Keys.OrderBy(k => k));

		var fetches = 0;
		Items invalidatedWhileFetching = null;
		invalidatedWhileFetching = new Items(() => { if (++fetches == 2) invalidatedWhileFetching.Invalidate(); return new ConcurrentDictionary<int, List<string>>(); });
		_ = invalidatedWhileFetching.Value;
		invalidatedWhileFetching.Invalidate();
		_ = invalidatedWhileFetching.Value;
		_ = invalidatedWhileFetching.Value;
		// The second fetch invalidates during its own run, so the next read fetches again: three
		// fetches in all.
		Assert.Equal(3, fetches);

		var calls = 0;
		var cached = new Cached<int>(() => ++calls);
		Assert.Equal(1, cached.Value);
		Assert.Equal(1, cached.Value);
		cached.Invalidate();
		// Cached computes once and again only after Invalidate.
		Assert.Equal(2, cached.Value);
	}

	[Fact]
	public void DirectoryTreeCopiesAndCollectsFailures()
	{
		var root = Directory.CreateTempSubdirectory();
		var source = root.CreateSubdirectory("source");
		File.WriteAllText(Path.Combine(source.FullName, "a.txt"), "a");
		File.WriteAllText(Path.Combine(source.CreateSubdirectory("sub").FullName, "b.txt"), "b");
		File.WriteAllText(Path.Combine(source.FullName, "blocked"), "x");
		var target = new DirectoryInfo(Path.Combine(root.FullName, "target"));
		Directory.CreateDirectory(Path.Combine(target.FullName, "blocked"));

		// A directory named blocked in the target makes copying the file blocked fail. The other
		// two files copy, and the failure is returned, not thrown.
		Assert.Equal(2, source.CopyTo(target, out var fails));
		var fail = Assert.Single(fails);
		Assert.Equal("blocked", fail.Source.Name);
		Assert.Contains("failed to Copy", fail.ToString());
		Assert.Equal("b", File.ReadAllText(Path.Combine(target.FullName, "sub", "b.txt")));
		Assert.Single(source.CompareWith(target).ExtraFiles);
		// Copying into a new subdirectory of the source copies all three files, blocked included.
		Assert.Equal(3, source.CopyTo(source.CreateSubdirectory("copy"), out fails));

		var file = new FileInfo(Path.Combine(root.FullName, "deep", "c.txt"));
		// Write succeeds though the deep directory does not exist yet.
		Assert.True(file.Write("one\ntwo"));
		Assert.Equal(new[] { "one", "two" }, file.ToLinesList());
		Assert.Equal("txt", file.Ext());
		Assert.Equal("txt", "C.TXT".FileExtension());
		// A dot in a directory name is not taken as the extension.
		Assert.Equal("", "folder.d/readme".FileExtension());
		// The path is made relative to the root, with a leading forward slash.
		Assert.Equal("/deep/c.txt", file.ToPublicUrl(root.FullName));
		Assert.True(file.TryMove(Path.Combine(root.FullName, "moved.txt"), out _));
		Assert.True(new FileInfo(Path.Combine(root.FullName, "moved.txt")).TryDelete(out _));
		root.Delete(true);
	}

	class FlakyQueue : Selmelio.Core.Queue<int>
	{
		public FlakyQueue() : base(true, "flaky") { ThreadWaitDelay = 20; }
		public ConcurrentQueue<int> Done { get; } = new();
		int Failures;
		public override bool Invoke(int invocation)
		{
			// Only the very first call fails, across both items, so the queue must retry it for
			// both to finish.
			if (Interlocked.Increment(ref Failures) <= 1) return false;
			Done.Enqueue(invocation);
			return true;
		}
	}

	[Fact]
	public void QueueRetriesThenStopsOnShutdown()
	{
		var queue = new FlakyQueue { IsEnabled = true };
		queue.Start();
		queue.Enqueue(1);
		queue.Enqueue(2);
		Assert.True(SpinWait.SpinUntil(() => queue.Done.Count == 2, 5000));

		ShutdownManager.Shutdown();
		Assert.False(queue.IsEnabled);
		queue.Enqueue(3);
		Thread.Sleep(200);
		// After Shutdown the queue is disabled, so item 3 must not be processed within 200 ms.
		Assert.Equal(new[] { 1, 2 }, queue.Done.OrderBy(i => i));
	}

	public enum Colour { Red, Blue }

	class Model : DataModel<Model>
	{
		[JsonProperty("name")] public string Name { get; set; }
		[JsonProperty("count")] public int? Count { get; set; }
		[JsonProperty("active")] public bool? Active { get; set; }
		[JsonProperty("colour")] public Colour? Colour { get; set; }
		public List<string> Tags { get; set; }
		public override string GetPropertyValue(Model item, string property) => null;
	}

	[Fact]
	public void DataModelMapsToColumns()
	{
		var model = new Model { Name = "n", Count = 3, Active = true, Colour = Colour.Blue };
		// Set JSON properties become columns, bools as 1 and enums as numbers. Tags, which has no
		// JsonProperty, is left out.
		Assert.Equal(new Dictionary<string, string> { { "name", "n" }, { "count", "3" }, { "active", "1" }, { "colour", "1" } }, model.ToCreate());
		// Only columns whose value differs are kept: count differs, and colour was unset in the
		// other model.
		Assert.Equal(new Dictionary<string, string> { { "count", "3" }, { "colour", "1" } }, model.ToUpdate(new Model { Name = "n", Count = 2, Active = true }));
		Assert.Empty(new Model { Name = "n" }.ToUpdate(new Dictionary<string, string> { { "name", "n" } }));

		var current = new Model { Name = "kept", Tags = new() { "a" } };
		current.Merge(new Model { Name = "other", Count = 4, Tags = new() { "a", "b" } });
		Assert.Equal("kept", current.Name);
		Assert.Equal(4, current.Count);
		// Merge keeps the set Name, fills the unset Count and ends with the other's tags.
		Assert.Equal(new[] { "a", "b" }, current.Tags);
	}

	public class Populated
	{
		[DatabaseColumn("Full_Name")] public string Name { get; set; }
		public int Count { get; set; }
		public bool Active { get; set; }
		public decimal Price { get; set; }
		public DateTime When { get; set; }
		public DateTime? Never { get; set; }
		public TimeSpan Duration { get; set; }
		public long? Big { get; set; }
	}

	[Fact]
	public void TypePopulatorRoundTrips()
	{
		var populator = new TypePopulator<Populated>();
		var item = new Populated { Name = "x", Count = 2, Active = true, Price = 1.5m, When = new DateTime(2024, 1, 2, 3, 4, 5), Duration = TimeSpan.FromSeconds(90), Big = 5 };
		var data = populator.ToDataDictionary(item);
		// The DatabaseColumn name is used as the key, lowercased to full_name.
		Assert.Equal("x", data["full_name"]);
		// A TimeSpan is stored as seconds, so 90 seconds becomes "90".
		Assert.Equal("90", data["duration"]);
		// A null value is left out of the dictionary and comes back as null.
		Assert.False(data.ContainsKey("never"));
		var copy = populator.CreateInstance(data);
		Assert.Null(copy.Never);
		Assert.Equivalent(item, copy);
	}

	[Fact]
	public void BusinessDaysSkipCanadianHolidays()
	{
		// Saturday 27 June 2026 plus two business days lands on Canada Day, so it moves on a day.
		Assert.Equal(new DateTime(2026, 7, 2), new DateTime(2026, 6, 27).AddBusinessDays(2));
		// From Wednesday morning four business days step over the weekend; an afternoon starts a day later.
		Assert.Equal(new DateTime(2026, 6, 23, 9, 0, 0), new DateTime(2026, 6, 17, 9, 0, 0).AddBusinessDays(4));
		Assert.Equal(new DateTime(2026, 6, 19, 14, 0, 0), new DateTime(2026, 6, 17, 14, 0, 0).AddBusinessDays(1));
		Assert.True(new DateTime(2026, 4, 3).IsPublicHoliday());   // Good Friday
		Assert.True(new DateTime(2026, 9, 7).IsPublicHoliday());   // Labour Day
		// Christmas 2022 was on a Sunday, so Observed moves it one day to Monday the 26th.
		Assert.True(new DateTime(2022, 12, 26).IsPublicHoliday()); // Christmas on a Sunday
		// 1 January 2022 was a Saturday, so Observed moves it two days to Monday the 3rd.
		Assert.True(new DateTime(2022, 1, 3).IsPublicHoliday());   // New Year's Day on a Saturday
		Assert.False(new DateTime(2026, 7, 3).IsPublicHoliday());
		Assert.Equal(new DateTime(2026, 6, 29, 8, 0, 0), new DateTime(2026, 6, 27, 9, 0, 0).AddBusinessHours(3));
		// DateSystem gives the Saturday and Sunday weekend for CA, and 28 June 2026 is a Sunday.
		Assert.True(Nager.Date.Extensions.DateTimeExtension.IsWeekend(new DateTime(2026, 6, 28), CountryCode.CA));
	}

	[Fact]
	public void SettingsMapToEnvironmentConfiguration()
	{
		var settings = JsonConvert.DeserializeObject<SolriVanSettings>("{\"Database\":{\"Type\":\"pg\",\"Server\":\"s\",\"Database\":\"d\",\"Username\":\"u\",\"Password\":\"p\"},\"EnvironmentMode\":\"QA\",\"IsBehindProxy\":true,\"Host\":{\"Domain\":\"example.org\",\"SSLEnabled\":true}}");
		var config = settings.ToEnvironmentConfiguration();
		Assert.Equal(("pg", "s", "d", "u", "p", "QA"), (config.DatabaseType, config.DatabaseInstance, config.Database, config.DatabaseUsername, config.DatabasePassword, config.EnvironmentTypeName));
		Assert.True(config.IsBehindProxy && config.Ssl.IsEnabled);
		Assert.Equal("example.org", config.Ssl.Domain);
		Assert.Empty(config.VirtualDirectories);
		// With no Host section, Ssl is null.
		Assert.Null(new SolriVanSettings().ToEnvironmentConfiguration().Ssl);
	}

	[Fact]
	public void LogWritesCategoryAndText()
	{
		var output = new StringWriter();
		var console = Console.Out;
		Console.SetOut(output);
		try
		{
			"text".Log("first", "second");
			LoggingServiceExtensions.Log("cat", "message");
		}
		finally
		{
			// Restoring the console in finally keeps later output out of the StringWriter even if
			// logging throws.
			Console.SetOut(console);
		}
		// Logging on a value puts its type name and the category in brackets before the text.
		Assert.Contains("[String] [first] second", output.ToString());
		Assert.Contains("[cat] message", output.ToString());
	}

	[Fact]
	public void PartnerEmailMatchesWholeDomain()
	{
		Assert.True("Someone@Partner-Mail.Example".IsBrisaToEmail());
		// Case is ignored, but the domain after @ must match exactly, so a subdomain does not
		// pass.
		Assert.False("someone@sub.partner-mail.example".IsBrisaToEmail());
	}
}
