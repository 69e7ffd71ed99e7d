using System.Collections;
using System.Collections.Generic;
using MelriLor.FenbeLio;
using UnityEngine;

namespace CF.Online
{
	/// <summary>
	/// The CF server's recruiting calls: a recruit (gacha pull) of a kind or of a rarity, and the odds of
	/// each rarity. A recruit's answer carries the wallet after the cost, the recruit status (next free
	/// scout) and the drafted talent, each entry with the athlete's or play's state after the recruit;
	/// the drafted talent goes to the user's collections and to the RecruitmentManager. A recruit that
	/// the user missed (sent with the login) is read with ProcessMissedGachaData.
	/// </summary>
	public class RecruitService : CFOnlineService
	{
		#region Properties
		/// <summary>The athletes of the last recruit read.</summary>
		public List<AthleteRecruitData> DraftedAthletes { get; private set; }

		/// <summary>The plays of the last recruit read.</summary>
		public List<PlayRecruitData> DraftedPlays { get; private set; }
		#endregion

		public RecruitService()
		{
			DraftedAthletes = new List<AthleteRecruitData>();
			DraftedPlays = new List<PlayRecruitData>();
		}

		public override void Start(CFRequestManager requestManager, CFOnlineServiceManager serviceManager)
		{
			base.Start(requestManager, serviceManager);
			ListenToAllResponses(serviceManager);
		}

		#region Requests
		public AsyncOperation<CFUser> Recruit(RecruitmentType type, string gachaId)
		{
			return Send("/cf/recruit/recruit", Request.Type.POST, request =>
			{
				request.SetArgument("type", (int)type);
				request.SetArgument("gacha_guid", gachaId);
			});
		}

		public AsyncOperation<CFUser> RecruitByRarity(AthleteRarity rarity, string gachaId)
		{
			return Send("/cf/recruit/recruit_by_rarity", Request.Type.POST, request =>
			{
				request.SetArgument("type", (int)RecruitmentType.ByRarity);
				request.SetArgument("rarity", (int)rarity);
				request.SetArgument("gacha_guid", gachaId);
			});
		}

		public AsyncOperation<CFUser> GetGachaChances()
		{
			return Send("/cf/recruit/gacha_chances", Request.Type.GET, null);
		}
		#endregion

		#region Responses
		public void OnResponseReceived(IDictionary<string, object> data)
		{
			Debug.Log("RecruitService: Parsing response from CF Server.");

			IDictionary<string, object> statusResult;
			if (Helpers.TryGetTypedValue<IDictionary<string, object>>(data, "recruit_status", out statusResult))
			{
				AppManager.RecruitmentManager.LoadFromData(statusResult);
			}

			IDictionary<string, object> chancesResult;
			if (Helpers.TryGetTypedValue<IDictionary<string, object>>(data, "gacha_chances", out chancesResult))
			{
				AppManager.RecruitmentManager.GachaChances.LoadFromData(chancesResult);
			}

			IDictionary<string, object> recruitResult;
			if (Helpers.TryGetTypedValue<IDictionary<string, object>>(data, "recruit", out recruitResult))
			{
				ProcessDraftData(recruitResult);
			}
		}

		// Any CF answer (the login's too): the recruit status, and the last recruit that the server ran,
		// which the MissedGachaManager compares with the last one the user saw
		protected override void OnAnyResponseReceived(Request request, IDictionary<string, object> data)
		{
			IDictionary<string, object> statusResult;
			if (Helpers.TryGetTypedValue<IDictionary<string, object>>(data, "recruit_status", out statusResult))
			{
				AppManager.RecruitmentManager.LoadFromData(statusResult);
			}

			IDictionary<string, object> lastGacha;
			if (Helpers.TryGetTypedValue<IDictionary<string, object>>(data, "last_gacha", out lastGacha) && AppManager.MissedGachaManager != null)
			{
				// The login's answer comes before the databases that the recruit's talent is read with
				if (!AppManager.DatabaseManager.ResourcesLoaded)
				{
					AppManager.Instance.StartCoroutine(ReadLastGachaAfterDatabases(lastGacha));
					return;
				}
				AppManager.MissedGachaManager.OnMissedLastGachaDataReceived(lastGacha);
			}
		}

		private static IEnumerator ReadLastGachaAfterDatabases(IDictionary<string, object> lastGacha)
		{
			while (!AppManager.DatabaseManager.ResourcesLoaded)
			{
				yield return null;
			}
			AppManager.MissedGachaManager.OnMissedLastGachaDataReceived(lastGacha);
		}

		/// <summary>
		/// Reads the talent that a recruit (or a direct offer) drafted: it goes to the user's collections,
		/// and the RecruitmentManager shows it.
		/// </summary>
		public void ProcessDraftData(IDictionary<string, object> draft)
		{
			ReadDraft(draft, true);
			AppManager.RecruitmentManager.SetDraftedTalent(DraftedAthletes, DraftedPlays);
		}

