/*
 * Moves keyboard focus through inputFields: Tab, Return or keypad Enter go forward and Shift+Tab
 * goes back, wrapping at both ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabHandler : MonoBehaviour
{
    public InputField[] inputFields;

    /// <summary>
    /// activeId changes only here, so it tracks the field this script last activated, not one the
    /// user clicked into.
    /// </summary>
    private int activeId;

    private void Update()
    {
        // An empty array returns early, which keeps the modulo below from dividing by zero.
        if (inputFields.Length == 0)
            return; 
        if ((Input.GetKey(KeyCode.LeftShift) ||
            (Input.GetKey(KeyCode.RightShift))))
        {
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                activeId--; 
                if (activeId < 0)
                {
                    activeId = inputFields.Length - 1;
                }

                inputFields[activeId].ActivateInputField();

                // Returning stops the same Shift+Tab press from also running the forward step
                // below.
                return;
            }
        }

        if ((Input.GetKeyDown(KeyCode.Tab)) ||
            (Input.GetKeyDown(KeyCode.Return)) || 
            (Input.GetKeyDown(KeyCode.KeypadEnter)))
        {
            activeId++;
            // Example with three fields: activeId 2 becomes 3, and 3 % 3 wraps it back to 0.
            activeId = activeId % inputFields.Length;

            inputFields[activeId].ActivateInputField();
        }
    }
}
