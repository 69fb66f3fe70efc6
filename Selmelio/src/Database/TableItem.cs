namespace Selmelio.Database
{
    /// <summary>
    /// An item of a TableItems collection, wrapping its record.
    /// </summary>
    public abstract class TableItem
    {
        protected TableItem(DatabaseTableRecord data)
        {
            Data = data;
        }

        public DatabaseTableRecord Data { get; }
    }
}
