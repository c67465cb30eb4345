// Stand-in for the TallaRen platform's HTTP services (users, ranks, bag, races): answers (result, error) on the calling thread from TallaRenServer's state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using LitJson;
using UnityEngine;

namespace TallaRen
{
	public class TallaRenHttp
	{
		/// <summary>The one race field; races run one a day, raceID = yyyyMMdd.</summary>
		public const int RACE_FIELD = 3001;

		static readonly Dictionary<int, string> productNames = new Dictionary<int, string>
		{
			{ 0, "金币" }, { 1, "钻石" }, { 203, "磁铁" }, { 204, "召唤机甲" }, { 300, "血瓶" }, { 302, "大招" }
		};

		public static IHost host;

		public static void configHost(string hostJson)
		{
			host = TallaRenUrl.createHost(hostJson);
		}

		public static void getUserInfoList(MonoBehaviour mono, Action<string, string> callback, int[] userIDs)
		{
			TallaRenServer server = TallaRenServer.Get();
			JsonData list = List();
			lock (server)
				foreach (int id in userIDs)
				{
					TallaRenServer.User user = server.Find(id);
					if (user != null)
						list.Add(Obj("userID", id, "nickname", user.name, "headimgurl", string.Empty));
				}
			callback(Data(list), null);
		}

		/// <summary>"PVP胜场榜": wins; "dafault": best score (extend[0]) — over the kept game scores of known users.</summary>
		public static void getItemRank(MonoBehaviour mono, Action<string, string> callback, int type, int gameID, int userID, string token, string appKey)
		{
			TallaRenServer server = TallaRenServer.Get();
			JsonData ranks = List();
			lock (server)
			{
				var byUser = server.records.Where(r => server.Find(r.score.userID) != null).GroupBy(r => r.score.userID);
				ranks.Add(Obj("name", "PVP胜场榜", "rankList", Ranks(server, byUser.ToDictionary(g => g.Key, g => g.Sum(r => r.score.scoreA)), "location", "userName")));
				ranks.Add(Obj("name", "dafault", "rankList", Ranks(server, byUser.ToDictionary(g => g.Key, g => g.Max(r => r.score.extend[0])), "location", "userName")));
			}
			callback(Data(Obj("ranks", ranks)), null);
		}

		public static void getMyBag(MonoBehaviour mono, string appKey, int userID, int gameID, string token, Action<string, string> callback)
		{
			TallaRenServer server = TallaRenServer.Get();
			string result = null;
			lock (server)
			{
				TallaRenServer.User user = server.Find(userID, token ?? string.Empty);
				if (user != null)
					result = Bag(server, user);
			}
			callback(result, result == null ? "invalid user or token" : null);
		}

		public static void safeSpend(MonoBehaviour mono, Action<string, string> callback, string appKey, string token, int userID, int gameID, Product[] products, int productNum)
		{
			safeExchange(mono, callback, appKey, token, userID, gameID, products, productNum, new Product[0], 0);
		}

		public static void safeExchange(MonoBehaviour mono, Action<string, string> callback, string appKey, string token, int userID, int gameID, Product[] src, int srcNum, Product[] dest, int destNum)
		{
			TallaRenServer server = TallaRenServer.Get();
			string error;
			string result = null;
			lock (server)
			{
				error = server.Exchange(userID, token, src, srcNum, dest, destNum);
				if (error == null)
					result = Bag(server, server.Find(userID));
			}
			callback(result, error);
		}

		/// <summary>Today's race, 00:00:00 to 23:59:59.</summary>
		public static void getMatchList(MonoBehaviour mono, int gameID, Action<string, string> callback)
		{
			string begin = DateTime.Today.ToString("yyyy-MM-dd HH:mm:ss");
			string finish = DateTime.Today.AddDays(1).AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss");
			JsonData race = Obj("startTime", begin, "endTime", finish, "raceFieldId", RACE_FIELD, "raceID", int.Parse(DateTime.Today.ToString("yyyyMMdd")), "raceType", 1);
			race["raceRewards"] = Rewards();
			race["raceSchedule"] = List(Obj("beginTime", begin, "finishTime", finish));
			callback(Data(List(race)), null);
		}

		/// <summary>status 1 not started, 2 running, 5 over, 0 no such race.</summary>
		public static void getPointTimeStatus(MonoBehaviour mono, int userID, int raceID, Action<string, string> callback)
		{
			callback(Message(Obj("status", RaceStatus(raceID))), null);
		}

		public static void getAwardStatus(MonoBehaviour mono, int userID, int gameID, int raceID, Action<string, string> callback)
		{
			TallaRenServer server = TallaRenServer.Get();
			bool received;
			lock (server)
				received = server.awarded.Contains(raceID + "/" + userID);
			callback(Message(Obj("is_received", received ? 1 : 0)), null);
		}

