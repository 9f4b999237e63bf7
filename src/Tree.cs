using System.Collections.Generic;

/// <summary>
/// A node of the folding trees drawn by the developer tools (sceneries, navigations, sound events).
/// Paths are split on '/', one node per segment, and the last node holds the leaf.
/// </summary>
public class Tree<T>
{
    public string id;
    public List<Tree<T>> children = new List<Tree<T>>();
    public bool opened;
    public T leaf;

    public Tree() { }

    public Tree(string id)
    {
        this.id = id;
    }

    public void CreateNodes(Tree<T> root, string path, T leaf)
    {
        Tree<T> node = root;
        foreach (string segment in path.Split('/'))
        {
            Tree<T> child = node.children.Find(c => c.id.Equals(segment));
            if (child == null)
            {
                child = new Tree<T>(segment);
                node.children.Add(child);
            }
            node = child;
        }
        node.leaf = leaf;
    }

    // Opens or closes the node and all the nodes below it (Ctrl-click).
    public void ExpandAllNodes(Tree<T> node, bool opened)
    {
        node.opened = opened;
        foreach (Tree<T> child in node.children)
        {
            ExpandAllNodes(child, opened);
        }
    }
}
