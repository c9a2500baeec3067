/*
 * Static cache that loads textures and NGUI atlases once and applies them to sprites and
 * renderers. InitResource fills the digit textures and the two item atlases; every other method
 * reads those dictionaries and fails on a missing key if it has not run. SetItemPic reads item
 * data from TeamManager.DItems to choose an atlas and a sprite name. SetNumberTexture shows a
 * two-digit number on two child renderers. The face-picture methods find children by the names in
 * playerPicPart and either fill or blank them.
 */
using UnityEngine;
using System.Collections.Generic;

public static class TextureManager
{
	static int[] dressKind = new int[] {2, 5, 1, 6, 3};
	static string[] avatarPart = new string[] {"Body", "Head", "Hair", "Cloth", "HandItem", "HeadItem", "LegItem", "Shoes"};
	static string[] playerPicPart = new string[] {"Head", "HeadItem", "Hair", "Cloth", "FBPic", "Quality"};

	public static Dictionary<string, UIAtlas> ItemAltas = new Dictionary<string, UIAtlas>(2);
	public static Dictionary<int, Texture> NumberTextures = new Dictionary<int, Texture>(10);
	public static Dictionary<string, Texture> PlayerTexutres = new Dictionary<string, Texture>(256);
	public static Dictionary<string, Texture2D> FBImages = new Dictionary<string, Texture2D>();
	
	public static void InitResource()
	{
		// The digits load only into an empty dictionary. The atlas entries are added on every
		// call, and Dictionary.Add throws on an existing key, so InitResource must run only once.
		if(NumberTextures.Count == 0)
		{
			int i;
			for(i = 0; i < 10; i++)
			{
				Texture n = (Texture)Resources.Load(string.Format("Textures/Numbers/{0}", i));
				NumberTextures.Add(i, n);
			}
		}
		GameObject g = (GameObject)Resources.Load("Textures/Ui_info/UI_Item", typeof(GameObject));
		UIAtlas atlas = g.GetComponent<UIAtlas>();
		ItemAltas.Add("UI_Item", atlas);
		g = (GameObject)Resources.Load("Textures/Ui_info/UI_Item_2");
		atlas = g.GetComponent<UIAtlas>();
		ItemAltas.Add("UI_Item_2", atlas);
	}
	
	/// <summary>
	/// A null sprite is ignored, and an unknown id clears the sprite name. A known item uses its
	/// PictureNo when that is positive and its ID otherwise: ID 12 with PictureNo 0 gives
	/// "ui_item_12", and PictureNo 40 gives "ui_item_40".
	/// </summary>
	public static void SetItemPic(UISprite sprite ,int id)
	{
		if(sprite)
		{
			if(TeamManager.DItems.ContainsKey(id))
			{
				sprite.atlas = getItemAtlas(TeamManager.DItems[id].Kind);
				int n = TeamManager.DItems[id].ID;
				if(TeamManager.DItems[id].PictureNo > 0)
				{
					n = TeamManager.DItems[id].PictureNo;
				}
				sprite.spriteName = "ui_item_" + n.ToString();
			}
			else
			{
				sprite.spriteName = string.Empty;
			}
		}
	}

	/// <summary>
	/// Kinds 1 and 4 use the UI_Item_2 atlas; every other kind, including unknown ones, uses
	/// UI_Item.
	/// </summary>
	static UIAtlas getItemAtlas(int kind)
	{
		if(kind == 1 || kind == 4)
			return ItemAltas["UI_Item_2"];

		return ItemAltas["UI_Item"];
	}
	
	/// <summary>
	/// Num_1 gets the tens digit and Num_2 the ones digit: 23 shows 2 and 3, and 7 shows 0 and 7.
	/// NumberTextures holds only keys 0 to 9, so no must stay within 0..99.
	/// </summary>
	public static void SetNumberTexture(GameObject player, int no)
	{
		Transform t1 = player.transform.FindChild("Num_1");
		GameObject n = t1 ? t1.gameObject : null;
		if(n)
		{
			int id = 0;
			if(no >= 10)
				id = no / 10;
			// The texture is reassigned only when its name differs from the digit. This works
			// because each digit texture was loaded from a file named after that digit.
			if(n.GetComponent<Renderer>().material.mainTexture.name != id.ToString())
			{
				n.GetComponent<Renderer>().material.mainTexture = NumberTextures[id];
			}
		}
		Transform t2 = player.transform.FindChild("Num_2");
		GameObject c = t2 ? t2.gameObject : null;
		if(c)
		{
			int id = no % 10;
			if(c.GetComponent<Renderer>().material.mainTexture.name != id.ToString())
			{
				c.GetComponent<Renderer>().material.mainTexture = NumberTextures[id];
			}
		}
	}

	/// <summary>
	/// Blanks every sprite part and removes the FBPic texture; children that are not found are
	/// skipped.
	/// </summary>
	public static void SetClearFacePicture(GameObject pic)
	{	
		int i;
		for(i = 0; i < playerPicPart.Length; i++)
		{
			Transform n = pic.transform.FindChild(playerPicPart[i]);
			if(n)
			{
				switch(i)
				{
				case 0://"Head"
				case 1://"HeadItem"
				case 2://"Hair"
				case 3://"Cloth"
				case 5://"Quality"
					n.gameObject.GetComponent<UISprite>().spriteName = string.Empty;
					break;
				case 4://"FBPic"
					n.gameObject.GetComponent<UITexture>().mainTexture = null;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Fills each part from the arguments. A negative HeadItem blanks that sprite, and Quality has
	/// no case, so it keeps its current sprite. FBPic is shown only when id is at most 5 and the
	/// fbid image is already in FBImages; otherwise it is cleared.
	/// </summary>
	static void SetFacePicture(GameObject pic ,int jersey ,int face ,int HeadItem ,int Hair ,int id ,string fbid)
	{
		int i;
		for(i = 0; i < playerPicPart.Length; i++)
		{
			Transform n = pic.transform.FindChild(playerPicPart[i]);
			if(n)
			{
				switch(i)
				{
				case 0://"Head"
					n.gameObject.GetComponent<UISprite>().spriteName = "Head_" + face.ToString();
					break;
				case 1://"HeadItem"
					if(HeadItem >= 0)
					{
						n.gameObject.GetComponent<UISprite>().spriteName = "HeadItem_" + HeadItem.ToString();
					}
					else
					{
						n.gameObject.GetComponent<UISprite>().spriteName = string.Empty;
					}
					break;
				case 2://"Hair"
					n.gameObject.GetComponent<UISprite>().spriteName = "Hair_" + Hair.ToString();
					break;
				case 3://"Cloth"
					n.gameObject.GetComponent<UISprite>().spriteName = "Cloth_" + jersey.ToString();
					break;
				case 4://"FBPic"
					if(id <= 5 && !string.IsNullOrEmpty(fbid) && FBImages.ContainsKey(fbid))
					{
						n.gameObject.GetComponent<UITexture>().mainTexture = FBImages[fbid];
					}
					else
					{
						n.gameObject.GetComponent<UITexture>().mainTexture = null;
					}

					break;
				}
			}
		}
	}
}
