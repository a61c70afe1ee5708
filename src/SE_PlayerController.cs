/*
 * Controls the player body. Move switches physics on the first time it is called and sets a fixed
 * upward velocity. Trigger collisions decide each outcome. Touching a closing obstacle injures the
 * player for one second. With a shield the crush plays, and the end of the crush removes the
 * shield; without a shield Die stops physics and notifies the game controller. Avoidance zones and
 * items report to the game controller, and clip frame triggers return the animation to idle.
 * Initialize resets the flags, shield and chain particles, and leaves the rigidbody asleep until
 * the next Move.
 */
using System.Collections;
using GAF.Core;
using GAF.Objects;
using GAFInternal.Core;
using UnityEngine;

public class SE_PlayerController : MonoBehaviour {
    [Header ("Controllers")]
    [SerializeField] private SE_GameController _gameController;

    [Header ("Physics")]
    [SerializeField] private Rigidbody2D _rb2d;

    [Header ("Animations")]
    [SerializeField] private GAFMovieClip _clip;

    [Header ("Particles")]
    [SerializeField] private ParticleSystem _particles;
    [SerializeField] private ParticleSystem _particlesChain;
    [SerializeField] private ParticleSystem _particlesShield;

    [Header("Music/Sounds")]
    [SerializeField] private AudioClip _soundPlayerMove;
    [SerializeField] private AudioClip _soundPlayerCrush;
    [SerializeField] private AudioClip _soundPlayerDie;

    /// <summary>
    /// This upward speed is assigned on every Move and replaces any current velocity.
    /// </summary>
    private const float Y_MOVE_VECTOR = 1200;

    private Vector3 _initialPosition;
    /// <summary>
    /// _isInjured blocks repeat hits and the collect animation for one second. _hasAvoided limits
    /// avoidance to one report every 0.2 s.
    /// </summary>
    private bool _hasShield, _isDead, _isInjured, _isCollecting, _hasAvoided;
    private int _animWinCount;

    public bool IsSleeping {
        // This is true before the first Move, and again after Win, Lose or Die turn physics off.
        get { return !_rb2d.simulated; }
    }

    public bool HasShield {
        get { return _hasShield; }
    }

    public bool IsDead {
        get { return _isDead; }
    }
    
    private void Awake () {
        _initialPosition = gameObject.transform.localPosition;
        // Because this starts as true, the AddShield in the first Initialize does nothing, and the
        // shield object keeps its authored active state.
        _hasShield = true;
        EnableParticles (false);

        _clip.addTrigger (ClipEndImpulse, 49);
        _clip.addTrigger (ClipEndCrush, 57);
        _clip.addTrigger (ClipEndRebound, 70);
        _clip.addTrigger (ClipEndWin, 101);
        _clip.addTrigger (ClipEndCollect, 107);
        _clip.addTrigger (ClipEndDead, 143);
    }
    
    private void OnTriggerEnter2D (Collider2D collider) {
        if (!_isDead) {
            if (collider.name.Contains ("ObstacleDetection")) { // Obstacle
                // Only an obstacle that is closing hurts the player. The _isInjured guard stops
                // the same closing from counting twice within Heal's one second.
                if (collider.gameObject.GetComponentInParent<SE_ObstacleController> ().IsClosing && !_isInjured) {
                    Injure ();

                    if (_hasShield) {
                        Crush ();
                    } else {
                        Die ();
                    }
                }

                // Reset x position
                transform.localPosition = new Vector3 (0, transform.localPosition.y, transform.localPosition.z);

            } else if (collider.name.Contains ("ObstacleAvoidance")) { // Obstacle Avoidance
                // Avoidance counts only during a closing, and only once per 0.2 s window, until
                // EndAvoidance clears the flag.
                if (collider.gameObject.GetComponentInParent<SE_ObstacleController> ().IsClosing && !_isInjured && !_hasAvoided) {
                    _hasAvoided = true;
                    StartCoroutine (EndAvoidance (0.2f));
                    _gameController.PlayerAvoidObstacle ();
                }
            
            } else if (collider.name.Contains ("Item")) { // Item
                SE_ItemController item = collider.gameObject.GetComponent<SE_ItemController> ();

                // The IsDead check skips items that have already been taken.
                if (!item.IsDead) {
                    Collect ();

                    // A star reports its index position; a bonus or a bubz reports its local
                    // position.
                    switch (item.Type) {
                        case SE_ItemType.bonus :
                            _gameController.PlayerCollectBonus (item.transform.localPosition);
                            break;

                        case SE_ItemType.star :
                            _gameController.PlayerCollectStar (item.IndexPosition);
                            break;

                        case SE_ItemType.bubz :
                            _gameController.PlayerCollectBubz (item.transform.localPosition);
                            break;
                    }
                }
            }
        }
    }
    
