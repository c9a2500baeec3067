/*
 * Holds one player card's root, name and power labels, color sprite and face parts.
 */
using UnityEngine;

public class TStagePlayer
{
	public GameObject Item;
	public UILabel LabelName;
	public UILabel LabelPower;
	public UISprite SpriteColor;
	public GameObject Face;
	public GameObject Hair;
	public GameObject Jersey;
}
