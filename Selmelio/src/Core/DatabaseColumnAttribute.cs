namespace Selmelio.Core;

/// <summary>
/// Names the column a property is stored in, in place of the property's name.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class DatabaseColumnAttribute : Attribute
{
	public string Name { get; }

	public DatabaseColumnAttribute(string name)
	{
		Name = name;
	}
}
