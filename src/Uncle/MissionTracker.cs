using System.Collections.Generic;
using System.Linq;
using Sticky.Utils;
using Sticky.Utils.Services;

namespace Uncle
{
	/// <summary>
	/// The score of the mission being played: a score for finishing it, scaled by its challenge, and one for each
	/// enemy the player kills on the way. A finished mission's score stays, for its score screen, until the next
	/// mission first scores.
	/// </summary>
	public class MissionTracker : IService
	{
		public const string MISSION_SUBSCORE = "mission";
		public const string KILLS_SUBSCORE = "kills";

		private const int MISSION_SCORE = 1000;
		private const int KILL_SCORE = 100;

		private readonly List<KeyValuePair<string, SecureInt>> subscores = new List<KeyValuePair<string, SecureInt>>();
		private bool tracking;
		private bool cleared;

		public MissionTracker()
		{
			GlobalEvents.Subscribe<EntityDiedEvent>(this.OnEntityDied);
		}

		public IEnumerable<KeyValuePair<string, SecureInt>> Subscores
		{
			get { return this.subscores; }
		}

		public int TotalScore
		{
			get { return this.subscores.Sum(s => (int)s.Value); }
		}

		public void Begin()
		{
			this.cleared = false;
			this.tracking = true;
		}

		public void Complete(MissionData missionData)
		{
			this.Add(MISSION_SUBSCORE, (int)(MISSION_SCORE * missionData.MissionChallengeFactor));
			this.tracking = false;
		}

		private void OnEntityDied(EntityDiedEvent evt)
		{
			if (this.tracking && EntityUtils.IsEnemy(evt.Info.Victim) && EntityUtils.IsPlayer(evt.Info.Offender))
			{
				this.Add(KILLS_SUBSCORE, KILL_SCORE);
			}
		}

		private void Add(string id, int amount)
		{
			if (!this.cleared)
			{
				this.subscores.Clear();
				this.subscores.Add(new KeyValuePair<string, SecureInt>(MISSION_SUBSCORE, 0));
				this.subscores.Add(new KeyValuePair<string, SecureInt>(KILLS_SUBSCORE, 0));
				this.cleared = true;
			}

			var index = this.subscores.FindIndex(s => s.Key == id);
			this.subscores[index] = new KeyValuePair<string, SecureInt>(id, this.subscores[index].Value + amount);
		}
	}
}
