/*
 * Runs one pooled collectible (bonus, star or bubz) through a frame-triggered animation lifecycle.
 * Awake registers callbacks at fixed clip frames. Enable places the item at a slot from
 * ITEM_POSITIONS and plays its pop sequence, and the item becomes collectible only when a
 * ReadyToCollect frame clears _isDead. A touching collider whose name contains Player collects the
 * item; one containing Obstacle destroys it and asks the game controller to restore it. A bonus
 * also disappears when its display time runs out. End-of-sequence callbacks return the object to
 * its inactive, unplaced state.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Item controller.
/// <para>Manages an item : bonus, star and bubz.</para>
/// </summary>
public class SE_ItemController : MonoBehaviour
{
    /**
     * Private properties
     */

    [Header("Controllers")]
    [SerializeField] SE_GameController _gameController;

    [Header("Type")]
    [SerializeField] SE_ItemType _type;

    [Header("Animations")]
    [SerializeField] GAF.Core.GAFMovieClip _clip;

    [Header("Music/Sounds")]
    [SerializeField] AudioClip _soundBubzPop;
    [SerializeField] AudioClip _soundBubzCollect;
    [SerializeField] AudioClip _soundBubzDestruct;
    [SerializeField] AudioClip _soundBonusPop;
    [SerializeField] AudioClip _soundBonusCollect;
    [SerializeField] AudioClip _soundBonusDestruct;
    [SerializeField] AudioClip _soundBonusDisapear;
    [SerializeField] AudioClip _soundStarPop;
    [SerializeField] AudioClip _soundStarCollect;
    [SerializeField] AudioClip _soundStarDestruct;

    /// <summary>
    /// While true, triggers and Destruct/Disapear are ignored. Enable sets it, ClipReadyToCollect
    /// clears it, and Collect, Destruct and Disapear set it again.
    /// </summary>
    bool _isDead;
    /// <summary>
    /// -1 means the item is not placed in any slot.
    /// </summary>
    int _indexPosition;
    /// <summary>
    /// Blocks a second collection during the frame before Die sets _isDead.
    /// </summary>
    bool _isCollected;

    /// <summary>
    /// Counts down only for the bonus type; zero means no countdown is active.
    /// </summary>
    float _displayDuration;

    //-----------------------------------------------
    // GETTERS / SETTERS
    //-----------------------------------------------

    public SE_ItemType Type
    {
        get
        {
            return _type;
        }
    }

    public bool IsDead
    {
        get
        {
            return _isDead;
        }
    }

    public int IndexPosition
    {
        get
        {
            return _indexPosition;
        }
    }


    //-----------------------------------------------
    // METHODS
    //-----------------------------------------------

    void Awake()
    {
        switch (_type)
        {
            // The bonus and star types register the same set of frame triggers, covering both the
            // bonus and the star callbacks, including two ReadyToCollect frames.
            case SE_ItemType.bonus:
            case SE_ItemType.star:
                _clip.addTrigger(ClipReadyToCollect, 6u);
                _clip.addTrigger(ClipEndBonusPop, 20u);
                _clip.addTrigger(ClipEndBonusCollect, 65u);
                _clip.addTrigger(ClipEndBonusDisapear, 95u);
                _clip.addTrigger(ClipEndBonusDestruct, 121u);
                _clip.addTrigger(ClipReadyToCollect, 130u);
                _clip.addTrigger(ClipEndStarPop, 146u);
                _clip.addTrigger(ClipEndStarCollect, 228u);
                _clip.addTrigger(ClipEndStarDestruct, 254u);
                break;
            case SE_ItemType.bubz:
                _clip.addTrigger(ClipReadyToCollect, 7u);
                _clip.addTrigger(ClipEndBubzPop, 12u);
                _clip.addTrigger(ClipEndBubzCollect, 58u);
                _clip.addTrigger(ClipEndBubzDestruct, 88u);
                break;
        }
    }

    void Update()
    {
        if (_type == SE_ItemType.bonus)
        {
            // Clamping to zero once the time expires stops the countdown from calling Disapear
            // again.
            if (_displayDuration > 0f)
            {
                _displayDuration -= Time.deltaTime;

                if (_displayDuration <= 0f)
                {
                    _displayDuration = 0f;
                    Disapear();
                }
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (!_isDead && !_isCollected)
        {
            // Colliders are recognised by a substring of their object name, not by tag or layer.
            if (collider.name.Contains("Player"))
            {
                Collect();
            }
            else if (collider.name.Contains("Obstacle"))
            {
                Destruct();
                // Destroys the item, then asks the game controller to restore an item of the same
                // type.
                _gameController.RestoreDestructedItem(_type);
            }
        }
    }


    //-----------------------------------------
    // Public methods
    //-----------------------------------------

    public void Initialize()
    {
        // Returns the item to the pooled state: unplaced, with no countdown, the clip at frame 0,
        // and inactive.
        _indexPosition = -1;
        _displayDuration = 0f;

        _clip.gotoAndStop(0);
        gameObject.SetActive(false);
    }

    public void Enable(int indexPosition)
    {
        _indexPosition = indexPosition;
        // The item starts dead, so it can be neither collected nor destroyed during its pop until
        // the clip reaches its ReadyToCollect frame.
        _isDead = true;
        _isCollected = false;

        gameObject.SetActive(true);
        // indexPosition must be a valid index into ITEM_POSITIONS.
        gameObject.transform.localPosition = new Vector3(0f, SE_Constants.ITEM_POSITIONS[indexPosition], 0f);

        switch (_type)
        {
            case SE_ItemType.bonus:
                _clip.setSequence(SE_ItemBonusAnim.bonus_pop.ToString(), true);
                // Only the bonus type starts a display countdown.
                _displayDuration = SE_Constants.ITEM_BONUS_DISPLAY_DURATION;
                SE_SoundController.Instance.PlaySound(_soundBonusPop);
                break;
            case SE_ItemType.star:
                _clip.setSequence(SE_ItemBonusAnim.star_pop.ToString(), true);
                SE_SoundController.Instance.PlaySound(_soundStarPop);
                break;
            case SE_ItemType.bubz:
                _clip.setSequence(SE_ItemBubzAnim.bubz_pop.ToString(), true);
                SE_SoundController.Instance.PlaySound(_soundBubzPop);
                break;
        }

        _clip.reload();
    }

    void Collect()
    {
        if (!_isDead && !_isCollected)
        {
            // Die sets _isDead only at the end of the frame, so _isCollected guards against a
            // second collection in the meantime.
            StartCoroutine(Die());
            _isCollected = true;

            switch (_type)
            {
                case SE_ItemType.bonus:
                    _clip.setSequence(SE_ItemBonusAnim.bonus_collect.ToString(), true);
                    SE_SoundController.Instance.PlaySound(_soundBonusCollect);
                    break;
                case SE_ItemType.star:
                    _clip.setSequence(SE_ItemBonusAnim.star_collect.ToString(), true);
                    SE_SoundController.Instance.PlaySound(_soundStarCollect);
                    break;
                case SE_ItemType.bubz:
                    _clip.setSequence(SE_ItemBubzAnim.bubz_collect.ToString(), true);
                    SE_SoundController.Instance.PlaySound(_soundBubzCollect);
                    break;
            }
        }
    }

    public void Destruct()
    {
        // Checks only _isDead, so Destruct can run on an item collected earlier in the same frame.
        if (!_isDead)
        {
            _isDead = true;

            switch (_type)
            {
                case SE_ItemType.bonus:
                    _clip.setSequence(SE_ItemBonusAnim.bonus_destruct.ToString(), true);
                    SE_SoundController.Instance.PlaySound(_soundBonusDestruct);
                    break;
                case SE_ItemType.star:
                    _clip.setSequence(SE_ItemBonusAnim.star_destruct.ToString(), true);
                    SE_SoundController.Instance.PlaySound(_soundStarDestruct);
                    break;
                case SE_ItemType.bubz:
                    _clip.setSequence(SE_ItemBubzAnim.bubz_destruct.ToString(), true);
                    SE_SoundController.Instance.PlaySound(_soundBubzDestruct);
                    break;
            }
        }
    }

    void Disapear()
    {
        // Only the bonus type has a disappear sequence; for the other types this only marks the
        // item dead.
        if (!_isDead)
        {
            _isDead = true;

            switch (_type)
            {
                case SE_ItemType.bonus:
                    _clip.setSequence(SE_ItemBonusAnim.bonus_disapear.ToString(), true);
                    SE_SoundController.Instance.PlaySound(_soundBonusDisapear);
                    break;
            }
        }
    }

    void Idle()
    {
        switch (_type)
        {
            case SE_ItemType.bonus:
                _clip.setSequence(SE_ItemBonusAnim.bonus_idle.ToString(), true);
                break;
            case SE_ItemType.star:
                _clip.setSequence(SE_ItemBonusAnim.star_idle.ToString(), true);
                break;
            case SE_ItemType.bubz:
                _clip.setSequence(SE_ItemBubzAnim.bubz_idle.ToString(), true);
                break;
        }
    }

    void EndAnimation()
    {
        // Stops the clip, clears the slot and deactivates the object, matching the state
        // Initialize leaves, so the item can be enabled again.
        _clip.stop();
        _indexPosition = -1;
        gameObject.SetActive(false);
    }

    IEnumerator Die()
    {
        yield return new WaitForEndOfFrame();
        _isDead = true;
    }


    //-----------------------------------------
    // Clip callbacks
    //-----------------------------------------

    void ClipEndBonusPop(GAFInternal.Core.GAFBaseClip clip)
    {
        // Called when the pop sequence ends, switching the item to its idle sequence.
        Idle();
    }

    void ClipEndBonusIdle(GAFInternal.Core.GAFBaseClip clip)
    {

    }

    void ClipEndBonusCollect(GAFInternal.Core.GAFBaseClip clip)
    {
        EndAnimation();
    }

    void ClipEndBonusDisapear(GAFInternal.Core.GAFBaseClip clip)
    {
        EndAnimation();
    }

    void ClipEndBonusDestruct(GAFInternal.Core.GAFBaseClip clip)
    {
        EndAnimation();
    }

    void ClipEndStarPop(GAFInternal.Core.GAFBaseClip clip)
    {
        Idle();
    }

    void ClipEndStarIdle(GAFInternal.Core.GAFBaseClip clip)
    {

    }

    void ClipEndStarCollect(GAFInternal.Core.GAFBaseClip clip)
    {
        EndAnimation();
    }

    void ClipEndStarDestruct(GAFInternal.Core.GAFBaseClip clip)
    {
        EndAnimation();
    }

    void ClipEndBubzPop(GAFInternal.Core.GAFBaseClip clip)
    {
        Idle();
    }

    void ClipEndBubzIdle(GAFInternal.Core.GAFBaseClip clip)
    {

    }

    void ClipEndBubzCollect(GAFInternal.Core.GAFBaseClip clip)
    {
        EndAnimation();
    }

    void ClipEndBubzDestruct(GAFInternal.Core.GAFBaseClip clip)
    {
        EndAnimation();
    }

    void ClipReadyToCollect(GAFInternal.Core.GAFBaseClip clip)
    {
        // Registered at the pop frames, making the item collectible and destructible from that
        // point on.
        _isDead = false;
    }
}
