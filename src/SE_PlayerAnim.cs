/// <summary>
/// Animation names for the player's bubble, from idle and impulse to crush, death and win.
/// </summary>
public enum SE_PlayerAnim {
	bubulle_idle,
	bubulle_impulse,
	bubulle_crush,
	bubulle_dead,
	bubulle_rebound,
	bubulle_win,
	bubulle_collect
}
