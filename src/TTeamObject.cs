/*
 * Bundles one team row's root, button, background, country labels, per-player labels and a
 * two-dimensional grid of star objects.
 */
using UnityEngine;

public class TTeamObject
{
	public GameObject Item;
	public GameObject Button;
	public UISprite Background;
	public UILabel CountryName;
	public UILabel CountryFight;
	public UILabel[] PlayerName;
	public UILabel[] PlayerGet;
	public GameObject[,] PlayerStar;
}
