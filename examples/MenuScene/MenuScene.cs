// Does the host's part for the menu scene (scene 0): builds it from the scripts' components and
// wires their fields as Unity's scene file would, and describes what the screen shows.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Examples
{
    public static class MenuScene
    {
        /// <summary>
        /// Set by Build and read by Describe; Describe and its helpers need Build to have run
        /// first.
        /// </summary>
        public static MenuUI menu;
        public static TimedMessage timedMessage;
        /// <summary>
        /// Index-matched to the canvasGroups order set at the end of Build, so Describe can name
        /// group i as groupNames[i].
        /// </summary>
        private static readonly string[] groupNames = { "grid", "selected model", "login", "confirm", "message", "options" };

        /// <summary>
        /// Wires in code the fields a scene file would hold. Each object is parented as soon as it
        /// is made, and each field is set before any frame runs the scripts.
        /// </summary>
        public static void Build()
        {
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            new GameObject("EventSystem", typeof(EventSystem));
            // UI puts a RectTransform on every object it makes, so Rect can cast the transform of
            // anything built here.
            Transform canvas = UI("Canvas", null, typeof(Canvas)).transform;

            GameObject menuObject = new GameObject("Menu");
            menu = menuObject.AddComponent<MenuUI>();
            // Small placeholder textures that carry only a name.
            menu.folderTexture = new Texture2D(4, 4) { name = "folder" };
            menu.emptyTexture = new Texture2D(4, 4) { name = "empty" };

            // toolbar
            menu.rtToolbar = Rect(UI("Toolbar", canvas));
            // Each string is both the button's object name and its first caption, so a command
            // such as "click home0" finds the button by this name.
            string[] tools = { "home0", "back1", "login2", "options3", "view4", "download5", "delete6", "upload7", "quit8" };
            menu.actionButtons = new Button[tools.Length];
            for (int i = 0; i < tools.Length; i++)
            {
                // Declared inside the loop, so each lambda captures its own variable. The lambda
                // reads it only on a click, after the next lines have set it, so each click passes
                // its own button object.
                GameObject tool = null;
                menu.actionButtons[i] = MakeButton(tools[i], menu.rtToolbar, tools[i], () => menu.ToolbarButtonClick(tool));
                tool = menu.actionButtons[i].gameObject;
            }
            // The first Text under each button is the caption child that MakeButton adds.
            menu.actionCaptions = menu.actionButtons.Select(b => b.GetComponentsInChildren<Text>()[0]).ToArray();

            // 0: the grid
            GameObject grid = UI("ScrollPanel", canvas, typeof(CanvasGroup));
            menu.rtScrollPanel = Rect(grid);
            menu.scroll = UI("ScrollRect", grid.transform, typeof(ScrollRect)).GetComponent<ScrollRect>();
            menu.rtScrollRect = menu.scroll.transform as RectTransform;
            // The grid's cells go under this Content object; Describe lists the Buttons found
            // beneath it.
            menu.gridLayout = UI("Content", menu.rtScrollRect, typeof(GridLayoutGroup)).GetComponent<GridLayoutGroup>();
            menu.rtScrollContentPanel = menu.gridLayout.transform as RectTransform;
            menu.sBar = UI("Scrollbar", grid.transform, typeof(Scrollbar)).GetComponent<Scrollbar>();
            menu.rtScrollbar = menu.sBar.transform as RectTransform;
            // Created with no parent, so it stays outside the canvas and outside the grid query in
            // Describe. It is a template with a RawImage and an empty Text child.
            menu.btnPrefab = UI("ButtonPrefab", null, typeof(Button), typeof(RawImage));
            MakeText("Text", menu.btnPrefab.transform, string.Empty);

            // 1: the selected model
            GameObject selected = UI("SelectedPanel", canvas, typeof(CanvasGroup));
            menu.rtSelectedPanel = Rect(selected);
            menu.selectedImage = UI("SelectedButton", selected.transform, typeof(Image)).GetComponent<Image>();
            menu.rtSelectedButton = menu.selectedImage.transform as RectTransform;
            menu.selectedText = MakeText("SelectedText", selected.transform, string.Empty);

            // 2: the login dialog
            GameObject login = Dialog("LoginDialog", canvas, "MNU_LOGIN", out DlgLayoutHelper layout, out LocalizeUI localize);
            // fields and prompts are paired by index, so both need the same length; the loop reads
            // both through fields.Length.
            string[] fields = { "company", "user", "password", "server" };
            string[] prompts = { "MNU_COMPANY", "MNU_USER", "MNU_PASSWORD", "MNU_SERVER" };
            menu.loginFields = new InputField[fields.Length];
            for (int i = 0; i < fields.Length; i++)
            {
                // The label is named after its field plus "Label", so the line below can find it
                // again by name under the window.
                Localize(localize, MakeText(fields[i] + "Label", layout.rtWindow, prompts[i]), prompts[i]);
                menu.loginFields[i] = UI(fields[i], layout.rtWindow, typeof(InputField)).GetComponent<InputField>();
                MakeText("Text", menu.loginFields[i].transform, string.Empty);
            }
            // Both arrays follow loginFields' order, so label i and text i belong to the same
            // field. A label that Find does not locate gives null here.
            layout.rtLabel = menu.loginFields.Select(f => (RectTransform)layout.rtWindow.Find(f.name + "Label")).ToArray();
            layout.rtText = menu.loginFields.Select(f => (RectTransform)f.transform).ToArray();
            // The tab handler gets the same array as menu, so both see the same fields in the same
            // order.
            login.AddComponent<TabHandler>().inputFields = menu.loginFields;
            // Each tuple gives the object name, the localization key (also the caption until it is
            // translated) and the click handler.
            Buttons(layout, localize, ("LoginOK", "MNU_OK", menu.ChangeLogin), ("LoginCancel", "GUI_CANCEL", menu.CancelLogin),
                ("LoginDemo", "MNU_DEMO", menu.UseDemoLogin));

            // 3: the confirm dialog
            GameObject confirm = Dialog("ConfirmDialog", canvas, "CONFIRM_Caption", out layout, out localize);
            // The message starts empty and is registered under MSG_DELETE, so its text comes only
            // from the localizer.
            layout.rtMessage = Rect(Localize(localize, MakeText("Message", layout.rtWindow, string.Empty), "MSG_DELETE").gameObject);
            Buttons(layout, localize, ("ConfirmOK", "MNU_OK", menu.DialogOk), ("ConfirmCancel", "GUI_CANCEL", menu.DialogCancel));

            // 4: the message dialog
            GameObject message = Dialog("MessageDialog", canvas, "MSG_HINT", out layout, out localize);
            // Not registered with the localizer, so this message keeps whatever text is written
            // into it later.
            layout.rtMessage = Rect(MakeText("Message", layout.rtWindow, string.Empty).gameObject);
            Buttons(layout, localize, ("MessageOK", "MNU_OK", menu.CloseMessage));

            // 5: the options
            GameObject options = Dialog("Options", canvas, "MNU_CONFIG", out layout, out localize);
            MenuScaler scaler = UI("ShaderMenu", layout.rtWindow, typeof(MenuScaler)).GetComponent<MenuScaler>();
            // The layout helper and the scaler share one RectTransform for the menu panel.
            layout.rtMenu = scaler.rtMenuPanel = Rect(scaler.gameObject);
            scaler.playerPrefsKey = "ShaderLevel";
            scaler.messageReceiver = menuObject;
            // The scaler's text and its two arrow buttons are built as children of the scaler's
            // own object.
            scaler.txtMenuText = MakeText("ShaderText", scaler.transform, string.Empty);
            scaler.rtMenuPrev = Rect(MakeButton("Prev", scaler.transform, "<", scaler.Prev).gameObject);
            scaler.rtMenuNext = Rect(MakeButton("Next", scaler.transform, ">", scaler.Next).gameObject);
            menu.dropDown = UI("shader", layout.rtWindow, typeof(Dropdown)).GetComponent<Dropdown>();
            menu.dropDown.captionText = MakeText("Label", menu.dropDown.transform, string.Empty);
            menu.dropDown.itemText = MakeText("Item", menu.dropDown.transform, string.Empty);
            LNG.Init();
            // Builds one option per scaler menu key, translated through LNG, which the line above
            // initializes first.
            menu.dropDown.options = scaler.menuKeys.Select(k => new Dropdown.OptionData(LNG.Get(k))).ToList();
            // Needs at least three options; Describe reads options[value] and would throw on a
            // shorter list.
            menu.dropDown.value = 2;
            // The listener ignores the passed index and hands over the dropdown, which
            // ShaderChanged reads itself.
            menu.dropDown.onValueChanged.AddListener(_ => menu.ShaderChanged(menu.dropDown));
            layout.rtDropdown = Rect(menu.dropDown.gameObject);
            Buttons(layout, localize, ("OptionsOK", "MNU_OK", menu.CloseMessage));

            // The order must match groupNames. Every object listed was created with a CanvasGroup,
            // through UI or Dialog.
            menu.canvasGroups = new[] { grid, selected, login, confirm, message, options }.Select(g => g.GetComponent<CanvasGroup>()).ToArray();
            // Only the grid keeps the default alpha of 1. Describe treats any alpha above zero as
            // shown, so the screen opens on the grid alone.
            foreach (CanvasGroup group in menu.canvasGroups.Skip(1))
                group.alpha = 0;

            // downloads, timed messages, resolution changes
            menu.downloadManager = new GameObject("DownloadManager").AddComponent<DownloadManagerEx>();
            // The spinner is made inactive at once, so it is hidden until the download manager
            // shows it.
            menu.downloadManager.spinner = UI("Spinner", canvas);
            menu.downloadManager.spinner.SetActive(false);
            menu.downloadManager.messageReceiver = menuObject;
            // The static field and menu's field hold the same TimedMessage, so Describe reaches it
            // directly.
            timedMessage = menu.timedMessage = UI("TimedMessage", canvas, typeof(TimedMessage), typeof(CanvasGroup)).GetComponent<TimedMessage>();
            timedMessage.cg = timedMessage.GetComponent<CanvasGroup>();
            // Hidden at the start; Describe reports the timed message only while this alpha is
            // above zero.
            timedMessage.cg.alpha = 0;
            timedMessage.rtWindow = Rect(UI("Window", timedMessage.transform));
            timedMessage.txt = MakeText("Text", timedMessage.rtWindow, string.Empty);
            timedMessage.rtProgress = Rect(UI("Progress", timedMessage.rtWindow, typeof(Image)));
            // The watcher gets the menu object as its only receiver.
            new GameObject("ResolutionWatcher").AddComponent<ScreenResoltionChanged>().receiver = new[] { menuObject };
        }

        // What the screen shows: the visible groups, the toolbar, the grid and the texts on top.
        public static string Describe()
        {
            List<string> lines = new List<string>();
            // sceneRequested is -1 before any load and 0 once this scene was loaded. Only a
            // request for another scene shows up here.
            if (Host.sceneRequested > 0)
                lines.Add("scene " + Host.sceneRequested + " was asked for");
            // With no live menu, only the scene line (if any) is returned.
            if (!menu)
                return string.Join("\n", lines);
            lines.Add("screen " + Screen.width + "x" + Screen.height + ", showing: "
                + string.Join(", ", menu.canvasGroups.Select((g, i) => g.alpha > 0 ? groupNames[i] : null).Where(n => n != null)));
            // Inactive buttons are left out; buttons that are not interactable are marked "(off)".
            lines.Add("toolbar: " + string.Join("  ", menu.actionButtons.Where(b => b.gameObject.activeSelf)
                .Select(b => b.name + " \"" + b.GetComponentsInChildren<Text>()[0].text + "\"" + (b.interactable ? "" : " (off)"))));
            // The grid is listed only once DataModule has a menu tree and group 0 is visible. It
            // is headed by the caption of the tree's selected node.
            if (DataModule.menuTree != null && menu.canvasGroups[0].alpha > 0)
                lines.Add("grid of " + DataModule.menuTree.selected.caption + ": " + string.Join("  ", menu.rtScrollContentPanel
                    .GetComponentsInChildren<Button>().Select(b => b.name + " \"" + b.GetComponentsInChildren<Text>()[0].text + "\"")));
            if (menu.canvasGroups[1].alpha > 0)
                lines.Add("selected: " + menu.selectedText.text);
            if (menu.canvasGroups[2].alpha > 0)
                lines.Add("login: " + string.Join("  ", menu.loginFields.Select(f => f.name + "=" + f.text + (f.isFocused ? " (focus)" : ""))));
            if (menu.canvasGroups[3].alpha > 0)
                lines.Add("confirm: " + Message(3));
            if (menu.canvasGroups[4].alpha > 0)
                lines.Add("message: " + Message(4));
            if (menu.canvasGroups[5].alpha > 0)
                lines.Add("options: shader \"" + menu.canvasGroups[5].GetComponentsInChildren<MenuScaler>()[0].txtMenuText.text
                    + "\", dropdown " + menu.dropDown.value + " \"" + menu.dropDown.options[menu.dropDown.value].text + "\"");
            if (timedMessage.cg.alpha > 0)
                lines.Add("timed message: " + timedMessage.txt.text);
            return string.Join("\n", lines);
        }

        /// <summary>
        /// The "Window/Message" path exists only for groups 3 and 4, as built by Dialog and the
        /// confirm and message sections of Build.
        /// </summary>
        private static string Message(int group) => menu.canvasGroups[group].transform.Find("Window/Message").GetComponent<Text>().text;

        private static GameObject UI(string name, Transform parent, params System.Type[] components)
        {
            // RectTransform goes first, so GameObject's own transform is a RectTransform that Rect
            // can cast.
            GameObject go = new GameObject(name, components.Prepend(typeof(RectTransform)).ToArray());
            go.transform.SetParent(parent);
            return go;
        }

        /// <summary>
        /// This cast throws for an object that was not built through UI.
        /// </summary>
        private static RectTransform Rect(GameObject go) => (RectTransform)go.transform;

        private static Text MakeText(string name, Transform parent, string text)
        {
            Text label = UI(name, parent, typeof(Text)).GetComponent<Text>();
            label.text = text;
            return label;
        }

        private static Button MakeButton(string name, Transform parent, string caption, UnityAction onClick)
        {
            Button button = UI(name, parent, typeof(Button)).GetComponent<Button>();
            // The caption child is named "Text" and is the button's first Text, which the caption
            // lookups elsewhere rely on.
            MakeText("Text", button.transform, caption);
            button.onClick.AddListener(onClick);
            return button;
        }

        private static Text Localize(LocalizeUI localize, Text label, string key)
        {
            // Grows both arrays by one each call, so txt[i] stays paired with key[i]. It returns
            // the label so calls can be chained.
            localize.txt = localize.txt.Append(label).ToArray();
            localize.key = localize.key.Append(key).ToArray();
            return label;
        }

        // A dialog: a canvas group with a window, its title, a layout helper and a localizer.
        private static GameObject Dialog(string name, Transform parent, string titleKey, out DlgLayoutHelper layout, out LocalizeUI localize)
        {
            GameObject dialog = UI(name, parent, typeof(CanvasGroup), typeof(DlgLayoutHelper), typeof(LocalizeUI));
            layout = dialog.GetComponent<DlgLayoutHelper>();
            localize = dialog.GetComponent<LocalizeUI>();
            // Starts both arrays empty, so each Localize call has arrays to append to.
            localize.txt = new Text[0];
            localize.key = new string[0];
            layout.rtWindow = Rect(UI("Window", dialog.transform));
            // The title shows its raw key until the localizer replaces it.
            layout.rtTitle = Rect(Localize(localize, MakeText("Title", layout.rtWindow, titleKey), titleKey).gameObject);
            // Empty until the login loop or Buttons replaces these arrays.
            layout.rtLabel = new RectTransform[0];
            layout.rtText = new RectTransform[0];
            layout.rtButtons = new RectTransform[0];
            return dialog;
        }

        private static void Buttons(DlgLayoutHelper layout, LocalizeUI localize, params (string name, string key, UnityAction onClick)[] buttons)
        {
            // Replaces rtButtons as a whole, so each dialog needs a single Buttons call. Each
            // caption starts as its key.
            layout.rtButtons = buttons.Select(b => Rect(MakeButton(b.name, layout.rtWindow, b.key, b.onClick).gameObject)).ToArray();
            for (int i = 0; i < buttons.Length; i++)
                Localize(localize, layout.rtButtons[i].GetComponentsInChildren<Text>()[0], buttons[i].key);
        }
    }
}
