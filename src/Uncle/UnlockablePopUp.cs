/*
 * On each enable, shows the message last stored in the UnlockMessageService as unlocalized text,
 * such as the item name stored by UnlockPopups after a successful code.
 */
using Sticky.Utils;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle
{
    public class UnlockablePopUp : MonoBehaviour
    {
        [SerializeField]
        LocalizedText unlockedContentText;

        UnlockMessageService unlockMessage;

        protected void OnEnable()
        {
            unlockMessage = ServiceLocator.Instance.Get<UnlockMessageService>();
            unlockedContentText.UpdateText(new UnlocalizedStringItem(unlockMessage.Message()));
        }
    }
}
