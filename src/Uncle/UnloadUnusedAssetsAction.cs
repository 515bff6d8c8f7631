/*
 * Unloads unused assets and forces garbage collection on activation, again after three timed
 * waits, and once more on deactivation.
 */
using System.Collections;
using Sticky.Utils;
using Sticky.Utils.Flow;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle
{
    public class UnloadUnusedAssetsAction : FlowAction
    {
        protected override void OnActivate()
        {
            base.OnActivate();

            Resources.UnloadUnusedAssets();
            System.GC.Collect();

            ServiceLocator.Instance.Get<CoroutineService>().StartCoroutine(Unload(), this);
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();

            // The delayed unload is stopped first, so an early deactivation skips it but still
            // unloads once here.
            ServiceLocator.Instance.Get<CoroutineService>().StopContext(this);

            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }

        private IEnumerator Unload()
        {
            int unloadCount = 0;
            // Three waits on Timer(0.1 * 50), which is 5 each and 15 in total, come before the
            // final unload.
            while (unloadCount < 3)
            {
                var t = new Timer(0.1f * 50);
                while (t)
                {
                    yield return null;
                }
                ++unloadCount;
            }

            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }
}
