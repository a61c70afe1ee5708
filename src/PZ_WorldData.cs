/// <summary>
/// Per-world summary: the world number, the player's score and stars there, and the star totals
/// used for unlocking.
/// </summary>
public struct PZ_WorldData {
	public int world; 
	public int totalPlayerWorldScore;
	
	public int totalPlayerWorldStars; // stars collected in the world
    public int totalEliteWorldStars; // stars to get gold

    public int totalPlayerStars;
	public int totalWorldStarsToUnlock;
}
