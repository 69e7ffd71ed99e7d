/*
 * Spends one pep talk for a skill, taking a free one from the wallet first and paying premium
 * currency otherwise, by writing the new amount into the wallet through LoadFromData; no m_request
 * is issued.
 */
using System.Collections;
using System.Collections.Generic;

namespace CF.Online
{
	public class ActivatePepTalkRequest : ServiceRequest
	{
		public ActivatePepTalkRequest() : base()
		{
		}

		protected override IEnumerator ProcessRequest(params object[] parameters)
		{
			int skillId = 0;
			// With no parameters, skill id 0 is looked up.
			if (parameters.Length > 0)
			{
				skillId = (int)parameters[0];
			}
			
			CoachSkill skill = AppManager.DatabaseManager.CoachSkillDatabase.GetDefinition(skillId);

			CFWallet wallet = AppManager.User.Wallet;
			int numAvailable = wallet.PepTalks(skill.Id);

			// Example: 3 free talks for skill 5 writes {"pt5": 2}. With none left, a cost of 10
			// against 25 premium writes {"pc": 15}, while a cost of 30 fails and leaves the wallet
			// unchanged.
			if (numAvailable > 0)
			{
				// Take Free
				Dictionary<string, object> data = new Dictionary<string, object>();
				data.Add("pt" + skill.Id, numAvailable - 1);

				wallet.LoadFromData(data, true);
			}
			else
			{
				// Take Premium
				int cost = AppManager.DatabaseManager.CostDatabase.GetDefinitionForUser().BuyPepTalk;
				if (cost <= wallet.PremiumCurrency)
				{
					Dictionary<string, object> data = new Dictionary<string, object>();
					data.Add("pc", wallet.PremiumCurrency - cost);
					
					wallet.LoadFromData(data, true);
				}
				else
				{
					IsSuccessful = false;
					yield break;
				}
			}

			IsSuccessful = true;
		}
	}
}
