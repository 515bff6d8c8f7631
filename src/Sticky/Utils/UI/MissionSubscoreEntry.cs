using UnityEngine;

namespace Sticky.Utils.UI
{
	/// <summary>
	/// One row of the score screen: a subscore's title and value, hidden until displayed.
	/// </summary>
	public class MissionSubscoreEntry : MonoBehaviour
	{
		[SerializeField]
		private LocalizedText title;

		[SerializeField]
		private LocalizedText value;

		public void Initialize(StringItem title, int value)
		{
			this.title.UpdateText(title);
			this.value.UpdateText(new UnlocalizedStringItem(value.ToString()));
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);
		}

		public void Display()
		{
			this.gameObject.SetActive(true);
		}
	}
}
