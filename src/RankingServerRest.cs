/*
 * Fetches ranking pages and single entries from the highscore REST service with UnityWebRequest
 * and turns the JSON into RankingEntryVO objects. URLs are built from GameRuntimeConfiguration
 * values, and the rank type chooses the path. Request errors are logged and returned as an empty
 * list or null instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;
using UnityEngine.Networking;

namespace PELSALIA.AoK
{
	public static class RankingServerRest
	{
		/// <summary>
		/// Filled once when the class initializes, so URLs changed in the configuration later are
		/// not picked up. A rank type not listed here makes the URL builders throw.
		/// </summary>
		private static readonly Dictionary<RankType, string> RankingUrlByType = new Dictionary<RankType, string>() {
			{RankType.PlayerExperience, Config.RankTypePlayerExperienceUrl},
			{RankType.CoopExperience, Config.RankTypeCoopExperienceUrl}
		};
		
        private static GameRuntimeConfiguration Config => Configurations.GameRuntimeConfiguration;

		public static async Task<RankList> FetchRankList(int startRank, RankType rankType, string languageCode, int count)
		{
			string url = GetRankListUrl(startRank, rankType, languageCode, count);
			var webRequest = UnityWebRequest.Get(url);
			
			await webRequest.SendWebRequest();
			if (webRequest.isNetworkError || webRequest.isHttpError)
			{
				GGLog.LogError(webRequest.error, LogMessageType.Network);
				// A failed request yields an empty page with a total of zero.
				return new RankList() { Entries = new List<RankingEntryVO>(), TotalEntryCount = 0};
			}
			
			// JsonUtility cannot read a top-level array, so the body is wrapped in an object:
			// [{...}] becomes {"entries": [{...}]}.
			string jsonText = string.Format("{{\"{0}\": {1}}}", "entries", webRequest.downloadHandler.text);
			var scores = JsonUtility.FromJson<PlayerScores>(jsonText);

			var rankedPlayers = new List<RankingEntryVO>();
			for(int i = 0; i < scores.entries.Length; i++) {
				rankedPlayers.Add(ConvertJsonObject(scores.entries[i]));
			}
			
			// The total across all pages comes from a response header, and int.Parse throws if
			// that header is missing or not a number.
			return new RankList() { Entries = rankedPlayers, TotalEntryCount = int.Parse(webRequest.GetResponseHeader(Config.RankListCountHeaderName))};
		}

		public static async Task<RankingEntryVO> FetchRank(string entryName, RankType rankType, string languageCode)
		{
			string url = GetRankUrl(entryName, rankType, languageCode);
			var webRequest = UnityWebRequest.Get(url);
			
			await webRequest.SendWebRequest();
			
			// This check comes before the general error test, which would also match a 404. As a
			// result, a name that is not ranked returns null without an error log.
			if (webRequest.responseCode == 404)
			{
				return null;
			}
			
			if (webRequest.isNetworkError || webRequest.isHttpError)
			{
				GGLog.LogError(webRequest.error, LogMessageType.Network);
				return null;
			}
			
			string jsonText = webRequest.downloadHandler.text;
			var score = JsonUtility.FromJson<PlayerScore>(jsonText);
			return ConvertJsonObject(score);
		}

		/// <summary>
		/// Level is not set here and stays 0, while position maps to Rank and xp to Experience.
		/// </summary>
		private static RankingEntryVO ConvertJsonObject(PlayerScore score)
		{
			return new RankingEntryVO()
			{
				ProfilePictureId = score.profilePictureId,
				Id = score.id,
				Rank = score.position,
				Experience = score.xp,
				Name = score.name,
			};
		}

		private static string GetRankListUrl(int startRank, RankType rankType, string languageCode, int count)
		{
			string highScoreType = RankingUrlByType[rankType];
			string startRankParameter = $"?{Config.RankPositionParameterName}={startRank}";
			string pageSizeParameter = $"&{Config.RankPageSizeParameterName}={count}";
			// An empty code leaves the language parameter out. For example, start 11, count 10 and
			// code de give HighscoreUrl, the type path, then ?position=11&size=10&lang=de, where
			// each parameter name is read from the configuration.
			string languageParameter = languageCode != string.Empty ? $"&{Config.RankLanguageParameterName}={languageCode}" : string.Empty;
			return $"{Config.HighscoreUrl}{highScoreType}{startRankParameter}{pageSizeParameter}{languageParameter}";
		}

		private static string GetRankUrl(string name, RankType rankType, string languageCode)
		{
			string highScoreType = RankingUrlByType[rankType];
			// The name is escaped before it is appended to the URL, so reserved characters in it
			// do not change the URL.
			string searchByName = $"/{Config.RankByNameUrl}/";
			// The language is the only query parameter here, so it begins with ?.
			string languageParameter = languageCode != string.Empty ? $"?{Config.RankLanguageParameterName}={languageCode}" : string.Empty;
			return $"{Config.HighscoreUrl}{highScoreType}{searchByName}{Uri.EscapeDataString(name ?? string.Empty)}{languageParameter}";
		}

		[Serializable]
		class PlayerScores
		{
			/// <summary>
			/// JsonUtility maps fields by name, so these names must match the JSON keys.
			/// </summary>
			public PlayerScore[] entries;
		}

		[Serializable]
		class PlayerScore{
			public int position;
			public long id;
			public string name;
			public int profilePictureId;
			public long xp;
		}

		public class RankList
		{
			public List<RankingEntryVO> Entries;
			public int TotalEntryCount;
		}
	}
}