    public void Initialize () {
        gameObject.transform.localPosition = _initialPosition;

        _animWinCount = 0;

        _isInjured = false;
        _isCollecting = false;
        _hasAvoided = false;

        _isDead = false;

        // AddShield only acts if the shield was lost, so the shield visual is re-enabled after a
        // crush.
        AddShield ();
        ChangeParticles (1);

        // Physics stays off until Move, which keeps the player in place on the start screen.
        _rb2d.simulated = false;

        _clip.reload ();
        _clip.setSequence (SE_PlayerAnim.bubulle_idle.ToString (), true);
    }

    public void Move () {
        if (!_isDead) {
            if (!_rb2d.simulated) {
                EnableParticles (true);

                _rb2d.simulated = true;
            }

            // Setting the velocity directly means every tap restarts the rise at the same speed,
            // however fast the player was falling.
            _rb2d.velocity = new Vector2 (0, Y_MOVE_VECTOR);

            // An impulse does not cut off the crush or collect animations.
            if (!_isInjured && !_isCollecting) {
                _clip.setSequence (SE_PlayerAnim.bubulle_impulse.ToString (), true);
            }

            // Sound effect
            SE_SoundController.Instance.PlaySound (_soundPlayerMove);
        }
    }

    public void ChangeParticles (int chain) {
        // Chain 1 maps to case 0, which resets the particles, and values below 1 return at once.
        // Only odd chains from 1 to 19 match a case. Any other value keeps the earlier settings,
        // so the settings build up as the chain climbs. For example, chain 13 becomes 12 and
        // changes only gravity to 60, keeping the rate of 25 set by chain 11.
        chain--;

        if (chain < 0) return;

        // These module structs write straight through to the particle system, so they need no
        // reassignment.
        var emission = _particlesChain.emission;
        var main = _particlesChain.main;

        // Reset values
        switch (chain) {
            case 0:
                // Case 0 sets startSpeed, and it is the only case that does, so every later step
                // keeps a speed of 50.
                main.maxParticles = 0;
                emission.rateOverTime = 0;
                main.startSpeed = 50;
                main.gravityModifier = 10;
                break;
            case 2:
                main.maxParticles = 4;
                emission.rateOverTime = 4;
                break;
            case 4:
                main.maxParticles = 6;
                emission.rateOverTime = 6;
                break;
            case 6:
                main.maxParticles = 15;
                emission.rateOverTime = 15;
                main.gravityModifier = 35;
                break;
            case 8:
                main.maxParticles = 20;
                emission.rateOverTime = 20;
                main.gravityModifier = 40;
                break;
            case 10:
                main.maxParticles = 25;
                emission.rateOverTime = 25;
                break;
            case 12:
                main.gravityModifier = 60;
                break;
            case 14:
                main.maxParticles = 30;
                emission.rateOverTime = 30;
                break;
            case 16:
                main.maxParticles = 40;
                emission.rateOverTime = 40;
                main.gravityModifier = 75;
                break;
            case 18:
                main.maxParticles = 50;
                emission.rateOverTime = 50;
                main.gravityModifier = 100;
                break;
        }
    }

