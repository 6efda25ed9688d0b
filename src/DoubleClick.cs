/*
 * Forwards a double click on this object to a root-level ModelManager object as a "ToggleAll"
 * message.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DoubleClick : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Static, so every instance shares one lookup; if the object isn't found, a later Start call
    /// retries.
    /// </summary>
    static GameObject modelManager = null;

    // Use this for initialization
    public void Start()
    {
        if (modelManager == null)
        {
            modelManager = GameObject.Find("/ModelManager");
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        int count = eventData.clickCount;
        // Only a count of exactly two triggers; a third quick click reports 3 and is ignored.
        if (count == 2)
        {
            if (modelManager != null)
            {
                modelManager.SendMessage("ToggleAll");
            }
        }
    }

}
