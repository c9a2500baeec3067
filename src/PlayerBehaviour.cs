using UnityEngine;

/// <summary>
/// One player of the match.
/// </summary>
public class PlayerBehaviour : MonoBehaviour
{
	public TPlayerAttribute Attribute;
	public PlayerState WantState = PlayerState.Idle;

	public void Action(PlayerState state)
	{
	}
}
