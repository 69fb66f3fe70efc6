/*
 * Abstract base for models compared against an item of type T: ToCreate and ToUpdate hand off to
 * DataModelExtensions, with the subclass's GetPropertyValue used for fields that T has no matching
 * property for, and ToJson serializes the model with Json.NET.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Selmelio.Core
{
    public abstract class DataModel<T> : iSerializable
    {
        public abstract string GetPropertyValue(T item, string property);
        public virtual System.Collections.Generic.Dictionary<string, string> ToCreate() => DataModelExtensions.ToCreate(this);
        public virtual System.Collections.Generic.Dictionary<string, string> ToUpdate(T item) => DataModelExtensions.ToUpdate(this, item, propertyValueGetter: this.GetPropertyValue);

        public string ToJson() => JsonConvert.SerializeObject(this);
    }
}
