/*
 * Cutscene step that disables the local player's Animator on Execute; Revert does nothing.
 */
using UnityEngine;
using Sticky.Utils;

namespace Uncle
{
    public class DeactivatePlayerAnimatorCommand : CutsceneCommand
    {
        public override void Execute()
        {
            EntityUtils.GetLocalPlayer().GetComponent<Animator>().enabled = false;
        }

        public override void Revert()
        {

        }
    }
}
