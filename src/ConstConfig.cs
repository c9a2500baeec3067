/*
 * Declares a record of six float attributes, item kind codes (1 to 6, then 10, 12 and 13), and bit
 * flags where Passive | InstantCast gives 3.
 */
using UnityEngine;
public struct TBaseAttribute
{
    public float Shoot;
    public float Speed;
    public float Steal;
    public float Power;
    public float Reaction;
    public float Control;
}
public enum EItemKind
{
    Head = 1,
    Cloth = 2,
    Shoes = 3,
    Tattoo = 4,
    Hand = 5,
    Leg = 6,
    Skill = 10,
    ForgetSkill = 12,
    ExtractSkill = 13,
}

[System.Flags]
public enum SpellInfo_Flags
{
    Passive = 0x00000001,
    InstantCast = 0x00000002,
    PowerCostInPct = 0x00000004,
}
