using System;

namespace Selmelio.Database
{
    public class TableInsertOptions
    {
        public bool NotifySubscriptions { get; set; } 

        /// <summary>
        /// Default is one shared instance with a settable property. A new instance without an
        /// initializer does not notify.
        /// </summary>
        public static TableInsertOptions Default { get; } = new TableInsertOptions
        {
            NotifySubscriptions = true, 
        };
    }

    public class DatabaseTableCallback 
    {
        public DatabaseTableCallback(Action<DatabaseTableRecord> onCreate, Action<int> onDelete)
        {
            OnCreate = onCreate;
            OnDelete = onDelete;
        }

        
        public Action<DatabaseTableRecord> OnCreate { get;}

        public Action<int> OnDelete { get; }
    }

}
