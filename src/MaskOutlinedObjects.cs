using UnityEngine;

/// <summary>
/// Image effect that outlines the masked objects on the camera it is added to; thickness is the
/// outline width in pixels. Rendering is not rebuilt here, so it draws nothing.
/// </summary>
public class MaskOutlinedObjects : MonoBehaviour
{
    public float thickness = 1;
}
