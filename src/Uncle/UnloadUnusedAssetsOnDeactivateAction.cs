/*
 * Flow action that only unloads unused assets when it is deactivated, without forcing garbage
 * collection.
 */
using Sticky.Utils.Flow;
using UnityEngine;

namespace Uncle
{
    public class UnloadUnusedAssetsOnDeactivateAction : FlowAction
    {
        protected override void OnDeactivate()
        {
            base.OnDeactivate();

            Resources.UnloadUnusedAssets();
        }
    }
}
