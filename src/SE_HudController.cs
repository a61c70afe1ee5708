/*
 * Drives the in-game HUD for one timed level. InitializeWithData seeds the score, goal, timer,
 * level, bubz and star thresholds, and gameplay code then pushes changes through AddScore,
 * AddGoal, AddDuration, AddBubz and RemoveStars. Update eases the shown score and goal toward
 * their targets, and while IsRunning is set it counts the timer down, raises the alarm below
 * ALARM_DURATION and calls EndGame when time runs out. Score changes drive the gauge, which wins
 * or loses stars and credits or debits their bubz and zeep. Sound and music toggles are stored as
 * 0/1 under the game path prefix.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD controller.
/// <para>Manages the HUD ui.</para>
/// </summary>
public class SE_HudController : MonoBehaviour
{
    /**
     * Private properties
     */

    [Header("Game informations")]
    [SerializeField] string _gamePathPrefix;

    [Header("Game controller")]
    [SerializeField] SE_GameController _gameController;

    [Header("Level")]
    [SerializeField] Text _levelValue;

    [Header("Duration")]
    [SerializeField] Text _durationValue;
    [SerializeField] Image _durationImage;

    [Header("Bubz")]
    [SerializeField] Text _bubzValue;
    [SerializeField] GameObject _bubzLostParticle;

    [Header("Score")]
    [SerializeField] Text _scoreValue;

    [Header("Best Score")]
    [SerializeField] Text _bestScoreValue;

    [Header("Goal")]
    [SerializeField] Text _goalLabel;
    [SerializeField] Text _goalValue;

    [Header("Buttons")]
    [SerializeField] Button _buttonSound;
    [SerializeField] Button _buttonMusic;

    [Header("Music/Sounds")]
    [SerializeField] AudioClip _soundButtonClicked;
    [SerializeField] AudioClip _soundProgressDecrease;
    [SerializeField] AudioClip _soundStarAdd;
    [SerializeField] AudioClip _soundStarRemove;
    [SerializeField] AudioClip _soundGoal;
    [SerializeField] AudioClip _soundTimerAlert;
    [SerializeField] AudioClip _soundTimerFill;

    [Header("Jauge")]
    [SerializeField] Image _jauge;
    /// <summary>
    /// Each star's second Image child (index 1 of GetComponentsInChildren) is its earned marker,
    /// and that marker's enabled flag is the only record of whether the star is won; NumStars and
    /// UpdateJauge both read it.
    /// </summary>
    [SerializeField] GameObject[] _stars;
    /// <summary>
    /// Score thresholds parallel to _stars. The last entry counts as a full gauge, so with
    /// thresholds [250, 500, 1000] a score of 500 fills the gauge to 0.5.
    /// </summary>
    int[] _starsScores;
    /// <summary>
    /// Cumulative rewards per star: star i grants the difference from entry i-1. For example, [10,
    /// 25, 50] grants 10, then 15, then 25.
    /// </summary>
    int[] _starsBubz;
    int[] _starsZeep;

    [Header("Particles")]
    [SerializeField] GameObject _particleContainer;
    [SerializeField] GameObject _particlePrefab;

    /// <summary>
    /// Remaining time at or below which the alert animation and the looping alert sound start.
    /// </summary>
    const float ALARM_DURATION = 3.8f; // seconds

    Animator _animator;

    /// <summary>
    /// _scoreLastDisplayed is where the current ease starts, _scoreDisplayed is what is on screen,
    /// and _scoreCurrent is the target; the ease runs while the last two differ.
    /// </summary>
    float _scoreAnimDuration;
    float _scoreAnimTimer;
    int _scoreDisplayed;
    int _scoreLastDisplayed;
    int _scoreCurrent;
    int _scoreFinal;

    float _goalAnimTimer;
    int _goalDisplayed;
    int _goalLastDisplayed;
    int _goal;
    int _goalTotal;
    /// <summary>
    /// Ensures the goal-reached trigger and sound fire at most once between calls to
    /// InitializeWithData.
    /// </summary>
    bool _goalAnimation;

    float _duration;
    /// <summary>
    /// Starting duration, used as the denominator of the timer fill; AddDuration does not change
    /// it.
    /// </summary>
    float _totalDuration;

    bool _isAlarm;
    bool _isRunning;

    int _combo;
    int _bubz;
    int _zeep;

    //-----------------------------------------------
    // GETTERS / SETTERS
    //-----------------------------------------------

    public int Score
    {
        get
        {
            return _scoreCurrent;
        }
    }

    public int ScoreFinal
    {
        get
        {
            return _scoreFinal;
        }
    }

    public int Goal
    {
        get
        {
            return _goal;
        }
    }

    public bool IsRunning
    {
        get
        {
            return _isRunning;
        }
        // Setting the running state while the alarm is on also clears the alarm and stops its
        // looping sound.
        set
        {
            _isRunning = value;
            if (_isAlarm)
            {
                _isAlarm = false;
                SE_SoundController.Instance.StopSoundLoop();
            }
        }
    }

    public int Combo
    {
        get
        {
            return _combo;
        }
        set
        {
            _combo = value;
        }
    }

    public int GetBubz
    {
        get
        {
            return _bubz;
        }
    }

    public int GetZeep
    {
        get
        {
            return _zeep;
        }
    }

    /// <summary>
    /// Counts the earned markers rather than comparing the score with the thresholds, so it
    /// reflects what the gauge has shown so far.
    /// </summary>
    public int NumStars
    {
        get
        {
            int numStars = 0;

            for (int i = 0; i < _stars.Length; i++)
            {
                if (_stars[i].GetComponentsInChildren<Image>()[1].enabled)
                {
                    numStars++;
                }
            }

            return numStars;
        }
    }


    //-----------------------------------------------
    // METHODS
    //-----------------------------------------------

    void Awake()
    {
        _animator = GetComponent<Animator>();

        // Applies the stored sound and music states before any level data arrives.
        UpdateSound();
    }
    void Start()
    {

    }

    void Update()
    {
        // Lerp clamps the ratio at 1, so the display lands exactly on the target. Example: easing
        // from 100 to 300 over 0.5 s shows 200 after 0.25 s. When the target is 0, as after
        // RemoveStars, the text is not rewritten and the gauge runs in losing mode.
        if (_scoreDisplayed != _scoreCurrent)
        {
            _scoreAnimTimer += Time.deltaTime;

            var ratio = _scoreAnimTimer / _scoreAnimDuration;
            _scoreDisplayed = Mathf.RoundToInt(Mathf.Lerp(_scoreLastDisplayed, _scoreCurrent, ratio));
            UpdateScoreText(_scoreCurrent > 0);
        }

        if (_goalDisplayed != _goal)
        {
            _goalAnimTimer += Time.deltaTime;

            // The same easing as the score, but over the fixed goal duration.
            var ratio = _goalAnimTimer / SE_Constants.GOAL_ANIM_DURATION;
            _goalDisplayed = Mathf.RoundToInt(Mathf.Lerp(_goalLastDisplayed, _goal, ratio));

            UpdateGoalText();

            // Fires once, when the shown goal first reaches the total.
            if (_goalDisplayed >= _goalTotal && _goalAnimation)
            {
                _goalAnimation = false;
                _animator.SetTrigger("UpdateGoal");
                SE_SoundController.Instance.PlaySound(_soundGoal, 1f);
            }
        }

        if (_isRunning)
        {
            _duration -= Time.deltaTime;

            // The first branch enters alarm mode when time drops to the threshold. The second
            // leaves it when added time has pushed the remaining time back above the threshold.
            if (_duration <= ALARM_DURATION && !_isAlarm)
            {
                _isAlarm = true;
                _animator.SetTrigger("AlertTimer");
                SE_SoundController.Instance.PlaySoundLoop(_soundTimerAlert);
            }
            else if (_isAlarm && _duration > ALARM_DURATION)
            {
                _isAlarm = false;
                SE_SoundController.Instance.StopSoundLoop();
            }

            // Clamps the timer to zero, freezes the final score and stops the timer, then reports
            // to EndGame whether the goal total was reached.
            if (_duration <= 0)
            {
                _duration = 0;
                _scoreFinal = _scoreCurrent;
                _isRunning = false;
                _gameController.EndGame(_goal >= _goalTotal, true);

                SE_SoundController.Instance.StopSoundLoop();
            }

            // Runs after the clamp, so the last frame shows 0'00 and an empty fill.
            UpdateDuration(_duration);
        }
    }

    public void CheckAlertPanelDuration()
    {
        // Triggers StopAlertTimer when the alarm flag is still set but time is back above the
        // threshold, or when the timer is not running.
        if ((_isAlarm && _duration > ALARM_DURATION) || !_isRunning)
        {
            _animator.SetTrigger("StopAlertTimer");
        }
    }

    void UpdateSound()
    {
        // A missing key reads as 1 (on); only a stored 0 mutes.
        var sound = PZ_DatasController.RetrieveIntValue(_gamePathPrefix, "keySoundState", 1);
        UpdateButton(_buttonSound, sound == 0 ? "off" : "on");
        SE_SoundController.Instance.SetSoundMute(sound == 0);

        var music = PZ_DatasController.RetrieveIntValue(_gamePathPrefix, "keyMusicState", 1);
        UpdateButton(_buttonMusic, music == 0 ? "off" : "on");
        SE_SoundController.Instance.SetMusicMute(music == 0);
    }

    public void InitializeWithData(int currentLevel, int currentDuration, int currentBubz, int[] starsBubz, int[] starsZeep, int currentGoal, int goal, int currentScore, int currentBestScore, int[] starsScores)
    {
        // Bubz and zeep restart at zero and the combo at 1 for each level.
        _bubz = 0;
        _zeep = 0;
        _combo = 1;

        // Must run before UpdateScoreText, because the gauge reads _starsScores. Stars whose
        // thresholds the starting score already meets are won there and credited.
        InitializeStars(starsScores, starsBubz, starsZeep);

        // The shown, start and target values are set equal so that Update does not ease over from
        // a previous level.
        _scoreDisplayed = _scoreLastDisplayed = _scoreCurrent = currentScore;
        UpdateScoreText(true);

        _goalLabel.text = Quavebex.Localization.GetText("games.ui.goal").ToUpper();
        _goalAnimation = true;
        _goalDisplayed = _goalLastDisplayed = _goal = currentGoal;
        _goalTotal = goal;
        UpdateGoalText();

        _duration = currentDuration;
        _totalDuration = _duration;
        // The timer stays frozen until IsRunning is set to true.
        _isRunning = false;
        _isAlarm = false;
        UpdateDuration(currentDuration);

        UpdateLevel(currentLevel);
        // Replaces the bubz tally outright, overwriting any bubz credited by stars won during
        // InitializeStars/UpdateScoreText above; zeep credited there is kept.
        UpdateBubz(currentBubz, false);
        UpdateBestScore(currentBestScore);

        UpdateSound();
    }

    IEnumerator InitializeTextSize()
    {
        // Waits until the end of the frame so the best-fit layout has chosen a font size, then
        // fixes the text at that size.
        yield return new WaitForEndOfFrame();
        var fontBestFit = _scoreValue.cachedTextGenerator.fontSizeUsedForBestFit;
        _scoreValue.resizeTextForBestFit = false;
        _scoreValue.fontSize = fontBestFit;
    }

    void UpdateDuration(float currentDuration)
    {
        // Text
        int minutes = (int)(currentDuration / 60);
        // Example: 125.7 s gives 2 minutes and 5 seconds, shown as 2'05.
        int seconds = (int)(currentDuration % 60);
        _durationValue.text = minutes.ToString("d1") + "'" + seconds.ToString("d2");

        // Image
        _durationImage.fillAmount = currentDuration / _totalDuration;
    }

    /// <summary>
    /// Only changes _duration; the text and fill are refreshed by Update while the timer runs.
    /// </summary>
    public void AddDuration(float addDuration)
    {
        _duration += addDuration;
        SE_SoundController.Instance.PlaySound(_soundTimerFill);

        // When the added time lifts the timer out of alarm range, this clears the alarm here
        // instead of waiting for Update, and also stops the alert animation.
        if (_isAlarm && _duration > ALARM_DURATION)
        {
            _isAlarm = false;
            SE_SoundController.Instance.StopSoundLoop();
            _animator.SetTrigger("StopAlertTimer");
        }
    }

    public void UpdateBubz(int currentBubz, bool animate = true)
    {
        if (animate)
        {
            _animator.SetTrigger("UpdateBubz");
        }

        _bubz = currentBubz;
        // The count is shown in hundredths, so 1234 displays as 12.34 using the current culture's
        // decimal separator.
        _bubzValue.text = (_bubz * 0.01f).ToString("f2");
    }

    /// <summary>
    /// A relative change; UpdateJauge passes negative amounts to debit lost stars.
    /// </summary>
    public void AddBubz(int addBubz, bool animate = true)
    {
        if (animate)
        {
            _animator.SetTrigger("UpdateBubz");
        }

        _bubz += addBubz;
        _bubzValue.text = (_bubz * 0.01f).ToString("f2");
    }

    public void AddZeep(int addZeep)
    {
        _zeep += addZeep;
    }

    /// <summary>
    /// The new ease starts from the previous target, not from the value currently shown, and
    /// restarts the goal timer.
    /// </summary>
    public void UpdateGoal(int currentGoal)
    {
        _goalAnimTimer = 0;
        _goalLastDisplayed = _goal;
        _goal = currentGoal;
    }

    public void AddGoal(int addGoal)
    {
        _goalAnimTimer = 0;
        _goalLastDisplayed = _goal;
        _goal += addGoal;
    }

    /// <summary>
    /// Each call eases from the previous target over the increase duration, keeps _scoreFinal in
    /// step and raises the combo by one.
    /// </summary>
    public void AddScore(int add)
    {
        _scoreAnimDuration = SE_Constants.SCORE_ANIM_INCREASE_DURATION;
        _scoreAnimTimer = 0;
        _scoreLastDisplayed = _scoreCurrent;
        _scoreCurrent += add;
        _scoreFinal = _scoreCurrent;
        _combo++;
    }

    void UpdateBestScore(int currentBestScore)
    {
        _bestScoreValue.text = Quavebex.Localization.GetText("games.ui.bestScore").ToUpper() + " : " + currentBestScore.ToString("n0");
    }

    void UpdateLevel(int currentLevel)
    {
        _levelValue.text = Quavebex.Localization.GetText("games.ui.level").ToUpper() + " " + currentLevel.ToString("d2");
    }

    /// <summary>
    /// Eases the score down to zero over the decrease duration. Because the target is 0, Update
    /// runs the gauge in losing mode, so stars drop off one by one as the shown score passes below
    /// each threshold.
    /// </summary>
    public void RemoveStars()
    {
        SE_SoundController.Instance.PlaySound(_soundProgressDecrease);

        _scoreAnimDuration = SE_Constants.SCORE_ANIM_DECREASE_DURATION;
        _scoreAnimTimer = 0;
        _scoreLastDisplayed = _scoreCurrent;
        _scoreCurrent = 0;

        _bubzLostParticle.GetComponent<ParticleSystem>().Play();
    }

    public void RemoveBeyondGoal()
    {
        // Example: at 12/10 the goal eases back to 10/10.
        if (_goal - _goalTotal > 0)
        {
            UpdateGoal(_goalTotal);
        }
    }

    IEnumerator RemoveGoal(float delay, int newCurrentGoal)
    {
        yield return new WaitForSeconds(delay);
        UpdateGoal(newCurrentGoal);
    }

    void LaunchParticle(Vector3 fromPosition, int value, Sprite sprite, float scale)
    {
        GameObject particleObj = Instantiate(_particlePrefab);
        particleObj.transform.SetParent(_particleContainer.transform);
        particleObj.transform.localScale = new Vector3(scale, scale, 1f);
        particleObj.GetComponent<TrailRenderer>().sortingOrder = 25;

        PZ_ParticleController ppc = particleObj.GetComponent<PZ_ParticleController>();
        ppc.ScreenWidth = Screen.width;
        ppc.ScreenHeight = Screen.height;
        // Passes the current screen size, then launches with fixed vectors, a 2.5 value, the given
        // value and the sprite.
        ppc.LaunchWithFixedControl(fromPosition, new Vector3(0, 765, 0), new Vector3(0f, 600f, 0f), 2.5f, value, null, sprite);
    }

    void InitializeStars(int[] starsScores, int[] starsBubz, int[] starsZeep)
    {
        _starsScores = starsScores;
        _starsBubz = starsBubz;
        _starsZeep = starsZeep;

        // Assumes starsScores has at least as many entries as _stars.
        for (int i = 0; i < _stars.Length; i++)
        {
            var rt = _stars[i].GetComponent<RectTransform>();
            // Keeps each star's anchor width and centres it at its threshold's share of the last
            // threshold. Example: a threshold of 250 out of 1000 with width 0.1 gives anchors 0.2
            // to 0.3.
            var half = (rt.anchorMax.x - rt.anchorMin.x) / 2;
            var pos = (float)_starsScores[i] / _starsScores[_starsScores.Length - 1];

            rt.anchorMin = new Vector2(pos - half, 0f);
            rt.anchorMax = new Vector2(pos + half, 1f);
            rt.offsetMin = new Vector2(rt.offsetMin.x, 0);
            rt.offsetMax = new Vector2(rt.offsetMax.x, 0);

            // Resets every earned marker and animator, so stars are won fresh from the starting
            // score.
            _stars[i].GetComponentsInChildren<Image>()[1].enabled = false;

            var anim = _stars[i].GetComponent<Animator>();
            anim.SetTrigger("Default");
        }
    }

    void UpdateScoreText(bool increase)
    {
        if (increase)
        {
            _scoreValue.text = _scoreDisplayed.ToString("n0");
        }

        // The gauge is refreshed even when the text is not.
        UpdateJauge(increase);
    }

    void UpdateGoalText()
    {
        // Shown as displayed/total, for example 7/10.
        _goalValue.text = _goalDisplayed.ToString() + "/" + _goalTotal.ToString();
    }

    void UpdateJauge(bool increase)
    {
        // The fill is the shown score over the last threshold, so stars are won or lost only as
        // the ease passes each threshold.
        _jauge.fillAmount = (float)_scoreDisplayed / _starsScores[_starsScores.Length - 1];

        for (int i = 0; i < _stars.Length; i++)
        {
            if (increase)
            {
                // Checking the marker first means each crossing grants a star's reward only once,
                // even though this runs on every eased frame.
                if (_scoreDisplayed >= _starsScores[i])
                {
                    Image starImage = _stars[i].GetComponentsInChildren<Image>()[1];
                    if (!starImage.enabled)
                    {
                        starImage.enabled = true;
                        _stars[i].GetComponent<Animator>().SetTrigger("WinStar");
                        SE_SoundController.Instance.PlaySound(_soundStarAdd, 1f);

                        AddBubz(i > 0 ? _starsBubz[i] - _starsBubz[i - 1] : _starsBubz[i]);
                        AddZeep(i > 0 ? _starsZeep[i] - _starsZeep[i - 1] : _starsZeep[i]);
                    }
                }
            }
            else
            {
                // The mirror case: a star whose threshold is now above the shown score is switched
                // off and its reward difference is subtracted.
                if (_scoreDisplayed < _starsScores[i])
                {
                    Image starImage = _stars[i].GetComponentsInChildren<Image>()[1];
                    if (starImage.enabled)
                    {
                        starImage.enabled = false;
                        _stars[i].GetComponent<Animator>().SetTrigger("LoseStar");
                        SE_SoundController.Instance.PlaySound(_soundStarRemove, 1f);

                        AddBubz(-(i > 0 ? _starsBubz[i] - _starsBubz[i - 1] : _starsBubz[i]));
                        AddZeep(-(i > 0 ? _starsZeep[i] - _starsZeep[i - 1] : _starsZeep[i]));
                    }
                }
            }
        }
    }

    public void SoundButtonClicked()
    {
        SE_SoundController.Instance.PlaySound(_soundButtonClicked, 1f);
        ChangeSoundState();
    }

    public void MusicButtonClicked()
    {
        SE_SoundController.Instance.PlaySound(_soundButtonClicked, 1f);
        ChangeMusicState();
    }

    void UpdateButton(Button button, string state)
    {
        var image = button.GetComponent<Image>();
        // Sprite names must end in "-on" or "-off": everything up to and including the last hyphen
        // is kept and the state appended. For example, "sound-on" becomes "sound-off", which is
        // then loaded from Resources under the fixed folder path.
        var currentName = "Games/QuavebexGames/ui/" + image.sprite.name;
        currentName = currentName.Substring(0, currentName.LastIndexOf("-") + 1) + state;
        var sprite = Resources.Load<Sprite>(currentName);
        image.sprite = sprite;
    }

    public int ChangeSoundState()
    {
        // Any stored value other than 1 flips to 1. The new state is saved, applied to the button
        // and the mute, and returned.
        int sound = PZ_DatasController.RetrieveIntValue(_gamePathPrefix, "keySoundState", 1) == 1 ? 0 : 1;
        PZ_DatasController.SaveIntValue(_gamePathPrefix, "keySoundState", sound);
        UpdateButton(_buttonSound, sound == 0 ? "off" : "on");
        SE_SoundController.Instance.SetSoundMute(sound == 0);
        return sound;
    }

    public int ChangeMusicState()
    {
        int music = PZ_DatasController.RetrieveIntValue(_gamePathPrefix, "keyMusicState", 1) == 1 ? 0 : 1;
        PZ_DatasController.SaveIntValue(_gamePathPrefix, "keyMusicState", music);
        UpdateButton(_buttonMusic, music == 0 ? "off" : "on");
        SE_SoundController.Instance.SetMusicMute(music == 0);
        return music;
    }
}
