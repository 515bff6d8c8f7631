/*
 * On Awake, creates one stats display from the prefab at the root's position, parents it under the
 * root, stretches it over the root and initializes it with the button setting.
 */
using UnityEngine;

namespace Uncle
{
	public class SpawnCharacterStatsDisplay : MonoBehaviour
	{
		[SerializeField] private Transform upgradeStatsDisplayRoot;
		[SerializeField] private GameObject upgradeStatsDisplayPrefab;

		[SerializeField] private bool showButtons;

		private void Awake()
		{
			GameObject statsDisplay = ContextService.Instantiate(this.upgradeStatsDisplayPrefab, this.upgradeStatsDisplayRoot.position, Quaternion.identity) as GameObject;

			if (statsDisplay != null)
			{
				RectTransform rectTransform = statsDisplay.GetComponent<RectTransform>();

				statsDisplay.transform.SetParent(this.upgradeStatsDisplayRoot);
				statsDisplay.transform.localScale = Vector3.one;
				statsDisplay.transform.localPosition = Sticky.Utils.Math.FlattenZ(statsDisplay.transform.localPosition);
						
				// Zero offsets make the rect cover exactly the area between its anchors inside the
				// root.
				rectTransform.offsetMax = Vector2.zero;
				rectTransform.offsetMin = Vector2.zero;

				CharacterStatsDisplayUnit statsDisplayComponent = statsDisplay.GetComponent<CharacterStatsDisplayUnit>();

				statsDisplayComponent.Initialize(this.showButtons);
			}
		}
	}
}
