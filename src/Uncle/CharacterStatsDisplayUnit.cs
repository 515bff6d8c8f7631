using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// A character's upgrade bars, with or without the buttons that spend skill points.
	/// </summary>
	public class CharacterStatsDisplayUnit : MonoBehaviour
	{
		[SerializeField]
		private GameObject[] buttons;

		public void Initialize(bool showButtons)
		{
			foreach (var button in this.buttons)
			{
				button.SetActive(showButtons);
			}

			foreach (var bar in this.GetComponentsInChildren<CharacterUpgradeBarDisplayer>(true))
			{
				bar.Initialize();
			}
		}
	}
}
