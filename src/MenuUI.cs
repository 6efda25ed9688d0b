/*
 * Runs a menu screen that shows models from a local catalog and a server catalog as a grid of
 * buttons, and lets the user view, download, remove and upload them, log in, and pick a render
 * mode. Start captions the toolbar and lays out the panels. InitData then loads stored login and
 * render settings, resolves the local data folder, reads the local menu.xml if it exists and
 * requests the online catalog. Each server request gets this object and the name of the method
 * that takes its WebData result (GetOnlineData, GetOnlineImages, GetFolders, StoreDownloadedFiles,
 * FileUploaded, ModelUpdated, DeleteModel, GetCredentials). Those callbacks share curModelEntry
 * (the picked model), DataModule.menuTree.selected (the node on screen), inputAllowed (which gates
 * the toolbar) and okAction (what a dialog or message does next). The panels are canvas groups,
 * shown one at a time by ShowCanvasGroup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Linq;
using System.IO;

public class MenuUI : MonoBehaviour
{
    /// <summary>
    /// Top strip of toolbar buttons; CalculateLayout sizes it to the full camera width and one
    /// control height.
    /// </summary>
    public RectTransform rtToolbar;
    public RectTransform rtStatusbar;

    /// <summary>
    /// Grid area below the toolbar; the selected-model panel below gets the same size and offset,
    /// so the two can swap in the same place.
    /// </summary>
    public RectTransform rtScrollPanel;
    public RectTransform rtSelectedPanel;
    /// <summary>
    /// Preview button on the selected-model panel, kept at a 4:3 shape by CalculateLayout.
    /// </summary>
    public RectTransform rtSelectedButton;
    public RectTransform rtScrollRect;
    public RectTransform rtScrollContentPanel;
    public GridLayoutGroup gridLayout;
    public ScrollRect scroll;
    public Scrollbar sBar;
    /// <summary>
    /// CalculateGridFromNode moves this scrollbar to one of two horizontal offsets, depending on
    /// whether the grid is taller than the panel.
    /// </summary>
    public RectTransform rtScrollbar;

    /// <summary>
    /// Toolbar buttons by index, as captioned in InitButtons and tested in SetToolbarButtons: 0
    /// Home, 1 Back, 2 Login, 3 Options, 4 View, 5 Download, 6 Remove, 7 Upload, 8 Exit.
    /// actionCaptions is read with the same indices, so both arrays need the same length.
    /// </summary>
    public Button[] actionButtons;
    public Text[] actionCaptions;
    
    public DownloadManagerEx downloadManager;

    /// <summary>
    /// Each grid button is made from this prefab; ShowNodeItems reads a Button and a RawImage on
    /// its root and a Text in its children.
    /// </summary>
    public GameObject btnPrefab;

    /// <summary>
    /// folderTexture is used for structure nodes and for online items without an image;
    /// emptyTexture fills online items until their image download arrives.
    /// </summary>
    public Texture2D folderTexture;
    public Texture2D emptyTexture;

    public Dropdown dropDown;

    /// <summary>
    /// ctlSize is the control height given by ScreenInfo; width and height are the camera's pixel
    /// size. All three are refreshed by CalculateLayout and are used by the grid sizing.
    /// </summary>
    private float ctlSize;
    private float width;
    private float height;

    /// <summary>
    /// Position in itemsWithImages of the next image response that GetOnlineImages expects.
    /// </summary>
    private int curImg;

    /// <summary>
    /// Subfolder under a model's path that Load hands on as the asset path.
    /// </summary>
    private string assetFolder = "data";

    /// <summary>
    /// Parallel arrays, one slot per item of the node on screen, rebuilt by ShowNodeItems and
    /// indexed like node.items.
    /// </summary>
    private Button[] buttons;
    private Text[] captions;
    private RawImage[] preview;

    /// <summary>
    /// Indices into DataModule.onlineItems whose image download was requested, in the order the
    /// requests were sent.
    /// </summary>
    private List<int> itemsWithImages = new List<int>();

    /// <summary>
    /// When false, SetToolbarButtons disables every toolbar button, and Load and Download return at
    /// once.
    /// </summary>
    private bool inputAllowed;

    /// <summary>
    /// The model last picked in the grid, or null while a folder or nothing is picked. Upload,
    /// AskDelete and Download read it directly, so they depend on the toolbar enabling them only
    /// while it is set.
    /// </summary>
    private ModelEntry curModelEntry;

    /// <summary>
    /// Panels by index, as used in this class: 0 grid, 1 selected model, 2 login, 3 confirm dialog,
    /// 4 message, 5 options.
    /// </summary>
    public CanvasGroup[] canvasGroups;

    /// <summary>
    /// Index of the panel shown last by ShowCanvasGroup; previousCanvasGroup keeps the one before
    /// it, for CloseMessage and ChangeLogin.
    /// </summary>
    private int currentGroup;

    public Image selectedImage;
    public Text selectedText;

    private int previousCanvasGroup;

    /// <summary>
    /// srcFiles holds local file paths and dstFiles the matching server-relative paths, paired by
    /// index; dstFolders holds model subfolders relative to the offline root. Upload refills all
    /// three.
    /// </summary>
    private List<string> srcFiles = new List<string>();
    private List<string> dstFiles = new List<string>();
    private List<string> dstFolders = new List<string>();

    /// <summary>
    /// Lines of the folders.txt fetched by Download, trimmed in place by GetFolders.
    /// </summary>
    private string[] folders;

    private int folderId;

    private string curOnlineFolder;

    /// <summary>
    /// Resolution seen last; Update compares it against the current one each frame.
    /// </summary>
    private Resolution res;

    public Text[] loginText;
    public Text[] loginPrompt;
    /// <summary>
    /// Code values: ShowMessage reloads scene 0 for 1 and returns to the grid for 2. DialogOk
    /// deletes for 3 (local model) and 4 (online model). 0 means do nothing.
    /// </summary>
    int okAction = 0;
    /// <summary>
    /// Login inputs in the order company, user, password, server; SetLoginData fills them in this
    /// order and ChangeLogin reads them back in it.
    /// </summary>
    public InputField[] loginFields;

    /// <summary>
    /// Character count of the offline folder path with its trailing slash; DirSearch cuts this many
    /// characters off each path to make it relative.
    /// </summary>
    int length;
    /// <summary>
    /// Counted down by FileUploaded. Publishing starts when it reaches zero, and then only if
    /// uploadError is still null.
    /// </summary>
    int filesToUpload;
    string uploadError;
    /// <summary>
    /// Values kept from Upload for the publish request that FileUploaded builds once every file is
    /// done.
    /// </summary>
    string uploadModelFolder;
    string uploadImageName;
    string uploadModelName;
    /// <summary>
    /// Set by ChangeLogin so that a successful credential check reloads scene 0. GetCredentials
    /// clears it on every path.
    /// </summary>
    bool reloadIfCredentialsAreValid;

    public TimedMessage timedMessage;

    // Start is called before the first frame update
    void Start()
    {
        // The resolution is stored first, so the first Update does not count as a change. Order
        // matters below: InitButtons sets up LNG before captioning, AllowInput(false) greys the
        // toolbar before any menu tree exists (its disabled branch never touches the tree), and
        // CalculateLayout sets width before InitData can lead to grid building.
        res = Screen.currentResolution;
        
        GLB.CheckCmdLine();
        InitButtons();

        AllowInput(false);

        CalculateLayout();

        InitData();
    }

    public void Update()
    {
        // test for resolution changes
        if ((Screen.currentResolution.width != res.width) || (Screen.currentResolution.height != res.height))
        {
            // Re-sizes the panels and rebuilds the grid buttons, because cell sizes derive from
            // the camera width.
            res = Screen.currentResolution;
            // Runs before CalculateLayout, which reads control and font sizes from ScreenInfo.
            ScreenInfo.Reset();
            CalculateLayout();

            ShowNodeItems(DataModule.menuTree.selected);
        }
    }

    /// <summary>
    /// Passes the picked model to scene 1 through PlayerPrefs and then loads that scene. Returns
    /// without effect while input is blocked or no model is picked.
    /// </summary>
    public void Load()
    {
        if(!inputAllowed)
        {
            return;
        }

        if(curModelEntry == null)
        {
            return;
        }

        string curPath = string.Empty;
        string curDocs = string.Empty;

        if(DataModule.menuTree.selected.isOnline)
        {
            curPath = GLB.CombinePath(DataModule.onlinePath, curModelEntry.path);
            curDocs = GLB.CombinePath(curPath, "documents");
            curPath = GLB.CombinePath(curPath, assetFolder);
        } else
        {
            curPath = GLB.CombinePath(DataModule.offlinePath, curModelEntry.path);
            curDocs = GLB.CombinePath(curPath, "documents");
            curPath = GLB.CombinePath(curPath, assetFolder);
            curPath = "file:///" + curPath;
            curDocs = "file:///" + curDocs;
        }

        PlayerPrefs.SetString("Path", curPath);
        PlayerPrefs.SetString("DocumentsPath", curDocs);
        PlayerPrefs.SetString("ModelName", curModelEntry.description);
        PlayerPrefs.SetString("ModelServer", curModelEntry.server);
        PlayerPrefs.SetString("ModelCompany", curModelEntry.company);
        PlayerPrefs.SetString("ModelUser", GLB.loginData.user);
        PlayerPrefs.SetString("ModelOrderScript", curModelEntry.order_script);
        PlayerPrefs.SetString("ModelOrderMail", curModelEntry.order_mail);
        // Only the exact string "1" stores 1; any other value, including null, stores 0.
        if(curModelEntry.requiresMailAddresses == "1")
        {
            PlayerPrefs.SetInt("ModelAdressesRequired", 1);
        } else
        {
            PlayerPrefs.SetInt("ModelAdressesRequired", 0);
        }

        // Written to disk before the scene switch, so scene 1 can read the values.
        PlayerPrefs.Save();

        // Greys the toolbar so no second click lands while the scene loads.
        AllowInput(false);

        SceneManager.LoadScene(1);
        
    }

    void CalculateLayout()
    {
        // Worked example with a 1920x1080 camera and a ctlSize of 60: the toolbar becomes 1920x60,
        // moved down by 30. The grid and selected panels become 1920x1020, moved down by 30. The
        // preview button becomes 1020x765, which is 4:3 at 75% of the panel height. The scrollbar
        // becomes 30x960, moved left by 15.
        ctlSize = ScreenInfo.GetCtlHeight();
        width = Camera.main.pixelWidth;
        height = Camera.main.pixelHeight;

        rtToolbar.sizeDelta = new Vector2(width, ctlSize);
        rtToolbar.anchoredPosition = new Vector2(0, -(rtToolbar.sizeDelta.y / 2));

        rtScrollPanel.sizeDelta = new Vector2(width, height - 1*ctlSize);
        rtScrollPanel.anchoredPosition = new Vector2(0, -ctlSize / 2);

        rtSelectedPanel.sizeDelta = new Vector2(width, height - 1 * ctlSize);
        rtSelectedPanel.anchoredPosition = new Vector2(0, -ctlSize / 2);

        rtSelectedButton.sizeDelta = new Vector2((rtSelectedPanel.sizeDelta.y / 3) * 4 * 0.75f, rtSelectedPanel.sizeDelta.y * 0.75f);

        rtScrollbar.sizeDelta = new Vector2(ctlSize / 2, height - 2 * ctlSize);
        rtScrollbar.anchoredPosition = new Vector2(-rtScrollbar.sizeDelta.x / 2, 0);

        for (int i = 0; i < actionCaptions.Length; i++)
        {
            actionCaptions[i].fontSize = ScreenInfo.GetFontSize();
        }

        selectedText.fontSize = ScreenInfo.GetFontSize() * 2;
    }


    /// <summary>
    /// Sets up a 4-column grid for the node's items and sizes the scroll content to fit. Example
    /// with width 1920: cellWidth = 480-8 = 472 and cellHeight = 354-8 = 346.
    /// </summary>
    void CalculateGridFromNode(MenuNode node)
    {
        float cellWidth = (width) / 4 - 8;
        float cellHeight = (cellWidth / 4) * 3 - 8;

        gridLayout.cellSize = new Vector2(cellWidth, cellHeight);
        gridLayout.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        gridLayout.constraintCount = 4;
        gridLayout.spacing = new Vector2(8, 8);

        // Integer part plus one, so 5 items give 2 rows and 8 items give 3 rows; an empty node
        // still gets 1 row.
        int rows = (int)(node.items.Count / 4f) + 1;

        // The height is rows times cellHeight, with spacing not counted; the width of 4*472+32 =
        // 1920 matches the example screen.
        rtScrollContentPanel.sizeDelta = new Vector2(4 * cellWidth + 32, rows * cellHeight);
        rtScrollContentPanel.anchoredPosition = new Vector2(0, 0);

        if (node.items.Count < 4)
        {
            // Centres short rows. With 1 item the left padding is 3/2*472 = 708; with 2 items it
            // is 472; with 3 items it is 236.
            gridLayout.padding.left = (int)((4 - node.items.Count) / 2f * cellWidth);
        } else
        {
            gridLayout.padding.left = 0;
        }
        gridLayout.padding.top = 0;

        // Positive and negative offsets of half the bar's width differ by one full bar width. The
        // scrollbar takes the inner position only when the content is taller than the panel.
        bool requireScroll = rtScrollContentPanel.sizeDelta.y > rtScrollPanel.sizeDelta.y;

        if(requireScroll)
        {
            rtScrollbar.anchoredPosition = new Vector2(-rtScrollbar.sizeDelta.x / 2, 0);
        } else
        {
            rtScrollbar.anchoredPosition = new Vector2(rtScrollbar.sizeDelta.x / 2, 0);
        }

        // Delayed slightly so the layout has rebuilt before ScrollToTop runs.
        Invoke("ScrollToTop", 0.01f);

    }

    void InitButtons()
    {
        LNG.Init();

        // Caption indices must match the actionButtons layout that SetToolbarButtons relies on;
        // the second argument is the text used when LNG has no entry.
        actionCaptions[0].text = LNG.Get("MNU_HOME", "Home");
        actionCaptions[1].text = LNG.Get("MNU_BACK", "Back");
        actionCaptions[2].text = LNG.Get("MNU_LOGIN", "Login");
        actionCaptions[3].text = LNG.Get("MNU_CONFIG", "Options");
        actionCaptions[4].text = LNG.Get("MNU_VIEW", "View");
        actionCaptions[5].text = LNG.Get("MNU_DOWNLOAD", "Download");
        actionCaptions[6].text = LNG.Get("MNU_REMOVE", "Remove");
        actionCaptions[7].text = LNG.Get("MNU_UPLOAD", "Upload");
        actionCaptions[8].text = LNG.Get("MNU_EXIT", "Exit");

        // Clears the current UI selection so that no toolbar button starts out selected.
        EventSystem.current.SetSelectedGameObject(null);

        ColorBlock colorBlock;
        colorBlock = new ColorBlock();

        // Every state is black except pressed, which flashes light green; SetToolbarButtons shows
        // disabled buttons by greying their captions.
        colorBlock.normalColor = Color.black;
        colorBlock.highlightedColor = Color.black;
        colorBlock.pressedColor = new Color(0.5f, 1, 0.5f);
        colorBlock.disabledColor = Color.black;
        colorBlock.colorMultiplier = 1f;
        colorBlock.fadeDuration = 0.1f;

        for (int i = 0; i < actionButtons.Length; i++)
        {
            actionButtons[i].interactable = true;
            actionButtons[i].colors = colorBlock;
        }

        if (!GLB.calledFromToolkit)
        {
            // Upload is hidden unless the program was started from the toolkit; SetToolbarButtons
            // checks the same flag again.
            actionButtons[7].gameObject.SetActive(false);
        }

        Canvas.ForceUpdateCanvases();
    }

    void InitData()
    {
        // Stored login values fall back to the demo account on first run.
        GLB.loginData.company = PlayerPrefs.GetString("Company", "Demo");
        GLB.loginData.user = PlayerPrefs.GetString("User", "Demo");
        GLB.loginData.password = PlayerPrefs.GetString("Password", "demo");

        // Default 2 selects PBR. Stored values outside 0..2 leave renderMode as it was.
        // ShaderChanged and MenuChanged use the same mapping and must stay in step with it.
        int shaderLevel = PlayerPrefs.GetInt("ShaderLevel", 2);
        switch(shaderLevel)
        {
            case 0:
                GLB.renderMode = GLB.BELVAVAN_RenderMode.MatCap;
                break;
            case 1:
                GLB.renderMode = GLB.BELVAVAN_RenderMode.Legacy;
                break;
            case 2:
                GLB.renderMode = GLB.BELVAVAN_RenderMode.PBR;
                break;
        }

        // The server falls back to the base server; it also becomes DataModule.onlinePath below,
        // the root that online model paths are joined to.
        GLB.loginData.server = PlayerPrefs.GetString("Server", GLB.GetBaseServer());

        // DataModule gets the same login object, so later edits to GLB.loginData are visible there
        // too.
        DataModule.loginData = GLB.loginData;

        AllowInput(false);

        DataModule.onlinePath = GLB.loginData.server;

		// Mobile builds keep data in the app's persistent folder; desktop builds use a folder
		// under the user's Documents.
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
			// define local data path
			DataModule.offlinePath = Application.persistentDataPath;
		}else
        {
            DataModule.offlinePath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            DataModule.offlinePath = GLB.CombinePath(DataModule.offlinePath, "SolmeVia");
            DataModule.offlinePath = GLB.CombinePath(DataModule.offlinePath, "BELVAVAN");
            // Backslashes become '/' so that Upload's path trimming and '/' handling work on
            // Windows paths too.
            DataModule.offlinePath = DataModule.offlinePath.Replace("\\", "/");
        }

        // Ensures the folder exists before menu.xml or any download is written; the call does
        // nothing if the folder is already there.
        Directory.CreateDirectory(DataModule.offlinePath);

        // Without a local menu.xml the program starts with no offline items and is marked as
        // online.
        if(File.Exists(GLB.CombinePath(DataModule.offlinePath, "menu.xml")))
        {
            DataModule.ReadOfflineXML(GLB.CombinePath(DataModule.offlinePath, "menu.xml"));
        } else
        {
            DataModule.offlineXML = string.Empty;
            DataModule.isOnline = true;
        }

        // get online data

        GetOnlineJSON();

    }

    /// <summary>
    /// Collects the picked local model's files for upload, writes a folders.txt index, and sends
    /// each file, while FileUploaded counts the results. Example: offline folder "/d/models" with
    /// model "chair" gives folderPath "/d/models/" and length 10.
    /// </summary>
    void Upload()
    {
        AllowInput(false);
        downloadManager.StopDownload();

        srcFiles.Clear();
        dstFiles.Clear();
        dstFolders.Clear();

        string folderPath = DataModule.offlinePath;
        if(!folderPath.EndsWith("/"))
        {
            folderPath += "/";
        }
        length = folderPath.Length;

        string mFolder = curModelEntry.path;

        // add image file
        string curFile = folderPath + mFolder + ".png";
        
        // uploadImageName, uploadModelFolder and uploadModelName feed the publish request in
        // FileUploaded.
        uploadImageName = mFolder + ".png";
        uploadModelFolder = mFolder;
        uploadModelName = curModelEntry.description;

        string relativeFile;
        // The preview image sits beside the model folder, e.g. "/d/models/chair.png", and is sent
        // as "chair/chair.png".
        if(File.Exists(curFile))
        {
            relativeFile = curFile.Replace("\\", "/");
            srcFiles.Add(relativeFile);
            dstFiles.Add(mFolder + "/" + mFolder + ".png");
        }

        // scan local folder
        DirSearch(folderPath + mFolder);

        // Turns each relative subfolder into a path relative to the model's data folder. With
        // folderOffset "chair/data" (10 characters), "chair/data/part1" becomes "/part1/", and
        // "chair/data" itself becomes "/". Any folder ending in "documents" becomes "/documents/".
        string folderOffset = mFolder + "/" + "data";
        int len = folderOffset.Length;
        for (int i = 0; i < dstFolders.Count; i++)
        {
            string folder = dstFolders[i];
            if(folder.ToLower().EndsWith("documents"))
            {
                folder = "/documents";
            } else
            {
                folder = folder.Substring(len, folder.Length - len);
            }
            folder += "/";
            dstFolders[i] = folder;
        }

        // write and store folders.txt

        string foldersPath = folderPath + "folders.txt";
        if(File.Exists(foldersPath))
        {
            File.Delete(foldersPath);
        }

        // The documents folder is left out of folders.txt. GetFolders later reads this list back
        // and fetches info.xml and 000.gz from each listed folder under data.
        List<string> outFolders = new List<string>();
        for (int i = 0; i < dstFolders.Count; i++)
        {
            if(!dstFolders[i].ToLower().Equals("/documents/"))
            {
                outFolders.Add(dstFolders[i]);
            }
        }

        // folders.txt is written in the offline root and always uploaded, so at least one file is
        // sent.
        File.WriteAllLines(foldersPath, outFolders.ToArray());

        relativeFile = foldersPath.Replace("\\", "/");
        srcFiles.Add(relativeFile);
        dstFiles.Add(mFolder + "/" + "folders.txt");

        // start the upload

        AllowInput(false);
        uploadError = null;
        // Set before the first request, so that callbacks arriving during the loop count down from
        // the full total.
        filesToUpload = srcFiles.Count;
        for (int i = 0; i < srcFiles.Count; i++)
        {
            downloadManager.UploadFile(this.gameObject, "FileUploaded", GLB.loginData.company, srcFiles[i], dstFiles[i]);
        }
    }

    /// <summary>
    /// Handles one file's upload result. Example with 3 files where the second fails: the count
    /// goes 2, 1, 0, uploadError holds that failure, and the message is shown without publishing.
    /// </summary>
    public void FileUploaded(WebData wd)
    {
        if (string.IsNullOrEmpty(wd.error))
        {
            Debug.Log(wd.text);
        } else
        {
            Debug.Log(wd.error);
            uploadError = wd.error;
        }

        filesToUpload--;

        if(filesToUpload == 0)
        {
            // a model with a file that failed to upload is not published
            if (uploadError != null)
            {
                okAction = 0;
                ShowMessage(uploadError);
                AllowInput(true);
                return;
            }

            // The company name is lowercased here, matching the "company/<lowercase company>/"
            // path that AddCloud gives the new cloud entry.
            string url = GLB.loginData.server + "/Unity/publish_model.php";
            url = url + "?CompanyName=" + GLB.EscapeURL(GLB.loginData.company.ToLower());
            url = url + "&ModelFolder=" + GLB.EscapeURL(uploadModelFolder);
            url = url + "&ModelName=" + GLB.EscapeURL(uploadModelName);
            url = url + "&ImageName=" + GLB.EscapeURL(uploadImageName);
            url = url + "&UserName=" + GLB.EscapeURL(GLB.loginData.user);

            downloadManager.DownloadFile(this.gameObject, "ModelUpdated", url);
        }

    }

    /// <summary>
    /// Runs after the publish request; errors are only logged. AddCloud then adds the model to the
    /// cloud branch on screen without fetching the catalog again.
    /// </summary>
    public void ModelUpdated(WebData wd)
    {
        Debug.Log(wd.error);
        Debug.Log(wd.text);
        okAction = 0;
        timedMessage.Show(LNG.Get("MNU_UPLOAD_COMPLETE"), 3);
        AllowInput(true);

        AddCloud();
    }

    /// <summary>
    /// Depth-first walk: it adds each subdirectory, then that subdirectory's files, then recurses
    /// into it. Files lying directly in the starting folder are not collected here. Every path must
    /// begin with the folderPath whose length Upload stored.
    /// </summary>
    void DirSearch(string sDir)
    {
        try
        {
            foreach (string d in Directory.GetDirectories(sDir))
            {
                string s = d;
                s = s.Replace("\\", "/");
                s = s.Substring(length, s.Length - length);
                dstFolders.Add(s);

                foreach (string f in Directory.GetFiles(d))
                {
                    string src = f.Replace("\\", "/");
                    srcFiles.Add(src);
                    string dst = src.Substring(length, src.Length - length);
                    dstFiles.Add(dst);
                }
                DirSearch(d);
            }
        }
        catch (System.Exception excpt)
        {
            Debug.Log(excpt.Message);
        }
    }

    /// <summary>
    /// Records whether a local (3) or online (4) model is being deleted and shows the confirm
    /// dialog as an overlay; DialogOk then calls Delete.
    /// </summary>
    void AskDelete()
    {
        if (!curModelEntry.isOnline)
        {
            okAction = 3;
        }
        else
        {
            okAction = 4;
        }

        ShowDialog(3, true);
    }

    /// <summary>
    /// Local models: removes the image file and the model folder, drops the entry from
    /// allOfflineItems, rewrites menu.xml and goes back to the local branch. Online models: only
    /// admins send a remove request, and DeleteModel gets the result.
    /// </summary>
    void Delete()
    {
        
        if(!curModelEntry.isOnline)
        {
            // delete local model here

            string name = curModelEntry.description;

            string curPath = GLB.CombinePath(DataModule.offlinePath, curModelEntry.path);
            // The image name is resolved against the offline root, the same place SaveModelImage
            // writes it.
            string curImg = GLB.CombinePath(DataModule.offlinePath, curModelEntry.image);
            if (File.Exists(curImg))
            {
                File.Delete(curImg);
            }
            Directory.Delete(curPath, true);

            // remove from allOfflineItems

            int idx = DataModule.FindAllOffline(curModelEntry.path);

            if (idx != -1)
            {
                DataModule.allOfflineItems.RemoveAt(idx);

                // store the new model list

                UpdateLocal();

                // refresh the menu

                for (int i = 0; i < DataModule.menuTree.selected.items.Count; i++)
                {
                    if (DataModule.menuTree.selected.items[i].caption.ToLower() == curModelEntry.description.ToLower())
                    {
                        DataModule.menuTree.selected.items.RemoveAt(i);
                        break;
                    }
                }

                DataModule.menuTree.selected = DataModule.menuTree.local;
                ShowNodeItems(DataModule.menuTree.selected);

                // clean up

                curModelEntry = null;

                // Shown as a timed message, so okAction 2 takes effect only if a ShowMessage call
                // comes next.
                okAction = 2;
                string msg = string.Format(LNG.Get("MNU_LOCAL_DELETE"), name);
                timedMessage.Show(msg, 3);

                ShowCanvasGroup(0);

            }
            else
            {
                Debug.Log("allOfflineItems entry nor found!");
                Debug.Break();
            }


        } else
        {
            if(DataModule.isAdmin)
            {
                // delete cloud model here

                downloadManager.StopDownload();

                // Pending downloads are stopped above, so the remove request is the only one
                // running.
                string url = GLB.loginData.server + "/Unity/remove_model.php";
                url = url + "?CompanyName=" + GLB.EscapeURL(GLB.loginData.company);
                url = url + "&ModelName=" + GLB.EscapeURL(curModelEntry.description);
                url = url + "&UserName=" + GLB.EscapeURL(GLB.loginData.user);

                downloadManager.DownloadFile(this.gameObject, "DeleteModel", url);
            }
        }
        
    }

    /// <summary>
    /// Saves the model's texture as a PNG under its image name in the offline folder and registers
    /// the model locally. Returns false, with nothing written, if there is no texture or the path
    /// would lead outside the offline folder.
    /// </summary>
    bool SaveModelImage()
    {
        bool ret = false;
        if(curModelEntry.tex != null)
        {
            string curFile = GLB.CombinePath(DataModule.offlinePath, curModelEntry.image);

            if (!IsInsideFolder(DataModule.offlinePath, curFile))
            {
                Debug.LogWarning(curFile + " is outside of the offline folder");
                return ret;
            }

            byte[] bytes = curModelEntry.tex.EncodeToPNG();

            File.WriteAllBytes(curFile, bytes);

            // Only the last path segment is kept as the local path, e.g. "company/x/chair" becomes
            // "chair".
            AddLocal(FileFromURL(curModelEntry.path));

            ret = true;

        }
        return ret;
    }

    /// <summary>
    /// Copies the picked model into a new local entry with the given path and the current server,
    /// adds it to both offline lists, rewrites menu.xml, and shows the local branch. Always returns
    /// true.
    /// </summary>
    bool AddLocal(string onlineURL)
    {
        bool ret = false;

        ModelEntry me = new ModelEntry();

        me.image = curModelEntry.image;
        me.description = curModelEntry.description;
        me.path = onlineURL;
        me.tex = curModelEntry.tex;
        me.company = curModelEntry.company;
        me.server = DataModule.loginData.server;
        me.order_script = curModelEntry.order_script;
        me.order_mail = curModelEntry.order_mail;
        me.requiresMailAddresses = curModelEntry.requiresMailAddresses;

        DataModule.offlineItems.Add(me);
        DataModule.allOfflineItems.Add(me);

        ret = true;

        // write the offline XML file

        UpdateLocal();

        // apply changes to menu tree

        DataModule.AddLocalEntry(me);
        DataModule.menuTree.selected = DataModule.menuTree.local;
        ShowNodeItems(DataModule.menuTree.selected);
        ShowCanvasGroup(0);

        return ret;
    }

    /// <summary>
    /// Adds the just-published model to the online list and the cloud branch. Example: company
    /// "Demo" and path "chair" give the path "company/demo/chair". Always returns true.
    /// </summary>
    bool AddCloud()
    {
        bool ret = false;

        ModelEntry me = new ModelEntry();

        me.image = curModelEntry.image;
        me.description = curModelEntry.description;
        me.path = "company/" + DataModule.loginData.company.ToLower() + "/" + curModelEntry.path;
        me.tex = curModelEntry.tex;
        me.company = curModelEntry.company;
        me.server = DataModule.loginData.server;
        me.order_script = curModelEntry.order_script;
        me.order_mail = curModelEntry.order_mail;
        me.requiresMailAddresses = curModelEntry.requiresMailAddresses;

        DataModule.onlineItems.Add(me);
        ret = true;

        // apply changes to menu tree

        DataModule.AddCloudEntry(me);
        DataModule.menuTree.selected = DataModule.menuTree.cloud;
        ShowNodeItems(DataModule.menuTree.selected);
        ShowCanvasGroup(0);

        return ret;
    }


    /// <summary>
    /// Rewrites menu.xml in full from allOfflineItems, as one self-closing Item element per model;
    /// InitData reads this file back through DataModule.ReadOfflineXML.
    /// </summary>
    bool UpdateLocal()
    {
        bool ret = false;

        if (DataModule.allOfflineItems.Count >= 0)
        {
            string curFile = GLB.CombinePath(DataModule.offlinePath, "menu.xml");
            // The second argument false makes the writer overwrite the file rather than append to
            // it.
            StreamWriter sw = new StreamWriter(curFile, false, System.Text.Encoding.UTF8);
            sw.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            sw.WriteLine("<Overview Default=\"0\">");

            for (int i = 0; i < DataModule.allOfflineItems.Count; i++)
            {
                string line = "\t<Item ";
                line = line + "Name=" + EmbedStr(DataModule.allOfflineItems[i].description);
                line = line + " Image=" + EmbedStr(DataModule.allOfflineItems[i].image);
                line = line + " URL=" + EmbedStr(DataModule.allOfflineItems[i].path);
                line = line + " order_script=" + EmbedStr(DataModule.allOfflineItems[i].order_script);
                line = line + " order_mail=" + EmbedStr(DataModule.allOfflineItems[i].order_mail);
                line = line + " requiresMailAddresses=" + EmbedStr(DataModule.allOfflineItems[i].requiresMailAddresses);
                line = line + " company=" + EmbedStr(DataModule.allOfflineItems[i].company);
                line = line + " purchase=" + EmbedStr(DataModule.allOfflineItems[i].canPurchase);
                // The Toolkit attribute is written only for "1", and Projectname only when it is
                // not empty; every other attribute is always written.
                if(DataModule.allOfflineItems[i].toolkit == "1")
                {
                    line = line + " Toolkit=" + EmbedStr("1");
                }
                if(DataModule.allOfflineItems[i].projectName.Length > 0)
                {
                    line = line + " Projectname=" + EmbedStr(DataModule.allOfflineItems[i].projectName);
                }
                line = line + " server=" + EmbedStr(DataModule.allOfflineItems[i].server);
                line = line + "/>";
                sw.WriteLine(line);
            }

            sw.WriteLine("</Overview>");
            sw.Close();

            ret = true;
        }

        return ret;

    }

    // returns the last segment of a path

    string FileFromURL(string f)
    {
        // Collects characters from the end until the first '/'. "a/b/c" gives "c", "a/b/" gives an
        // empty string, and a path with no '/' comes back whole.
        string ret = string.Empty;

        for (int i = f.Length - 1; i >= 0; i--)
        {
            if (f[i] != '/')
            {
                ret = f[i] + ret;
            }
            else
            {
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Makes a quoted XML attribute value: null becomes empty, the value is trimmed, and &amp;,
    /// &lt;, &gt;, " and ' are escaped. Example: " A&amp;B " becomes "A&amp;amp;B" in double
    /// quotes.
    /// </summary>
    string EmbedStr(string s)
    {
        if(s == null)
        {
            s = string.Empty;
        }

        return "\"" + System.Security.SecurityElement.Escape(s.Trim()) + "\"";
    }


    void DownloadsCompleted()
    {
        AllowInput(true);
        SetToolbarButtons();
    }

	/// <summary>
	/// Sets the availability flags from the list sizes. With both lists empty, the message panel
	/// and the timed no-online notice both appear.
	/// </summary>
	void TestData()
    {
        DataModule.isOnline = DataModule.onlineItems.Count > 0;
        DataModule.isOffline = DataModule.offlineItems.Count > 0;

        if (!DataModule.isOnline && !DataModule.isOffline)
        {
            okAction = 0;
            ShowMessage(LNG.Get("MNU_NO_DATA"));
        }

        if (!DataModule.isOnline)
        {
            okAction = 0;
            timedMessage.Show(LNG.Get("MNU_NO_ONLINE_DATA"), 3);
        }
    }

    /// <summary>
    /// Checks the login against the server; GetCredentials gets the response.
    /// </summary>
    void CheckCredentials()
    {
        string url = GLB.loginData.server + "/Unity/check_credentials.php";
        url = url + "?company=" + GLB.EscapeURL(GLB.loginData.company);
        url = url + "&user=" + GLB.EscapeURL(GLB.loginData.user);
        // The password is sent in the request body, not in the address.
        WWWForm form = new WWWForm();
        form.AddField("password", GLB.loginData.password);

        downloadManager.DownloadFile(this.gameObject, "GetCredentials", url, form);

    }

    /// <summary>
    /// The response counts as valid only if it starts with "[" and DataModule.ParseCredentials
    /// leaves credentials non-null. okAction is cleared first, so an error message here never
    /// reloads the scene.
    /// </summary>
    public void GetCredentials(WebData wd)
    {
        okAction = 0;
        if (string.IsNullOrEmpty(wd.error))
        {
            try
            {
                if (wd.text.StartsWith("["))
                {
                    // parse and assign the JSON

                    DataModule.ParseCredentials(wd.text);

                    // check valid credentials

                    if (DataModule.credentials != null)
                    {
                        // The scene reloads only when ChangeLogin asked for it, so that the new
                        // login's catalog is loaded from the start.
                        if(reloadIfCredentialsAreValid)
                        {
                            reloadIfCredentialsAreValid = false;
                            SceneManager.LoadScene(0);
                            
                        } else
                        {
                            reloadIfCredentialsAreValid = false;
                        }

                    }
                    else
                    {
                        ShowMessage(LNG.Get("MNU_CREDENTIALS"));
                        reloadIfCredentialsAreValid = false;
                    }

                }
                else
                {
                    ShowMessage(LNG.Get("MNU_CREDENTIALS"));
                    reloadIfCredentialsAreValid = false;
                }
            }
            catch (System.Exception excpt)
            {
                ShowMessage(excpt.Message);
                reloadIfCredentialsAreValid = false;
            }

        }
        else
        {
            ShowMessage(wd.error);
            reloadIfCredentialsAreValid = false;
        }
    }

    /// <summary>
    /// Requests the online catalog with the same query and password form as CheckCredentials;
    /// GetOnlineData gets the result.
    /// </summary>
    void GetOnlineJSON()
    {
        string url = GLB.loginData.server + "/Unity/sppme.php";
        url = url + "?company=" + GLB.EscapeURL(GLB.loginData.company);
        url = url + "&user=" + GLB.EscapeURL(GLB.loginData.user);
        WWWForm form = new WWWForm();
        form.AddField("password", GLB.loginData.password);

        downloadManager.DownloadFile(this.gameObject, "GetOnlineData", url, form);

    }

    /// <summary>
    /// On success, removes the model from onlineItems by path and its button by caption, then
    /// returns to the cloud branch. If the path is not found, okAction stays 1, and the next
    /// ShowMessage call reloads scene 0.
    /// </summary>
    public void DeleteModel(WebData wd)
    {
        if (!string.IsNullOrEmpty(wd.error))
        {
            okAction = 0;
            ShowMessage(wd.error);
        } else
        {
            okAction = 1;
            timedMessage.Show(LNG.Get("MNU_ONLINE_DELETE"), 3);

            int idx = DataModule.FindOnline(curModelEntry.path);

            if (idx != -1)
            {
                string name = curModelEntry.description;

                DataModule.onlineItems.RemoveAt(idx);

                for (int i = 0; i < DataModule.menuTree.selected.items.Count; i++)
                {
                    if (DataModule.menuTree.selected.items[i].caption.ToLower() == curModelEntry.description.ToLower())
                    {
                        DataModule.menuTree.selected.items.RemoveAt(i);
                        break;
                    }
                }

                DataModule.menuTree.selected = DataModule.menuTree.cloud;
                ShowNodeItems(DataModule.menuTree.selected);

                // clean up

                curModelEntry = null;

                okAction = 2;
                string msg = string.Format(LNG.Get("MNU_LOCAL_DELETE"), name);
                timedMessage.Show(msg, 3);

                ShowCanvasGroup(0);
            }
        }
    }

    // called from download manager
    public void GetOnlineData(WebData wd)
    {

        // A response counts as catalog data only if it starts with "[". In every other case the
        // online items are cleared and the tree is built from local items alone, and TestData runs
        // afterwards either way.
        if(string.IsNullOrEmpty(wd.error))
        {
            if (wd.text.StartsWith("["))
            {
                // parse and assign the JSON

                DataModule.ParseJSON(wd.text, true);

                // Placeholder textures are set before BuildTree, so that every node gets a texture
                // before any image has arrived.
                for (int i = 0; i < DataModule.onlineItems.Count; i++)
                {
                    DataModule.onlineItems[i].tex = emptyTexture;
                }

                BuildTree();

                // get cloud images

                itemsWithImages.Clear();

                // now download online models image one-by-one

                if (DataModule.onlineItems.Count > 0)
                {
                    // Requests go out in list order and their indices go into itemsWithImages.
                    // GetOnlineImages maps each response to an index by arrival count, so the
                    // responses must come back in this order.
                    curImg = 0;
                    for (int i = 0; i < DataModule.onlineItems.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(DataModule.onlineItems[i].image))
                        {
                            string imgPath = GLB.CombinePath(DataModule.onlinePath, DataModule.onlineItems[i].path);
                            imgPath = GLB.CombinePath(imgPath, DataModule.onlineItems[i].image);
                            itemsWithImages.Add(i);
                            downloadManager.DownloadFile(this.gameObject, "GetOnlineImages", imgPath, true);
                        }
                        else
                        {
                            DataModule.onlineItems[i].tex = folderTexture;
                        }
                    }

                }
            }
            else
            {
                // data not parsable
                Debug.Log("Failed to read online data");
                DataModule.onlineXML = string.Empty;
                DataModule.onlineItems.Clear();
                BuildTree();
            }
        } else
        {
            // no data available
            Debug.Log("Failed to read online data");
            DataModule.onlineXML = string.Empty;
            DataModule.onlineItems.Clear();
            BuildTree();
        }

        // do a general data availability test

        TestData();
    }

    // called from download manager

    public void GetOnlineImages(WebData wd)
    {
        // Maps this response to an onlineItems index by how many responses came before it. curImg
        // advances on failures too, so later responses still land on the right items.
        int i = itemsWithImages[curImg];

        if (string.IsNullOrEmpty(wd.error))
        {
            // LoadImage replaces the 1x1 texture with the decoded image at its own size.
            DataModule.onlineItems[i].tex = new Texture2D(1, 1);
            DataModule.onlineItems[i].tex.LoadImage(wd.bytes);
            // Passes the texture to the cloud nodes whose image name matches, then refreshes the
            // previews of the buttons on screen.
            DataModule.menuTree.ApplyTextureOnNodes(DataModule.menuTree.cloud, DataModule.onlineItems[i].tex, DataModule.onlineItems[i].image);

            // apply to current buttons

            UpdateNodeTextures(DataModule.menuTree.selected);
        }
        else
        {
            Debug.Log(wd.url + " not found!");
        }

        curImg++;

    }

    /// <summary>
    /// Works only for online models: it fetches the model's folders.txt, and GetFolders then
    /// requests the files listed there. Pending downloads are stopped first.
    /// </summary>
    void Download()
    {
        if(!inputAllowed)
        {
            return;
        }

        if(DataModule.menuTree.selected.isOnline)
        {
            AllowInput(false);

            string url = GLB.CombinePath(GLB.loginData.server, curModelEntry.path);
            url = GLB.CombinePath(url, "folders.txt");

            downloadManager.StopDownload();
            downloadManager.DownloadFile(this.gameObject, "GetFolders", url);
        }
    }

    /// <summary>
    /// Splits folders.txt into lines and requests info.xml and 000.gz from each listed folder under
    /// the model's data path; StoreDownloadedFiles writes them. It then saves the preview and
    /// registers the model locally, without waiting for those files to arrive.
    /// </summary>
    public void GetFolders(WebData wd)
    {
        try
        {
            if (wd.text.Length != 0)
            {
                folders = wd.text.Split('\n');
                for (int i = 0; i < folders.Length; i++)
                {
                    if (folders[i].Length > 0)
                    {
                        // Trimming strips the '\r' left at line ends by the '\n' split.
                        folders[i] = folders[i].Trim();

                        string url = GLB.CombinePath(GLB.loginData.server, curModelEntry.path);
                        url = GLB.CombinePath(url, "data");
                        url = GLB.CombinePath(url, folders[i]);

                        string curFile;

                        // material

                        curFile = GLB.CombinePath(url, "info.xml");
                        downloadManager.DownloadFile(this.gameObject, "StoreDownloadedFiles", curFile);

                        // data

                        curFile = GLB.CombinePath(url, "000.gz");
                        downloadManager.DownloadFile(this.gameObject, "StoreDownloadedFiles", curFile);

                        
                    }
                }

                SaveModelImage();

            }
            else
            {
                folders = null;
                return;
            }

        }
        catch (Exception excpt)
        {
            if (excpt != null)
            {
                Debug.Log(excpt.Message);
            }
            Debug.Log("FAILED");
        }
    }

    // called from download manager

    public void StoreDownloadedFiles(WebData wd)
    {
        // Maps the download URL to a local path by cutting off the "<server>/company/<company>"
        // prefix. For example, a URL ending in "company/demo/chair/data/part1/000.gz" with company
        // "demo" is written to the offline folder under "chair/data/part1/000.gz".
        try
        {
            // create the file name

            string baseFolder = GLB.CombinePath(GLB.loginData.server, "company");
            baseFolder = GLB.CombinePath(baseFolder, GLB.loginData.company);

            int offset = baseFolder.Length;
            string relativeFile = wd.url.Substring(offset, wd.url.Length - offset);

            string file = DataModule.offlinePath;
            file = GLB.CombinePath(file, relativeFile);

            // Writes only when the resolved path stays inside the offline folder.
            if (IsInsideFolder(DataModule.offlinePath, file))
            {
                GLB.WriteAllBytes(file, wd.bytes);
            }
            else
            {
                Debug.LogWarning(wd.url + " is outside of the offline folder");
            }

            // Input returns once the download manager reports no remaining files.
            if(downloadManager.GetRemainingFiles() == 0)
            {
                AllowInput(true);
            }
        }
        catch (Exception e)
        {
            // On any error, the remaining downloads are stopped and input is restored.
            Debug.LogWarning(e);
            downloadManager.StopDownload();
            AllowInput(true);
        }

    }

    // tests whether a file path resolves to a location below the given folder

    private bool IsInsideFolder(string baseFolder, string file)
    {
        // Both paths are resolved by GetFullPath, which removes ".." segments, and the root gets
        // exactly one trailing separator. So "/d/models/../x.png" fails against "/d/models", and
        // so does "/d/models2/x.png". The comparison is ordinal and case-sensitive.
        string root = Path.GetFullPath(baseFolder).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
        string full = Path.GetFullPath(file);
        return full.StartsWith(root, StringComparison.Ordinal);
    }

    // input control

    void AllowInput(bool state)
    {
        // Every change refreshes the toolbar, so button states always follow inputAllowed.
        inputAllowed = state;
        SetToolbarButtons();
    }

    // handles the tool buttons and launches specific tasks

    public void ToolbarButtonClick(GameObject sender)
    {
        // go home

        if (sender.name.ToLower().Equals("home0"))
        {
            // Buttons are told apart by their GameObject names, lowercased, each ending in its
            // actionButtons index. Home returns to the node chosen by GetHomeNode and clears the
            // picked model.
            DataModule.menuTree.selected = GetHomeNode();
            ShowNodeItems(DataModule.menuTree.selected);
            curModelEntry = null;

            ShowCanvasGroup(0);
        }
        else if (sender.name.ToLower().Equals("back1"))
        {
            // go back

            curModelEntry = null;

            // Back first closes any panel other than the grid; only when the grid is on screen
            // does it go up one node. It never goes above the root, because SetToolbarButtons
            // disables Back when the node has no parent.
            if(currentGroup != 0)
            {
                ShowCanvasGroup(0);
            } else
            {
                DataModule.menuTree.selected = DataModule.menuTree.selected.parent;
                ShowNodeItems(DataModule.menuTree.selected);
            }

        }
        else if (sender.name.ToLower().Equals("login2"))
        {
            // Shows the login panel, fills it with the current values and puts focus on the
            // company field.
            ShowCanvasGroup(2);
            SetLoginData();
            loginFields[0].ActivateInputField();

            
        }

        else if (sender.name.ToLower().Equals("options3"))
        {
            // options
            ShowCanvasGroup(5);
        }

        else if (sender.name.ToLower().Equals("download5"))
        {
            // download
            Download();
        }

        else if (sender.name.ToLower().Equals("upload7"))
        {
            // Upload
            Upload();
        }

        else if (sender.name.ToLower().Equals("delete6"))
        {
            // Delete
            AskDelete();
        }

        else if (sender.name.ToLower().Equals("options2"))
        {
            // options
        }

        else if (sender.name.ToLower().Equals("view4"))
        {
            // view
            if(curModelEntry != null)
            {
                Load();
            }
        }

        else if (sender.name.ToLower().Equals("quit8"))
        {
            // Quit
            Application.Quit();
        }

        // Refreshes the toolbar after any click, since the node or the picked model may have
        // changed.
        SetToolbarButtons();

    }

    /// <summary>
    /// Replaces the grid's buttons with one per item of the node. Destroy removes the old objects
    /// at the end of the frame, so they stay in the hierarchy until then.
    /// </summary>
    void ShowNodeItems(MenuNode node)
    {

        // remove any existing buttons

        if (buttons != null)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                GameObject.Destroy(buttons[i].gameObject);
            }
        }

        // create new buttons

        buttons = new Button[node.items.Count];
        captions = new Text[node.items.Count];
        preview = new RawImage[node.items.Count];

        // Runs before the buttons are made, so the grid and content sizes are set first.
        CalculateGridFromNode(node);

        for (int i = 0; i < node.items.Count; i++)
        {
            GameObject go = Instantiate(btnPrefab);
            // A 3-digit index in the name ("Button012") is how OnButtonClick finds the item again,
            // so up to 1000 items get distinct names.
            go.name = "Button" + i.ToString("d3");

            buttons[i] = go.GetComponent<Button>();
            preview[i] = go.GetComponent<RawImage>();
            preview[i].texture = node.items[i].texture;
            Text[] txt = go.GetComponentsInChildren<Text>();
            captions[i] = txt[0];
            captions[i].text = node.items[i].caption;
            captions[i].fontSize = ScreenInfo.GetFontSize();

            go.transform.SetParent(rtScrollContentPanel.transform);

            // The copy in a local declared inside the loop gives each listener its own button,
            // rather than one variable shared by every pass.
            Button btn = buttons[i];
            buttons[i].onClick.RemoveAllListeners();
            buttons[i].onClick.AddListener(() => { OnButtonClick(btn); });
        }
    }
    
    // updates node textures

    void UpdateNodeTextures(MenuNode node)
    {
        // Copies the current node textures into the existing previews; the preview array must have
        // been built for this same node.
        for (int i = 0; i < node.items.Count; i++)
        {
            preview[i].texture = node.items[i].texture;
        }
    }

    // set the scrollbar to top

    void ScrollToTop()
    {
        // Setting 0 first makes the assignment of 1 a real change, so the scroll view moves even
        // when the value was already 1.
        sBar.value = 0;
        sBar.value = 1;
    }


    /// <summary>
    /// Rebuilds the whole menu tree from the offline and online lists and then shows the home node.
    /// Local items go under the local node with id -1. Online items are placed in three passes,
    /// depending on whether node_type is "flat".
    /// </summary>
    void BuildTree()
    {

        DataModule.menuTree = new MenuTree(folderTexture);

        // add local data if available

        if (DataModule.offlineItems.Count > 0)
        {
            for (int i = 0; i < DataModule.offlineItems.Count; i++)
            {
                new MenuNode(DataModule.menuTree.local, DataModule.offlineItems[i].description, MenuNodeType.data, -1, DataModule.offlineItems[i].tex, "<offline>", DataModule.offlineItems[i], false);
            }
        }

        // --------------------------------
        // add online data if available
        // --------------------------------

        if (DataModule.onlineItems.Count > 0)
        {
            // create all nodes and forget about relationships

            for (int i = 0; i < DataModule.onlineItems.Count; i++)
            {
                // The first pass creates non-flat items. node_id and parent_id are shifted up by
                // 1, so database id 3 with parent 0 becomes 4 under 1, and database id 0 is
                // skipped. NodeById finds only nodes already added, so a parent must come before
                // its children in the list.
                if (DataModule.onlineItems[i].node_type == "flat")
                {
                    continue;
                }

                MenuNodeType nodeType = MenuNodeType.data;
                Texture2D tex = DataModule.onlineItems[i].tex;
                
                if (DataModule.onlineItems[i].node_type == "struct")
                {
                    nodeType = MenuNodeType.structure;
                    tex = folderTexture;
                }

                // int.Parse throws on ids that are not numbers.
                int node_id = int.Parse(DataModule.onlineItems[i].node_id) + 1;
                int parent_id = int.Parse(DataModule.onlineItems[i].parent_id) + 1;

                if (node_id > 1)
                {
                    // add non root nodes to tree

                    MenuNode parentNode = DataModule.menuTree.NodeById(DataModule.menuTree.cloud, parent_id);
                    new MenuNode(parentNode, DataModule.onlineItems[i].description, nodeType, node_id, tex, DataModule.onlineItems[i].image, DataModule.onlineItems[i], true);

                }
            }

            // add root nodes = childs of node at index 0 = global cloud

            int root_id = DataModule.menuTree.cloud.items.Count;

            if (DataModule.menuTree.cloud.items.Count > 0)
            {

                for (int i = 0; i < DataModule.onlineItems.Count; i++)
                {
                    if (DataModule.onlineItems[i].node_type != "flat")
                        continue;
                    {
                        Texture2D tex = DataModule.onlineItems[i].tex;
                        int node_id = int.Parse(DataModule.onlineItems[i].node_id) + 1;
                        int parent_id = int.Parse(DataModule.onlineItems[i].parent_id) + 1;
                        if ((node_id == 0) && (parent_id == 0))
                        {
                            MenuNode globalNode = DataModule.menuTree.cloud;
                            new MenuNode(globalNode, DataModule.onlineItems[i].description, MenuNodeType.data, root_id, tex, DataModule.onlineItems[i].image, DataModule.onlineItems[i], true);

                        }
                    }
                }
            }

            // add root entries without menu structure in database
            // they have no folders and are are assigned to the global root node

            if (DataModule.menuTree.cloud.items.Count == 0)
            {
                // The third pass runs if the cloud is still empty: every flat item goes under the
                // cloud node, whatever its ids.
                for (int i = 0; i < DataModule.onlineItems.Count; i++)
                {
                    if (DataModule.onlineItems[i].node_type != "flat")
                        continue;
                    {
                        MenuNode globalNode = DataModule.menuTree.cloud;
                        new MenuNode(globalNode, DataModule.onlineItems[i].description, MenuNodeType.data, -1, DataModule.onlineItems[i].tex, DataModule.onlineItems[i].image, DataModule.onlineItems[i], true);

                    }
                }
            }

        } else
        {
            // remove cloud stuff if no online content is available
            DataModule.menuTree.globalItems.RemoveAt(1);
            // These fixed indices depend on the order in which MenuTree lays out its entries.
            DataModule.menuTree.root.items.RemoveAt(0);
        }

        // With no data at all, no node is shown, and time is frozen half a second later.
        if (DataModule.offlineItems.Count == 0 && DataModule.onlineItems.Count == 0)
        {
            // no data, use this way to get rid of handling empty master node
            Invoke("Pause", 0.5f);
        }
        else
        {
            // select a valid node, instantiate buttons

            DataModule.menuTree.selected = GetHomeNode();
            ShowNodeItems(DataModule.menuTree.selected);

        }

    }

    /// <summary>
    /// A root with exactly one child (only local or only cloud) opens that child directly;
    /// otherwise the root itself is home.
    /// </summary>
    MenuNode GetHomeNode()
    {
        if (DataModule.menuTree.root.items.Count == 1)
        {
            return DataModule.menuTree.root.items[0];
        }
        else
        {
            return DataModule.menuTree.root;
        }
    }

    // handles the model buttons

    public void OnButtonClick(Button btn)
    {
        // Reads the index from the last three characters of the button name, e.g. "Button012"
        // gives 12.
        int idx = System.Convert.ToInt32(btn.name.Substring(btn.name.Length - 3, 3));
       

        if (idx >= 0)
        {

            if (DataModule.menuTree.selected.items[idx].nodeType == MenuNodeType.structure)
            {
                // is a folder
                curModelEntry = null;
                // A folder opens as the new node, and any picked model is cleared.
                DataModule.menuTree.selected = DataModule.menuTree.selected.items[idx];
                ShowNodeItems(DataModule.menuTree.selected);

                // update toolbar

                SetToolbarButtons();

            }
            else
            {
                // is model data
                // cache model entry

                curModelEntry = DataModule.menuTree.selected.items[idx].modelEntry;

                // update to selected panel

                RawImage w = btn.GetComponent<RawImage>();

                // Shows the button's texture on the selected-model panel; the cast requires the
                // preview texture to be a Texture2D.
                selectedImage.overrideSprite = Sprite.Create((Texture2D)w.texture, new Rect(0.0f, 0.0f, w.texture.width, w.texture.height), Vector2.zero);
                selectedText.text = curModelEntry.description;

                ShowCanvasGroup(1);

            }
        }
    }

    // updates the toolbar buttons

    public void SetToolbarButtons()
    {
        // With input blocked, every button is disabled and greyed. Otherwise each button is
        // enabled by its own rule, and the caption colours follow.
        bool curDownload = false;


        if (!inputAllowed)
        {
            for (int i = 0; i < actionButtons.Length; i++)
            {
                actionButtons[i].interactable = false;
                actionCaptions[i].color = Color.grey;
            }
        }
        else
        {
            bool items = false;

            // View, Download, Remove and Upload need a picked model in a non-empty node.
            if ((curModelEntry != null) && (DataModule.menuTree.selected.items.Count > 0))
            {
                items = true;
            }

            try
            {

                //Home

                actionButtons[0].interactable = (DataModule.menuTree.selected.parent != null) && !curDownload;

                // Back

                actionButtons[1].interactable = (DataModule.menuTree.selected.parent != null) && !curDownload;

                // Login

                actionButtons[2].interactable = (currentGroup <= 0) && !curDownload;

                // Config

                actionButtons[3].interactable = !curDownload;

                // View

                actionButtons[4].interactable = items;

                // Download

                bool myOffline = IsOfflineAvailable();

                actionButtons[5].interactable = (items && curModelEntry.isOnline && !curDownload && !myOffline);

                // Remove

                actionButtons[6].interactable = (items && ((!curModelEntry.isOnline) || (curModelEntry.isOnline && DataModule.isAdmin) && !curDownload));

                //Upload

                actionButtons[7].interactable = (items && GLB.calledFromToolkit && (!curDownload) && (DataModule.isAdmin) && (DataModule.isOffline) && (!curModelEntry.isOnline) && (curModelEntry.toolkit == "1"));

                // Quit

                actionButtons[8].interactable = true;
            }
            catch
            {
                // Runs if anything above throws, for example with no menu tree or no node on
                // screen; only Home and Back are disabled, and the rest keep the states set before
                // the throw.
                actionButtons[0].interactable = false;
                actionButtons[1].interactable = false;
            }

            for (int i = 0; i < actionButtons.Length; i++)
            {
                if (actionButtons[i].interactable)
                {
                    actionCaptions[i].color = Color.white;
                }
                else
                {
                    actionCaptions[i].color = Color.grey;
                }
            }
        }

        Canvas.ForceUpdateCanvases();

    }

    /// <summary>
    /// Shows or hides one group without touching the others or currentGroup, so the dialog sits
    /// over the panel on screen.
    /// </summary>
    void ShowDialog(int i, bool visible)
    {
        if (visible)
        {
            canvasGroups[i].alpha = 1;
            canvasGroups[i].interactable = true;
            canvasGroups[i].blocksRaycasts = true;

        }
        else
        {
            canvasGroups[i].alpha = 0;
            canvasGroups[i].interactable = false;
            canvasGroups[i].blocksRaycasts = false;
        }

        SetToolbarButtons();
    }

    /// <summary>
    /// Hides every group, shows the given one, and remembers the one before it. Example: grid (0)
    /// to login (2) leaves previous 0 and current 2. Showing the same group twice makes previous
    /// equal to current.
    /// </summary>
    void ShowCanvasGroup(int idx)
    {
        for (int i = 0; i < canvasGroups.Length; i++)
        {
            canvasGroups[i].alpha = 0;
            canvasGroups[i].interactable = false;
            canvasGroups[i].blocksRaycasts = false;
        }

        canvasGroups[idx].alpha = 1;
        canvasGroups[idx].interactable = true;
        canvasGroups[idx].blocksRaycasts = true;

        if (currentGroup != -1)
        {
            previousCanvasGroup = currentGroup;
        }
        currentGroup = idx;

        SetToolbarButtons();

    }

    /// <summary>
    /// Matches by exact, case-sensitive description rather than by path.
    /// </summary>
    bool IsOfflineAvailable()
    {

        if (curModelEntry != null)
        {
            for (int i = 0; i < DataModule.allOfflineItems.Count; i++)
            {
                if (DataModule.allOfflineItems[i].description == curModelEntry.description)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns to the panel shown before login, saves the four fields, and starts a credential
    /// check that reloads the scene if the check succeeds.
    /// </summary>
    public void ChangeLogin()
    {
        ShowCanvasGroup(previousCanvasGroup);

        GLB.SaveLoginData(loginFields[0].text, loginFields[1].text, loginFields[2].text, loginFields[3].text);

        reloadIfCredentialsAreValid = true;
        CheckCredentials();

    }

    public void CancelLogin()
    {
        ShowCanvasGroup(0);
    }

    public void UseDemoLogin()
    {
        // Saves the demo account and reloads at once, with no credential check.
        GLB.SaveLoginData("Demo", "Demo", "Demo", GLB.BASE_SERVER);
        SceneManager.LoadScene(0);
    }

    public void Pause()
    {
        // Stops scaled time; Invoke timers and time-based motion halt, while Update still runs.
        Time.timeScale = 0;
    }

    public void SetLoginData()
    {
        loginFields[0].text = GLB.loginData.company;
        loginFields[1].text = GLB.loginData.user;
        loginFields[2].text = GLB.loginData.password;
        loginFields[3].text = GLB.loginData.server;
    }

    /// <summary>
    /// Puts the text into the message panel's "Window/Message" child and shows that panel, then
    /// acts on okAction. With 1 the scene reloads at once, and with 2 the grid replaces the message
    /// at once, so callers set okAction before calling.
    /// </summary>
    public void ShowMessage(string msg)
    {
        Transform t = canvasGroups[4].transform.Find("Window/Message");

        Text txt = t.GetComponent<Text>();
        txt.text = msg;
        ShowCanvasGroup(4);

        switch (okAction)
        {
            case 0:
                //nothing to do
                break;

            case 1:
                // restart
                SceneManager.LoadScene(0);
                break;

            case 2:
                ShowCanvasGroup(0);
                break;
        }
    }

    public void CloseMessage()
    {
        // Returns to whichever panel was on screen before the message.
        ShowCanvasGroup(previousCanvasGroup);
    }

    public void ShaderChanged(Dropdown target)
    {
        // Stores the dropdown index as ShaderLevel and applies the same mapping that InitData uses
        // at startup.
        PlayerPrefs.SetInt("ShaderLevel", target.value);
        PlayerPrefs.Save();

        switch (target.value)
        {
            case 0:
                GLB.renderMode = GLB.BELVAVAN_RenderMode.MatCap;
                break;
            case 1:
                GLB.renderMode = GLB.BELVAVAN_RenderMode.Legacy;
                break;
            case 2:
                GLB.renderMode = GLB.BELVAVAN_RenderMode.PBR;
                break;
        }

    }

    public void MenuChanged(int value)
    {
        // Same as ShaderChanged, but takes the index directly.
        PlayerPrefs.SetInt("ShaderLevel", value);
        PlayerPrefs.Save();

        switch (value)
        {
            case 0:
                GLB.renderMode = GLB.BELVAVAN_RenderMode.MatCap;
                break;
            case 1:
                GLB.renderMode = GLB.BELVAVAN_RenderMode.Legacy;
                break;
            case 2:
                GLB.renderMode = GLB.BELVAVAN_RenderMode.PBR;
                break;
        }
    }

    public void DialogOk()
    {
        // Codes 3 and 4 both call Delete, which itself picks the local or online branch from
        // curModelEntry.isOnline; any other code only closes the dialog.
        if (okAction == 3)
        {
            Delete();
        } else if(okAction == 4)
        {
            Delete();
        }

        ShowDialog(3, false);
    }

    public void DialogCancel()
    {
        // Clearing okAction keeps a later ShowMessage from acting on the cancelled delete.
        okAction = 0;
        ShowDialog(3, false);
    }

    // when the resolution changes, recalculate the UI

    public void ScreenResolutionChanged()
    {
        // Recomputes only the panel layout; unlike Update, it does not rebuild the grid buttons.
        CalculateLayout();
    }
}
