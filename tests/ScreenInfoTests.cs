/*
 * Checks how ScreenInfo derives DPI, device class, control height and font size from the host's
 * screen size and DPI, and how scaler components and resolution switching apply them. SetScreen
 * changes the host screen, adds a main camera when none exists and resets ScreenInfo so the values
 * are recomputed. Scaler components pick up the new values on the next frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenInfoTests : UnityTest
{
    private static void SetScreen(int width, int height, float dpi)
    {
        (Host.width, Host.height, Host.dpi) = (width, height, dpi);
        if (!Camera.main)
            new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        ScreenInfo.Reset();
    }

    /// <summary>
    /// Builds a RectTransform with the given size and x offset to serve as scaler input.
    /// </summary>
    private static RectTransform Rt(float width, float height, float x = 0)
    {
        RectTransform rt = new GameObject("Rect", typeof(RectTransform)).GetComponent<RectTransform>();
        (rt.sizeDelta, rt.anchoredPosition) = (new Vector2(width, height), new Vector2(x, 0));
        return rt;
    }

    [Fact]
    public void UnknownDpiSizesControlsAndFontsAndTheUIScalesByControlHeight()
    {
        // A 30 in tablet at the fallback 96 DPI fits more than 25 controls of 8.5 mm on its
        // 1500 px side, so a control is 1500 / 25 = 60 px: twice the 30 px the UI is made for.
        SetScreen(1920, 1500, 0);
        Assert.Equal((96f, true, 60f, 27), (ScreenInfo.GetDPI(), ScreenInfo.IsTablet(), ScreenInfo.GetCtlHeight(), ScreenInfo.GetFontSize()));
        // Metrics take the 60 px for both control and button height.
        Assert.Equal((60, 60, 45, 30), (Metrics.ctlHeight, Metrics.btnHeight, Metrics.fontSize, Metrics.smallFontSize));

        ButtonXXX button = new GameObject("Button").AddComponent<ButtonXXX>();
        (button.rtToggle, button.rtSelect, button.rtOverlay) = (Rt(0, 0), Rt(0, 0), Rt(0, 0));
        ScaleDropdown dropdown = new GameObject("Dropdown").AddComponent<ScaleDropdown>();
        (dropdown.rtMenuPanel, dropdown.rtMenuPrev, dropdown.rtMenuNext) = (Rt(100, 20), Rt(10, 10, -50), Rt(10, 10, 50));
        dropdown.txtMenuText = new GameObject("Text", typeof(Text)).GetComponent<Text>();
        MenuScaler menu = new GameObject("Quality").AddComponent<MenuScaler>();
        (menu.rtMenuPanel, menu.rtMenuPrev, menu.rtMenuNext) = (Rt(100, 20), Rt(10, 10, -50), Rt(10, 10, 50));
        menu.txtMenuText = new GameObject("Text", typeof(Text)).GetComponent<Text>();
        // changeSize false keeps MenuScaler's panel at its own 100 x 20, while ScaleDropdown
        // doubles its panel to 200 x 40.
        menu.changeSize = false;
        Host.Frame();

        // The toggle becomes a square of control height, 60 px, at x 30; the overlay is half that,
        // 30 px, offset by (-15, 15).
        Assert.Equal((new Vector2(60, 60), new Vector2(30, 0), new Vector2(30, 30), new Vector2(-15, 15)),
            (button.rtToggle.sizeDelta, button.rtToggle.anchoredPosition, button.rtOverlay.sizeDelta, button.rtOverlay.anchoredPosition));
        Assert.Equal((new Vector2(GLB.listSize, 60), new Vector2(60 - GLB.listSize / 2, 0)), (button.rtSelect.sizeDelta, button.rtSelect.anchoredPosition));
        foreach ((Vector2 panel, RectTransform[] rt, Text text) in new[]
            {
                (new Vector2(200, 40), new[] { dropdown.rtMenuPanel, dropdown.rtMenuPrev, dropdown.rtMenuNext }, dropdown.txtMenuText),
                (new Vector2(100, 20), new[] { menu.rtMenuPanel, menu.rtMenuPrev, menu.rtMenuNext }, menu.txtMenuText),
            })
        {
            // The arrows become 20 x 20 and move from -50 and 50 to -100 and 100, double their
            // offsets, and the text takes font size 27.
            Assert.Equal((panel, new Vector2(20, 20), new Vector2(-100, 0), new Vector2(100, 0), 27),
                (rt[0].sizeDelta, rt[1].sizeDelta, rt[1].anchoredPosition, rt[2].anchoredPosition, text.fontSize));
        }
    }

    [Fact]
    public void PhoneAndPortraitTabletResolutionSwitchAndHelpers()
    {
        // 1280 x 720 at 400 DPI is a 3.7 in phone: controls of 5 mm.
        SetScreen(1280, 720, 400);
        Assert.True(ScreenInfo.IsPhone());
        // 400 / 25.4 is 15.75 dots per mm, times 5 mm gives 78.74 px.
        Assert.Equal(400 / 25.4f * 5, ScreenInfo.GetCtlHeight(), 3);

        // 1600 x 2560 at 200 DPI is a 15 in tablet held upright: controls of 8.5 mm, the short
        // side fitting fewer than 25.
        SetScreen(1600, 2560, 200);
        // The maximum size puts the longer side first, so the upright 1600 x 2560 screen reports
        // 2560 x 1600.
        Assert.Equal((false, 2560, 1600, true), (ScreenInfo.IsPhone(), ScreenInfo.GetMaxWidth(), ScreenInfo.GetMaxHeight(), ScreenInfo.ScreenChangeSupported()));
        // 200 / 25.4 is 7.87 dots per mm, times 8.5 mm gives 66.93 px.
        Assert.Equal(200 / 25.4f * 8.5f, ScreenInfo.GetCtlHeight(), 3);
        // The watcher recomputes the metrics after each switch; the full size is kept meanwhile.
        new GameObject("Watcher").AddComponent<ScreenResoltionChanged>().receiver = new GameObject[0];
        Host.Frame();
        // Half resolution halves the maximum 2560 x 1600 to 1280 x 800 and leaves full screen;
        // maximum restores 2560 x 1600 in landscape.
        ScreenInfo.SetHalfResolution();
        Host.Frame();
        Assert.Equal((1280, 800, false, false), (Host.width, Host.height, Host.fullScreen, ScreenInfo.IsMaximized()));
        // Screen size is the diagonal in pixels over DPI: sqrt(1280² + 800²) = 1509.4, divided by
        // 200 gives 7.55 in.
        Assert.Equal(Mathf.Sqrt(1280 * 1280 + 800 * 800) / 200, ScreenInfo.GetScreenSize(), 3);
        ScreenInfo.SetMaximumResolution();
        Host.Frame();
        Assert.Equal((2560, 1600, true, true), (Host.width, Host.height, Host.fullScreen, ScreenInfo.IsMaximized()));
        Assert.Equal(Mathf.Sqrt(2560 * 2560 + 1600 * 1600) / 200, ScreenInfo.GetScreenSize(), 3);

        // Every field is scaled by the factor; without one, the result here is doubled.
        Assert.Equal(new Rect(3, 6, 9, 12), ScreenInfo.Rect(new Rect(2, 4, 6, 8), 1.5f));
        Assert.Equal(new Rect(4, 8, 12, 16), ScreenInfo.Rect(new Rect(2, 4, 6, 8)));
        // GUI y is the screen height less screen y: 1600 - 30 = 1570.
        Assert.Equal(new Vector2(10, 1570), ScreenInfo.ScreenToGuiPoint(new Vector2(10, 30)));
        Assert.Equal(24, ScreenInfo.GetTextWidth(new Font(), "ab\tc"));

        GameObject panel = new GameObject("Panel", typeof(Text));
        new GameObject("Label", typeof(Text)).transform.SetParent(panel.transform);
        // Every Text under the panel, the panel's own included, gets font size 30.
        ScreenInfo.UpdateTextUI(panel);
        Assert.All(panel.GetComponentsInChildren<Text>(), t => Assert.Equal(30, t.fontSize));
    }
}
