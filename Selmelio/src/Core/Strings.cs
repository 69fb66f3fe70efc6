/*
 * Collects shared key-name constants, each one the member name in lowercase, such as ParentId
 * giving "parentid" and ThumbUrl giving "thumburl".
 */
namespace Selmelio.Core;

public static class Strings
{
	public static class Keys
	{
		public const string Id = "id";
		public const string Body = "body";
		public const string CategoryId = "categoryid";
		public const string Description = "description";
		public const string ImageUrl = "imageurl";
		public const string Name = "name";
		public const string ListOrder = "listorder";
		public const string Active = "active";
		public const string Pid = "pid";
		public const string ParentId = "parentid";
		public const string Teaser = "teaser";
		public const string ThumbUrl = "thumburl";
	}
}
