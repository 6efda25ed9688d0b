/*
 * XMLNode is a Hashtable mapping keys to strings, nested XMLNodes or XMLNodeLists. GetObject walks
 * a path split on '>': after a key whose value is a list, the next segment is parsed as an index
 * into that list. Example: "items>1>name" takes list items, then element 1, then its name value.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class XMLNode : Hashtable
{
    public XMLNode()
    {
    }

    public XMLNodeList GetNodeList(string path)
    {
        return GetObject(path) as XMLNodeList;
    }

    public XMLNode GetNode(string path)
    {
        return GetObject(path) as XMLNode;
    }

    public string GetValue(string path)
    {
        return GetObject(path) as string;
    }

    private object GetObject(string path)
    {
        string[] segment = path.Split('>');
        XMLNode start = this;
        XMLNodeList list = null;
        bool multiple = false;
        object obj = null;
        for (int i = 0; i < segment.Length; i++)
        {
            if (multiple == true)
            {
                start = (XMLNode)list[int.Parse(segment[i])];
                multiple = false;
            }
            else
            {
                obj = start[segment[i]];
                // Any ArrayList is cast to XMLNodeList, so a plain ArrayList stored under a key
                // throws here.
                if (obj is ArrayList)
                {
                    list = (XMLNodeList)obj;
                    multiple = true;
                }
                else
                {
                    // Only a list lets the walk continue: any other value, including a nested
                    // XMLNode or a null for a missing key, is returned at once and later segments
                    // are ignored.
                    return obj;
                }
            }
        }

        if (multiple == true)
        {
            // A path that ends on a list key returns the list; one that ends on an index returns
            // that element.
            return list;
        }
        return start;
    }
}

public class XMLNodeList : ArrayList
{
    public XMLNodeList()
    {
    }

    /// <summary>
    /// Removes and returns the last item; on an empty list the index -1 throws.
    /// </summary>
    public XMLNode Pop()
    {
        XMLNode item = null;
        item = (XMLNode)this[this.Count - 1];
        this.RemoveAt(this.Count - 1);
        return item;
    }

    /// <summary>
    /// Returns the count after the add.
    /// </summary>
    public int Push(XMLNode item)
    {
        Add(item);
        return this.Count;
    }
}
