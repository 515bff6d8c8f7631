using System;

namespace Sticky.Utils.Nodes
{
    /// <summary>
    /// Names the palette in which the editor offers a node or a link condition.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ClassificationAttribute : Attribute
    {
        public ClassificationAttribute(string category)
        {
        }
    }
}
