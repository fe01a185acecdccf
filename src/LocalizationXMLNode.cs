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
        string[] objs = path.Split(">".ToCharArray()[0]);
		object o;
		
        LocalizationXMLNode parentNode = this;
		LocalizationXMLNodeList parentList = null;
		
		bool lastWasList = false;
		
        for (int i = 0; i < objs.Length; i++)
        {
            if (lastWasList) {
				// The segment after a list must parse as an int, and that element must be an
				// entry, or this throws.
				o = parentNode = (LocalizationXMLNode)parentList[int.Parse(objs[i])];
				lastWasList = false;
			} else {
				// A missing key yields null from Hashtable, which ends the search here.
				o = parentNode[objs[i]];
				if (o is ArrayList) {
					parentList = (LocalizationXMLNodeList)o;
					lastWasList = true;
				} else {
					// A non-list value before the last segment ends the search early: the prefix
					// reached is logged and that value returned.
					if (i != objs.Length - 1) {
						string sf = System.String.Empty;
						
						for (int j = 0; j <= i; j++) {
							sf = sf + ">" + objs[j];
						}
						
						Debug.Log("xml path search truncated. Wanted: " + path + " got: " + sf);
					}
				
					return (object)o;
				}
			}
        }
        
		if (lastWasList) {
			return parentList;
		}
		
        return (object)parentNode;
    }

}
