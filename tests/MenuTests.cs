/*
 * Drives the menu scene end to end against the local catalog server: start-up, navigation,
 * selection, viewing, downloading, removal, upload, login, options, messages and layout. Each test
 * starts from MenuTest's fresh data and reaches its state by clicking named objects. The
 * assertions read the scene description through Shown, files under the offline and data folders,
 * PlayerPrefs, and static GLB and DataModule fields.
 */
using Examples;
using UnityEngine;
using UnityEngine.UI;

public class MenuTests : MenuTest
{
    [Fact]
    public void StartReadsLoginAndDataAndShowsTheCatalogue()
    {
        AddLocalModel("Crane");
        // Level 1 is read at start-up into the Legacy render mode, as asserted below.
        PlayerPrefs.SetInt("ShaderLevel", 1);
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        Host.Frame();
        Host.Frame();
        // Two frames in, before the host runs until idle, the login button is still disabled while
        // data loads.
        Assert.False(IsOn("login2"));
        Host.RunUntilIdle();

        Assert.Equal(GLB.BELVAVAN_RenderMode.Legacy, GLB.renderMode);
        // No login prefs were stored, so these are the values start-up uses without them; the
        // server is the one the constructor saved.
        Assert.Equal(("Demo", "Demo", "demo", Server), (GLB.loginData.company, GLB.loginData.user, GLB.loginData.password, GLB.loginData.server));
        Assert.Contains("toolbar: home0 \"Home\" (off)  back1 \"Back\" (off)  login2 \"Login\"  options3 \"Options\"  view4 \"View\" (off)  "
            + "download5 \"Download\" (off)  delete6 \"Remove\" (off)  quit8 \"Exit\"\ngrid of root: Button000 \"Cloud\"  Button001 \"Local\"", Shown);
        MenuNode cloud = DataModule.menuTree.cloud;
        Assert.Equal(new[] { "Machines", "Valve", "Bracket" }, cloud.items.Select(n => n.caption));
        Assert.Equal(new[] { "Gearbox", "Pump" }, cloud.items[0].items.Select(n => n.caption));
        // Folders share the folder texture, while a model gets its own image, which is also
        // written into the cache folder.
        Assert.Same(MenuScene.menu.folderTexture, cloud.items[0].texture);
        Assert.NotSame(MenuScene.menu.emptyTexture, cloud.items[0].items[1].texture);
        Assert.True(File.Exists(Path.Combine(home, "Documents", "cache", "Pump.png")));
        // AddLocalModel wrote a 2 x 2 PNG, so a width of 2 shows the local image was loaded from
        // disk.
        Assert.Equal(2, DataModule.menuTree.local.items.Single(n => n.caption == "Crane").texture.width);
    }

