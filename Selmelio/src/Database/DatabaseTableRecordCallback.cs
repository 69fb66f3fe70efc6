namespace Selmelio.Database
{
    /// <summary>
    /// What a table tells its subscribers: the kind of change, the records it covers, and whether
    /// the table's structure was read again.
    /// </summary>
    public class DatabaseTableRecordCallback
    {
        public DatabaseTableRecordCallback(DatabaseTableRecordCallbackTypes type, DatabaseTableRecord[] records, bool isStructureRefreshed)
        {
            Type = type;
            Records = records;
            IsStructureRefreshed = isStructureRefreshed;
        }

        public DatabaseTableRecordCallbackTypes Type { get; }
        public DatabaseTableRecord[] Records { get; }
        public bool IsStructureRefreshed { get; }
    }
}
