// Stand-in for Northwoods GoXam (not served by any package registry here): a diagram showing the
// node and link data of its model as parts on a panel, laid out by its layout. A transaction
// keeps the model as it was, so that rolling it back brings removed data back.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Northwoods.GoXam.Layout;
using Northwoods.GoXam.Model;

namespace Northwoods.GoXam
{
    public class Diagram : ContentControl
    {
        private readonly List<Node> nodes = new List<Node>();
        private readonly List<Link> links = new List<Link>();
        private List<object> savedNodes;
        private List<LinkData> savedLinks;

        public Diagram()
        {
            Model = new DiagramModel();
            Model.Changed += (sender, args) => Rebuild();
            Panel = new DiagramPanel();
            DraggingTool = new DiagramTool();
            DragSelectingTool = new DiagramTool();
            Content = Panel;
        }

        public event SelectionChangedEventHandler SelectionChanged;

        public DiagramLayout Layout { get; set; }

        public DiagramTool DraggingTool { get; private set; }

        public DiagramTool DragSelectingTool { get; private set; }

        public DiagramModel Model { get; private set; }

        public DiagramPanel Panel { get; private set; }

        public IEnumerable<Node> Nodes => nodes;

        public void StartTransaction(string name)
        {
            savedNodes = Model.NodesSource.ToList();
            savedLinks = Model.LinksSource.ToList();
        }

        public void RollbackTransaction()
        {
            if (savedNodes == null)
            {
                return;
            }

            Model.Reset(savedNodes, savedLinks);
            savedNodes = null;
            savedLinks = null;
        }

        public void LayoutDiagram()
        {
            Layout?.DoLayout(Nodes);
        }

        private void Rebuild()
        {
            Panel.Children.Clear();
            nodes.Clear();
            links.Clear();
            foreach (var data in Model.NodesSource)
            {
                var node = new Node(data) { Content = data };
                // Raised on every left press on a node, even one already selected, and it lists no
                // removed items; GoXam raises it only when the selection changes.
                node.MouseLeftButtonDown += (sender, args) => SelectionChanged?.Invoke(this,
                    new SelectionChangedEventArgs(System.Windows.Controls.Primitives.Selector.SelectionChangedEvent, new object[0], new object[] { sender }));
                nodes.Add(node);
                Panel.Children.Add(node);
            }

            foreach (var data in Model.LinksSource)
            {
                var link = new Link(data, nodes.First(node => node.Data == data.From), nodes.First(node => node.Data == data.To));
                // Links are never added to the panel in this stub, so no link is drawn, unlike
                // GoXam.
                links.Add(link);
            }

            foreach (var node in nodes)
            {
                node.LinksInto = links.Where(link => link.ToNode == node).ToList();
                node.LinksOutOf = links.Where(link => link.FromNode == node).ToList();
            }

            LayoutDiagram();
        }
    }

    /// <summary>
    /// A mouse tool of the diagram.
    /// </summary>
    public class DiagramTool
    {
        /// <summary>
        /// Setting this changes nothing in this stub, since no tool acts on the mouse; in GoXam,
        /// false turns the tool off.
        /// </summary>
        public bool MouseEnabled { get; set; } = true;
    }

    /// <summary>
    /// The panel holding the parts; Position is the point of the diagram shown at the top left.
    /// </summary>
    public class DiagramPanel : Canvas
    {
        public Point Position
        {
            get { return new Point(-translation.X, -translation.Y); }
            set
            {
                translation.X = -value.X;
                translation.Y = -value.Y;
            }
        }

        private readonly TranslateTransform translation = new TranslateTransform();

        public DiagramPanel()
        {
            RenderTransform = translation;
        }
    }

    /// <summary>
    /// A part of the diagram showing its data.
    /// </summary>
    public abstract class Part : ContentControl
    {
    }

    public class Node : Part
    {
        public Node(object data)
        {
            Data = data;
            LinksInto = new List<Link>();
            LinksOutOf = new List<Link>();
        }

        public object Data { get; private set; }

        public IEnumerable<Link> LinksInto { get; internal set; }

        public IEnumerable<Link> LinksOutOf { get; internal set; }
    }

    public class Link : Part
    {
        internal Link(LinkData data, Node fromNode, Node toNode)
        {
            FromData = data.From;
            ToData = data.To;
            FromNode = fromNode;
            ToNode = toNode;
        }

        public object FromData { get; private set; }

        public object ToData { get; private set; }

        public Node FromNode { get; private set; }

        public Node ToNode { get; private set; }
    }
}
