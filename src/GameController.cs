using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The match. InitGame builds the pitch: our five (team 0, attacking the goal at +z) and the enemy's five
/// (team 1, attacking -z), the ball and the two goals; StartGame kicks off, and then the match plays
/// itself on the physics steps until a team reaches UIGame.MaxScore or UIGame.GameTime runs out.
/// Possession changes only through SetBall: the foot triggers and the ball's pull (BallTrigger) call it.
/// </summary>
public class GameController : MonoBehaviour
{
	public const float MatchTime = 60f;
	private const float GoalZ = 20f;
	private static System.Random random = new System.Random();

	public bool IsPause = false;
	public bool Playing = false;
	public List<PlayerBehaviour>[] Teams = new List<PlayerBehaviour>[2];
	public BallTrigger Ball;
	public PlayerBehaviour BallOwner;
	public float[] OwnTime = new float[2];
	private GameObject field;
	private PlayerBehaviour kicker;
	private PlayerBehaviour passer;
	private float holdTime = 0;
	private bool roomIn = false;

	// A position of team 0's half as team 1 takes it: turned about the centre spot.
	private static Vector3 side(int team, Vector3 v)
	{
		return team == 0 ? v : new Vector3(-v.x, v.y, -v.z);
	}

	// Where a player of that position stands at kick-off: 0 and 1 forwards, 2 and 3 backs, 4 the keeper.
	private static Vector3 home(int team, int position)
	{
		Vector3[] homes = {new Vector3(3, 0, -3), new Vector3(-3, 0, -3), new Vector3(4, 0, -11), new Vector3(-4, 0, -11), new Vector3(0, 0, -18.5f)};
		return side(team, homes[Mathf.Min(Mathf.Max(position, 0), 4)]);
	}

	private void addPlayer(int team, TPlayerAttribute attribute, int jersey)
	{
		TeamManager.GetAttribute(ref attribute);
		GameObject model = (GameObject)Instantiate(Resources.Load("Prefab/SoccerPlayer", typeof(GameObject)));
		model.name = "Player" + team.ToString() + Teams[team].Count.ToString();
		model.tag = "Player";
		model.transform.parent = field.transform;
		TeamManager.SetPlayerLook(jersey, attribute.ID, model);
		model.AddComponent<Rigidbody>();
		model.AddComponent<Animation>();
		PlayerBehaviour player = model.AddComponent<PlayerBehaviour>();
		player.Attribute = attribute;
		player.Game = this;
		player.Team = team;
		player.Home = home(team, attribute.Position);
		player.Record.ID = attribute.ID;
		GameObject foot = new GameObject("Foot");
		foot.transform.parent = model.transform;
		foot.transform.localPosition = new Vector3(0, 0.1f, 0.25f);
		foot.AddComponent<SphereCollider>().isTrigger = true;
		foot.GetComponent<SphereCollider>().radius = 0.2f;
		foot.AddComponent<FootTrigger>().Player = player;
		Teams[team].Add(player);
	}

	private void addGoal(int team)
	{
		GameObject goal = (GameObject)Instantiate(Resources.Load("Prefab/Goal", typeof(GameObject)));
		goal.name = "Goal" + team.ToString();
		goal.transform.parent = field.transform;
		goal.transform.position = side(team, new Vector3(0, 1, -GoalZ - 1));
		BoxCollider box = goal.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(4, 3, 1.5f);
		goal.AddComponent<ColliderDestroy>().ActivityTag = "RealBall";
	}

