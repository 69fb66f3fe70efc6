/*
 * Defines a class that has only an empty parameterless constructor and no other members.
 */
namespace Selmelio.Core.NET8.Services
{
	public class LoggingService
	{
		public LoggingService()
		{

		}
	}
}
