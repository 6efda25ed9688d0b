// Draws a mouse-activated dropdown list

using UnityEngine;

public class Popup
{
    /// <summary>
    /// A fixed hash lets GetControlID return the same ID for this control on every OnGUI event.
    /// </summary>
    static int popupListHash = "PopupList".GetHashCode();

    // Call this in OnGUI to draw the popup list.
    // Pass in:
    //    position - The Rect to derive the list popup's position. Normally the same rect passed to GUI.Label() or GUI.Button() that detects mouse activation.
    //    showList - Whether to show or hide the list. Pass in a var that you will consistently reference on all controls.
    //    listEntry - The index of the list entry that the user selected. The popup list has its own event processing that can set its own GUI.changed flag, so you have to check this var instead.
    //    buttonContent - The content used in the popup button.
    //    listContent - The content displayed in the popup list.
    //    listStyle - The style used to display the popup list. Typically, this is a style with normal.background set to a grey texture and the onNormal.background set to a white texture.
    public static bool List(Rect position, ref bool showList, ref int listEntry, GUIContent buttonContent, GUIContent[] listContent, GUIStyle listStyle )
    {
        // The string style names are looked up as "button" and "box" in the current GUI skin.
        return List (position, ref showList, ref listEntry, buttonContent, listContent, "button", "box", listStyle);
    }

    // Call this starting in OnGUI to draw the popup list. This version lets you specify the GUIStyle to be used as the background box.
    // Pass in:
    //    position - The Rect to derive the list popup's position. Normally the same rect passed to GUI.Label() or GUI.Button() that detects mouse activation.
    //    showList - Whether to show or hide the list. Pass in a var that you will consistently reference on all controls.
    //    listEntry - The index of the list entry that the user selected. The popup list has its own event processing that can set its own GUI.changed flag, so you have to check this var instead.
    //    buttonContent - The content used in the popup button.
    //    listContent - The content displayed in the popup list.
    //    buttonStyle - The style used for the popup button.
    //    boxStyle - The style used as the background for the popup list. Normally this is GUIStyle.none or a style with normal.background set to a grey texture.
    //    listStyle - The style used to display the popup list. Typically, this is a style with normal.background set to a grey texture and the onNormal.background set to a white texture.
    public static bool List (Rect position, ref bool showList, ref int listEntry, GUIContent buttonContent, GUIContent[] listContent, GUIStyle buttonStyle, GUIStyle boxStyle, GUIStyle listStyle)
    {
        int controlID = GUIUtility.GetControlID (popupListHash, FocusType.Passive);
        bool done = false;

        // GetTypeForControl routes mouse events to this control while it holds hotControl, even
        // outside its rect.
        switch (Event.current.GetTypeForControl(controlID))
        {
        case EventType.MouseDown:
            // If the mouse is inside the button, we "own" the mouse.
           if (Event.current.button == 1)
           {
               if (position.Contains (Event.current.mousePosition))
               {
                   GUIUtility.hotControl = controlID;
                   showList = true;
               }
           }
            else
            {
                if ( Event.current.button == 0)
                {
                    // A left press anywhere clears the selection to -1, so the grid starts with no
                    // entry highlighted.
                    listEntry = -1;
                }
            }
                
            break;

        case EventType.MouseUp:
            // If we have the mouse, let go of it.
            if (showList)
            {
                // Any mouse-up while the list is open ends it, whether or not the entry changed.
                GUIUtility.hotControl = 0;
                done = true;
            }
            break;
        }

        GUI.Label (position, buttonContent, buttonStyle);

        if (showList)
        {
            // The list overlays the button at the same origin. Its row height comes from the first
            // entry, so listContent must not be empty.
            Rect listRect = new Rect (position.x, position.y,
                                     position.width, listStyle.CalcHeight(listContent[0], 1.0f) * listContent.Length);

            GUI.Box (listRect, "", boxStyle);
            listEntry = GUI.SelectionGrid (listRect, listEntry, listContent, 1, listStyle);
        }
        if (done)
        {
            // The list is hidden only after SelectionGrid has run, so the pick made on this
            // mouse-up is still recorded.
            showList = false;
        }

        return done;	// Returns true if the user has selected a new entry.
    }
}
