using System.Collections;
using UnityEngine;

/// <summary>
/// Consists of a list of XMLNodes
/// </summary>
public class LocalizationXMLNodeList : ArrayList
{
    /// <summary>
    /// Path lookups cast each indexed element to LocalizationXMLNode.
    /// </summary>
    public LocalizationXMLNodeList()
    {
    }


}
