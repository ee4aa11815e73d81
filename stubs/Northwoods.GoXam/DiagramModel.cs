// Stand-in for Northwoods GoXam (not served by any package registry here): the data of a diagram,
// its nodes and the links between them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Northwoods.GoXam.Model
{
    public class DiagramModel
    {
        private List<object> nodesSource = new List<object>();
        private List<LinkData> linksSource = new List<LinkData>();

        internal event EventHandler Changed;

        /// <summary>
        /// Data of the nodes; setting it replaces them.
        /// </summary>
        public IEnumerable<object> NodesSource
        {
            get { return nodesSource; }
            set { Reset(value, linksSource); }
        }

        /// <summary>
        /// Data of the links; setting it replaces them.
        /// </summary>
        public IEnumerable<LinkData> LinksSource
        {
            get { return linksSource; }
            set { Reset(nodesSource, value); }
        }

        /// <summary>
        /// Removes the node data and the links that reach it.
        /// </summary>
        public void RemoveNode(object nodeData)
        {
            nodesSource.Remove(nodeData);
            linksSource.RemoveAll(link => link.From == nodeData || link.To == nodeData);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void RemoveLink(object fromData, object fromPort, object toData, object toPort)
        {
            linksSource.RemoveAll(link => link.From == fromData && link.To == toData);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        internal void Reset(IEnumerable<object> nodes, IEnumerable<LinkData> links)
        {
            nodesSource = nodes.ToList();
            linksSource = links.ToList();
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A link from the data of one node to the data of another.
    /// </summary>
    public class LinkData
    {
        public object From { get; set; }

        public object To { get; set; }
    }
}
