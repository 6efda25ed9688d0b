/*
 * Declares two plain data holders with no behaviour: one for three material variants plus a
 * batching flag, and one for a scene object's renderers, materials, bounds, positions and mesh.
 */
using UnityEngine;

public class MaterialInfo
{
    public Material materialORG;
    public Material materialGreenish;
    public Material materialTransparent;
    public bool isBatchable;
}

public class ElementInfo
{
    public GameObject gameObject;
    public MeshRenderer[] renderers;
    public MaterialInfo[] materials;
    public Bounds bounds;
    public Vector3 originalPosition;
    public Vector3 explode;
    public Mesh mesh;
}
