namespace Sticky.Utils
{
    /// <summary>
    /// Finds the scene object that a system depends on.
    /// </summary>
    public static class Dependencies
    {
        public static T Get<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }
    }
}
