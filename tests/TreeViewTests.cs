using UnityEngine;

/// <summary>
/// A tree view on a 1280 x 720 screen at 96 DPI: rows are 32 px, the view starts 32 px from the
/// top and is 656 px high, a page is 656 / 32 + 1 = 21 rows, and labels are 8 px a character after
/// one 32 px column a level and one for the expand button.
/// </summary>
public class TreeViewTests : UnityTest
{
    private readonly TreeView tree;

    public TreeViewTests()
    {
        new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        ScreenInfo.Reset();
        tree = new GameObject("Tree").AddComponent<TreeView>();
    }

    // A left click at a GUI point (y down).
    private static void Click(float x, float y)
    {
        Host.mousePosition = new Vector3(x, 720 - y, 0);
        Host.mouseButtons[0] = true;
        Host.Frame();
        Host.mouseButtons[0] = false;
        Host.Frame();
    }

    [Fact]
    public void RowsInPreorderAreSelectedByClickAndArrowKeysWithWrap()
    {
        Host.Frame();
        Click(40, 48);
        Assert.Same(tree.rootItem, tree.selectedItem);

        TreeNode alpha = tree.rootItem.AddItem("Alpha", "/a");
        TreeNode deep = alpha.AddItem("One", "/a/1").AddItem("Deep", "/a/1/d");
        TreeNode two = alpha.AddItem("Two", "/a/2");
        TreeNode beta = tree.rootItem.AddItem("Beta", false, "/b");
        TreeNode hidden = beta.AddItem("Hidden", "/b/h");
        tree.RebuildTree();
        Assert.Equal((1, 3, 4, 5, -1), (alpha.id, deep.id, two.id, beta.id, hidden.id));

        Click(100, 32 + 4 * 32 + 16);
        Assert.Same(two, tree.selectedItem);
        Host.PressKeys(KeyCode.DownArrow);
        Assert.Same(beta, tree.selectedItem);
        Host.PressKeys(KeyCode.DownArrow);
        Assert.Same(tree.rootItem, tree.selectedItem);
        Host.PressKeys(KeyCode.UpArrow);
        Assert.Same(beta, tree.selectedItem);

        // Closing and opening Alpha above the selection renumbers the rows; the keys follow.
        Click(48, 32 + 32 + 16);
        Host.PressKeys(KeyCode.UpArrow);
        Assert.Same(alpha, tree.selectedItem);
        Click(70, 32 + 2 * 32 + 16);
        Click(48, 32 + 32 + 16);
        Host.PressKeys(KeyCode.UpArrow);
        Assert.Same(two, tree.selectedItem);
        Click(48, 32 + 32 + 16);
        Assert.Equal(-1, tree.selectedId);

        Assert.Same(hidden, tree.FindItem("/b/h"));
        Assert.Null(tree.FindItem("/c"));
    }

    [Fact]
    public void AltTogglesTheWholeBranchAndASecondQuickClickSetsDoubleClick()
    {
        TreeNode alpha = tree.rootItem.AddItem("Alpha");
        TreeNode one = alpha.AddItem("One");
        one.AddItem("Deep");
        TreeNode beta = tree.rootItem.AddItem("Beta");
        Host.Frame();
        Host.PressKeys(KeyCode.DownArrow);
        Assert.Null(tree.selectedItem);

        // Update sees a click before OnGUI selects the row, so the row is the last node only after
        // a second click; a quick third one is the double click.
        Click(70, 32 + 4 * 32 + 16);
        Click(70, 32 + 4 * 32 + 16);
        Assert.False(tree.dblClick);
        Click(70, 32 + 4 * 32 + 16);
        Assert.True(tree.dblClick);
        // A click on another row after the double click is not one.
        Host.PressKeys(KeyCode.UpArrow);
        Click(70, 32 + 3 * 32 + 16);
        Assert.False(tree.dblClick);
        Thread.Sleep(tree.dblClickMS + 300);
        Click(70, 32 + 4 * 32 + 16);
        Assert.False(tree.dblClick);
        Assert.Same(beta, tree.selectedItem);

        Host.keys.Add(KeyCode.LeftAlt);
        Click(48, 32 + 32 + 16);
        Host.keys.Clear();
        Assert.Equal((false, false, 2), (alpha.IsExpanded, one.IsExpanded, beta.id));
        Click(48, 32 + 32 + 16);
        Assert.Equal((true, false, 3), (alpha.IsExpanded, one.IsExpanded, beta.id));
    }

    [Fact]
    public void PagesSnapTheViewAndWrapAndAFingerDragScrolls()
    {
        for (int i = 1; i < 45; i++)
            tree.rootItem.AddItem("Item " + i);
        Host.Frame();
        Click(40, 48);
        Host.PressKeys(KeyCode.PageDown);
        Assert.Equal(21, tree.selectedId);
        Click(70, 33);                              // the view shows page 1 from its top: row 20
        Assert.Equal(20, tree.selectedId);
        Host.PressKeys(KeyCode.PageUp);
        Assert.Equal(44, tree.selectedId);
        Host.PressKeys(KeyCode.PageDown);
        Assert.Equal(0, tree.selectedId);
        Host.PressKeys(KeyCode.End);
        Assert.Equal(44, tree.selectedId);
        Host.PressKeys(KeyCode.Home);
        Assert.Equal(0, tree.selectedId);

        // 45 rows of 32 px on a 720 px screen scroll 2 px a pixel dragged: 50 px up shows row 3 on top.
        Host.touches = new[] { new Touch { position = new Vector2(100, 300), phase = TouchPhase.Began } };
        Host.Frame();
        Host.touches = new[] { new Touch { position = new Vector2(100, 350), phase = TouchPhase.Moved } };
        Host.Frame();
        Host.touches = new Touch[0];
        Click(70, 33);
        Assert.Equal(3, tree.selectedId);
    }

    [Fact]
    public void DataNodesRelinkParentsAndCacheTheirData()
    {
        TreeNodeNew root = new TreeNodeNew(null);
        TreeNodeNew a = root.AddItem("A", "/a");
        TreeNodeNew b = root.AddItem("B", true, "/b");
        TreeNodeNew c = b.AddItem("C", true, false, "/b/c");
        TreeNodeNew moved = new TreeNodeNew(root) { Header = "Moved" };
        a.Items.Add(moved);
        root.InitItem();
        Assert.Equal((a, b, true, false), (moved.Parent, c.Parent, b.HasChildItems(), c.HasChildItems()));

        byte[] gz = { 1, 2, 3 };
        c.CacheData("<x/>", gz, "/models/pump/");
        Assert.Equal(Application.persistentDataPath + "/@@@cache@@@/models/pump", c.filePath);
        Assert.Equal(("<x/>", true, false), (c.xmlText, c.hasData, c.cachedAsFile));
        Assert.Equal(gz, c.gzBytes);
        Assert.NotSame(gz, c.gzBytes);

        TreeNode node = new TreeNode(tree, null);
        node.CacheData("<y/>", gz, "pump/");
        Assert.Equal((Application.persistentDataPath + "/@@@cache@@@/pump", "<y/>"), (node.filePath, node.xmlText));
        Assert.Equal(gz, node.gzBytes);
        Assert.NotSame(gz, node.gzBytes);
    }
}
