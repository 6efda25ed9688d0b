/*
 * A MonoBehaviour holding three RectTransform references, with empty Start and Update, so it has
 * no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO.Compression;

public class DropdownLayout : MonoBehaviour
{
    public RectTransform rtDropdown;
    public RectTransform rtDropdownContent;
    public RectTransform rtDropdownContentItem;    

    private void Start()
    {
    }

    private void Update()
    {
    }
}
