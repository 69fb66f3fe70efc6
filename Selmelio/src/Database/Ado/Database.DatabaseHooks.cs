/*
 * Declares the two-way mapping between column type enum values and provider SQL type text, which
 * each provider supplies.
 */
using Selmelio.Core;
using Newtonsoft.Json;

namespace Selmelio.Database.Ado;

public abstract partial class Database//ToType
{
    public abstract string ToType(DatabaseTableColumnTypes type, int size);

    public abstract DatabaseTableColumnTypes ToType(string columnType);
}