	public void InitGame(ref TTeam enemyTeam)
	{
		ExitGame();
		field = new GameObject("Field");
		for (int t = 0; t < 2; t++)
		{
			Teams[t] = new List<PlayerBehaviour>();
			OwnTime[t] = 0;
		}
		for (int i = 0; i < TeamManager.Records.Length; i++)
			TeamManager.Records[i].Init();
		int jersey = TeamManager.FindJersey(enemyTeam.Jersey);
		for (int i = 0; i < TeamManager.Team.TeamStart.Length; i++)
			addPlayer(0, TeamManager.Team.Players[TeamManager.Team.TeamStart[i]], jersey);
		for (int i = 0; i < enemyTeam.TeamStart.Length; i++)
		{
			if (enemyTeam.TeamStart[i] >= 0)
				addPlayer(1, enemyTeam.Players[enemyTeam.TeamStart[i]], enemyTeam.Jersey);
		}
		GameObject ball = (GameObject)Instantiate(Resources.Load("Prefab/Ball", typeof(GameObject)));
		ball.name = "Ball";
		ball.tag = "RealBall";
		ball.transform.parent = field.transform;
		ball.AddComponent<Rigidbody>();
		ball.AddComponent<SphereCollider>().isTrigger = true;
		ball.GetComponent<SphereCollider>().radius = 0.15f;
		Ball = ball.AddComponent<BallTrigger>();
		addGoal(0);
		addGoal(1);
		UIGame.Get.GameTime = MatchTime;
		kickOff(0);
		FullView();
	}

	public void StartGame()
	{
		Playing = true;
	}

	public void ExitGame()
	{
		Playing = false;
		IsPause = false;
		BallOwner = null;
		if (field)
			DestroyImmediate(field);
	}

	public void clickPlayer(int team, int index)
	{
		if (Playing && BallOwner && BallOwner.Team == team && index >= 0 && index < Teams[team].Count && Teams[team][index] != BallOwner)
			pass(BallOwner, Teams[team][index]);
	}

	public void FullView()
	{
		roomIn = false;
		UIController.Get.SceneCamera.transform.position = new Vector3(-24, 22, 0);
		UIController.Get.SceneCamera.transform.eulerAngles = new Vector3(42, 90, 0);
	}

	public void RoomIn()
	{
		roomIn = true;
		Update();
	}

	void Update()
	{
		if (roomIn && Ball)
		{
			UIController.Get.SceneCamera.transform.position = Ball.transform.position + new Vector3(-9, 8, 0);
			UIController.Get.SceneCamera.transform.eulerAngles = new Vector3(40, 90, 0);
		}
	}

	/// <summary>
	/// A held ball changes hands only to a tackle (WantState Steal) of the other team that beats the
	/// holder's Control with its Steal; a free ball goes to whoever touches it, but not straight back to
	/// its kicker, and not to a fallen player.
	/// </summary>
	public void SetBall(ref PlayerBehaviour player)
	{
		if (!Playing || !player || player == BallOwner || (player == kicker && Ball.Timer > 0) || player.State == PlayerState.Fall)
			return;
		if (BallOwner)
		{
			if (BallOwner.Team == player.Team || player.WantState != PlayerState.Steal)
				return;
			player.WantState = PlayerState.Defence;
			if (random.NextDouble() * (player.Attribute.Attr.Steal + BallOwner.Attribute.Attr.Control) > player.Attribute.Attr.Steal)
				return;
			player.Record.Steal++;
			BallOwner.Record.Fall++;
			BallOwner.Action(PlayerState.Fall);
		}
		give(player);
	}

	private void give(PlayerBehaviour player)
	{
		if (Playing && (!BallOwner || BallOwner.Team != player.Team))
		{
			UIGame.Get.OnTurnEnd();
			UIGame.Get.UITurn[1 - player.Team].SetActive(true);
			UIGame.Get.tweenTurn[1 - player.Team].ResetToBeginning();
			UIGame.Get.tweenTurn[1 - player.Team].PlayForward();
		}
		if (passer && passer.Team != player.Team)
			passer = null;
		Ball.SetFollowObject(null);
		Ball.GetComponent<Rigidbody>().isKinematic = true;
		Ball.Owner = player.gameObject;
		BallOwner = player;
		kicker = null;
		holdTime = 0;
		if (player.WantState == PlayerState.GKCatch)
			player.Action(PlayerState.GKCatch);
		player.WantState = player.IsKeeper ? PlayerState.GKDirecting : PlayerState.Hold;
	}

	// The ball leaves its holder towards target; follow (a pass's receiver, a saving keeper) pulls it in.
	private void kick(PlayerBehaviour from, Vector3 target, float speed, GameObject follow)
	{
		Ball.Owner = null;
		BallOwner = null;
		kicker = from;
		Ball.SetFollowObject(follow);
		Rigidbody body = Ball.GetComponent<Rigidbody>();
		body.isKinematic = false;
		Vector3 way = target - Ball.transform.position;
		way.y = 0;
		body.velocity = way.normalized * speed;
		Ball.Timer = 0.4f;
	}

