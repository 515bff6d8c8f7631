/*
 * Gives a field the name that JSON's FieldResolver uses for it instead of the field's own name.
 */
using System;

namespace Sticky.Utils
{
    [AttributeUsage(AttributeTargets.Field)]
    public class JsonNameAttribute : Attribute
    {
        public readonly string Name;

        public JsonNameAttribute(string name)
        {
            this.Name = name;
        }
    }
}
