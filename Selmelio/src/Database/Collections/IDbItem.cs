/*
 * Declares an item contract exposing only a read-only integer Id.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Selmelio.Database.Collections
{
	public interface IDbItem
	{
		public int Id { get; }
	}
}
