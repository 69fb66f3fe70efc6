namespace Selmelio.Database.Ado
{
	/// <summary>
	/// Mirrors Selmelio.Database.DatabaseTableColumnTypes; adding or reordering here must be done
	/// there too.
	/// </summary>
	public enum DatabaseTableColumnTypes
	{
		String, Integer, Float, LongString, Date, Boolean
	}
}
