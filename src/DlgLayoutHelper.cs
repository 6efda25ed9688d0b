/*
 * Sizes and stacks the parts of a dialog window once at startup, using a control height and font
 * size taken from ScreenInfo. Start first counts how many control-height rows the optional parts
 * need and sizes the window to that count, capped by the camera size. It then moves a y cursor
 * downward from the top, placing the title, label/text pairs, message, dropdown, menu and input
 * field in that order. Last, it spreads the buttons in one row beneath them.
 */
using UnityEngine;
using UnityEngine.UI;

public class DlgLayoutHelper : MonoBehaviour
{
    public RectTransform rtWindow;
    public RectTransform rtTitle;
    /// <summary>
    /// rtLabel is indexed with the same index as rtText, so it needs at least as many entries.
    /// </summary>
    public RectTransform[] rtLabel;
    public RectTransform[] rtText;
    public RectTransform[] rtButtons;
    public RectTransform rtMessage;
    public RectTransform rtDropdown;
    public RectTransform rtDropdownTemplate;
    public RectTransform rtDropdownContentItem;
    public RectTransform rtMenu;

    public RectTransform rtInput;
    public Text inputPlaceholder;
    public Text inputText;
    public InputField inputField;

    private float ctlHeight;
    private int fontSize;

    private float width;
    private float height;
    private float windowWidth;

