/*
 * Enums for message delivery, window scaling, text alignment, text effects, gauge alignment and
 * automatic borders, each with implicit values starting at zero.
 */
using UnityEngine;

public enum MessageRecievers { none, current, upwards, broadcast, gameObject
, all
}
public enum InstantGuiWindowScape { off, screen, parent }
public enum InstantGuiTextAligment { center, text, heading, above, label, rightLabel }
public enum InstantGuiTextEffect { simple, shadow, stroke }
public enum InstantGuiGaugeAlign { left, right, top, bottom }
public enum AutoSetBorders { off, zero, half, quater  }