		/// <summary>
		/// Reads a recruit that the user did not see (the server ran it, the app never showed it). The
		/// user's collections already hold its talent, as the login loaded them.
		/// </summary>
		public void ProcessMissedGachaData(IDictionary<string, object> data)
		{
			ReadDraft(data, false);
		}
		#endregion

		#region Drafted talent
		/// <summary>
		/// Adds or updates an athlete of the user from the server's entry (id, level, evo_level,
		/// dream_progress, is_legend, num_dupes), and returns it.
		/// </summary>
		public static AthleteInstance SyncAthlete(IDictionary<string, object> entry)
		{
			int id;
			if (entry == null || !Helpers.TryGetNumericValue(entry, "id", -1, out id) || id < 0)
			{
				return null;
			}

			int level;
			int evoLevel;
			float dreamProgress;
			bool isLegend;
			int numDupes;
			Helpers.TryGetNumericValue(entry, "level", 1, out level);
			Helpers.TryGetNumericValue(entry, "evo_level", 1, out evoLevel);
			Helpers.TryGetNumericValue(entry, "dream_progress", 0f, out dreamProgress);
			Helpers.TryGetTypedValue(entry, "is_legend", false, out isLegend);
			Helpers.TryGetNumericValue(entry, "num_dupes", 0, out numDupes);

			return AppManager.User.AthleteCollection.SyncAthlete(id, level, evoLevel, dreamProgress, isLegend, numDupes);
		}

		/// <summary>
		/// Reads a draft's "athletes" and "plays" into new lists. With sync, each entry's state goes to the
		/// user's collections; without, the entries are the user's own talent of those ids.
		/// </summary>
		private void ReadDraft(IDictionary<string, object> draft, bool sync)
		{
			var athletes = new List<AthleteRecruitData>();
			var plays = new List<PlayRecruitData>();

			List<object> athleteEntries;
			if (Helpers.TryGetTypedValue<List<object>>(draft, "athletes", out athleteEntries))
			{
				for (int i = 0; i < athleteEntries.Count; ++i)
				{
					IDictionary<string, object> entry = athleteEntries[i] as IDictionary<string, object>;
					if (entry == null)
					{
						continue;
					}

					int id;
					bool isDupe;
					Helpers.TryGetNumericValue(entry, "id", -1, out id);
					Helpers.TryGetTypedValue(entry, "is_dupe", false, out isDupe);

					AthleteInstance athlete = sync ? SyncAthlete(entry) : AppManager.User.AthleteCollection.GetAthleteById(id);
					if (athlete == null && !sync)
					{
						athlete = SyncAthlete(entry);
					}

					if (athlete != null)
					{
						athletes.Add(new AthleteRecruitData(athlete, isDupe));
					}
				}
			}

			List<object> playEntries;
			if (Helpers.TryGetTypedValue<List<object>>(draft, "plays", out playEntries))
			{
				for (int i = 0; i < playEntries.Count; ++i)
				{
					PlayRecruitData play = ReadDraftedPlay(playEntries[i] as IDictionary<string, object>, sync);
					if (play != null)
					{
						plays.Add(play);
					}
				}
			}

			DraftedAthletes = athletes;
			DraftedPlays = plays;
		}

		/// <summary>
		/// A drafted play from the server's entry: id, level, knowledge, previous_level,
		/// previous_knowledge, level_change, knowledge_change, is_dupe.
		/// </summary>
		private static PlayRecruitData ReadDraftedPlay(IDictionary<string, object> entry, bool sync)
		{
			int id;
			if (entry == null || !Helpers.TryGetNumericValue(entry, "id", -1, out id) || id < 0)
			{
				return null;
			}

			int level;
			int knowledge;
			int previousLevel;
			int previousKnowledge;
			int levelChange;
			int knowledgeChange;
			bool isDupe;
			Helpers.TryGetNumericValue(entry, "level", 1, out level);
			Helpers.TryGetNumericValue(entry, "knowledge", 0, out knowledge);
			Helpers.TryGetNumericValue(entry, "previous_level", level, out previousLevel);
			Helpers.TryGetNumericValue(entry, "previous_knowledge", 0, out previousKnowledge);
			Helpers.TryGetNumericValue(entry, "level_change", level - previousLevel, out levelChange);
			Helpers.TryGetNumericValue(entry, "knowledge_change", knowledge - previousKnowledge, out knowledgeChange);
			Helpers.TryGetTypedValue(entry, "is_dupe", false, out isDupe);

			PlayCollection collection = AppManager.User.PlayCollection;
			PlayInstance play = sync ? null : collection.GetPlayById(id, false);
			if (play == null)
			{
				play = collection.SyncPlay(id, level, knowledge);
			}

			if (play == null)
			{
				return null;
			}

			return new PlayRecruitData(play, levelChange, knowledgeChange, previousLevel, previousKnowledge, isDupe, level, knowledge, play.MaxKnowledge);
		}
		#endregion
	}
}
