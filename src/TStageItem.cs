/*
 * Holds one award slot's root, picture sprite and color sprite; UIStage fills five of these.
 */
using UnityEngine;

	public class TStageItem
	{
		public GameObject Item;
		public UISprite Picture;
		public UISprite SpriteColor;
	}
