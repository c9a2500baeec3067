/*
 * Declares player state codes, a bool callback and string names for player actions. PlayerState
 * mixes explicit and implicit values, and the numeric prefixes in PlayerActions follow their own
 * numbering, so neither can be derived from the other. For example, PlayerState.Shoot is 6, but
 * the Shoot string starts with 8.
 */
using UnityEngine;

/// <summary>
/// Each implicit member takes the previous value plus one: Walk = 1 makes Run 2 through Falling 8,
/// and Standing = 9 carries Defence 10 through GKSaveRight 18. No member has the value 19 or 21. A
/// member added after Falling without a value would get 9 and duplicate Standing, which the
/// compiler allows.
/// </summary>
public enum PlayerState
{
	Hold = 27,
	Idle = 0,
	Walk = 1,
	Run,
	Dribble,
	Pass,
	Catch,
	Shoot,
	Fall,
	Falling,
	Receive	= 25,
	Standing = 9,
	Defence,
	Steal,
	Win,
	GKDefence,
	GKCatch,
	GKPass,
	GKIdle,
	GKSaveLeft,
	GKSaveRight,
	GKDirecting = 26,
	Block = 20,
	Goal1 = 22,
	Goal2 = 23,
	Goal3 = 24,
}

public delegate void HandleAsk(bool flag);

public static class PlayerActions
{
	public const string Walk = "0.wheelbarrow_walk_1";
	public const string Run = "1.running_1";
	public const string Dribble = "2.jog_forward_4";
	public const string Pass = "3.soccer_pass_1";
	public const string Catch = "6.receive_soccerball_1";
	public const string Hold = "5.stall_soccerball_2";
	public const string Catch3 = "7.header_soccerball_1";
	public const string Shoot = "8.strike_foward_jog_1";
	public const string Shoot2 = "9.scissor_kick_1";
	public const string Shoot3 = "10.soccer_header_1";
	public const string Steal = "11.soccer_tackle_1";
	public const string FallIdle = "12.fallen_idle_2";
	public const string Standing = "13.standing_up_1";
	public const string Fall = "14.fall_flat_2";
	public const string Fall2 = "15.jogging_stumble_1";
	public const string Receive = "16.receive_1";
	public const string Win = "17.back_flip_to_uppercut_1";
	public const string Win2 = "18.cartwheel_1";
	public const string Idle = "19.offensive_idle_2";
	public const string Defance = "20.goalkeeper_idle_2";
	public const string GKDefance = "21.goalkeeper_sidestep_1";
	public const string GKCatch = "22.goalkeeper_catch_1";
	public const string GKCatch2 = "23.goalkeeper_body_block_2";
	public const string GKPass = "24.goalkeeper_drop_kick_1";
	public const string GKPass2 = "25.goalkeeper_pass_1";
	public const string GKPass3 = "26.goalkeeper_placing_ball_1";
	public const string GKDirecting = "27.goalkeeper_directing_1";
	public const string GKSaveLeft = "28.goalkeeper_diving_save_2";
	public const string GKSaveRight = "29.goalkeeper_diving_save_1";
	
	public const string Goal1 = "30.run_to_flip";
	public const string Goal2 = "31.rallying";
	public const string Goal3 = "32.kick_to_the_groin";
}
