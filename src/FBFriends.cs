/*
 * Wraps a list of FBProfile objects, offering a count and lookup by index.
 */
using System.Collections.Generic;
using UnityEngine;

public class FBFriends {
	private List<FBProfile> mProfileList = new List<FBProfile>();
	
	public FBFriends(List<FBProfile> profileList)
	{
		mProfileList = profileList;
	}
	
	public int GetFriendCount()
	{
		return mProfileList.Count;
	}
	
	public FBProfile GetFriend(int index)
	{
		return mProfileList[index];
	}
}
