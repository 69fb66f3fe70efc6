/*
 * Resizes string columns by running an ALTER statement through Execute, and updates the in-memory
 * column size only after that succeeds.
 */
namespace Selmelio.Database.Ado;

public abstract partial class Database<TConnection, TCommand> : Database
    where TConnection : System.Data.Common.DbConnection
    where TCommand : System.Data.Common.DbCommand
{
    protected virtual string GetAlterColumnCommand(string table, string columnName,DatabaseTableColumnTypes type, int size)
    {
        // Default form is "alter table T alter column c <type>", with the type text produced by
        // ToType; providers with different syntax override it.
        return $"alter table {table} alter column {columnName} {ToType(type, size)}";
    }

    public override bool ChangeColumnSize(DatabaseTable table, DatabaseTableColumnData column, int size, out string errorMessage)
    {
        // Columns that are not strings are left untouched and reported as success.
        if (column.Type != DatabaseTableColumnTypes.String)
        {
            errorMessage = null;
            return true;
        }

        string alterStatement = GetAlterColumnCommand(table.Name,column.Name, column.Type, size);

        if (!Execute(alterStatement, out errorMessage))
            return false;

        column.Size = size;

        return true;
    }
}