    private void Collect () {
        // The collect animation is skipped while the player is injured, so a crush in progress is
        // not replaced.
        if (!_isInjured) {
            _isCollecting = true;
            _clip.setSequence (SE_PlayerAnim.bubulle_collect.ToString (), true);
        }
    }

    public void Win () {
        if (!_isDead) {
            // Win stops physics, hides the trail, and resets the chain particles back to the case
            // 0 values.
            _rb2d.simulated = false;
            EnableParticles (false);
            ChangeParticles (1);

            _clip.setSequence (SE_PlayerAnim.bubulle_win.ToString (), true);
        }
    }

    public void Lose () {
        // Lose only freezes the body and leaves the current animation playing.
        if (!_isDead) {
            _rb2d.simulated = false;
        }
    }
    
    private IEnumerator EndAvoidance (float delay) {
        yield return new WaitForSeconds (delay);

        _hasAvoided = false;
    }

    private void Injure () {
        _isInjured = true;

        // The coroutine clears _isInjured after 1 s, which ends the window where the player cannot
        // be hit again.
        StartCoroutine (Heal (1));
    }

    private IEnumerator Heal (float delay) {
        yield return new WaitForSeconds (delay);

        _isInjured = false;
    }

    private void Crush () {
        _clip.setSequence (SE_PlayerAnim.bubulle_crush.ToString (), true);

        // Sound effect
        SE_SoundController.Instance.PlaySound (_soundPlayerCrush);
    }

    private void Die () {
        _isDead = true;

        // Physics is turned off, so later Move calls do nothing because _isDead also blocks them.
        _rb2d.simulated = false;

        _clip.setSequence (SE_PlayerAnim.bubulle_dead.ToString (), true);

        EnableParticles (false);
        ChangeParticles (1);

        // Sound effect
        SE_SoundController.Instance.PlaySound (_soundPlayerDie);

        // The game controller is told last, after the player state, visuals and sound are updated.
        _gameController.PlayerDead ();
    }

    private void AddShield () {
        if (!_hasShield) {
            _hasShield = true;

            // The child named "shield" under the clip is looked up again on each toggle.
            GAFObject shield = _clip.transform.Find ("shield").GetComponent<GAFObject> ();
            shield.gafTransform.gameObject.SetActive (_hasShield);
        }
    }

    private void RemoveShield () {
        if (_hasShield) {
            _hasShield = false;

            GAFObject shield = _clip.transform.Find ("shield").GetComponent<GAFObject> ();
            shield.gafTransform.gameObject.SetActive (_hasShield);

            _particlesShield.Play ();
        }
    }

    private void EnableParticles (bool state) {
        _particles.gameObject.SetActive (state);
    }

    private void ClipEndIdle (GAFBaseClip clip) {
    }

    private void ClipEndImpulse (GAFBaseClip clip) {
        _clip.setSequence (SE_PlayerAnim.bubulle_idle.ToString (), true);
    }

    private void ClipEndCrush (GAFBaseClip clip) {
        // The shield is removed only when the crush animation ends, so HasShield stays true while
        // the crush plays.
        RemoveShield ();

        _clip.setSequence (SE_PlayerAnim.bubulle_rebound.ToString (), true);
    }

    private void ClipEndDead (GAFBaseClip clip) {
        _clip.stop ();
    }

    private void ClipEndRebound (GAFBaseClip clip) {
        _clip.setSequence (SE_PlayerAnim.bubulle_idle.ToString (), true);
    }

    private void ClipEndWin (GAFBaseClip clip) {
        // The counter resets only in Initialize. The win sequence therefore plays twice before
        // idle, and every later end also sets idle.
        _animWinCount++;

        if (_animWinCount >= 2) {
            _clip.setSequence (SE_PlayerAnim.bubulle_idle.ToString (), true);
        }
    }

    private void ClipEndCollect (GAFBaseClip clip) {
        // Clearing the flag lets Move play impulse animations again.
        _isCollecting = false;
        
        _clip.setSequence (SE_PlayerAnim.bubulle_idle.ToString (), true);
    }
}
