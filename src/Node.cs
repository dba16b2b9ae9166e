using System;
using System.Collections.Generic;
using AppKit;
using Foundation;

namespace EvernoteConverter
{
    /// <summary>
    /// One row of the page 2 tree that FillDataforTab2 builds: a scanned folder or a sub folder
    /// (itemFlag 1), or a file (itemFlag 2, FileIndex 1 enex, 2 html, 3 mht). The root is named
    /// "Root".
    /// </summary>
    public class Node : NSObject
    {
        public Node(string name, string fullName, string rootName, long index, long parentIndex, int itemFlag, int fileIndex)
        {
            Name = name;
            FullName = fullName;
            RootName = rootName;
            Index = index;
            ParentIndex = parentIndex;
            this.itemFlag = itemFlag;
            FileIndex = fileIndex;
        }

        public string Name { get; set; }
        public string FullName { get; set; }
        public string RootName { get; set; }
        public long Index { get; set; }
        public long ParentIndex { get; set; }
        public int itemFlag { get; set; }
        public int FileIndex { get; set; }
        public NSCellStateValue State { get; set; }
        public Node Parent { get; set; }
        public List<Node> NodeList { get; } = new List<Node>();

        public List<Node> leaf
        {
            get { return NodeList; }
        }

        public bool HasChildren
        {
            get { return NodeList.Count > 0; }
        }
    }
}
