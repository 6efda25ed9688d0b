/*
 * One node of the IMGUI tree drawn by TreeView. AddItem attaches children that share this node's
 * TreeView. BuildTree walks the expanded nodes depth-first, gives each one a row rect and
 * registers it with the view, which assigns its id. DisplayItem draws indent guides, an
 * expand/collapse button or end marker, and the header as a clickable label. Toggling a node sets
 * the view's mustRefresh flag so the rows are rebuilt after the draw pass. CacheData keeps XML
 * text, a copy of compressed bytes and a derived file path on the node.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TreeNode
{
    /// <summary>
    /// With a null parentControl, InitItem, DisplayItem, BuildTree and ExpandCollapse all return at
    /// once.
    /// </summary>
    public TreeNode(TreeView parentControl, TreeNode parent)
    {
        this.ParentControl = parentControl;
        this.Parent = parent;
    }

    public string Header = String.Empty;
    public bool IsExpanded = true;
    public List<TreeNode> Items = new List<TreeNode>();
    public bool IsCheckBox = false;
    public bool IsChecked = false;
    public TreeView ParentControl;
    public TreeNode Parent;
    /// <summary>
    /// Row index in the view's render list, set by AddRenderNode during BuildTree; it keeps its
    /// last value once a collapse hides the node.
    /// </summary>
    public int id = -1;
    public bool IsHover = false;
    public object DataContext;
    public string Path;
    public byte[] gzBytes;
    public string xmlText;
    public bool cachedAsFile;
    public bool hasData;
    public string filePath;
    /// <summary>
    /// Depth, set by the parent in BuildTree, which decides how many guide images DisplayItem draws
    /// before the button.
    /// </summary>
    public int level;
    public Rect itemRect;
    private float fingerDownStart;

    public void CacheData(string xml, byte[] gz, string path)
    {
        string writeDir = Application.persistentDataPath;
        if (writeDir.EndsWith("/") == false)
            writeDir += "/";
        writeDir += "@@@cache@@@/";
        if (path.EndsWith("/"))
            path = path.Substring(0, path.Length - 1);
        path = path.Trim(new char[] { '/' });
        // Example: path "/a/b/" becomes "a/b", giving the persistent data folder plus the cache
        // folder plus "a/b".
        filePath = writeDir + path;
        // This only fires when the trimmed path is empty, and it cuts the trailing slash off the
        // cache folder itself.
        if (filePath.EndsWith("/"))
            filePath = filePath.Substring(0, filePath.Length - 1);
        // The bytes are copied into a new array, so later changes to the caller's array do not
        // reach the node; a null gz throws here.
        gzBytes = new byte[gz.Length];
        gz.CopyTo(gzBytes, 0);
        xmlText = xml;
        cachedAsFile = false;
        hasData = true;
    }

    /// <summary>
    /// Each overload sets the child's Parent to this node and stores newData as its Path, which
    /// TreeView.FindItem matches on. The tree is not rebuilt here, so a new child is only drawn
    /// after the next RebuildTree.
    /// </summary>
    public TreeNode AddItem(string header, string newData = null)
    {
        TreeNode item = new TreeNode(ParentControl, this);
        item.Header = header;
        item.Path = newData;
        Items.Add(item);
        return item;
    }
    public TreeNode AddItem(string header, bool isExpanded, string newData = null)
    {
        TreeNode item = new TreeNode(ParentControl, this);
        item.Header = header;
        item.IsExpanded = isExpanded;
        item.Path = newData;
        Items.Add(item);
        return item;
    }

    /// <summary>
    /// Only this overload marks the child as a checkbox and stores its checked state.
    /// </summary>
    public TreeNode AddItem(string header, bool isExpanded, bool isChecked, string newData = null)
    {
        TreeNode item = new TreeNode(ParentControl, this);
        item.Header = header;
        item.IsExpanded = isExpanded;
        item.IsCheckBox = true;
        item.IsChecked = isChecked;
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
    /// Restores every descendant's Parent link to the node whose Items list holds it, recursively.
    /// </summary>
    public void InitItem()
    {
        if (ParentControl == null)
            return;
        if (HasChildItems() == true)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                TreeNode item = Items[i];
                item.Parent = this;
                item.InitItem();
            }
        }
    }

    /// <summary>
    /// Cached header width; -1 means not yet measured. It is measured once, so a later change to
    /// Header or font keeps the old width.
    /// </summary>
    private float textWidth = -1.0f;
    public void DisplayItem()
    {
        if (ParentControl == null)
            return;
        if (ParentControl.enabled == false)
            return;
        Rect r = new Rect(itemRect.x, itemRect.y, 
            itemRect.width, itemRect.height );

        // draw tree structure 
        for (int pad = 0; pad < level; pad++)
        {
            GUI.Label(r, ParentControl.guide); // pad
            r.x += Metrics.ctlHeight;
        }

        // draw button if children are available
        bool pressed = false;
        if (HasChildItems() == true)
        {           
            GUIContent buttonContent;
            if (IsExpanded == true)
            {
                buttonContent = new GUIContent(ParentControl.collapse);
            }
            else
            {
                buttonContent = new GUIContent(ParentControl.expand);
            }
            pressed = GUI.Button(r, buttonContent);
            if (pressed == true)
            {
                IsExpanded = !IsExpanded;                
                // The rows are not rebuilt during drawing; TreeView.OnGUI sees this flag after the
                // whole pass and calls RebuildTree then.
                ParentControl.mustRefresh = true;
                if (Input.GetKey("left alt"))
                {
                    // With left Alt held, the new state is pushed down to the whole subtree.
                    ExpandCollapse();
                }
            }
        }
        else
        {
            GUI.Label(r, ParentControl.endItem);
        }
        r.x += Metrics.ctlHeight;

        // draw label
        if (textWidth == -1.0f)
        {
            Vector2 sz = GUI.skin.GetStyle("label").CalcSize(new GUIContent(Header));
            textWidth = sz.x;
        }
        r.width = textWidth;
        if (ParentControl.selectedItem == this)
        {
            // The selected node is tinted green; the colour is reset to white at the end so later
            // nodes and controls are not tinted.
            GUI.color = Color.green;
        }
        else
        {
            GUI.color = Color.white;
        }
        // Drawn as a button in label style, so it looks like text but reports clicks.
        pressed = GUI.Button(r, Header, new GUIStyle("label"));

        if (ParentControl.scrollRange.width < (r.x + r.width))
        {
            // The content width grows to the rightmost label edge; DisplayTreeView resets it to 0
            // before each pass, so it can also shrink.
            ParentControl.scrollRange.width = r.x + r.width;
        }
       
        if (pressed == true)
        {
            ParentControl.selectedItem = this;
            // Storing the row lets the view's arrow keys continue from the clicked node.
            ParentControl.selectedId = this.id;
        }
        GUI.color = Color.white;
    }

    /// <summary>
    /// Pre-order walk: y is a shared running offset, and each child advances it by one row before
    /// being placed. Children of collapsed nodes are not visited and get no row. Example with a
    /// root holding A (expanded, one child A1) and B: root at 0, A at ctlHeight, A1 at 2×ctlHeight,
    /// B at 3×ctlHeight.
    /// </summary>
    public void BuildTree( ref float y)
    {
        if (ParentControl == null)
        {
            return;
        }
        itemRect = new Rect(0, y,
            Metrics.ctlHeight, Metrics.ctlHeight );
        ParentControl.AddRenderNode(this);

        if (HasChildItems() == true && IsExpanded == true) 
        {
            for (int i = 0; i < Items.Count; i++)
            {
                TreeNode item = Items[i];
                item.Parent = this;
                y += Metrics.ctlHeight;
                item.level = level + 1;
                item.BuildTree(ref y);
            }
        }
    }

    /// <summary>
    /// Copies this node's IsExpanded to every descendant. It does not set mustRefresh itself; the
    /// caller in DisplayItem has already set it.
    /// </summary>
    public void ExpandCollapse()
    {
        if (ParentControl == null)
            return;

        if (HasChildItems() == true)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                TreeNode item = Items[i];
                item.IsExpanded = IsExpanded;
                item.ExpandCollapse();
            }
        }
    }
}
