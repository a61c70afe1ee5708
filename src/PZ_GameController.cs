/*
 * Base controller for a game whose virtual methods only log an error. The ones that return a value
 * return a default: 0 for the sound and music toggles and -1 for the ID and the analytics index. A
 * subclass must override each method it relies on. IsGameDisplayed is a plain flag that starts
 * false and has no side effects.
 */
using UnityEngine;

public class PZ_GameController : MonoBehaviour
{
    #region Inspector Properties
    #endregion
    #region Public Properties
    private bool _isGameDisplayed = false;
    public bool IsGameDisplayed
    {
        get {
            return _isGameDisplayed;
        }
        set {
           _isGameDisplayed = value;
        }
    }
    #endregion
    #region Private Properties
    #endregion
    #region Unity Methods
    #endregion
    #region Public Methods	
    /// <summary>
    /// StartGame and RestartGame share one parameter list: a level, two star arrays, a bubz count
    /// and a best score. The base gives these no meaning beyond logging.
    /// </summary>
    public virtual void StartGame(int level, int[] starsZeep, int gameBubz, int[] starsBubz, int bestScore){
        Debug.LogError("Implement StartGame(level, starsZeep, gameBubz, starsBubz, bestScore) in GameController !");
    }
    
    public virtual void RestartGame(int level, int[] starsZeep, int gameBubz, int[] starsBubz, int bestScore){
        Debug.LogError("Implement RestartGame(level, starsZeep, gameBubz, starsBubz, bestScore) in GameController !");
    }
    
    public virtual void DestroyGame(){
        Debug.LogError("Implement DestroyGame() in GameController !");
    }
    
    /// <summary>
    /// After logging, the base returns 0; an override decides what the returned int means.
    /// </summary>
    public virtual int ChangeSoundState(){
        Debug.LogError("Implement ChangeSoundState() in GameController !");
        return 0;
    }
    
    public virtual int ChangeMusicState(){
        Debug.LogError("Implement ChangeMusicState() in GameController !");
        return 0;
    }
    
    /// <summary>
    /// The three particle launchers differ only in their messages. Each takes a start position and
    /// a value and does nothing else here.
    /// </summary>
    public virtual void LaunchBubzParticleHUD(Vector3 fromPosition, int value){
        Debug.LogError("Implement LaunchBubzParticlesHUD() in GameController !");
    }
    
    public virtual void LaunchZeepParticleHUD(Vector3 fromPosition, int value){
        Debug.LogError("Implement LaunchZeepParticlesHUD() in GameController !");
    }
    
    public virtual void LaunchCJParticleHUD(Vector3 fromPosition, int value){
        Debug.LogError("Implement LaunchCJParticleHUD() in GameController !");
    }
    
    public virtual int GetGameID(){
        Debug.LogError("Implement GetGameID() in GameController !");
        // Callers that read an ID or an analytics index from the base get -1.
        return -1;
    }
    
    public virtual int GetAnalyticsCustomIndex(){
        Debug.LogError("Implement GetAnalyticsCustomIndex() in GameController !");
        return -1;
    }
    #endregion	
    #region Private Methods
    #endregion
}
