using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One player of the match. It runs to Target at a speed from its attributes, plays the clip of its
/// state, and keeps its record of the match; GameController decides where it goes and what it does.
/// An action (a kick, a tackle, a fall, a save) keeps it busy for a moment: it does not run meanwhile,
/// except that a tackle slides on.
/// </summary>
public class PlayerBehaviour : MonoBehaviour
{
	private static Dictionary<PlayerState, string> clips = new Dictionary<PlayerState, string>()
	{
		{PlayerState.Idle, PlayerActions.Idle}, {PlayerState.Walk, PlayerActions.Walk}, {PlayerState.Run, PlayerActions.Run},
		{PlayerState.Dribble, PlayerActions.Dribble}, {PlayerState.Pass, PlayerActions.Pass}, {PlayerState.Catch, PlayerActions.Catch},
		{PlayerState.Shoot, PlayerActions.Shoot}, {PlayerState.Fall, PlayerActions.Fall}, {PlayerState.Falling, PlayerActions.FallIdle},
		{PlayerState.Standing, PlayerActions.Standing}, {PlayerState.Defence, PlayerActions.Defance}, {PlayerState.Steal, PlayerActions.Steal},
		{PlayerState.Win, PlayerActions.Win}, {PlayerState.GKDefence, PlayerActions.GKDefance}, {PlayerState.GKCatch, PlayerActions.GKCatch},
		{PlayerState.GKPass, PlayerActions.GKPass}, {PlayerState.GKIdle, PlayerActions.Defance}, {PlayerState.GKSaveLeft, PlayerActions.GKSaveLeft},
		{PlayerState.GKSaveRight, PlayerActions.GKSaveRight}, {PlayerState.GKDirecting, PlayerActions.GKDirecting}, {PlayerState.Receive, PlayerActions.Receive},
		{PlayerState.Hold, PlayerActions.Hold}, {PlayerState.Block, PlayerActions.GKCatch2}, {PlayerState.Goal1, PlayerActions.Goal1},
		{PlayerState.Goal2, PlayerActions.Goal2}, {PlayerState.Goal3, PlayerActions.Goal3},
	};
	private static Dictionary<PlayerState, float> busyTimes = new Dictionary<PlayerState, float>()
	{
		{PlayerState.Pass, 0.3f}, {PlayerState.Shoot, 0.4f}, {PlayerState.Steal, 0.4f}, {PlayerState.Fall, 1f},
		{PlayerState.GKCatch, 0.8f}, {PlayerState.GKSaveLeft, 1f}, {PlayerState.GKSaveRight, 1f},
	};

	public TPlayerAttribute Attribute;
	public PlayerState WantState = PlayerState.Idle;
	public PlayerState State = PlayerState.Idle;
	public GameController Game;
	public int Team;
	public Vector3 Home;
	public Vector3 Target;
	public float BusyTime = 0;
	public float StealCD = 0;
	public TGameRecord Record;

	public bool IsKeeper
	{
		get { return Attribute.Position == 4; }
	}

	/// <summary>
	/// Units a second: 4 plus a thirtieth of Speed, slower with the ball unless Control is high.
	/// </summary>
	public float Speed
	{
		get
		{
			float speed = 4 + Attribute.Attr.Speed / 30;
			if (Game.BallOwner == this)
				speed *= Mathf.Clamp(0.6f + Attribute.Attr.Control / 300, 0.6f, 1);
			return speed;
		}
	}

	public void Action(PlayerState state)
	{
		State = state;
		GetComponent<Animation>().Play(clips[state]);
		if (busyTimes.ContainsKey(state))
			BusyTime = busyTimes[state];
	}

	void FixedUpdate()
	{
		Rigidbody body = GetComponent<Rigidbody>();
		if (StealCD > 0)
			StealCD -= Time.deltaTime;
		if (BusyTime > 0)
		{
			BusyTime -= Time.deltaTime;
			body.velocity = State == PlayerState.Steal ? transform.forward * Speed * 1.5f : Vector3.zero;
			if (BusyTime <= 0 && WantState == PlayerState.Steal)
				WantState = PlayerState.Defence;
			return;
		}
		Vector3 way = Target - transform.position;
		way.y = 0;
		if (!Game.Playing || way.magnitude < 0.2f)
		{
			body.velocity = Vector3.zero;
			if (State != PlayerState.Idle && State != PlayerState.Win)
				Action(PlayerState.Idle);
			return;
		}
		float step = Mathf.Clamp(Speed * Time.deltaTime, 0, way.magnitude);
		body.velocity = way.normalized * (step / Time.deltaTime);
		transform.LookAt(Target);
		if (Game.BallOwner == this)
			Record.DribbleDistance += step;
		else
			Record.RunDistance += step;
		PlayerState moving = Game.BallOwner == this ? PlayerState.Dribble : PlayerState.Run;
		if (State != moving)
			Action(moving);
	}
}
