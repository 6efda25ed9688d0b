/*
 * Checks that LocalizeUI fills its Text labels, paired with keys by index, in the host's system
 * language on the first frame and then removes itself. It also checks that LNG.Init and LNG.Get
 * resolve keys again after the language changes, with marked fallbacks for keys that are unknown.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageTests : UnityTest
{
    [Fact]
    public void LocalizeUIFillsItsLabelsInTheSystemLanguage()
    {
        Host.language = SystemLanguage.German;
        GameObject dialog = new GameObject("Dialog");
        Text company = new GameObject("Company", typeof(Text)).GetComponent<Text>();
        Text unknown = new GameObject("Unknown", typeof(Text)).GetComponent<Text>();
        LocalizeUI localize = dialog.AddComponent<LocalizeUI>();
        localize.txt = new[] { company, unknown };
        // The second key has no entry, so its label gets the not-found marker instead of a
        // translation.
        localize.key = new[] { "MNU_COMPANY", "MNU_X" };

        Host.Frame();

        Assert.Equal("Katalog:", company.text);
        Assert.Equal("***MNU_X not found!***", unknown.text);
        Assert.Null(dialog.GetComponent<LocalizeUI>());

        Host.language = SystemLanguage.French;
        LNG.Init();
        Assert.Equal("Catalog:", LNG.Get("MNU_COMPANY", "Company"));
        Assert.Equal("***MNU_X***", LNG.Get("MNU_X"));
    }

    [Fact]
    public void UnbalancedLocalizeUISetsNoLabel()
    {
        Text label = new GameObject("Label", typeof(Text)).GetComponent<Text>();
        LocalizeUI localize = label.gameObject.AddComponent<LocalizeUI>();
        localize.txt = new[] { label };
        // One label but no keys, so the arrays differ in length and the label keeps its empty
        // text.
        localize.key = new string[0];

        Host.Frame();

        Assert.Equal(string.Empty, label.text);
    }
}
