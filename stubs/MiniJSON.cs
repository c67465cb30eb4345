// Stand-in for MiniJSON (the Unity JSON helper): ArrayList/Hashtable/string/double/bool/null, parsed and written by LitJson.
using System;
using System.Collections;
using LitJson;

public class MiniJSON
{
	/// <summary>
	/// For a null string, the MiniJSON helper returns null. This stub hands the string to LitJson's
	/// reader instead, which throws.
	/// </summary>
	public static object jsonDecode(string json)
	{
		JsonReader reader = new JsonReader(json);
		reader.Read();
		return Read(reader);
	}

	static object Read(JsonReader r)
	{
		switch (r.Token)
		{
		case JsonToken.ArrayStart:
			ArrayList list = new ArrayList();
			while (r.Read() && r.Token != JsonToken.ArrayEnd)
				list.Add(Read(r));
			return list;
		case JsonToken.ObjectStart:
			Hashtable map = new Hashtable();
			while (r.Read() && r.Token == JsonToken.PropertyName)
			{
				string key = (string)r.Value;
				r.Read();
				map[key] = Read(r);
			}
			return map;
		case JsonToken.Int:
		case JsonToken.Long:
		case JsonToken.Double:
			return Convert.ToDouble(r.Value);
		default:
			return r.Value; // string, bool, null
		}
	}

	public static string jsonEncode(object obj)
	{
		JsonWriter w = new JsonWriter();
		Write(w, obj);
		return w.ToString();
	}

	static void Write(JsonWriter w, object obj)
	{
		if (obj == null) w.Write(null);
		else if (obj is string) w.Write((string)obj);
		else if (obj is bool) w.Write((bool)obj);
		else if (obj is IDictionary)
		{
			w.WriteObjectStart();
			foreach (DictionaryEntry e in (IDictionary)obj)
			{
				w.WritePropertyName(e.Key.ToString());
				Write(w, e.Value);
			}
			w.WriteObjectEnd();
		}
		else if (obj is IEnumerable)
		{
			w.WriteArrayStart();
			foreach (object o in (IEnumerable)obj)
				Write(w, o);
			w.WriteArrayEnd();
		}
		else if (obj is double || obj is float || obj is decimal) w.Write(Convert.ToDouble(obj));
		else if (obj is IConvertible) w.Write(Convert.ToInt64(obj));
		else w.Write(obj.ToString());
	}
}