    // Use this for initialization
    void Start()
    {
        // ScreenInfo is initialised before its control height and font size are read; every size
        // below is derived from those two values.
        ScreenInfo.Init();

        ctlHeight = ScreenInfo.GetCtlHeight();
        fontSize = ScreenInfo.GetFontSize();

        // Width is the smaller of the screen width and 50 times the font size; for example,
        // fontSize 20 on a 1920-pixel screen gives 1000.
        width = Mathf.Min(Camera.main.pixelWidth, 50 * fontSize);

        // Two text fields give 3 + 2*2 + 1 = 8 rows; with no text fields, a dropdown and an input
        // give 3 + 4 + 2 = 9.
        int rows = 3;
        if (rtText.Length > 0)
        {
            rows += (rtText.Length * 2) + 1;
        }
        else
        {
            rows += 3 + 1;
            if (rtDropdown != null)
            {
                rows++;
            }
            if (rtInput != null)
            {
                rows++;
            }
        }

        // For example, 8 rows at a control height of 40 give 320, unless the screen is shorter.
        height = Mathf.Min(Camera.main.pixelHeight, rows * ctlHeight);

        rtWindow.sizeDelta = new Vector2(width, height);
        // Removes one control height of margin from each side; every part placed below uses this
        // inner width.
        width -= ctlHeight * 2;
        windowWidth = width;
        Debug.Log(windowWidth);

        Text text;

        text = rtTitle.GetComponent<Text>();
        text.fontSize = fontSize * 2;
        // y is a running cursor that each part lowers by the space it takes; the two-control-tall
        // title sits one control below half the window height.
        float y = height / 2 - ctlHeight * 1;
        rtTitle.sizeDelta = new Vector2(width, ctlHeight * 2);
        rtTitle.anchoredPosition = new Vector2(0, y);

        if (rtText.Length > 0)
        {
            for (int i = 0; i < rtText.Length; i++)
            {
                // Each pass lowers y by two control heights in total (1, then 1/2, then 1/2),
                // matching the two rows per text field counted above.
                y -= ctlHeight;

                text = rtLabel[i].GetComponent<Text>();
                text.fontSize = fontSize;
                rtLabel[i].sizeDelta = new Vector2(width, ctlHeight);
                rtLabel[i].anchoredPosition = new Vector2(0, y);

                // Every Text child gets the font size, not only the first one.
                Text[] texts = rtText[i].GetComponentsInChildren<Text>();
                for (int j = 0; j < texts.Length; j++)
                {
                    texts[j].fontSize = fontSize;
                }
                y -= ctlHeight / 2;
                rtText[i].sizeDelta = new Vector2(width, ctlHeight);
                rtText[i].anchoredPosition = new Vector2(0, y);

                y -= ctlHeight / 2;
            }
        }

        if (rtMessage != null)
        {
            // The message box is three controls tall, centred 1.5 controls below the cursor, and
            // the cursor then drops by the full three.
            rtMessage.sizeDelta = new Vector2(width, ctlHeight * 3);
            rtMessage.anchoredPosition = new Vector2(0, y - ctlHeight * 1.5f);
            text = rtMessage.GetComponent<Text>();
            text.fontSize = fontSize * 2;
            y -= ctlHeight * 3;
        }

        if (rtDropdown != null)
        {
            rtDropdown.sizeDelta = new Vector2(width, ctlHeight);
            rtDropdown.anchoredPosition = new Vector2(0, y);

            Dropdown dd = rtDropdown.GetComponent<Dropdown>();
            if (dd != null)
            {
                dd.captionText.fontSize = fontSize;
                dd.itemText.fontSize = fontSize;

                if (rtDropdownTemplate != null)
                {
                    // The dropdown list template is made tall enough for all options at one
                    // control height each; its width is kept. For example, 5 options at a control
                    // height of 40 give 200.
                    rtDropdownTemplate.sizeDelta = new Vector2(rtDropdownTemplate.sizeDelta.x, dd.options.Count * ctlHeight);
                }
            }
            y -= ctlHeight;
        }

        if (rtDropdownContentItem != null)
        {
            // Only the height of the dropdown content item changes; its width is kept.
            rtDropdownContentItem.sizeDelta = new Vector2(rtDropdownContentItem.sizeDelta.x, ctlHeight);
        }

        if (rtMenu != null)
        {
            Debug.Log(windowWidth);
            // The menu uses windowWidth and does not lower y, so an input field that follows is
            // placed at the same y.
            rtMenu.sizeDelta = new Vector2(windowWidth, ctlHeight);
            rtMenu.anchoredPosition = new Vector2(0, y);
        }

        if (rtInput != null)
        {
            rtInput.sizeDelta = new Vector2(width, ctlHeight);
            rtInput.anchoredPosition = new Vector2(0, y);

            // The field is prefilled with the sender mail from GLB.modelData. Any exception here,
            // such as one from an unassigned reference, is logged with this object's name, and the
            // button layout still runs.
            try
            {
                inputPlaceholder.text = string.Empty;
                inputPlaceholder.fontSize = fontSize;
                inputText.text = GLB.modelData.sender_mail;
                inputText.fontSize = fontSize;
                inputField.text = GLB.modelData.sender_mail;
            }
            catch (System.Exception ex)
            {
                Debug.Log(name + ", " + ex.Message);
            }
            y -= ctlHeight;
        }

        // Each button gets a slot five controls wide and is one control narrower than the slot. xx
        // starts half the total slot width to the left and is shifted half a slot for odd counts.
        // With 3 buttons and a control height of 40: the slot is 200, xx starts at -300 + 100 =
        // -200, and the x positions are -200, 0 and 200.
        float x = ctlHeight * 5;
        float xx = -(x * (rtButtons.Length / 2f));
        if ((rtButtons.Length % 2) == 1)
        {
            xx += x / 2;
        }
        // The buttons go two control heights below the last part placed.
        y -= ctlHeight * 2;
        for (int i = 0; i < rtButtons.Length; i++)
        {
            rtButtons[i].sizeDelta = new Vector2(x - ctlHeight, ctlHeight);
            rtButtons[i].anchoredPosition = new Vector2(xx, y);
            xx += x;

            Text[] texts = rtButtons[i].GetComponentsInChildren<Text>();
            for (int j = 0; j < texts.Length; j++)
            {
                texts[j].fontSize = fontSize;
            }
        }

    }
}