	private void pass(PlayerBehaviour from, PlayerBehaviour to)
	{
		from.Action(PlayerState.Pass);
		from.Record.PassDistance += Vector3.Distance(from.transform.position, to.transform.position);
		passer = from;
		to.WantState = PlayerState.Receive;
		kick(from, to.transform.position, 12 + from.Attribute.Attr.Control / 20, to.gameObject);
	}

	// A shot at the other goal: the keeper saves it (and the ball is pulled to him) with a chance of his
	// Reaction against the shooter's Shoot, better from afar; otherwise he dives the wrong way.
	private void shoot(PlayerBehaviour from)
	{
		from.Action(PlayerState.Shoot);
		from.Record.Shoot++;
		float speed = 16 + from.Attribute.Attr.Shoot / 10;
		PlayerBehaviour keeper = Teams[1 - from.Team].Find(p => p.IsKeeper);
		float distance = Mathf.Clamp((GoalZ - side(from.Team, Ball.transform.position).z) / 20, 0, 1);
		float reaction = keeper ? keeper.Attribute.Attr.Reaction : 0;
		if (keeper && random.NextDouble() < reaction / (reaction + from.Attribute.Attr.Shoot) * (0.6f + distance))
		{
			keeper.WantState = PlayerState.GKCatch;
			kick(from, keeper.transform.position, speed, keeper.gameObject);
			return;
		}
		float x = keeper && keeper.transform.position.x > 0 ? -1.4f : 1.4f;
		if (keeper)
			keeper.Action(x > 0 ? PlayerState.GKSaveRight : PlayerState.GKSaveLeft);
		kick(from, new Vector3(x, 0.2f, side(from.Team, new Vector3(0, 0, GoalZ + 1)).z), speed, null);
	}

	// A goal: the ball entered a goal's trigger (ColliderDestroy). The goal named GoalN is team N's own.
	public void PlayerEnterTarget(GameObject player, string targetName)
	{
		if (!Playing)
			return;
		int team = targetName == "Goal0" ? 1 : 0;
		if (kicker && kicker.Team == team)
		{
			kicker.Record.ShootIn++;
			if (passer && passer != kicker)
				passer.Record.Assists++;
		}
		UIGame.Get.PlusScore(team);
		EffectManager.Get.PlayEffect("Goal", player.transform.position);
		if (UIGame.Get.Scores[team] >= UIGame.Get.MaxScore)
			endGame();
		else
			kickOff(1 - team);
	}

	// Everyone back home, the ball at the centre spot with the kicking team's first forward.
	private void kickOff(int team)
	{
		kicker = null;
		passer = null;
		BallOwner = null;
		for (int t = 0; t < 2; t++)
		{
			foreach (PlayerBehaviour p in Teams[t])
			{
				p.transform.position = p.Home;
				p.transform.eulerAngles = new Vector3(0, t * 180, 0);
				p.Target = p.Home;
				p.WantState = PlayerState.Idle;
				p.BusyTime = 0;
				p.Action(PlayerState.Idle);
			}
		}
		Ball.transform.position = new Vector3(0, 0.2f, 0);
		PlayerBehaviour first = Teams[team].Find(p => !p.IsKeeper);
		if (first)
		{
			first.transform.position = side(team, new Vector3(0, 0, -0.7f));
			give(first);
		}
	}

	private void endGame()
	{
		Playing = false;
		Ball.SetFollowObject(null);
		Ball.Owner = null;
		BallOwner = null;
		float[] ay = new float[10];
		for (int t = 0; t < 2; t++)
		{
			ay[t * 5 + 1] = UIGame.Get.Scores[t];
			ay[t * 5 + 3] = OwnTime[t];
			for (int i = 0; i < Teams[t].Count; i++)
			{
				ay[t * 5] += Teams[t][i].Record.Shoot;
				ay[t * 5 + 2] += Teams[t][i].Record.Steal;
				if (UIGame.Get.Scores[t] > UIGame.Get.Scores[1 - t])
					Teams[t][i].Action(PlayerState.Win);
				if (t == 0 && TeamManager.Team.TeamStart[i] < TeamManager.Records.Length)
					TeamManager.Records[TeamManager.Team.TeamStart[i]] = Teams[t][i].Record;
			}
		}
		UIGame.Get.GameResult(true, ref ay, ref OwnTime);
	}

