using System.Collections.Generic;

namespace Selmelio.Database
{
    /// <summary>
    /// A change to a row, as handed to OnCreate and OnDelete and received from elsewhere.
    /// </summary>
    public class Update
    {
        public class Serializable
        {
            public string Table { get; set; }
            public int Id { get; set; }
            public Dictionary<string, string> Values { get; set; }
        }
    }

    /// <summary>
    /// The database's queue of row changes.
    /// </summary>
    public class UpdateQueue
    {
    }
}
