/*
 * Compile-time tuning values for the game with id 8: frame rate, animation and delay durations in
 * seconds, audio volumes, score awards and bonus display delays, and fixed item positions.
 */
using UnityEngine;

//////////////////
// SE_Constants //
//////////////////

public class SE_Constants : MonoBehaviour
{

    public const int FRAME_RATE = 60;
    public const int GAME_ID = 8;
    public const int ANALYTICS_CUSTOM_INDEX = 5;
    
    public const float SCORE_ANIM_INCREASE_DURATION = 0.5f; // en seconde
    public const float SCORE_ANIM_DECREASE_DURATION = 2f;
    public const float GOAL_ANIM_DURATION = 0.75f;

    public const float MUSIC_VOLUME_DEFAULT = 0.6f;
    public const float MUSIC_VOLUME_FADED = 0.1f;
    public const float SOUND_VOLUME_DEFAULT = 0.5f;

    public const float PATTERN_PAUSE_DURATION = 2f;
    
    public const float ITEM_STAR_FIRST_DELAY = 1f;
    public const float ITEM_STAR_NEXT_DELAY = 1f;
    public const float ITEM_BONUS_DISPLAY_DURATION = 3f;

    public const float ITEM_TIMEOUT_DELAY = 1f;


    /// <summary>
    /// Points awarded per star, per star chain, per obstacle avoided, and for each end-of-level
    /// bonus.
    /// </summary>
    public const int SCORE_ITEM_STAR = 500;
    public const int SCORE_ITEM_STAR_CHAIN = 100;
    public const int SCORE_OBSTACLE_AVOIDANCE = 1000;
    public const int SCORE_BONUS_FINAL_ITEM_BEYOND_GOAL = 500;
    public const int SCORE_BONUS_FINAL_PERFECT_ITEM_STAR = 2000;
    public const int SCORE_BONUS_FINAL_PLAYER_INTACT = 4000;

    public const float SCORE_DELAY_BONUS_FINAL_BEYOND_GOAL = 1f;
    public const float SCORE_DELAY_BONUS_FINAL_PERFECT_ITEM_STAR = 1.8f; // en seconde
    public const float SCORE_DELAY_BONUS_FINAL_PLAYER_INTACT = 1.2f;


    /// <summary>
    /// Seven item slots in descending order from 470 to -640, spaced alternately 190 and 180 apart.
    /// </summary>
    public static readonly float[] ITEM_POSITIONS = new float[] { 470f, 280f, 100f, -90f, -270f, -460f, -640f };
}
