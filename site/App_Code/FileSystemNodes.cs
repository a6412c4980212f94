using System;
using System.IO;
using System.Web.UI.WebControls;

/// <summary>
/// Fills tree nodes from a folder: a node per subfolder holding its own contents, then a node
/// per file, each in name order.
/// </summary>
public static class FileSystemNodes
{
    public static void AddNodes(TreeNodeCollection nodes, string folder)
    {
        string[] folders = Directory.GetDirectories(folder);
        Array.Sort(folders);
        foreach (string subfolder in folders)
        {
            TreeNode node = new TreeNode(Path.GetFileName(subfolder));
            nodes.Add(node);
            AddNodes(node.ChildNodes, subfolder);
        }

        string[] files = Directory.GetFiles(folder);
        Array.Sort(files);
        foreach (string file in files)
        {
            nodes.Add(new TreeNode(Path.GetFileName(file)));
        }
    }
}
