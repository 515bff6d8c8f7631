using UnityEngine;

namespace Sticky.Utils
{
    /// <summary>
    /// An asset with a shared instance, loaded from the resource named after its type when first asked for.
    /// </summary>
    public abstract class ScriptableObjectBase<T> : ScriptableObject where T : ScriptableObjectBase<T>
    {
        private static T loaded;

        protected static T instance
        {
            get
            {
                if (loaded == null)
                {
                    loaded = Resources.Load<T>(typeof(T).Name);
                }

                return loaded;
            }
        }
    }
}
