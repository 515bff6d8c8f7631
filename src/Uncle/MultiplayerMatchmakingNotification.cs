/*
 * Overlay that each frame shows its text, loading image and background only while matchmaking is
 * active. The matchmaking service is fetched once in Awake.
 */
using Sticky.Utils.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Uncle
{
  public class MultiplayerMatchmakingNotification : MonoBehaviour
  {
      [SerializeField]
      private Text waitingText;
      [SerializeField]
      private Image loadingImage;

      private MultiplayerMatchmakingService matchmakingService;

      protected void Awake()
      {
          var serviceLocator = ServiceLocator.Instance;
          matchmakingService = serviceLocator.Get<MultiplayerMatchmakingService>();
      }

      protected void Update()
      {
          // A missing service counts as not matchmaking, so everything stays hidden.
          bool matchmaking = matchmakingService != null ? matchmakingService.MatchmakingActive : false;

          this.waitingText.gameObject.SetActive(matchmaking);
          this.loadingImage.gameObject.SetActive(matchmaking);
          // Needs an Image component on this same object, otherwise this line throws.
          this.GetComponent<Image>().enabled = matchmaking;
      }
  }
}
