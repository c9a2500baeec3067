/*
 * Holds a profile's id and name, either given directly or read from the "id" and "name" keys of a
 * Hashtable.
 */
using System.Collections;
using UnityEngine;


public class FBProfile
{
	private string mID = string.Empty;
    private string mName = string.Empty;
	
	private Hashtable mHashtable;
	
	public FBProfile(string id, string name)
	{
		mID = id;
        mName = name;
	}
	
	public FBProfile(Hashtable hashtable)
	{
		mHashtable = hashtable;
		// A missing key or a non-string value leaves the field null.
		mID = hashtable["id"] as string;
        mName = hashtable["name"] as string;
	}
	
	public string id { get { return mID; } }
	
	public string name { get { return mName; } }
	
	public object GetObject(string name)
	{
		// Gives access to any other key of the Hashtable passed to the constructor.
		return mHashtable[name];
	}
}
