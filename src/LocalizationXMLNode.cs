using System.Collections;
using UnityEngine;

/// <summary>
/// An entry in a localization XML data file
/// </summary>
public class LocalizationXMLNode : Hashtable
{
    public LocalizationXMLNode()
    {

    }

    /// <param name="path">The path to look for in the hashtable.</param>
    /// <summary>
    /// Returns XMLNodeList from a given path
    /// </summary>
    public LocalizationXMLNodeList GetNodeList(string path)
    {
        return (LocalizationXMLNodeList)this.GetObject(path);
    }

	
    /// <param name="path">The path to look for in the hashtable.</param>
    /// <summary>
    /// Returns XMLNode found in the hashtable for a given path
    /// </summary>
    public LocalizationXMLNode GetNode(string path)
    {
        return (LocalizationXMLNode)this.GetObject(path);
    }

    /// <param name="path">The path to look for in the hashtable.</param>
    /// <summary>
    /// Returns string value found in the hashtable for a given path
    /// </summary>
    public string GetValue(string path)
    {
        return GetObject(path) as string;
    }

    /// <summary>
    /// For "a&gt;0&gt;b", key a gives a list, 0 indexes it, and b is looked up in that entry.
    /// </summary>
    private object GetObject(string path)
    {
        string[] segments = path.Split(">".ToCharArray()[0]);
		object value;
		
        LocalizationXMLNode parentNode = this;
		LocalizationXMLNodeList parentList = null;
		
		bool lastWasList = false;
		
        for (int i = 0; i < segments.Length; i++)
        {
            if (lastWasList) {
				// The segment after a list must parse as an int, and that element must be an
				// entry, or this throws.
				value = parentNode = (LocalizationXMLNode)parentList[int.Parse(segments[i])];
				lastWasList = false;
			} else {
				// A missing key yields null from Hashtable, which ends the search here.
				value = parentNode[segments[i]];
				if (value is ArrayList) {
					parentList = (LocalizationXMLNodeList)value;
					lastWasList = true;
				} else {
					// A non-list value before the last segment ends the search early: the prefix
					// reached is logged and that value returned.
					if (i != segments.Length - 1) {
						string reachedPath = System.String.Empty;
						
						for (int j = 0; j <= i; j++) {
							reachedPath = reachedPath + ">" + segments[j];
						}
						
						Debug.Log("xml path search truncated. Wanted: " + path + " got: " + reachedPath);
					}
				
					return value;
				}
			}
        }
        
		if (lastWasList) {
			return parentList;
		}
		
        return parentNode;
    }

}
