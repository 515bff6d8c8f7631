/*
 * Marks a field that JSON's FieldResolver leaves out in both directions.
 */
using System;

namespace Sticky.Utils
{
    [AttributeUsage(AttributeTargets.Field)]
    public class JsonIgnoreAttribute : Attribute
    {
    }
}
