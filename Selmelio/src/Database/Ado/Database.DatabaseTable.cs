/*
 * Declares table creation as an abstract operation that reports failure through an error message.
 */
namespace Selmelio.Database.Ado;

public abstract partial class Database//Table
{
    public abstract bool CreateTable(string tableName, out string errorMessage);
}
