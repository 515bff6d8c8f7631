/*
 * Cutscene step that enables the local player's Animator on Execute; Revert does nothing.
 */
using UnityEngine;
using Sticky.Utils;

namespace Uncle
{
    public class ActivatePlayerAnimatorCommand : CutsceneCommand
    {

        public override void Execute()
        {
            EntityUtils.GetLocalPlayer().GetComponent<Animator>().enabled = true;
        }

        public override void Revert()
        {

        }
    }
}
