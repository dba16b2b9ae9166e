/*
 * Backs a check-box outline with a tree of Node objects. The data source walks each node's
 * NodeList from the given root and reports a node's State as an NSNumber. On a change, it pushes
 * the new state down through every descendant, then recomputes each ancestor up the Parent chain.
 * The delegate draws each node as a check box showing its current State.
 */
using System;
using AppKit;
using Foundation;

namespace EvernoteConverter
{
    /// <summary>
    /// The page 2 tree with a check box per node. The root node is the outline's only top row;
    /// ticking a node sets it and all below it, and its parents follow as On, Off or Mixed.
    /// </summary>
    public class Tab2OutlineDataSource : NSOutlineViewDataSource
    {
        private Node RootNode;

        public Tab2OutlineDataSource(Node root)
        {
            RootNode = root;
        }

        public override nint GetChildrenCount(NSOutlineView outlineView, NSObject item)
        {
            // A null item means the outline's top level, which shows the root itself, and only
            // when the root has children; an empty tree shows no rows.
            if (item == null)
                return RootNode.HasChildren ? 1 : 0;
            return ((Node)item).NodeList.Count;
        }

        public override NSObject GetChild(NSOutlineView outlineView, nint childIndex, NSObject item)
        {
            if (item == null)
                return RootNode;
            return ((Node)item).NodeList[(int)childIndex];
        }

        public override bool ItemExpandable(NSOutlineView outlineView, NSObject item)
        {
            return ((Node)item).HasChildren;
        }

        public override NSObject GetObjectValue(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
        {
            return new NSNumber((long)((Node)item).State);
        }

        public override void SetObjectValue(NSOutlineView outlineView, NSObject theObject, NSTableColumn tableColumn, NSObject item)
        {
            Node node = (Node)item;
            // Any value other than On, including Mixed, is taken as Off, so setting a mixed node
            // clears its whole subtree.
            SetState(node, ((NSNumber)theObject).Int32Value == (int)NSCellStateValue.On ? NSCellStateValue.On : NSCellStateValue.Off);
            // Ancestors are recomputed nearest first, so each one sees its children's updated
            // states; this relies on Parent being set. Example: a parent whose children are On and
            // Off becomes Mixed, and turning the Off child On makes the parent On.
            for (Node parent = node.Parent; parent != null; parent = parent.Parent)
            {
                bool allOn = parent.NodeList.TrueForAll(n => n.State == NSCellStateValue.On);
                bool allOff = parent.NodeList.TrueForAll(n => n.State == NSCellStateValue.Off);
                parent.State = allOn ? NSCellStateValue.On : allOff ? NSCellStateValue.Off : NSCellStateValue.Mixed;
            }
        }

        private static void SetState(Node node, NSCellStateValue state)
        {
            node.State = state;
            foreach (Node n in node.NodeList)
            {
                SetState(n, state);
            }
        }
    }

    public class Tab2OutlineDelegate : NSOutlineViewDelegate
    {
        public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
        {
            Node node = (Node)item;
            NSButton check = new NSButton() { Title = node.Name, State = node.State, AllowsMixedState = true };
            check.SetButtonType(NSButtonType.Switch);
            return check;
        }
    }
}
