using UnityEngine;

/// <summary>
/// The match.
/// </summary>
public class GameController : MonoBehaviour
{
	public bool IsPause = false;

	public void InitGame(ref TTeam enemyTeam)
	{
	}

	public void StartGame()
	{
	}

	public void ExitGame()
	{
	}

	public void clickPlayer(int team, int index)
	{
	}

	public void FullView()
	{
	}

	public void RoomIn()
	{
	}

	public void SetBall(ref PlayerBehaviour player)
	{
	}

	public void PlayerEnterTarget(GameObject player, string targetName)
	{
	}
}
