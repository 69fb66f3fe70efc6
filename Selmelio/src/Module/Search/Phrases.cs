namespace Selmelio.Module.Search
{
    /// <summary>
    /// The searchable text of an item: its primary phrases (such as id and name) and its secondary ones.
    /// </summary>
    public class Phrases
    {
        public string[] Primary { get; set; } = new string[0];
        public string[] Secondary { get; set; } = new string[0];
    }
}
