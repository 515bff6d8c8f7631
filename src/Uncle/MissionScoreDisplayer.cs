/*
 * Shows a mission's subscores one at a time and counts up the total. Awake makes the number of
 * entry views equal to the number of subscores, cloning the scene's template entry. Initialize
 * then starts a coroutine that fills each entry with its mapped title and value, reveals it half a
 * second later and adds its value to the shown total. The final total comes from the tracker
 * itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sticky.Utils;
using Sticky.Utils.Localization;
using Sticky.Utils.Services;
using Sticky.Utils.SLinq;
using Sticky.Utils.UI;
using UnityEngine;

namespace Uncle
{
	public class MissionScoreDisplayer : MonoBehaviour
	{
		[SerializeField] private LocalizedText totalScoreField;
		[SerializeField] private MissionSubscoreEntry subscoreEntry;
		[SerializeField] private SubscoreTitleMap[] subscoreTitleMapping;

		private MissionTracker missionTracker;
		private List<MissionSubscoreEntry> subscoreEntries;

		/// <summary>
		/// Returns the coroutine so a caller can yield until every subscore and the total are
		/// shown. Awake must already have built the entries.
		/// </summary>
		public Coroutine Initialize()
		{
			return this.StartCoroutine("InitScoreValues");
		}

		protected void Awake()
		{
			IServiceLocator serviceLocator = ServiceLocator.Instance;

			this.missionTracker = serviceLocator.Get<MissionTracker>();

			this.subscoreEntries = new List<MissionSubscoreEntry>();
			this.subscoreEntries.Add(this.subscoreEntry);

			this.MakeScoreEntries(this.missionTracker.Subscores);
		}

		private IEnumerator InitScoreValues()
		{
			yield return null;
			yield return null;

			yield return this.StartCoroutine(this.SetSubscores(this.missionTracker.Subscores));

			// Replaces the running sum with the tracker's own total, so the last figure shown is
			// TotalScore even if it differs from the sum of the subscores.
			this.SetTotalScore(this.missionTracker.TotalScore);
		}

		private void SetTotalScore(int totalScore)
		{
			this.totalScoreField.UpdateText(new UnlocalizedStringItem(totalScore.ToString(), StringItem.Effect.NoEffect));
		}

		private void MakeScoreEntries(IEnumerable<KeyValuePair<string, SecureInt>> subscores)
		{
			int count = subscores.Count();

			while (count > this.subscoreEntries.Count)
			{
				GameObject entry = ContextService.Instantiate(this.subscoreEntry.gameObject) as GameObject;

				entry.transform.SetParent(this.subscoreEntry.transform.parent);
				entry.transform.localScale = Vector3.one;

				entry.GetComponent<MissionSubscoreEntry>().Hide();

				this.subscoreEntries.Add(entry.GetComponent<MissionSubscoreEntry>());
			}

			// Surplus entries are removed from the front, so the template entry at index 0 is the
			// first one destroyed.
			while (count < this.subscoreEntries.Count)
			{
				UnityEngine.Object.Destroy(this.subscoreEntries[0].gameObject);
				this.subscoreEntries.RemoveAt(0);
			}
		}

		private IEnumerator SetSubscores(IEnumerable<KeyValuePair<string, SecureInt>> subscores)
		{
			int i = 0;
			int scoreAddition = 0;

			foreach (KeyValuePair<string, SecureInt> kvp in subscores)
			{
				// Entry i pairs with the i-th subscore, in the same order that MakeScoreEntries
				// counted. With subscores 10 and 15, the total shows 10, then 25.
				this.subscoreEntries[i].Initialize(this.GetSubscoreTitle(kvp.Key), (int)(kvp.Value));

				Timer t = new Timer(0.5f, true);

				while (t)
				{
					yield return null;
				}

				this.subscoreEntries[i].Display();

				scoreAddition += (int)kvp.Value;

				this.SetTotalScore(scoreAddition);

				i++;
			}
		}

		private LocalizedStringItem GetSubscoreTitle(string subScoreID)
		{
			foreach (SubscoreTitleMap titleMap in this.subscoreTitleMapping)
			{
				if (titleMap.SubscoreID == subScoreID)
				{
					return titleMap.LocalizedString;
				}
			}

			// A subscore with no title mapping throws here, which ends the coroutine before the
			// final total is set.
			throw new Exception("[MissionScoreDisplayer] No title-key found for subscoreID: " + subScoreID);
		}

		[Serializable]
		public class SubscoreTitleMap
		{
			[SerializeField] private string subscoreID;
			[SerializeField] private string localizationSheet;
			[SerializeField] private string localizationKey;

			public string SubscoreID
			{
				get { return this.subscoreID; }
			}
			public LocalizedStringItem LocalizedString
			{
				get { return new LocalizedStringItem(this.localizationSheet, this.localizationKey, StringItem.Effect.ForcedUpper); }
			}
		}
	}
}
