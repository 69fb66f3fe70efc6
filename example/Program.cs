// Uses the library as a caller would. SELMELIO_DATABASE holds the PostgreSQL connection string.
using Google.Cloud.EssentialContacts.V1;
using Newtonsoft.Json;
using Selmelio.Core;
using Selmelio.Database;
using Selmelio.Database.Collections;
using Selmelio.Module.Search;

// Stops before any work when the variable is unset.
var connectionString = Environment.GetEnvironmentVariable("SELMELIO_DATABASE")
    ?? throw new InvalidOperationException("Set SELMELIO_DATABASE to a PostgreSQL connection string.");

Console.WriteLine($"\"1:30\" is {Converters.ToTimeSpan("1:30").TotalSeconds} seconds");

var term = new Term("red apple");
var byName = new Phrases { Primary = new[] { "1", "Red apple" } };
var byDescription = new Phrases { Primary = new[] { "2", "Pie" }, Secondary = new[] { "made with red apple" } };
// Pie's only match lies in a secondary phrase, while Red apple matches its primary name.
Console.WriteLine($"\"{term.Value}\": Red apple is {term.GetRelevance(byName)}, Pie is {term.GetRelevance(byDescription)}");

var notes = new Notes(new Selmelio.Database.Ado.PostgreSQL(connectionString), "example_notes");
var created = notes.Create(new NoteData { Name = "first note" });
// Create's result converts to bool for success. ErrorMessage carries the reason when it fails.
if (!created)
    throw new InvalidOperationException(created.ErrorMessage);
var found = notes.Get(created.Data.Id);
Console.WriteLine($"Found note {found.Id}: {found.Name}");

// Reads type names from the library's protobuf descriptor.
Console.WriteLine("Essential Contacts messages: " + string.Join(", ", ServiceReflection.Descriptor.MessageTypes.Select(m => m.Name)));

class Note(Record record) : DbItem(record);

class NoteData : DbItemData<Note>
{
    /// <summary>
    /// The JSON name is the column the value is written to, matching the column added below.
    /// </summary>
    [JsonProperty("name")]
    public string Name { get; set; }
}

class Notes : DbItems<Note, NoteData>
{
    public Notes(Selmelio.Database.Ado.Database database, string tableName) : base(database, tableName)
    {
        // Adds the name column only if the table lacks it, so a new table can take NoteData.Name
        // on the first Create.
        Table.CreateColumnIfNecessary<string>("name");
    }
}
