using UnityEngine;

namespace Sticky.Utils
{
    public class ResourceHandle<T> where T : Object
    {
        private readonly string path;
        private T value;

        public ResourceHandle(string path)
        {
            this.path = path;
        }

        public bool IsReady
        {
            get { return this.Value != null; }
        }

        public T Value
        {
            get
            {
                if (this.value == null)
                {
                    this.value = Resources.Load<T>(this.path);
                }

                return this.value;
            }
        }
    }

    public static class ResourceHandle
    {
        public static ResourceHandle<T> Load<T>(this string path) where T : Object
        {
            return new ResourceHandle<T>(path);
        }
    }
}