    [Fact]
    public void WithoutServerTheCloudIsDroppedAndWithoutAnyDataTheMenuPauses()
    {
        // Port 1 on loopback has no listener, so online loading fails and only local data is
        // shown.
        PlayerPrefs.SetString("Server", "http://127.0.0.1:1");
        AddLocalModel("Crane");
        StartMenu();
        Assert.Contains("grid of Local: Button000 \"Crane\"\ntimed message: No online data available.", Shown);
        // With the cloud dropped, root keeps a single node.
        Assert.Single(DataModule.menuTree.root.items);

        // Without menu.xml and with the offline list cleared, neither source has data, so the menu
        // shows an error and stops time.
        File.Delete(Path.Combine(Offline, "menu.xml"));
        DataModule.offlineItems.Clear();
        StartMenu();
        Assert.Contains("message: Failed to load offline and online data!", Shown);
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void FoldersOpenAndHomeAndBackGoUp()
    {
        StartMenu();
        // The first Button000 opens Cloud and the second opens its first entry, Machines.
        Click("Button000", "Button000");
        Assert.Contains("grid of Machines: Button000 \"Gearbox\"  Button001 \"Pump\"", Shown);
        Click("back1");
        Assert.Contains("grid of Cloud: Button000 \"Machines\"  Button001 \"Valve\"  Button002 \"Bracket\"", Shown);
        // Button000 in Cloud reopens Machines, then home returns straight to root, where home and
        // back are both off.
        Click("Button000", "home0");
        Assert.Contains("grid of root:", Shown);
        Assert.False(IsOn("home0") || IsOn("back1"));
        Click("quit8");
        Assert.True(Host.quit);
    }

    [Fact]
    public void SelectingAModelShowsItAndSetsTheToolbar()
    {
        AddLocalModel("Crane");
        StartMenu();
        // Cloud, then its second entry, Valve, which is a model rather than a folder.
        Click("Button000", "Button001");
        Assert.Contains("showing: selected model", Shown);
        Assert.Contains("selected: Valve", Shown);
        Assert.Same(DataModule.menuTree.cloud.items[1].texture, MenuScene.menu.selectedImage.overrideSprite.texture);
        // For the default Demo user, an online model not yet stored locally can be viewed and
        // downloaded but not removed.
        Assert.Equal((true, true, false), (IsOn("view4"), IsOn("download5"), IsOn("delete6")));
        // Home, Local, then Crane: a local model can be viewed and removed, but not downloaded
        // again.
        Click("home0", "Button001", "Button000");
        Assert.Contains("selected: Crane", Shown);
        Assert.Equal((true, false, true), (IsOn("view4"), IsOn("download5"), IsOn("delete6")));
    }

    [Fact]
    public void ViewHandsTheModelToTheViewerScene()
    {
        AddLocalModel("Crane");
        StartMenu();
        Click("Button000", "Button001", "view4");
        Assert.Equal(1, Host.sceneRequested);
        // The viewer gets server URLs built from the company path and model name;
        // GLB.LoadModelData reads them back into modelData.
        Assert.Equal(Server + "/company/demo/Valve/data", PlayerPrefs.GetString("Path"));
        Assert.Equal(Server + "/company/demo/Valve/documents", PlayerPrefs.GetString("DocumentsPath"));
        GLB.LoadModelData();
        Assert.Equal(("Valve", Server, "Demo", "Demo", true), (GLB.modelData.modelName, GLB.modelData.server,
            GLB.modelData.company, GLB.modelData.user, GLB.modelData.requiresMailAddresses));

        StartMenu();
        Click("Button001", "Button000", "view4");
        // A local model's path is a file URL into the offline folder.
        Assert.Equal("file:///" + Offline + "/Crane/data", PlayerPrefs.GetString("Path"));
    }

    [Fact]
    public void DownloadStoresTheModelInTheOfflineFolder()
    {
        // The ampersand is escaped inside the XML attribute; after the rewrite it must read back
        // unescaped.
        AddLocalModel("Crane", "order_mail=\"a&amp;b@example.com\"");
        StartMenu();
        Click("Button000", "Button001", "download5");
        // Each file of the server's Valve data, including those in a subfolder, must arrive byte
        // for byte.
        foreach (string file in new[] { "info.xml", "000.gz", "sub/info.xml", "sub/000.gz" })
            Assert.Equal(File.ReadAllBytes(Path.Combine(data, "company/demo/Valve/data", file)), File.ReadAllBytes(Path.Combine(Offline, "Valve/data", file)));
        Assert.True(new Texture2D(1, 1).LoadImage(File.ReadAllBytes(Path.Combine(Offline, "Valve.png"))));
        Assert.Contains("Name=\"Valve\" Image=\"Valve.png\" URL=\"Valve\"", File.ReadAllText(Path.Combine(Offline, "menu.xml")));
        Assert.Contains("grid of Local: Button000 \"Crane\"  Button001 \"Valve\"", Shown);
        // Valve is now local, so selecting it under Local leaves download off.
        Click("home0", "Button000", "Button001");
        Assert.False(IsOn("download5"));

        // The rewritten menu.xml reads back, a value with an ampersand included.
        StartMenu();
        Assert.Equal(new[] { "Crane", "Valve" }, DataModule.menuTree.local.items.Select(n => n.caption));
        // offlineItems[0] is Crane, the model given order_mail, whose value survived the
        // download's rewrite of menu.xml.
        Assert.Equal("a&b@example.com", DataModule.offlineItems[0].order_mail);

        // An image name that leaves the offline folder is not written, and the model is not listed.
        File.WriteAllText(Path.Combine(data, "catalog.json"), Catalog.Replace("\"Bracket.png\"", "\"../Bracket.png\""));
        StartMenu();
        Click("Button000", "Button002", "download5");
        Assert.False(File.Exists(Path.Combine(Offline, "..", "Bracket.png")));
        Assert.DoesNotContain("Bracket", File.ReadAllText(Path.Combine(Offline, "menu.xml")));
    }

    [Fact]
    public void OnAnIPhoneACachedFileWithASpaceIsHandedOnDirectly()
    {
        Host.platform = RuntimePlatform.IPhonePlayer;
        DownloadManagerEx manager = new GameObject("DownloadManager").AddComponent<DownloadManagerEx>();
        manager.directFile = true;
        // One frame lets the new component start before it is used.
        Host.Frame();
        // The cached name has a real space while the URL carries %20, so the receiver must get
        // these two cached bytes rather than a download.
        File.WriteAllBytes(Path.Combine(home, "Documents", "cache", "Big Pump.png"), new byte[] { 1, 2 });
        SceneProbe receiver = new GameObject("Receiver").AddComponent<SceneProbe>();
        manager.DownloadFile(receiver.gameObject, "GetOnlineImages", Server + "/company/demo/Big%20Pump.png");
        Host.RunUntilIdle();
        Assert.Equal(new byte[] { 1, 2 }, ((WebData)receiver.got.Single()).bytes);
    }

    [Fact]
    public void RemovingALocalModelAsksFirst()
    {
        AddLocalModel("Crane");
        StartMenu();
        Click("Button001", "Button000", "delete6");
        Assert.Contains("confirm: Are you sure you want to remove this model?", Shown);
        // Cancel leaves the model in place; only OK removes its folder, image and menu.xml entry.
        Click("ConfirmCancel");
        Assert.True(Directory.Exists(Path.Combine(Offline, "Crane")));

        Click("delete6", "ConfirmOK");
        Assert.False(Directory.Exists(Path.Combine(Offline, "Crane")));
        Assert.False(File.Exists(Path.Combine(Offline, "Crane.png")));
        Assert.DoesNotContain("Crane", File.ReadAllText(Path.Combine(Offline, "menu.xml")));
        Assert.Contains("grid of Local: \ntimed message: Model Crane has been removed!", Shown);
    }

    [Fact]
    public void AnAdminRemovesACloudModelFromTheServer()
    {
        // Admin credentials allow deleting a cloud model; confirming removes it from the server's
        // catalog and data folder and from the Cloud grid.
        Login("Admin", "admin");
        StartMenu();
        Click("Button000", "Button001", "delete6", "ConfirmOK");
        Assert.DoesNotContain("Valve", File.ReadAllText(Path.Combine(data, "catalog.json")));
        Assert.False(Directory.Exists(Path.Combine(data, "company/demo/Valve")));
        Assert.Contains("grid of Cloud: Button000 \"Machines\"  Button001 \"Bracket\"", Shown);
    }

    [Fact]
    public void UploadPublishesAModelMadeByTheToolkit()
    {
        Login("Admin", "admin");
        // With Toolkit="1" and calledFromToolkit set, the toolbar offers upload7, which the
        // default toolbar lacks.
        AddLocalModel("Crane", "Toolkit=\"1\"");
        Directory.CreateDirectory(Path.Combine(Offline, "Crane/data/sub"));
        File.WriteAllText(Path.Combine(Offline, "Crane/data/sub/info.xml"), "<Sub/>");
        GLB.calledFromToolkit = true;
        StartMenu();

        // A file the server can't store: the model is not published.
        string blocked = Path.Combine(data, "company/demo/Crane/data/sub/info.xml");
        // A folder where the server must write the subfolder's info.xml makes the upload fail with
        // a 500, and the catalog must still lack Crane.
        Directory.CreateDirectory(blocked);
        Click("Button001", "Button000", "upload7");
        Assert.DoesNotContain("Crane", Catalog);
        Assert.Contains("message: 500 Internal Server Error", Shown);
        Directory.Delete(blocked);
        Click("MessageOK", "upload7");

        string model = Path.Combine(data, "company/demo/Crane");
        Assert.Equal(("<Info/>", "<Sub/>"), (File.ReadAllText(model + "/data/info.xml"), File.ReadAllText(model + "/data/sub/info.xml")));
        // folders.txt lists each uploaded data folder relative to the data root, root first.
        Assert.Equal(new[] { "/", "/sub/" }, File.ReadAllLines(model + "/folders.txt"));
        Assert.True(File.Exists(model + "/Crane.png"));
        Assert.Contains("\"description\": \"Crane\"", File.ReadAllText(Path.Combine(data, "catalog.json")));
        // Crane becomes the fourth cloud entry, Button003.
        Assert.Contains("Button003 \"Crane\"\ntimed message: Upload complete!", Shown);
    }

    [Fact]
    public void LoginShowsSavesAndChecksTheLogin()
    {
        StartMenu();
        Click("login2");
        // The dialog opens filled with the current login, with focus on the company field.
        Assert.Contains("login: company=Demo (focus)  user=Demo  password=demo  server=" + Server, Shown);
        Click("LoginCancel");
        Assert.Contains("showing: grid", Shown);

        Click("login2");
        GameObject.Find("password").GetComponent<InputField>().text = "wrong";
        // A wrong password is checked with the server and refused with a message.
        Click("LoginOK");
        Assert.Contains("message: The current credentials are not valid!", Shown);

        Click("MessageOK", "login2");
        GameObject.Find("user").GetComponent<InputField>().text = "Admin";
        GameObject.Find("password").GetComponent<InputField>().text = "admin";
        MenuUI before = MenuScene.menu;
        Click("LoginOK");
        // A valid login rebuilds the menu as a new MenuUI, saves the user and sets the admin flag.
        Assert.NotSame(before, MenuScene.menu);
        Assert.Equal("Admin", PlayerPrefs.GetString("User"));
        Assert.True(DataModule.isAdmin);

        Click("login2");
        before = MenuScene.menu;
        // LoginDemo restores the demo login with the base server and also rebuilds the menu.
        Assert.True(Host.Click(GameObject.Find("LoginDemo")));
        Assert.NotSame(before, MenuScene.menu);
        Assert.Equal(("Demo", "Demo", GLB.BASE_SERVER), (PlayerPrefs.GetString("User"), PlayerPrefs.GetString("Password"), PlayerPrefs.GetString("Server")));
    }

    [Fact]
    public void OptionsSetTheShaderLevelThatTheNextStartReads()
    {
        StartMenu();
        Click("options3");
        Assert.Contains("options: shader \"Physical Based\"", Shown);
        Click("Next");
        // Each change is saved to ShaderLevel and applied to renderMode at once: 0 is MatCap, 1
        // Legacy, 2 PBR.
        Assert.Equal((0, GLB.BELVAVAN_RenderMode.MatCap), (PlayerPrefs.GetInt("ShaderLevel"), GLB.renderMode));
        Click("Prev");
        Assert.Equal((2, GLB.BELVAVAN_RenderMode.PBR), (PlayerPrefs.GetInt("ShaderLevel"), GLB.renderMode));
        // Setting the dropdown value directly saves and applies the level in the same way.
        MenuScene.menu.dropDown.value = 1;
        Assert.Equal((1, GLB.BELVAVAN_RenderMode.Legacy), (PlayerPrefs.GetInt("ShaderLevel"), GLB.renderMode));
        Click("OptionsOK");
        Assert.Contains("showing: grid", Shown);

        // renderMode is set by hand; the restart reads the saved level 1 and makes it Legacy
        // again.
        GLB.renderMode = GLB.BELVAVAN_RenderMode.PBR;
        StartMenu();
        Assert.Equal(GLB.BELVAVAN_RenderMode.Legacy, GLB.renderMode);
    }

    [Fact]
    public void MessagesShowAndClose()
    {
        StartMenu();
        MenuScene.menu.ShowMessage("Hello");
        Assert.Contains("message: Hello", Shown);
        Click("MessageOK");
        Assert.Contains("showing: grid", Shown);

        TimedMessage timed = MenuScene.timedMessage;
        timed.Show("Saved", 2);
        float full = timed.rtProgress.sizeDelta.x;
        for (int i = 0; i < 60; i++)
            Host.Frame();
        // 60 host frames are one second here, so a 2 s message has half its progress bar left.
        Assert.Equal(full / 2, timed.rtProgress.sizeDelta.x, 0.5f);
        Assert.Contains("timed message: Saved", Shown);
        // Pressing a key hides the message (alpha 0).
        Host.PressKeys(KeyCode.Space);
        Assert.Equal(0, timed.cg.alpha);

        // A key still held from before the message does not close it.
        Host.keys.Add(KeyCode.Space);
        Host.Frame();
        timed.Show("Saved", 2);
        Host.Frame();
        Assert.Equal(1, timed.cg.alpha);
        Host.keys.Clear();

        timed.Show("Saved", 2);
        // A mouse button held during a frame also hides it.
        Host.mouseButtons[0] = true;
        Host.Frame();
        Assert.Equal(0, timed.cg.alpha);
        Host.mouseButtons[0] = false;

        timed.Show("Saved", 1);
        // A 1 s message is gone after 61 frames.
        for (int i = 0; i < 61; i++)
            Host.Frame();
        Assert.Equal(0, timed.cg.alpha);
    }

    [Fact]
    public void ANewScreenSizeLaysTheMenuOutAgain()
    {
        StartMenu();
        Screen.SetResolution(2560, 1440, true);
        Host.RunUntilIdle();
        // Control height is a 25th of the 1440 px height, 57.6 px; the toolbar spans the width at
        // that height, and grid cells are a quarter of the width less 8, 632 px.
        Assert.Equal(1440 / 25f, ScreenInfo.GetCtlHeight());
        Assert.Equal(new Vector2(2560, 1440 / 25f), MenuScene.menu.rtToolbar.sizeDelta);
        Assert.Equal(2560 / 4f - 8, MenuScene.menu.gridLayout.cellSize.x);
        Assert.Equal(ScreenInfo.GetFontSize(), MenuScene.menu.actionCaptions[0].fontSize);
    }

    [Fact]
    public void TabAndEnterMoveThroughTheLoginFields()
    {
        StartMenu();
        Click("login2");
        InputField[] fields = MenuScene.menu.loginFields;
        // Tab moves from company (0) to user (1), Return and KeypadEnter advance to 2 and 3,
        // another Tab wraps to 0, and Shift+Tab steps back to 3.
        Host.PressKeys(KeyCode.Tab);
        Assert.True(fields[1].isFocused);
        Host.PressKeys(KeyCode.Return);
        Host.PressKeys(KeyCode.KeypadEnter);
        Host.PressKeys(KeyCode.Tab);
        Assert.True(fields[0].isFocused);
        Host.PressKeys(KeyCode.LeftShift, KeyCode.Tab);
        Assert.True(fields[3].isFocused);
    }

    [Fact]
    public void DialogsAreSizedFromScreenInfo()
    {
        StartMenu();
        float ctl = ScreenInfo.GetCtlHeight();
        int font = ScreenInfo.GetFontSize();
        Vector2 Window(string dialog) => ((RectTransform)GameObject.Find(dialog).transform.Find("Window")).sizeDelta;
        // Dialog windows are 50 font sizes wide, at most 1280; login is 12 control heights high,
        // at most 720, while message and confirm are 7.
        Assert.Equal(new Vector2(Mathf.Min(1280, 50 * font), Mathf.Min(720, 12 * ctl)), Window("LoginDialog"));
        Assert.Equal(new Vector2(Mathf.Min(1280, 50 * font), 7 * ctl), Window("MessageDialog"));
        Assert.Equal(new Vector2(Mathf.Min(1280, 50 * font), 7 * ctl), Window("ConfirmDialog"));
        // Titles use twice the font size of the buttons.
        Assert.Equal((font * 2, font), (GameObject.Find("LoginDialog/Window/Title").GetComponent<Text>().fontSize,
            GameObject.Find("LoginDialog/Window/LoginOK/Text").GetComponent<Text>().fontSize));
    }
}
