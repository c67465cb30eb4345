// Stand-in for the TallaRen platform server's data (users, bags, game scores, race points), kept in <persistentDataPath>/tallaren.json.
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

namespace TallaRen
{
	public class TallaRenServer
	{
		public class User
		{
			public string token;
			public string name;
			public Dictionary<string, int> bag = new Dictionary<string, int>(); // productID -> count
		}

		public class Record
		{
			public bool reported;
			public MsGameScore score;
		}

		public int lastUserID = 10000;
		public Dictionary<string, User> users = new Dictionary<string, User>();
		public List<Record> records = new List<Record>();
		public Dictionary<string, Dictionary<string, int>> racePoints = new Dictionary<string, Dictionary<string, int>>(); // raceID -> userID -> points
		public List<string> awarded = new List<string>(); // "raceID/userID"

		static TallaRenServer current;
		static string loadedFrom;

		static string FilePath()
		{
			return Path.Combine(Application.persistentDataPath, "tallaren.json");
		}

		/// <summary>The state of the save folder in use (read again when the folder changes). Lock it while using it.</summary>
		public static TallaRenServer Get()
		{
			lock (typeof(TallaRenServer))
			{
				if (current == null || loadedFrom != FilePath())
				{
					loadedFrom = FilePath();
					current = File.Exists(loadedFrom) ? JsonMapper.ToObject<TallaRenServer>(File.ReadAllText(loadedFrom)) : new TallaRenServer();
				}
				return current;
			}
		}

		public void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath(), JsonMapper.ToJson(this));
		}

		/// <summary>The user with this id (and token, when one is given), or null.</summary>
		public User Find(int userID, string token = null)
		{
			User user;
			users.TryGetValue(userID.ToString(), out user);
			return user != null && (token == null || token == user.token) ? user : null;
		}

		public int Count(User user, int productID)
		{
			int count;
			user.bag.TryGetValue(productID.ToString(), out count);
			return count;
		}

		/// <summary>Takes src out of the bag and puts dest in; null when done, else why not.</summary>
		public string Exchange(int userID, string token, Product[] src, int srcNum, Product[] dest, int destNum)
		{
			User user = Find(userID, token ?? string.Empty);
			if (user == null)
				return "invalid user or token";
			for (int i = 0; i < srcNum; i++)
				if (Count(user, src[i].productID) < src[i].count)
					return "not enough of product " + src[i].productID;
			for (int i = 0; i < srcNum; i++)
				user.bag[src[i].productID.ToString()] = Count(user, src[i].productID) - src[i].count;
			for (int i = 0; i < destNum; i++)
				user.bag[dest[i].productID.ToString()] = Count(user, dest[i].productID) + dest[i].count;
			Save();
			return null;
		}
	}
}
