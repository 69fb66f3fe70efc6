/*
 * Base for objects stored as one JSON document in a record's "json" column, with a key-value bag
 * of further JSON-serialized objects in MetaData.
 */
using Selmelio.Core;

namespace Selmelio.Database.Collections;

public abstract class Serializable : iSerializable
{
    public int Id { get; set; }

    public string Name { get; set; } = null!;

    /// <summary>
    /// Kept out of the JSON so that the stored document does not contain its own record.
    /// </summary>
    [JsonIgnore]
    public Record? Record { get; set; }

    public Dictionary<string, string>? MetaData { get; set; }

    public virtual void Update()
    {
        Record?.Update("json", ToJson());
    }

    public string ToJson()
    {
        return JsonConvert.SerializeObject(this);
    }

    public void AddMetaData<T>(string metaDataKey, T item) where T : class
    {
        MetaData ??= [];
        MetaData[metaDataKey] = JsonConvert.SerializeObject(item);
    }

    public bool GetMetaData<T>(string metaDataKey, out T? data) where T : class
    {
        if (MetaData == null)
        {
            data = null;
            return false;
        }

        if (!MetaData.TryGetValue(metaDataKey, out var metaDataValue))
        {
            data = null;
            return false;
        }

        try
        {
            data = JsonConvert.DeserializeObject<T>(metaDataValue);
            return true;
        }
        catch
        {
            data = null;
            return false;
        }
    }
}
