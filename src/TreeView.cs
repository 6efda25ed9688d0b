/*
 * Draws a TreeNode hierarchy with IMGUI inside a scroll view. RebuildTree flattens the visible
 * nodes into renderNodes through BuildTree and AddRenderNode, so each node's id is its row. OnGUI
 * draws those rows and rebuilds them afterwards when a node was toggled. Update handles
 * double-click detection, keyboard row navigation and touch-drag scrolling. Nodes added after the
 * last rebuild are not drawn until RebuildTree runs again, and FindItem searches every node by
 * Path, hidden or not.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

public class TreeView : MonoBehaviour
{
    public Font font;

    public Texture2D black;
    public Texture2D guide;
    public Texture2D endItem;
    public Texture2D expand;
    public Texture2D collapse;
    public GUISkin mySkin;
    public Texture2D line;
    /// <summary>
    /// Content rect of the scroll view; RebuildTree sets its height from the row count, and each
    /// draw pass recomputes its width.
    /// </summary>
    public Rect scrollRange = new Rect(0, 0, 2000, 2000);
    /// <summary>
    /// Viewport rect; RebuildTree sets it to the camera's pixel rect minus one control height at
    /// the top and the bottom.
    /// </summary>
    public Rect scrollArea = new Rect(0, 0, 100, 100);

    public TreeNode selectedItem = null;
    /// <summary>
    /// Cleared at the start of each OnGUI and set by TreeNode.DisplayItem when a node is expanded
    /// or collapsed.
    /// </summary>
    public bool mustRefresh = false;

    /// <summary>
    /// Row index of selectedItem in renderNodes, or -1 for none; keyboard navigation only runs when
    /// it is not -1.
    /// </summary>
    public int selectedId = -1;

    private string searchPath = null;
    private TreeNode searchResult = null;

    private TreeNode m_rootItem = null;
    /// <summary>
    /// Holds an Environment.TickCount value in milliseconds, stored as a float.
    /// </summary>
    public float lastClick = 0;
    public TreeNode lastNode = null;
    /// <summary>
    /// Set on each left mouse release: true when selectedItem is the same node as at the previous
    /// release and less than dblClickMS have passed.
    /// </summary>
    public bool dblClick = false;
    public int dblClickMS = 500;

    /// <summary>
    /// Created on first access with Path "/" and level 0; it is drawn as row 0 like any other node.
    /// </summary>
    public TreeNode rootItem
    {
        get
        {
            if (m_rootItem == null)
            {
                m_rootItem = new TreeNode(this, null);
                m_rootItem.Header = "Root item";
                m_rootItem.Path = "/";
                m_rootItem.level = 0;
            }
            return m_rootItem;
        }
    }

    public void RebuildTree()
    {
        float y = 0;
        renderNodes.Clear();
        rootItem.BuildTree(ref y);
        // The row numbers change with a rebuild: the keys go on from the selected node's new row.
        selectedId = renderNodes.IndexOf(selectedItem);

        // Example: 25 rows with ctlHeight 20 make the content 500 high.
        scrollRange = new Rect(0, 0, scrollRange.width, renderNodes.Count * Metrics.ctlHeight);
        scrollArea = Camera.main.pixelRect;
        scrollArea.y = Metrics.ctlHeight;
        // A 1080-pixel camera with ctlHeight 20 gives a viewport starting at 20 and 1040 high.
        scrollArea.height -= (2 * Metrics.ctlHeight);
    }

    private List<TreeNode> renderNodes = new List<TreeNode>();

    public void AddRenderNode(TreeNode current)
    {
        // The id is the position in renderNodes, so rows count from 0 in pre-order.
        current.id = renderNodes.Count;
        renderNodes.Add(current);
    }

    /// <summary>
    /// Ratios of content size to screen size, never below 1, used to scale touch drags.
    /// </summary>
    private float scrollSpeedY = 1;
    private float scrollSpeedX = 1;
    private Vector2 m_scrollView = Vector2.zero;

    public void DisplayTreeView()
    {
        // first check if we have any valid nodes to display: 
        if (renderNodes.Count == 0)
            return;

        // A half-transparent black backdrop behind the viewport; the colour is reset so the rows
        // draw untinted.
        GUI.color = new Color(0, 0, 0, 0.5f);
        GUI.DrawTexture(scrollArea, black, ScaleMode.StretchToFill);
        GUI.color = Color.white;

        m_scrollView = GUI.BeginScrollView(scrollArea, m_scrollView, scrollRange);

        // Zeroed so that the DisplayItem calls below recompute the widest row.
        scrollRange.width = 0;
        for (int i = 0; i < renderNodes.Count; i++)
        {
            renderNodes[i].DisplayItem();
        }
        GUI.EndScrollView();

        // Example: content 4000 high on a 1000-pixel screen makes a vertical drag scroll 4 times
        // faster.
        scrollSpeedY = scrollRange.height / Camera.main.pixelHeight;
        scrollSpeedX = scrollRange.width / Camera.main.pixelWidth;
        if (scrollSpeedY < 1)
            scrollSpeedY = 1;
        if (scrollSpeedX < 1)
            scrollSpeedX = 1;
    }

    void Awake()
    {
        selectedItem = null;
        selectedId = -1;
    }   

    void OnGUI()
    {
        if (mySkin != null)
        {
            GUI.skin = mySkin;
        }
        GUI.skin.label.fontSize = Metrics.smallFontSize;
        GUI.skin.button.fontSize = Metrics.smallFontSize;
        GUI.skin.font = font;
        GUI.skin.label.font = font;
        GUI.skin.button.font = font;
            
        mustRefresh = false;
        // The button backgrounds are removed so the expand buttons and labels draw as bare images
        // and text; they are restored afterwards so other GUI code keeps the skin.
        Texture2D normalbg = GUI.skin.button.normal.background;
        Texture2D hoverbg = GUI.skin.button.hover.background;
        GUI.skin.button.normal.background = null;
        GUI.skin.button.hover.background = null;

        DisplayTreeView();
        GUI.skin.button.normal.background = normalbg;
        GUI.skin.button.hover.background = hoverbg;

        if (mustRefresh == true)
        {
            // The rebuild comes after the draw pass, so the row list does not change while it is
            // being iterated.
            RebuildTree();
        }        
    }
    
    void Update()
    {
        UpdateGUI();
        if (Input.GetMouseButtonUp(0))
        {
            if (selectedItem == lastNode)
            {
                // Example: a previous release at tick 10000 and this one at 10300 on the same
                // node, with dblClickMS 500, counts as a double click.
                if (Environment.TickCount - lastClick < dblClickMS)
                {
                    dblClick = true;
                }
                else
                {
                    dblClick = false;
                }
            }
            else
            {
                dblClick = false;
            }
            lastNode = selectedItem;
            lastClick = Environment.TickCount;
        }

        if (renderNodes.Count > 0 && selectedId != -1)
        {
            if (Input.GetKeyDown("up"))
            {
                selectedId--;
                // The up key wraps from the first row to the last; the down key below wraps from
                // the last row to 0.
                if (selectedId < 0)
                {
                    selectedId = renderNodes.Count - 1;
                }
                selectedItem = renderNodes[selectedId];
                Vector2 moveTo = new Vector2(0, selectedId * Metrics.ctlHeight);
                ClampScrollPosition(moveTo);
            }
            else if (Input.GetKeyDown("down"))
            {
                selectedId++;
                if (selectedId >= renderNodes.Count)
                {
                    selectedId = 0;
                }
                selectedItem = renderNodes[selectedId];
                Vector2 moveTo = new Vector2(0, selectedId * Metrics.ctlHeight);
                ClampScrollPosition(moveTo);
            }
            else if (Input.GetKeyDown("page up"))
            {
                // One page is the number of whole rows in the viewport plus one: a height of 1040
                // with ctlHeight 20 moves 53 rows. Going past the top jumps to the last row, not
                // to row 0.
                selectedId -=  (Mathf.RoundToInt(scrollArea.height) / Metrics.ctlHeight) + 1;
                if (selectedId < 0)
                {
                    selectedId = renderNodes.Count -1;
                }
                selectedItem = renderNodes[selectedId];
                Vector2 moveTo = new Vector2(0, selectedId * Metrics.ctlHeight);
                ClampScrollPosition(moveTo);
            }
            else if (Input.GetKeyDown("page down"))
            {
                selectedId += (Mathf.RoundToInt(scrollArea.height) / Metrics.ctlHeight) + 1;
                if (selectedId >= renderNodes.Count)
                {
                    // Going past the end jumps to row 0.
                    selectedId = 0;
                }
                selectedItem = renderNodes[selectedId];
                Vector2 moveTo = new Vector2(0, selectedId * Metrics.ctlHeight);
                ClampScrollPosition(moveTo);
            }
            else if (Input.GetKeyDown("home"))
            {
                selectedId = 0;
                selectedItem = renderNodes[selectedId];
                Vector2 moveTo = new Vector2(0, selectedId * Metrics.ctlHeight);
                ClampScrollPosition(moveTo);
            }
            else if (Input.GetKeyDown("end"))
            {
                selectedId = renderNodes.Count -1;
                selectedItem = renderNodes[selectedId];
                Vector2 moveTo = new Vector2(0, selectedId * Metrics.ctlHeight);
                ClampScrollPosition(moveTo);
            }
        }
    }

    private Vector2 scrollDownPos;
    private Vector2 initialScrollPos;
    /// <summary>
    /// Handles a single touch over the camera area. Began records the start point. Moved sets the
    /// vertical scroll to the offset saved last frame plus the scaled drag since then. The offset
    /// is saved after every phase, so successive moves add up.
    /// </summary>
    private void UpdateGUI()
    {
        if (Input.touchCount == 1)
        {
            Touch t = Input.touches[0];
            Rect r = new Rect(0, 0, Camera.main.pixelWidth, Camera.main.pixelHeight);
            if (r.Contains(ScreenInfo.ScreenToGuiPoint(t.position)))
            {
                if (t.phase == TouchPhase.Ended)
                {
                }
                else if (t.phase == TouchPhase.Moved)
                {
                    m_scrollView.y = initialScrollPos.y + (t.position.y - scrollDownPos.y) * scrollSpeedY;
                    m_scrollView.x = (t.position.x - scrollDownPos.x)  * scrollSpeedX;
                    scrollDownPos = t.position;
                }
                else if (t.phase == TouchPhase.Began)
                {
                    scrollDownPos = t.position;
                }
                initialScrollPos = m_scrollView;
            }
        }
    }

    /// <summary>
    /// Snaps the scroll to a whole-viewport page: a target y of 1200 with a viewport height of 500
    /// gives page 2 and a scroll of 1000. The viewport height must round to at least 1, or the
    /// integer division throws.
    /// </summary>
    public void ClampScrollPosition(Vector2 newPos)
    {
        int start = Mathf.RoundToInt(newPos.y) / Mathf.RoundToInt(scrollArea.height);

        m_scrollView.y = start * scrollArea.height;
    }

    /// <summary>
    /// Returns the first node in pre-order, starting with the root, whose Path equals the given
    /// path, or null if none does. The search uses the shared fields searchPath and searchResult.
    /// </summary>
    public TreeNode FindItem(string path)
    {
        searchResult = null;
        searchPath = path;
        FindItem(rootItem);

        return (searchResult);
    }

    private void FindItem(TreeNode curNode)
    {
        // Plain string equality, so a null search path matches the first node that has a null
        // Path.
        if (curNode.Path == searchPath)
        {
            searchResult = curNode;
            return;
        }

        if ((curNode.HasChildItems() == true) && (searchResult == null))
        {
            for (int i = 0; i < curNode.Items.Count; i++)
            {
                if (searchResult == null)
                {
                    TreeNode node = curNode.Items[i];
                    FindItem(node);
                }
                else
                {
                    break;
                }
            }
        }
    }

    void OnEnable()
    {
        // Builds the rows from whatever nodes exist when the component is enabled.
        RebuildTree();
    }
}