	void FixedUpdate()
	{
		if (!Playing)
			return;
		UIGame.Get.GameTime -= Time.deltaTime;
		if (UIGame.Get.GameTime <= 0)
		{
			endGame();
			return;
		}
		if (BallOwner)
			OwnTime[BallOwner.Team] += Time.deltaTime;
		else if (!Ball.followObject)
			Ball.GetComponent<Rigidbody>().velocity = Ball.GetComponent<Rigidbody>().velocity * 0.97f;
		holdTime += Time.deltaTime;
		for (int t = 0; t < 2; t++)
		{
			PlayerBehaviour chaser = nearest(Teams[t], Ball.transform.position);
			foreach (PlayerBehaviour p in Teams[t])
			{
				if (p.BusyTime <= 0)
					think(p, p == chaser);
			}
		}
	}

	private static PlayerBehaviour nearest(List<PlayerBehaviour> players, Vector3 position)
	{
		PlayerBehaviour found = null;
		foreach (PlayerBehaviour p in players)
		{
			if (!p.IsKeeper && (!found || Vector3.Distance(p.transform.position, position) < Vector3.Distance(found.transform.position, position)))
				found = p;
		}
		return found;
	}

	// One player's choice for this step: the holder shoots, passes or dribbles; the keeper keeps his line;
	// a receiver meets the pass; the one nearest the ball goes for it (and tackles its holder); the others
	// take their places, up the pitch when their team has the ball.
	private void think(PlayerBehaviour p, bool chaser)
	{
		Vector3 ball = Ball.transform.position;
		ball.y = 0;
		if (p == BallOwner)
		{
			withBall(p);
			return;
		}
		if (p.IsKeeper)
		{
			Vector3 line = side(p.Team, new Vector3(0, 0, -18.5f));
			line.x = Mathf.Clamp(ball.x, -1, 1);
			p.Target = !BallOwner && Vector3.Distance(ball, line) < 5 ? ball : line;
			return;
		}
		if (p.WantState == PlayerState.Receive && Ball.followObject == p.gameObject)
		{
			p.Target = ball;
			return;
		}
		bool attacking = BallOwner ? BallOwner.Team == p.Team : kicker && kicker.Team == p.Team;
		if (chaser && !(attacking && BallOwner))
		{
			p.Target = ball;
			if (BallOwner && p.StealCD <= 0 && Vector3.Distance(p.transform.position, ball) < 1.6f)
			{
				p.transform.LookAt(ball);
				p.WantState = PlayerState.Steal;
				p.StealCD = 2;
				p.Action(PlayerState.Steal);
			}
			return;
		}
		p.Target = p.Home + side(p.Team, new Vector3(ball.x / 4, 0, attacking ? 10 : 2));
	}

	private void withBall(PlayerBehaviour p)
	{
		Vector3 goal = side(p.Team, new Vector3(0, 0, GoalZ));
		float distance = Vector3.Distance(p.transform.position, goal);
		PlayerBehaviour mate = nearest(Teams[p.Team].FindAll(m => m != p), goal);
		if (p.IsKeeper)
		{
			if (mate)
				pass(p, mate);
			return;
		}
		if (distance < 8 + p.Attribute.Attr.Shoot / 25)
		{
			shoot(p);
			return;
		}
		PlayerBehaviour press = nearest(Teams[1 - p.Team], p.transform.position);
		if (press && mate && holdTime > 0.6f && Vector3.Distance(press.transform.position, p.transform.position) < 2.5f
			&& Vector3.Distance(mate.transform.position, goal) < distance)
		{
			pass(p, mate);
			return;
		}
		p.Target = p.transform.position + (goal - p.transform.position).normalized * 3;
	}
}
