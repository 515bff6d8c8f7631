using System.Collections.Generic;
using UnityEngine;

namespace Sticky.Utils.Nodes
{
    /// <summary>
    /// The nodes and links of a graph; the first node is where it starts.
    /// </summary>
    public class NodeGraph : ScriptableObject
    {
        public List<Node> nodes = new List<Node>();
        public List<NodeLink> links = new List<NodeLink>();
    }
}
