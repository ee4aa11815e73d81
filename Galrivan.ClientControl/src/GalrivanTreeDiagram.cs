/*
 * A GoXam diagram laid out as a top-down tree, in which the selected node becomes CurrentNode.
 * Each CurrentNode change rolls back any open transaction and starts a new one. It then scales up
 * the new node and dims its ancestors. Every branch off the path from the root to that node is
 * deleted, and the tree is laid out again. Dragging with the left button on the empty panel pans
 * the view at twice the mouse distance. Position and PanelPosition hold the drag's starting point
 * between MouseMove calls.
 */
namespace Galrivan.ClientControl
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using Northwoods.GoXam;
    using Northwoods.GoXam.Layout;

    public class GalrivanTreeDiagram : Diagram
    {
        #region Move

        /// <summary>
        /// Mouse position (from GetPosition(null)) and panel scroll position captured when a pan
        /// starts; both are null whenever no pan is in progress.
        /// </summary>
        private Point? Position = null;
        private Point? PanelPosition = null;

        #endregion

        #region DependencyProperty

        #region Scale
        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register(
            "Scale",
            typeof(double),
            typeof(GalrivanTreeDiagram),
            new UIPropertyMetadata(1d)
        );
        #endregion

        #region Focus Node
        public Node CurrentNode
        {
            get { return (Node)GetValue(CurrentNodeProperty); }
            protected set { SetValue(CurrentNodeProperty, value); }
        }

        /// <summary>
        /// CurrentNode has a protected setter; in the shown code it is changed only by selection,
        /// and each change runs OnCurrentNodeChange.
        /// </summary>
        public static readonly DependencyProperty CurrentNodeProperty = DependencyProperty.Register(
            "CurrentNode",
            typeof(Node),
            typeof(GalrivanTreeDiagram),
            new UIPropertyMetadata(null, OnCurrentNodeChange)
        );

        private static void OnCurrentNodeChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GalrivanTreeDiagram galrivanTreeDiagram = (GalrivanTreeDiagram)d;

            Node oldNode = (Node)e.OldValue;
            Node newNode = (Node)e.NewValue;

            // Rolls back whatever transaction is still open, then opens a new one, so each focus
            // change works inside its own transaction.
            galrivanTreeDiagram.RollbackTransaction();
            galrivanTreeDiagram.StartTransaction("Masque");

            if (oldNode != null)
            {
                // Clears the zoom on the old node; its ancestors get opacity 1 back through
                // UnfocusNode, but branches deleted earlier are not recreated here.
                oldNode.RenderTransform = null;
            }

            galrivanTreeDiagram.UnfocusNode(oldNode);

            // The transform scales around the node's centre, e.g. a node 100x40 at
            // CurrentNodeScale 1.5 grows by 1.5 about (50,20).
            if (newNode != null)
            {
                // Zoom 要素
                newNode.RenderTransform = new ScaleTransform(galrivanTreeDiagram.CurrentNodeScale, galrivanTreeDiagram.CurrentNodeScale, newNode.DesiredSize.Width / 2, newNode.DesiredSize.Height / 2);
            }

            galrivanTreeDiagram.FocusNode(newNode);

            galrivanTreeDiagram.Refresh();
        }
        #endregion

        #region Focus Node scale
        public double CurrentNodeScale
        {
            get { return (double)GetValue(CurrentNodeScaleProperty); }
            set { SetValue(CurrentNodeScaleProperty, value); }
        }

        public static readonly DependencyProperty CurrentNodeScaleProperty = DependencyProperty.Register(
            "CurrentNodeScale",
            typeof(double),
            typeof(GalrivanTreeDiagram),
            new UIPropertyMetadata(1d, OnCurrentNodeScaleChange)
        );

        private static void OnCurrentNodeScaleChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GalrivanTreeDiagram galrivanTreeDiagram = (GalrivanTreeDiagram)d;

            double oldScale = (double)e.OldValue;
            double newScale = (double)e.NewValue;

            if (galrivanTreeDiagram.CurrentNode != null)
            {
                // Rebuilds the zoom of the current node with the new factor; with no current node
                // the value is only stored, and it is used at the next focus change.
                galrivanTreeDiagram.CurrentNode.RenderTransform = new ScaleTransform(newScale, newScale, galrivanTreeDiagram.CurrentNode.DesiredSize.Width / 2, galrivanTreeDiagram.CurrentNode.DesiredSize.Height / 2); ;
            }
        }
        #endregion

        #endregion
        #region ¥DefaultStyle_Changer¥
        static GalrivanTreeDiagram()
        {
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GalrivanTreeDiagram),
                new System.Windows.FrameworkPropertyMetadata(typeof(GalrivanTreeDiagram)));
        }

        #endregion

        public GalrivanTreeDiagram()
            : base()
        {
            // Angle 90 makes the tree grow downward from the root.
            Layout = new TreeLayout() { Angle = 90 };

            // With mouse node dragging and rubber-band selection off, left-button drags on the
            // background are left to the panning handler.
            this.DraggingTool.MouseEnabled = false;
            this.DragSelectingTool.MouseEnabled = false;

            this.SelectionChanged += new SelectionChangedEventHandler(GalrivanTreeDiagram_SelectionChanged);
            this.MouseMove += new MouseEventHandler(GalrivanTreeDiagram_MouseMove);
        }

        #region IF

        /// <summary>
        /// Walks up from node through its first incoming link and dims each ancestor to 0.5. At
        /// each ancestor it deletes every outgoing link except the one on the path. Example: root R
        /// has children A and B, and A has child C. Focusing C dims A and R and removes B's
        /// subtree. It also removes A's other children, leaving the path R-A-C.
        /// </summary>
        internal virtual void FocusNode(Node node)
        {
            if (node != null && node.LinksInto.Count() > 0)
            {
                Link parentLink = node.LinksInto.FirstOrDefault();

                if (parentLink != null)
                {
                    Node parentNode = parentLink.FromNode;

                    if (parentNode != null)
                    {
                        parentNode.Opacity = 0.5;

                        this.FocusNode(parentNode);

                        // ToList copies the links first, because Delete removes links and nodes
                        // while the loop runs.
                        foreach (Link deleteLink in parentNode.LinksOutOf.Where(x => x != parentLink).ToList<Link>())
                        {
                            this.Delete(deleteLink);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors FocusNode's upward walk but only resets each ancestor's opacity to 1.
        /// </summary>
        internal virtual void UnfocusNode(Node node)
        {
            if (node != null && node.LinksInto.Count() > 0)
            {
                Link parentLink = node.LinksInto.FirstOrDefault();

                if (parentLink != null)
                {
                    Node parentNode = parentLink.FromNode;

                    if (parentNode != null)
                    {
                        parentNode.Opacity = 1;
                        this.UnfocusNode(parentNode);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes depth-first: each outgoing link first removes its whole target subtree, then
        /// this node's data leaves the model.
        /// </summary>
        internal virtual void Delete(Node node)
        {
            foreach (Link deleteLink in node.LinksOutOf.ToList<Link>())
            {
                Delete(deleteLink);
            }

            // データの削除
            Model.RemoveNode(node.Data);
        }

        internal virtual void Delete(Link link)
        {
            // The target node and its descendants are removed before the link's own data is
            // removed.
            Delete(link.ToNode);

            // データの削除
            Model.RemoveLink(link.FromData, null, link.ToData, null);
        }

        /// <summary>
        /// Re-runs the layout so the nodes that are left are placed again after deletions or zoom
        /// changes.
        /// </summary>
        internal virtual void Refresh()
        {
            this.LayoutDiagram();
        }
        #endregion
        #region We must
        private void GalrivanTreeDiagram_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first newly added item counts, and only if it is a Node; selecting a link
            // or clearing the selection leaves CurrentNode unchanged.
            if (e.AddedItems.Count > 0)
            {
                if (e.AddedItems[0] is Node)
                {
                    CurrentNode = (Node)e.AddedItems[0];
                }
            }
        }
        #endregion

        #region Move
        private void GalrivanTreeDiagram_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (!Position.HasValue)
                {
                    // A pan starts only when the press lands on the bare DiagramPanel, not on a
                    // node or link.
                    if (e.OriginalSource is DiagramPanel)
                    {
                        Position = e.GetPosition(null);
                        PanelPosition = this.Panel.Position;
                    }
                }
                else
                {
                    // Moves the panel opposite to the mouse at double speed. For example, with a
                    // start panel position of (100,100), moving the mouse 30 right and 10 down
                    // gives (40,80).
                    this.Panel.Position = new Point(((Point)PanelPosition).X - (e.GetPosition(null).X - ((Point)Position).X) * 2, ((Point)PanelPosition).Y - (e.GetPosition(null).Y - ((Point)Position).Y) * 2);
                }
            }
            else
            {
                // Releasing the left button ends the pan, so the next press captures a fresh start
                // point.
                Position = null;
                PanelPosition = null;
            }
        }

        #endregion
    }
}
