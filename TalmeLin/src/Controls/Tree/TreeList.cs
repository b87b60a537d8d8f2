using System.Collections.Generic;
using System.Linq;

namespace Aga.Controls.Tree
{
    /// <summary>
    /// One entry of a restore tree or search result: a file or folder of the backup.
    /// </summary>
    public class TreeDetails
    {
        public enum ResourceType
        {
            Folder,
            File
        }

        public string FullPath { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string ModifiedDate { get; set; }
        public string Size { get; set; }
        public ResourceType ResType { get; set; }
    }

    /// <summary>A node of the restore tree; Tag holds the entry it shows.</summary>
    public class TreeNode
    {
        public TreeNode(TreeDetails tag)
        {
            Tag = tag;
            Nodes = new List<TreeNode>();
        }

        public TreeDetails Tag { get; private set; }
        public List<TreeNode> Nodes { get; private set; }
        public bool IsChecked { get; set; }
    }

    /// <summary>
    /// The restore tree the views show: a root, the nodes below it, the selected node and the
    /// checked ones. The control that draws it is the view's; this holds only its content.
    /// </summary>
    public class TreeList
    {
        public TreeList()
        {
            Root = new TreeNode(new TreeDetails() { FullPath = "/", Name = "/", ResType = TreeDetails.ResourceType.Folder });
        }

        public TreeNode Root { get; private set; }
        public TreeNode SelectedNode { get; set; }

        public ICollection<TreeNode> CheckedNodes
        {
            get { return AllNodes(Root).Where(node => node.IsChecked && node != Root).ToList(); }
        }

        /// <summary>Replaces the children of parent (the root when null) with the given entries.</summary>
        public void SetChildren(TreeNode parent, List<TreeDetails> children)
        {
            SetChildren(parent, children, null);
        }

        /// <summary>As SetChildren; entries whose FullPath is a key of unselected start unchecked, the others take the parent's check.</summary>
        public void SetChildren(TreeNode parent, List<TreeDetails> children, Dictionary<string, string> unselected)
        {
            TreeNode node = parent ?? Root;
            node.Nodes.Clear();
            foreach (TreeDetails child in children)
            {
                node.Nodes.Add(new TreeNode(child) { IsChecked = node.IsChecked && (unselected == null || !unselected.ContainsKey(child.FullPath)) });
            }
        }

        /// <summary>Removes every checked node from the tree.</summary>
        public void DeleteCheckedItems()
        {
            foreach (TreeNode node in AllNodes(Root).ToList())
            {
                node.Nodes.RemoveAll(child => child.IsChecked);
            }
        }

        private static IEnumerable<TreeNode> AllNodes(TreeNode node)
        {
            yield return node;
            foreach (TreeNode child in node.Nodes)
            {
                foreach (TreeNode descendant in AllNodes(child))
                    yield return descendant;
            }
        }
    }
}
