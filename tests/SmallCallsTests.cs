/*
 * Checks small helpers with no scene: build and version strings, HTML link building, XMLNode paths
 * and the XMLNodeList stack, MenuTree lookup and texturing, DataModule path search, and JSON
 * parsing of credentials and model entries, including cloning.
 */
using UnityEngine;

public class SmallCallsTests : UnityTest
{
    [Fact]
    public void BuildAndLinkStrings()
    {
        Assert.Equal(180, Build.GetBuild());
        // The version string joins the app version, build 180 and the engine version in
        // parentheses.
        Assert.Equal(Application.version + " - 180 (" + Application.unityVersion + ")", Build.GetVersion());
        Assert.EndsWith("\r\n" + Build.copyright, Build.GetVersionFull());
        Assert.Equal("<a href=\"http://x/doc.pdf\" target=\"_blank\">Doc</a>", HtmlHelper.CreateLink("http://x/doc.pdf", "Doc"));
    }

    [Fact]
    public void XmlNodePathsAndLists()
    {
        XMLNode part = new XMLNode { ["name"] = "Bolt" };
        XMLNodeList parts = new XMLNodeList();
        // Push returns the list's new count.
        Assert.Equal(1, parts.Push(part));
        XMLNode root = new XMLNode { ["parts"] = parts, ["title"] = "Box" };

        // Paths step through keys and list indexes split by '>'. A value reached before the path
        // ends is returned as is, a missing key gives null, and a non-numeric step into a list
        // throws FormatException.
        Assert.Equal("Bolt", root.GetValue("parts>0>name"));
        Assert.Same(part, root.GetNode("parts>0"));
        Assert.Same(parts, root.GetNodeList("parts"));
        Assert.Equal("Box", root.GetValue("title>ignored"));
        Assert.Null(root.GetValue("missing>name"));
        Assert.Throws<FormatException>(() => root.GetValue("parts>name"));

        XMLNode nut = new XMLNode();
        parts.Push(nut);
        parts.Push(part);
        // Pop returns the last item pushed; on an empty list it throws
        // ArgumentOutOfRangeException.
        Assert.Same(part, parts.Pop());
        Assert.Equal(new object[] { part, nut }, parts.ToArray());
        parts.Clear();
        Assert.Throws<ArgumentOutOfRangeException>(() => parts.Pop());
    }

    [Fact]
    public void MenuTreeFindsAndTexturesNodes()
    {
        Texture2D folder = new Texture2D(1, 1);
        Texture2D image = new Texture2D(2, 2);
        MenuTree tree = new MenuTree(folder);
        MenuNode shelf = new MenuNode(tree.cloud, "Shelf", MenuNodeType.structure, 5, folder, "<folder>", null, true);
        MenuNode pump = new MenuNode(shelf, "Pump", MenuNodeType.data, 6, null, "Pump.png", new ModelEntry(), false);
        MenuNode loose = new MenuNode(null, "Loose", MenuNodeType.data, 7, null, "Pump.png", null, false);
        // loose has no parent, so Add lists it in globalItems only and NodeById, searching from
        // root, does not find it.
        tree.Add(loose);

        Assert.Equal(new[] { "Cloud", "Local" }, tree.root.items.Select(n => n.caption));
        Assert.Same(pump, tree.NodeById(tree.root, 6));
        Assert.Null(tree.NodeById(tree.root, 7));
        Assert.Contains(loose, tree.globalItems);
        Assert.False(shelf.isOnline);

        // Only nodes reached from root whose image name matches get the texture; loose is outside
        // the tree, and shelf keeps its folder texture.
        tree.ApplyTextureOnNodes(tree.root, image, "Pump.png");
        Assert.Same(image, pump.texture);
        Assert.Null(loose.texture);
        Assert.Same(folder, shelf.texture);
    }

    [Fact]
    public void DataModuleFindsModelsByPathIgnoringCase()
    {
        DataModule.allOfflineItems.Clear();
        DataModule.onlineItems.Clear();
        DataModule.allOfflineItems.Add(new ModelEntry { path = "Pump" });
        DataModule.allOfflineItems.Add(new ModelEntry { path = "Gearbox" });
        DataModule.onlineItems.Add(new ModelEntry { path = "company/demo/Pump" });

        // Offline search matches the whole path, ignoring case; online paths include the company
        // folder, so the bare name finds nothing.
        Assert.Equal(1, DataModule.FindAllOffline("GEARBOX"));
        Assert.Equal(-1, DataModule.FindAllOffline("Valve"));
        Assert.Equal(0, DataModule.FindOnline("Company/Demo/pump"));
        Assert.Equal(-1, DataModule.FindOnline("Pump"));
    }

    [Fact]
    public void CredentialsAndModelEntriesFromJson()
    {
        Credentials user = new Credentials();
        user.FromJSON("{\"Company\":\"Demo\",\"User\":\"Admin\",\"Password\":\"pw\",\"isAdmin\":\"1\"}");
        Assert.Equal(("Demo", "Admin", "pw", true), (user.company, user.user, user.password, user.isAdmin));
        // This parse clears user, which it lacks, while the numeric isAdmin 0 leaves the flag
        // true.
        user.FromJSON("{\"Company\":\"Demo\",\"isAdmin\":0}");
        Assert.True(user.isAdmin);
        Assert.Null(user.user);

        const string flat = "{\"description\":\"Pump\",\"path\":\"company/demo/Pump\",\"node_type\":\"flat\",\"node_id\":-1,\"admin\":\"1\"}";
        ModelEntry online = new ModelEntry();
        online.FromJSON(flat, true);
        ModelEntry offline = new ModelEntry();
        offline.FromJSON(flat, false);
        ModelEntry folder = new ModelEntry();
        folder.FromJSON(flat.Replace("flat", "struct"), true);
        // admin "1" is kept only for an online flat entry, while both the offline read and the
        // struct node give "0"; node_id is stored as the string "-1".
        Assert.Equal(("Pump", "company/demo/Pump", "-1", "1"), (online.description, online.path, online.node_id, online.admin));
        Assert.Null(online.order_script);
        Assert.Equal("0", offline.admin);
        Assert.Equal("0", folder.admin);

        online.tex = new Texture2D(1, 1);
        // Clone copies the entry, so the copy's description changes alone while both keep the same
        // texture reference.
        ModelEntry copy = (ModelEntry)online.Clone();
        copy.description = "Copy";
        Assert.Equal("Pump", online.description);
        Assert.Same(online.tex, copy.tex);
    }
}
