using System;
using System.Collections.Generic;

namespace Sticky.Utils.Nodes
{
    [Serializable]
    public class NodeLink
    {
        public int from;
        public int to;
        public List<LinkCondition> conditions = new List<LinkCondition>();
    }
}
