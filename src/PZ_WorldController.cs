/*
 * Drives one world card on the home screen. InitializeWithDatas, or UpdateDatas which just calls
 * it, fills the score, stars, icon and title, picks the locked, unlocked or coming-soon look, and
 * marks the world completed once the player's stars reach the elite total. Clicking an unlocked
 * world asks the parent PZ_HomeController to show its levels; clicking a locked one plays a shake
 * and sound. Unlock plays the opening animation, and GAF frame triggers registered in Start switch
 * the card to unlocked partway through. The triggers also pause the idle loops for a random time.
 * Localization.OnChangeLang is subscribed in Awake and removed in OnDestroy, and it refreshes the
 * texts.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using GAF.Core;
using Quavebex;

/////////////////////
// PZ_WorldController
/////////////////////
public class PZ_WorldController : MonoBehaviour
{
    //////////////////
    // SERIALIZE FIELD
    //////////////////

    [Header("Labels World")]
    [SerializeField]
    private Text _worldTitle;
    [SerializeField]
    private Text _worldScoreLabel;
    [SerializeField]
    private Text _worldScoreValue;
    [SerializeField]
    private Text _worldStarsValue;
    [SerializeField]
    private Text _worldLockStarsLabel;
    [SerializeField]
    private Text _worldLockStarsValue;

    [Header("Labels Coming Soon")]
    [SerializeField]
    private Text _worldComingSoonTitle;
    [SerializeField]
    private Text _worldComingSoonMessage;

    [Header("Panels")]
    [SerializeField]
    private GameObject _panelLock;
    [SerializeField]
    private GameObject _panelWorld;
    [SerializeField]
    private GameObject _panelComingSoon;

    [Header("Images")]
    [SerializeField]
    private Image _background;
    [SerializeField]
    private Image _icon;

    [Header("Animations")]
    [SerializeField]
    private GAFMovieClip _animCompleted;
    [SerializeField]
    private GAFMovieClip _animUnlocked;

    [Header("Sounds")]
    [SerializeField]
    private AudioClip _soundWorldCompleted;
    [SerializeField]
    private AudioClip _soundWorldUnlocked;
    [SerializeField]
    private AudioClip _soundWorldLocked;

    ////////////////
    // STATIC FIELD
    ////////////////

    public static bool isClicked = false;

    /////////////////
    // PRIVATE FIELD
    /////////////////

    private int _world;
    /// <summary>
    /// Starts as the type passed in, but UnlockAction changes it to Unlock when the opening
    /// animation reaches its switch frame.
    /// </summary>
    private PZ_WorldType _type;

    private Material _hueMaterial;
    private AudioSource _soundSource;
    private string _gamePrefix;
    private PZ_WorldData _worldDatas;
    /// <summary>
    /// False until UpdateWorldText runs; it lets OnEnable fill the lock and coming-soon texts for a
    /// card that was initialized while inactive.
    /// </summary>
    private bool _isDisplayed = false;

    //////////////////
    // PUBLIC FIELD
    //////////////////

    public int World
    {
        get
        {
            return _world;
        }
    }

    //////////////////
    // MONOBEHAVIOUR
    //////////////////

    // Use this for initialization
    void Awake ()
    {
        Localization.OnChangeLang += UpdateTexts;
    }

    void Start ()
    {
        _animCompleted.addTrigger(EndIdleWorldCompleted, 80);  // IdleWorld - start
        _animCompleted.addTrigger(EndAnimWorldCompleted, 59);  // IdleWorld - stop

        _animUnlocked.addTrigger(EndIdleWorldUnlocked, 130); // IdleWorldLocked - start
        _animUnlocked.addTrigger(EndAnimWorldUnlockedClick, 112); // IdleWorldLocked - stop
        _animUnlocked.addTrigger(UnlockAction, 160); // Open world - Start
        _animUnlocked.addTrigger(EndAnimWorldUnlocked, 176); // Open world - End
    }

    /// <summary>
    /// Each time a card is shown, the click guards of the world and level screens are cleared, so a
    /// new click can go through.
    /// </summary>
    void OnEnable ()
    {
        isClicked = false;
        PZ_LevelController.isClicked = false;
        if ( gameObject.activeSelf && !_isDisplayed)
        {
            UpdateWorldText(_gamePrefix, _world, _type, _worldDatas);
        }
    }

    // Use this for destroy
    void OnDestroy ()
    {
        Localization.OnChangeLang -= UpdateTexts;
        _animCompleted.removeAllTriggers();
        _animUnlocked.removeAllTriggers();
    }

    //////////////////
    // INITIALIZATION
    //////////////////

    public void InitializeWithDatas(string gamePrefix, int world, PZ_WorldType type, PZ_WorldData worldDatas, Material hue, AudioSource soundSource)
    {
        _world = world;
        _type = type;

        _hueMaterial = hue;
        _soundSource = soundSource;

        _gamePrefix = gamePrefix;
        _worldDatas = worldDatas;

        _worldScoreValue.text = worldDatas.totalPlayerWorldScore.ToString("n0");
        _worldStarsValue.text = worldDatas.totalPlayerWorldStars.ToString() + "/" + worldDatas.totalEliteWorldStars.ToString();

        //on charge l'icone du monde
        _icon.sprite = Resources.Load<Sprite>("Games/" + gamePrefix + "/worlds/world-icon-" + world.ToString("d2"));
        // Coming-soon worlds get a non-interactable button; only Lock and Unlock respond to
        // clicks.
        GetComponent<Button>().interactable = (_type == PZ_WorldType.Unlock || _type == PZ_WorldType.Lock);

        // The completion flag is stored per game prefix and world. Once it reads 1, the card goes
        // straight to the looping "unlocked idle" sequence without the celebration or its sound.
        if (PZ_DatasController.RetrieveIntValue(gamePrefix, "keyIsWorldCompleted" + world, 0) == 1)
        {
            _animCompleted.gameObject.SetActive(true);
            _animCompleted.setSequence("unlocked idle", true);
        }
        else
        {
            //si les stats du joueur sont elitiste pour ce monde
            if (worldDatas.totalPlayerWorldStars >= worldDatas.totalEliteWorldStars)
            {
                // On the first call where the player's stars reach the elite total (for example 9
                // of 9), the flag is saved. Later calls then take the branch above instead of
                // replaying "unlocked" and the completion sound.
                PZ_DatasController.SaveIntValue(gamePrefix, "keyIsWorldCompleted" + world, 1);
                _animCompleted.gameObject.SetActive(true);
                _animCompleted.setSequence("unlocked", true);
                _soundSource.PlayOneShot(_soundWorldCompleted);
            }
            else
            {
                _animCompleted.gameObject.SetActive(false);
            }
        }

        // The "d2" format pads the world number, so world 3 gives a title such as "WORLD 03". The
        // same padding names the icon resource above, for example "world-icon-03".
        _worldTitle.text = Localization.GetText("games.ui.world").ToUpper() + " " + _world.ToString("d2");
        _worldScoreLabel.text = Localization.GetText("games.ui.score").ToUpper();

        // en fonction du type de monde, on affiche ou non la version vérouillée, et la couleur lockée
        if (_type == PZ_WorldType.Lock)
        {
            _panelLock.SetActive(true);
            // Locked worlds use a grey material from Resources. The icon takes the same material,
            // so both appear greyed out.
            _background.material = Resources.Load<Material>("Games/QuavebexGames/Materials/grey");
            _icon.material = _background.material;
        }
        else if(_type == PZ_WorldType.Unlock)
        {
            _panelLock.SetActive(false);
            _background.material = _hueMaterial;
            // A null material makes the UI Image fall back to its default material, which removes
            // the grey used for locked worlds.
            _icon.material = null;
        }
        else if (_type == PZ_WorldType.ComingSoon)
        {
            _worldComingSoonTitle.text = Localization.GetText("games.ui.comingSoon").ToUpper();
            _panelWorld.SetActive(false);
            _panelComingSoon.SetActive(true);
            _worldComingSoonMessage.text = Localization.GetText("games.ui.comingSoonGameMessage").ToUpper();
        }


        // The lock animation is shown only for locked worlds. Its sequence is reset to "locked
        // idle" in every case.
        _animUnlocked.gameObject.SetActive( type == PZ_WorldType.Lock);
        _animUnlocked.setSequence("locked idle", true);

        // Texts are filled now only if the card is active. Otherwise _isDisplayed stays false and
        // OnEnable fills them later.
        _isDisplayed = false;
        if (gameObject.activeSelf)
        {
            UpdateWorldText(_gamePrefix, _world, _type, _worldDatas);
        }
    }

    void UpdateWorldText(string gamePrefix, int world, PZ_WorldType type, PZ_WorldData worldDatas)
    {
        // This method branches on the stored _type field, not on its type parameter.
        _isDisplayed = true;
        if (_type == PZ_WorldType.Lock)
        {
            _worldLockStarsLabel.text = Localization.GetText("games.ui.unlock").ToUpper();
            // Shows the player's overall stars against the stars needed to unlock, for example
            // "12/20".
            _worldLockStarsValue.text = worldDatas.totalPlayerStars.ToString() + "/" + worldDatas.totalWorldStarsToUnlock.ToString();
        }
        else if (_type == PZ_WorldType.ComingSoon)
        {
            
            _worldComingSoonMessage.text = Localization.GetText("games.ui.comingSoonGameMessage").ToUpper();
        }

    }

    public void UpdateDatas(string gamePrefix, int world, PZ_WorldType type, PZ_WorldData worldDatas, Material hue, AudioSource soundSource)
    {
        InitializeWithDatas(gamePrefix, world, type, worldDatas, hue, soundSource);
    }

    ////////////////////
    // Unlock the world
    ////////////////////

    public IEnumerator Unlock()
    {
        // The "open" sequence starts after a one-second wait. The card becomes unlocked only when
        // the frame-160 trigger calls UnlockAction, and the clip is hidden at frame 176.
        yield return new WaitForSeconds(1);

        _animUnlocked.setSequence("open", true);

        _soundSource.PlayOneShot(_soundWorldUnlocked);
    }


    ///////////////
    // PUSH BUTTON
    ///////////////

    public void WorldClicked()
    {
        // Only Unlock and Lock react. A coming-soon card does nothing, and its button is also
        // non-interactable.
        if (_type == PZ_WorldType.Unlock)
        {
            PZ_HomeController homeController = GetComponentInParent<PZ_HomeController>();

            if (homeController != null && !isClicked)
            {
                isClicked = true;
                homeController.DisplayLevels(_world);
            }
        }
        else if (_type == PZ_WorldType.Lock)
        {
            // Plays the "locked" shake. The frame-112 trigger, EndAnimWorldUnlockedClick, then
            // sets the clip back to "locked idle".
            _animUnlocked.setSequence("locked", true);

            _soundSource.PlayOneShot(_soundWorldLocked);
        }
    }

    //////////////
    // ANIMATIONS
    //////////////

    private IEnumerator UnlockedIdle(float delay)
    {
        // After the pause, the idle loop restarts only if the clip is still on "locked idle", so
        // an "open" or "locked" sequence started in the meantime is not cut off.
        yield return new WaitForSeconds(delay);

        if (_animUnlocked.currentSequence.name == "locked idle")
        {
            _animUnlocked.setSequence("locked idle", true);
        }
    }

    private IEnumerator CompletedIdle(float delay)
    {
        yield return new WaitForSeconds(delay);

        if (_animCompleted.currentSequence.name == "unlocked idle")
        {
            _animCompleted.setSequence("unlocked idle", true);
        }
    }

    /// <summary>
    /// Called by the frame-160 trigger of the opening animation. It applies the same unlocked look
    /// as InitializeWithDatas and keeps the button interactable, so later clicks open the levels.
    /// </summary>
    void UnlockAction(GAFInternal.Core.GAFBaseClip clip)
    {
        _type = PZ_WorldType.Unlock;
        _panelLock.SetActive(false);
        _background.material = _hueMaterial;
        _icon.material = null;
        GetComponent<Button>().interactable = (_type == PZ_WorldType.Unlock || _type == PZ_WorldType.Lock);
    }

    /// <summary>
    /// At frame 80 of the completed idle, the clip is stopped and restarted after a random 1.5 to 5
    /// seconds, so cards do not animate in step.
    /// </summary>
    void EndIdleWorldCompleted(GAFInternal.Core.GAFBaseClip clip)
    {
        _animCompleted.stop();
        StartCoroutine(CompletedIdle(UnityEngine.Random.Range(1.5f, 5)));
    }

    /// <summary>
    /// When the "unlocked" celebration reaches frame 59, the clip switches to the looping idle.
    /// </summary>
    void EndAnimWorldCompleted(GAFInternal.Core.GAFBaseClip clip)
    {
        _animCompleted.setSequence("unlocked idle", true);
    }

    void EndIdleWorldUnlocked(GAFInternal.Core.GAFBaseClip clip)
    {
        _animUnlocked.stop();
        StartCoroutine(UnlockedIdle(UnityEngine.Random.Range(1.5f, 5)));
    }

    void EndAnimWorldUnlockedClick(GAFInternal.Core.GAFBaseClip clip)
    {
        _animUnlocked.setSequence("locked idle", true);
    }

    void EndAnimWorldUnlocked(GAFInternal.Core.GAFBaseClip clip)
    {
        // At the end of the opening animation (frame 176), the lock clip is hidden for good.
        _animUnlocked.gameObject.SetActive(false);
    }

    ////////
    // LANG
    ////////

    private void UpdateTexts()
    {

        // Only the labels are refreshed here. The numeric values do not depend on the language, so
        // they stay as set.
        _worldTitle.text = Localization.GetText("games.ui.world").ToUpper() + " " + _world.ToString("d2");
        _worldScoreLabel.text = Localization.GetText("games.ui.score").ToUpper();

        if (_type == PZ_WorldType.Lock)
        {
            _worldLockStarsLabel.text = Localization.GetText("games.ui.unlock").ToUpper();
        }
        else if (_type == PZ_WorldType.ComingSoon)
        {
            _worldComingSoonTitle.text = Localization.GetText("games.ui.comingSoon").ToUpper();
            _worldComingSoonMessage.text = Localization.GetText("games.ui.comingSoonGameMessage").ToUpper();
        }
    }
}
