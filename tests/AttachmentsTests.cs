using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The document list on a 1280 x 720 screen at 96 DPI, shown with a.pdf, b.pdf and c.pdf: the
/// caption is the top 32 px, rows are 32 px below it, and the Open (16..144) and Back (144..272)
/// buttons sit in the bottom 32 px.
/// </summary>
public class AttachmentsTests : UnityTest
{
    private readonly Attachments list;
    private readonly ArrayList docs = new ArrayList();

    public AttachmentsTests()
    {
        new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        ScreenInfo.Reset();
        list = new GameObject("Documents").AddComponent<Attachments>();
        foreach (FieldInfo style in typeof(Attachments).GetFields().Where(f => f.FieldType == typeof(GUIStyle)))
            style.SetValue(list, new GUIStyle());
        list.docPath = "file:///docs";
        list.enabled = false;
        Type document = typeof(Attachments).Assembly.GetType("CadDocument");
        foreach (string file in new[] { "a.pdf", "b.pdf", "c.pdf" })
        {
            object doc = Activator.CreateInstance(document);
            document.GetField("drawingFile").SetValue(doc, file);
            docs.Add(doc);
        }
        Host.Frame();
        list.Show(new Rect(), docs);
    }

    // A left click at a screen point (y up), then a third of a second without input.
    private static void Click(float x, float y)
    {
        Host.mousePosition = new Vector3(x, y, 0);
        Host.mouseButtons[0] = true;
        Host.Frame();
        Host.mouseButtons[0] = false;
        for (int i = 0; i < 20; i++)
            Host.Frame();
    }

    [Fact]
    public void ClickedRowsDocumentOpensAndBackHidesTheList()
    {
        Click(100, 640);
        Click(50, 20);
        Click(200, 20);
        Click(50, 20);
        Assert.Equal(new[] { "file:///docs/b.pdf" }, Host.openedUrls);
        Assert.False(list.enabled);
    }

    [Fact]
    public void EscapeHidesShowBringsBackAndAHeldTouchSelects()
    {
        Host.PressKeys(KeyCode.Escape);
        Host.Frame();
        Assert.False(list.enabled);

        list.Show(new Rect(), docs);
        Host.touches = new[] { new Touch { position = new Vector2(100, 660), phase = TouchPhase.Began } };
        Host.Frame();
        Host.touches[0].phase = TouchPhase.Stationary;
        for (int i = 0; i < 20; i++)
            Host.Frame();
        Host.touches = new Touch[0];
        Click(50, 20);
        Assert.Equal(new[] { "file:///docs/a.pdf" }, Host.openedUrls);

        // Pulled 200 px down past the top and let go, then held again at once: the top row.
        Touch(660, TouchPhase.Began);
        Touch(460, TouchPhase.Moved);
        Touch(460, TouchPhase.Ended);
        Touch(660, TouchPhase.Began);
        for (int i = 0; i < 20; i++)
            Touch(660, TouchPhase.Stationary);
        Host.touches = new Touch[0];
        Click(50, 20);
        Assert.Equal(new[] { "file:///docs/a.pdf", "file:///docs/a.pdf" }, Host.openedUrls);
    }

    private static void Touch(float y, TouchPhase phase)
    {
        Host.touches = new[] { new Touch { position = new Vector2(100, y), phase = phase } };
        Host.Frame();
    }
}
