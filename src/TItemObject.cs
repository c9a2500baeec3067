/*
 * Bundles one item widget's root object, three sprites and count label.
 */
using UnityEngine;

public class TItemObject
{
	public GameObject Item;
	public UISprite Background;
	public UISprite Picture;
	public UISprite Color;
	public UILabel Count;
}
