// Stand-in for LitJson.JsonUtil, the SDK's helper beside LitJson (not in the LitJson package).
namespace LitJson
{
	public static class JsonUtil
	{
		public static JsonData toObject(string json)
		{
			return JsonMapper.ToObject(json);
		}
	}
}
