/*
 * Parses a JSON string once and serves five IHost getters, each casting one fixed key of the
 * parsed object to a string.
 */
namespace TallaRen
{
	using LitJson;

	public class OnlineHost : IHost
	{
		private JsonData hostJson;

		/// <summary>
		/// Parsing happens only here; the getters just index the stored result.
		/// </summary>
		public OnlineHost(string hostJson)
		{
			this.hostJson = JsonMapper.ToObject(hostJson);
		}

		string IHost.getOpen()
		{
			return (string) this.hostJson["vsopen"];
		}

		string IHost.getPay()
		{
			return (string) this.hostJson["vspay"];
		}

		string IHost.getProduct()
		{
			return (string) this.hostJson["vsproduct"];
		}

		string IHost.getSns()
		{
			return (string) this.hostJson["cmsns"];
		}

		string IHost.getUser()
		{
			return (string) this.hostJson["vsuser"];
		}
	}
}
