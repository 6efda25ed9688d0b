/*
 * Tests scene helpers that react to input frame by frame: a popup list drawn by a host component,
 * the W-key wireframe toggle, the CPU saver's idle frame-rate cap and the frame counter, shader
 * blend modes and double-click forwarding. Each test creates its objects, advances the host with
 * frames, key presses or mouse states, and then reads fields or probe records.
 */
using UnityEngine;

/// <summary>
/// Draws a popup list as a scene's OnGUI would: a 100 x 20 button at (10, 10) over entries A, B
/// and C, each 18 px high.
/// </summary>
public class PopupHost : MonoBehaviour
{
    /// <summary>
    /// done is OR-ed, so a true result from any frame stays set; entry -1 means nothing is picked.
    /// </summary>
    public bool show, done;
    public int entry = -1;

    void OnGUI() => done |= Popup.List(new Rect(10, 10, 100, 20), ref show, ref entry, new GUIContent("Pick"),
        new[] { new GUIContent("A"), new GUIContent("B"), new GUIContent("C") }, new GUIStyle());
}

public class SceneHelperTests : UnityTest
{
    private static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Host.Frame();
    }

    [Fact]
    public void PopupListOpensOnRightClickAndKeepsThePickOnRelease()
    {
        PopupHost popup = new GameObject("Popup").AddComponent<PopupHost>();
        void Mouse(int button, bool down, float guiY)
        {
            // Screen y counts up from the bottom of the 720 px screen and GUI y counts down, so
            // GUI y 15 becomes screen y 705, inside the 10 to 30 button.
            Host.mousePosition = new Vector3(50, 720 - guiY, 0);
            Host.mouseButtons[button] = down;
            Host.Frame();
        }

        // A press at GUI y 100 misses the button, so the list stays closed.
        Mouse(1, true, 100);
        Assert.False(popup.show);
        Mouse(1, false, 100);
        Mouse(1, true, 15);
        Assert.True(popup.show);
        // Releasing the right button over the open list at y 40 picks B (index 1), closes it and
        // sets done; hotControl 0 shows no control keeps the mouse.
        Mouse(1, false, 40);
        Assert.Equal((false, 1, true, 0), (popup.show, popup.entry, popup.done, GUIUtility.hotControl));
        // A left click on the button clears the pick back to -1 without opening the list.
        Mouse(0, true, 15);
        Assert.Equal((false, -1), (popup.show, popup.entry));
    }

    [Fact]
    public void WKeyTogglesWireframeForThisCamerasRenderOnly()
    {
        SceneProbe seen = new GameObject("Main Camera", typeof(Camera), typeof(SetWireframe), typeof(SceneProbe)).GetComponent<SceneProbe>();
        Host.Frame();
        Host.PressKeys(KeyCode.W);
        // Outside the camera's rendering, wireframe stays off.
        Assert.False(GL.wireframe);
        Host.PressKeys(KeyCode.W);
        // The probe's five records show wireframe on only for the frames between the two W
        // presses.
        Assert.Equal(new object[] { false, true, true, false, false }, seen.got);
    }

    [Fact]
    public void CPUSaverCapsTheFrameRateWhenIdleAndAKeyLiftsIt()
    {
        CPUSaver saver = new GameObject("CPUSaver").AddComponent<CPUSaver>();
        // After 100 frames the saver is not idle yet; after 140 it caps the rate at 10 while
        // frameRate still reads the measured 60.
        Frames(100);
        Assert.Equal((false, -1), (saver.isIdle, Application.targetFrameRate));
        Frames(40);
        Assert.Equal((true, 10), (saver.isIdle, Application.targetFrameRate));
        Assert.InRange(saver.frameRate, 59, 61);
        Host.PressKeys(KeyCode.Space);
        Assert.Equal((false, -1), (saver.isIdle, Application.targetFrameRate));
    }

    [Fact]
    public void ABuildingModelLiftsTheCapAndFrameCountSkipsIdleFrames()
    {
        CPUSaver saver = new GameObject("CPUSaver").AddComponent<CPUSaver>();
        _FrameCount counter = new GameObject("FrameCount").AddComponent<_FrameCount>();
        // While isIdle is set, the frame counter reports 0 over 140 frames.
        counter.isIdle = true;
        Frames(140);
        Assert.Equal((10, 0f), (Application.targetFrameRate, counter.frameRate));
        counter.isIdle = false;
        try
        {
            // buildingModel keeps the saver from capping; finally resets the static flag so later
            // tests are unaffected.
            GLB.buildingModel = true;
            Frames(140);
            Assert.Equal((false, -1), (saver.isIdle, Application.targetFrameRate));
            Assert.InRange(counter.frameRate, 59, 61);
        }
        finally
        {
            GLB.buildingModel = false;
        }
    }

    [Fact]
    public void RenderModesSetBlendZWriteKeywordsAndQueue()
    {
        Material m = new Material();
        string[] keywords = { "_ALPHATEST_ON", "_ALPHABLEND_ON", "_ALPHAPREMULTIPLY_ON" };
        string Mode(PBRUtils.BlendMode mode)
        {
            PBRUtils.ChangeRenderMode(m, mode);
            // Each result is source blend, destination blend, ZWrite, render queue and the enabled
            // keywords.
            return $"{m.GetInt("_SrcBlend")} {m.GetInt("_DstBlend")} {m.GetInt("_ZWrite")} {m.renderQueue} "
                + string.Join(",", keywords.Where(m.IsKeywordEnabled));
        }

        Assert.Equal("5 10 0 3000 _ALPHABLEND_ON", Mode(PBRUtils.BlendMode.Fade));
        Assert.Equal("1 0 1 2450 _ALPHATEST_ON", Mode(PBRUtils.BlendMode.Cutout));
        Assert.Equal("1 10 0 3000 _ALPHAPREMULTIPLY_ON", Mode(PBRUtils.BlendMode.Transparent));
        // Opaque enables no keyword and sets queue -1, which leaves the queue to the shader.
        Assert.Equal("1 0 1 -1 ", Mode(PBRUtils.BlendMode.Opaque));
    }

    [Fact]
    public void DoubleClickSendsToggleAllToTheModelManager()
    {
        GameObject early = new GameObject("Panel", typeof(DoubleClick));
        Host.Frame();
        // This double click happens before any ModelManager exists, so nothing is recorded.
        Host.Click(early, 2);
        SceneProbe manager = new GameObject("ModelManager").AddComponent<SceneProbe>();
        GameObject panel = new GameObject("Panel", typeof(DoubleClick));
        Host.Frame();
        // A single click sends nothing; only the double click on the new panel arrives.
        Host.Click(panel, 1);
        Host.Click(panel, 2);
        Assert.Equal(new object[] { "ToggleAll" }, manager.got);
    }
}
