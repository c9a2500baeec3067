/*
 * Serializable plain data record with integer layout values, several text strings and a UI path;
 * no behavior.
 */
using UnityEngine;
using System;

[System.Serializable]
public class TTutorial
{
	public int ID;
	public int Line;
	public int Direction;
	public int Offsetx;
	public int Offsety;
	public string	Text;
	public string	TextCN;
	public string	TextEN;
	public string	TextJP;
	public string	TextTi;
	public string UIpath;
}
