using System;

namespace Sticky.Utils
{
    public static class Reflect
    {
        public static Type GetType(string typeName)
        {
            var type = Type.GetType(typeName);
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = type ?? assembly.GetType(typeName);
            }

            return type;
        }

        public static object Instantiate(string typeName, params object[] args)
        {
            return Activator.CreateInstance(GetType(typeName), args);
        }
    }
}
