/*
 * A tree node with the same data and caching fields as TreeNode but no link to a view, no
 * expansion, checkbox or hover state, and no drawing. Children are created through AddItem and
 * linked back to their parent. All three AddItem overloads build the child the same way:
 * isExpanded and isChecked are accepted but not stored, because the class has no fields for them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TreeNodeNew
{
    public TreeNodeNew(TreeNodeNew parent)
    {
        this.Parent = parent;
    }

    public string Header = String.Empty;
    public List<TreeNodeNew> Items = new List<TreeNodeNew>();
    public TreeNodeNew Parent;
    /// <summary>
    /// Starts at -1; nothing shown in this class assigns it.
    /// </summary>
    public int id = -1;
    public object DataContext;
    public string Path;
    public byte[] gzBytes;
    public string xmlText;
    public bool cachedAsFile;
    public bool hasData;
    public string filePath;
    public int level;
    public Rect itemRect;
    private float fingerDownStart;

    /// <summary>
    /// Same path handling as TreeNode.CacheData: "/a/b/" becomes "a/b" under the cache folder, and
    /// an empty path leaves the folder without its trailing slash. The bytes are copied, so a null
    /// gz throws.
    /// </summary>
    public void CacheData(string xml, byte[] gz, string path)
    {
        string writeDir = Application.persistentDataPath;
        if (writeDir.EndsWith("/") == false)
            writeDir += "/";
        writeDir += "@@@cache@@@/";
        if (path.EndsWith("/"))
            path = path.Substring(0, path.Length - 1);
        path = path.Trim(new char[] { '/' });
        filePath = writeDir + path;
        if (filePath.EndsWith("/"))
            filePath = filePath.Substring(0, filePath.Length - 1);
        gzBytes = new byte[gz.Length];
        gz.CopyTo(gzBytes, 0);
        xmlText = xml;
        cachedAsFile = false;
        hasData = true;
    }

    /// <summary>
    /// Each overload sets the child's Parent to this node and stores newData as its Path.
    /// </summary>
    public TreeNodeNew AddItem(string header, string newData = null)
    {
        TreeNodeNew item = new TreeNodeNew(this);
        item.Header = header;
        item.Path = newData;
        Items.Add(item);
        return item;
    }
    public TreeNodeNew AddItem(string header, bool isExpanded, string newData = null)
    {
        TreeNodeNew item = new TreeNodeNew(this);
        item.Header = header;
        item.Path = newData;
        Items.Add(item);
        return item;
    }

    public TreeNodeNew AddItem(string header, bool isExpanded, bool isChecked, string newData = null)
    {
        TreeNodeNew item = new TreeNodeNew(this);
        item.Header = header;
        item.Path = newData;
        Items.Add(item);
        return item;
    }

    public bool HasChildItems()
    {
        if (Items == null || Items.Count == 0)
            return false;
        return true;
    }

    /// <summary>
    /// Restores every descendant's Parent link recursively; unlike TreeNode, there is no view to
    /// check first.
    /// </summary>
    public void InitItem()
    {
        if (HasChildItems() == true)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                TreeNodeNew item = Items[i];
                item.Parent = this;
                item.InitItem();
            }
        }
    }
}
