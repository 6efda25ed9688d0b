/*
 * Builds HTML anchor strings whose links open in a new window.
 */
using UnityEngine;

public static class HtmlHelper
{
    /// <summary>
    /// For example, CreateLink("x", "Go") gives &lt;a href="x" target="_blank"&gt;Go&lt;/a&gt;.
    /// </summary>
    public static string CreateLink(string url, string caption)
    {
        return "<a href=" + Embedd(url) + " target=" + Embedd("_blank") + ">" +
                caption + "</a>";
    }

    public static string Embedd(string s)
    {
        return "\"" + s + "\"";
    }
}
