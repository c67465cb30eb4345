/*
 * Factory returning null for a null or empty string, else an OnlineHost built from it.
 */
namespace TallaRen
{
	public class TallaRenUrl
	{
		public static IHost createHost(string HostJsonString)
		{
			if (string.IsNullOrEmpty(HostJsonString))
			{
				return null;
			}
			return new OnlineHost(HostJsonString);
		}
	}
}
