/*
 * Plain data holders with public fields and no methods. CadRoot and CadChild carry the same set of
 * fields in a different order, and CadDocument pairs a drawing file with an order number.
 */
using UnityEngine;

internal class CadRoot
{
    public string displayName;
    /// <summary>
    /// Text fields with an initializer start as empty strings, while displayName, dataType and
    /// isBuyPart stay null until assigned.
    /// </summary>
    public string description = string.Empty;
    public string dataType;
    /// <summary>
    /// isBuyPart is held as a string, not a bool, so any check on it is a text comparison.
    /// </summary>
    public string isBuyPart;
    public int drawCalls;
    public int verts;
    public int tris;
    public string dimension = string.Empty;
    public string dimensionFormated = string.Empty;
    /// <summary>
    /// The unit fields default to "mm" and "g"; the matching values and formatted values start
    /// empty.
    /// </summary>
    public string dimensionUnit = "mm";
    public string weight = string.Empty;
    public string weightFormated = string.Empty;
    public string weightUnit = "g";
    public string orderNumber = string.Empty;
    public bool hasDocuments;
}

internal class CadChild
{
    public string displayName;
    public string dataType;
    public string isBuyPart;
    public int drawCalls;
    public int verts;
    public int tris;
    public bool hasDocuments;
    public string description = string.Empty;
    public string orderNumber = string.Empty;
    public string dimension = string.Empty;
    public string dimensionFormated = string.Empty;
    public string dimensionUnit = "mm";
    public string weightFormated = string.Empty;
    public string weight = string.Empty;
    public string weightUnit = "g";
}

internal class CadDocument
{
    public string drawingFile;
    public string orderNumber;
}