		/// <summary>errno 200 with the race's rewards once, for a player with points in a race that is over; else 403.</summary>
		public static void getAward(MonoBehaviour mono, int userID, int gameID, int raceID, Action<string, string> callback)
		{
			TallaRenServer server = TallaRenServer.Get();
			string key = raceID + "/" + userID;
			bool ok;
			lock (server)
			{
				ok = RaceStatus(raceID) == 5 && Points(server, raceID).ContainsKey(userID) && !server.awarded.Contains(key);
				if (ok)
				{
					server.awarded.Add(key);
					server.Save();
				}
			}
			callback(Message(Obj("errno", ok ? 200 : 403, "reward", ok ? Rewards() : List())), null);
		}

		public static void getPointRaceRankList(MonoBehaviour mono, int userID, int gameID, int raceID, Action<string, string> callback)
		{
			TallaRenServer server = TallaRenServer.Get();
			JsonData list;
			lock (server)
				list = Ranks(server, Points(server, raceID), "position", "nickname");
			callback(Message(Obj("rank_list", list)), null);
		}

		/// <summary>Adds the player's scores (extend[0]) kept since its last report to its points in the race.</summary>
		public static void ReportPoints(MonoBehaviour mono, int userID, int gameID, int raceID, int roundID, Action<string, string> callback)
		{
			TallaRenServer server = TallaRenServer.Get();
			int points;
			lock (server)
			{
				Dictionary<string, int> race;
				if (!server.racePoints.TryGetValue(raceID.ToString(), out race))
					server.racePoints[raceID.ToString()] = race = new Dictionary<string, int>();
				race.TryGetValue(userID.ToString(), out points);
				foreach (TallaRenServer.Record record in server.records.Where(r => r.score.userID == userID && !r.reported))
				{
					points += record.score.extend[0];
					record.reported = true;
				}
				race[userID.ToString()] = points;
				server.Save();
			}
			callback(Message(Obj("points", points)), null);
		}

		public static string Base64ToString(string input)
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String(input));
		}

		static int RaceStatus(int raceID)
		{
			DateTime day;
			if (!DateTime.TryParseExact(raceID.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day))
				return 0;
			return day < DateTime.Today ? 5 : day == DateTime.Today ? 2 : 1;
		}

		static Dictionary<int, int> Points(TallaRenServer server, int raceID)
		{
			Dictionary<string, int> race;
			server.racePoints.TryGetValue(raceID.ToString(), out race);
			return race == null ? new Dictionary<int, int>() : race.ToDictionary(p => int.Parse(p.Key), p => p.Value);
		}

		static JsonData Rewards()
		{
			return List(Obj("elementID", 0, "elementName", "金币", "count", 1000), Obj("elementID", 1, "elementName", "钻石", "count", 10));
		}

		static JsonData Ranks(TallaRenServer server, Dictionary<int, int> values, string placeKey, string nameKey)
		{
			JsonData list = List();
			foreach (KeyValuePair<int, int> value in values.OrderByDescending(v => v.Value))
			{
				TallaRenServer.User user = server.Find(value.Key);
				list.Add(Obj("rank", list.Count + 1, placeKey, "本机", nameKey, Uri.EscapeDataString(user != null ? user.name : "玩家" + value.Key), "value", value.Value));
			}
			return list;
		}

		static string Bag(TallaRenServer server, TallaRenServer.User user)
		{
			JsonData products = List();
			foreach (int id in productNames.Keys.Union(user.bag.Keys.Select(int.Parse)))
				products.Add(Obj("productID", id, "productName", productNames.ContainsKey(id) ? productNames[id] : "商品" + id, "count", server.Count(user, id)));
			return Data(Obj("products", products));
		}

		static JsonData Obj(params object[] pairs)
		{
			JsonData obj = new JsonData();
			for (int i = 0; i < pairs.Length; i += 2)
				obj[(string)pairs[i]] = pairs[i + 1] as JsonData ?? new JsonData(pairs[i + 1]);
			return obj;
		}

		static JsonData List(params JsonData[] items)
		{
			JsonData list = new JsonData();
			list.SetJsonType(JsonType.Array);
			foreach (JsonData item in items)
				list.Add(item);
			return list;
		}

		static string Data(JsonData data)
		{
			return Obj("data", data).ToJson();
		}

		/// <summary>The race services wrap their answer, base64, in "Message".</summary>
		static string Message(JsonData data)
		{
			return Obj("Message", Convert.ToBase64String(Encoding.UTF8.GetBytes(Data(data)))).ToJson();
		}
	}
}
