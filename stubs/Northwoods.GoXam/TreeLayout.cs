// Stand-in for Northwoods GoXam (not served by any package registry here): layouts placing the
// nodes of a diagram on its panel.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Northwoods.GoXam.Layout
{
    public abstract class DiagramLayout
    {
        public abstract void DoLayout(IEnumerable<Node> nodes);
    }

    /// <summary>
    /// Places each tree from its root, one level farther along the angle (0 = to the right,
    /// 90 = downward) for each link, the children of a node side by side.
    /// </summary>
    public class TreeLayout : DiagramLayout
    {
        private const double LevelSpacing = 120;
        private const double NodeSpacing = 120;

        public double Angle { get; set; }

        public override void DoLayout(IEnumerable<Node> nodes)
        {
            double next = 0;
            foreach (var root in nodes.Where(node => !node.LinksInto.Any()))
            {
                next = Place(root, 0, next);
            }
        }

        /// <summary>
        /// Places the subtree from the given position across the levels; gives the next free one.
        /// </summary>
        private double Place(Node node, int level, double across)
        {
            var start = across;
            foreach (var child in node.LinksOutOf.Select(link => link.ToNode))
            {
                across = Place(child, level + 1, across);
            }

            var middle = across == start ? start : (start + across - NodeSpacing) / 2;
            var radians = Angle * Math.PI / 180;
            Canvas.SetLeft(node, level * LevelSpacing * Math.Cos(radians) + middle * Math.Sin(radians));
            Canvas.SetTop(node, level * LevelSpacing * Math.Sin(radians) + middle * Math.Cos(radians));
            return across == start ? start + NodeSpacing : across;
        }
    }
}
