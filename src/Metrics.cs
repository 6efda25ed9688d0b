/*
 * Static sizes shared by the GUI code; TreeNode and TreeView read ctlHeight and smallFontSize.
 */
using UnityEngine;

public static class Metrics
{
	public static int ctlHeight;
    public static int btnHeight;
    public static int btnBorder = 0;
    public static int fontSize;
    public static int smallFontSize;
}
