/*
 * Runs one level of a tap-driven game where the player dodges obstacles that come in from paired
 * left and right lanes and picks up star, time-bonus and bubz items. StartGame loads the level's
 * JSON entry into _levelData and resets the HUD, obstacles and items. The first valid tap calls
 * Go, which starts four coroutines (obstacles, star, bonus, bubz); each one re-arms itself by
 * starting a new instance and storing its handle. The player controller reports avoidance,
 * pickups, lost items and death back through the public methods. EndGame stops every coroutine,
 * clears the items, then schedules the end bonuses, star removal and the end popup with growing
 * delays. Pattern and bonus counters in _levelData are decremented during play, so the config is
 * reloaded on every start.
 */
using System.Collections;
using UnityEngine;

public class SE_GameController : PZ_GameController
{


    #region VARIABLES
    [Header("Popup End")]
    [SerializeField]
    private PZ_EndGamePopupController _endGamePopupController = null;

    [Header("Hud")]
    [SerializeField]
    private SE_HudController _hudController = null;

    [Header("Particles")]
    [SerializeField]
    private GameObject _particleContainer = null;
    [SerializeField]
    private GameObject _particlePrefab = null;
    [SerializeField]
    private GameObject _particleZeepPrefab = null;
    [SerializeField]
    private GameObject _particleCJPrefab = null;

    [Header("Music/Sounds")]
    [SerializeField]
    private AudioClip _musicGame = null;
    [SerializeField]
    private AudioClip _soundWin = null;
    [SerializeField]
    private AudioClip _soundLose = null;
    [SerializeField]
    private AudioClip _soundBubz = null;
    [SerializeField]
    private AudioClip _soundZeep = null;
    [SerializeField]
    private AudioClip _soundBonusEndPerfect = null;
    [SerializeField]
    private AudioClip _soundBonusEndIntact = null;
    [SerializeField]
    private AudioClip _soundAvoidance = null;

    [Header("Player")]
    [SerializeField]
    private SE_PlayerController _playerController = null;

    [Header("Obstacles")]
    [SerializeField]
    private SE_PatternController _patternController = null;
    [SerializeField]
    private SE_ObstacleController[] _obstaclesLeft = null;
    [SerializeField]
    private SE_ObstacleController[] _obstaclesRight = null;

    [Header("Items")]
    [SerializeField]
    private SE_ItemController _itemBonus = null;
    [SerializeField]
    private SE_ItemController _itemStar = null;
    /// <summary>
    /// Pool of bubz items; LaunchItemBubz enables the first inactive one.
    /// </summary>
    [SerializeField]
    private SE_ItemController[] _itemBubz = null;

    [Header("Effects")]
    [SerializeField]
    private SE_ScoreAnimController[] _chainAnimController = null;
    [SerializeField]
    private SE_ScoreBonusAnimController _endBonusAnim = null;

    /// <summary>
    /// Filled by InitializeConfig. GetObstaclePattern and LaunchItemBonus decrement its pattern and
    /// timer counters, which is why StartGame reloads it.
    /// </summary>
    private SE_LevelData _levelData;

    private bool _isStarted = false;
    private bool _isFinished = false;
    private bool _isPaused = false;

    /// <summary>
    /// Number of bubz items to spawn this game. It sets the spawn spacing (duration / (_gameBubz +
    /// 1)), and spawning stops once the HUD bubz count reaches it.
    /// </summary>
    private int _gameBubz = 0;

    /// <summary>
    /// Star chain: 1 at start, +1 per collected star, back to 1 when a star is lost through
    /// RestoreDestructedItem.
    /// </summary>
    private int _chain = 0;

    /// <summary>
    /// Every _obstacleStep-th obstacle launch is a pattern instead of a single obstacle; see
    /// ComputePatternStep.
    /// </summary>
    private int _obstacleStep = 0;
    private int _obstacleCurrentStep = 0;
    /// <summary>
    /// Wait before the next single obstacle. It starts at delayRoot and shrinks by delayDecrease
    /// after each single obstacle, down to delayTarget.
    /// </summary>
    private float _obstacleNextDelay = 0;
    private Coroutine _obstacleRoutine = null;

    private float _bubzDelay = 0;
    private float _bonusDelay = 0;
    private float _firstBonusDelay = 0;
    /// <summary>
    /// Cached yield instructions so the star loop can reuse them instead of allocating a new wait
    /// on each cycle.
    /// </summary>
    private WaitForSeconds _itemStarFirstDelay = new WaitForSeconds(SE_Constants.ITEM_STAR_FIRST_DELAY);
    private WaitForSeconds _itemStarNextDelay = new WaitForSeconds(SE_Constants.ITEM_STAR_NEXT_DELAY);
    private WaitForSeconds _itemStarTimeoutDelay = new WaitForSeconds(SE_Constants.ITEM_TIMEOUT_DELAY);

    private Coroutine _itemStarRoutine = null;
    private Coroutine _itemBonusRoutine = null;
    private Coroutine _itemBubzRoutine = null;

    /// <summary>
    /// Grants the final perfect-star bonus. It is true at start and cleared the first time a star
    /// is reported lost.
    /// </summary>
    private bool _isBonusFinalPerfectItemStar;
    #endregion

    #region MONOBEHAVIOUR METHODS
    private void Start()
    {
        Application.targetFrameRate = SE_Constants.FRAME_RATE;
        SE_SoundController.Instance.PlayMusic(_musicGame, SE_Constants.MUSIC_VOLUME_DEFAULT);
    }

    private void Update()
    {
        if (_isStarted && !_isFinished && !_isPaused)
        {
            // Unity's screen y grows upward from the bottom, so taps in the top 21% of the screen
            // are ignored.
            if (Input.GetMouseButtonDown(0) && Input.mousePosition.y / Screen.height < 0.79f)
            {
                // Go runs only on the first valid tap, because it sets IsRunning. That same tap
                // also moves the player.
                if (_playerController.IsSleeping && !_hudController.IsRunning)
                {
                    Go();
                }

                _playerController.Move();
            }
        }
    }

    public override int GetGameID()
    {
        return SE_Constants.GAME_ID;
    }
    public override int GetAnalyticsCustomIndex()
    {
        return (int)PZ_CustomAnalytics.CustomIndexs.SPLASHESCAPE;
    }

    #endregion

    #region GAME METHODS
    private int _chainEffectSide;
    /// <summary>
    /// Parses the config file by string slicing rather than as a JSON array. The entries must sit
    /// between the first "[" and the last "]", separated by a comma followed by "\n", and level is
    /// used directly as the array index.
    /// </summary>
    private void InitializeConfig(int level)
    {
        string jsonString = Resources.Load<TextAsset>("Games/SplashEscape/configs/config").text;

        // Skips the two characters after "[". For "[\n{a},\n{b}\n]" the first "[" is at 0 and the
        // last "]" at 11, which gives Substring(2, 9) = "{a},\n{b}\n", and the split yields "{a}"
        // and "{b}\n".
        string configString = jsonString.Substring(jsonString.IndexOf("[") + 2, jsonString.LastIndexOf("]") - jsonString.IndexOf("[") - 2);
        string[] configs = configString.Split(new string[] { ",\n" }, System.StringSplitOptions.None);

        _levelData = JsonUtility.FromJson<SE_LevelData>(configs[level]);
    }

    public override void StartGame(int level, int[] starsZeep, int gameBubz, int[] starsBubz, int bestScore)
    {
        // The three flags gate input in Update and the item loops.
        _isStarted = true;
        _isFinished = false;
        _isPaused = false;

        // Must come before the HUD, obstacle and item setup, since each of them reads _levelData.
        InitializeConfig(level);

        _gameBubz = gameBubz;

        _chain = 1;
        _chainEffectSide = 1;
        // The perfect-star bonus starts available and can only be lost during play.
        _isBonusFinalPerfectItemStar = true;

        _playerController.Initialize();
        _playerController.ChangeParticles(_chain);

        _hudController.InitializeWithData(level, _levelData.duration, 0, starsBubz,
            starsZeep, 0, _levelData.goal, 0, bestScore, _levelData.starsScores);

        InitializeObstacles();
        InitializeItems();
    }

    /// <summary>
    /// timer means the level ended on the clock. A death goes through PlayerDead with timer false.
    /// </summary>
    public void EndGame(bool win, bool timer = false)
    {
        _isFinished = true;
        // Finish calls StopAllCoroutines, so it has to run before the bonus, loss and popup
        // coroutines below are started, or it would cancel them too.
        Finish(timer);

        SE_SoundController.Instance.FadeMusic(SE_Constants.MUSIC_VOLUME_FADED, 0.02f);
        SE_SoundController.Instance.PlaySound(win ? _soundWin : _soundLose);

        float delay = 1;

        // Equivalent to win || timer: bonuses are paid on a win or a timeout, never on a death.
        if (win || (!win & timer))
        {
            StartCoroutine(AddScoreBonus(delay));
            // Pushes the later steps back until the bonus sequence has played. For a death:
            // GameLost runs at 1 s and the popup at 3.5 s. For a win with no bonus earned: the
            // popup shows at 1 + 0 + 0.5 = 1.5 s.
            delay += ComputeAddScoreBonusDuration() + 0.5f;
        }

        if (!win)
        {
            _playerController.Lose();
            StartCoroutine(GameLost(delay));
            delay += 2.5f;
        }
        else
        {
            _playerController.Win();
        }

        StartCoroutine(DisplayEndPopup(win, delay));
    }

    /// <summary>
    /// Removes the HUD stars only after the bonus sequence, if any, has played.
    /// </summary>
    IEnumerator GameLost(float delay)
    {
        yield return new WaitForSeconds(delay);
        _hudController.RemoveStars();
    }

    IEnumerator DisplayEndPopup(bool win, float delay)
    {
        yield return new WaitForSeconds(delay);
        // HUD values are read when the popup appears, so they include the end bonuses added before
        // it.
        _endGamePopupController.DisplayWithDatas(win, _levelData.level, _hudController.GetBubz, _hudController.GetZeep, _hudController.NumStars, _hudController.ScoreFinal);
    }

    public override void DestroyGame()
    {
        // Brings the music back to default volume after EndGame faded it.
        SE_SoundController.Instance.FadeMusic(SE_Constants.MUSIC_VOLUME_DEFAULT, 0.1f);
    }

    public override void RestartGame(int level, int[] starsZeep, int gameBubz, int[] starsBubz, int bestScore)
    {
        // Reloading the config in StartGame restores the pattern and timer counters used up by the
        // previous run.
        StartGame(level, starsZeep, gameBubz, starsBubz, bestScore);
    }

    /// <summary>
    /// Must mirror the waits and conditions in AddScoreBonus: 1 s for the beyond-goal step plus
    /// each bonus's delay constant. The intact delay is counted here even though AddScoreBonus does
    /// not wait after that step; it keeps the popup back while that step plays.
    /// </summary>
    private float ComputeAddScoreBonusDuration()
    {
        float duration = 0;
        if (_hudController.Goal - _levelData.goal > 0)
        {
            duration++;
        }
        if (_isBonusFinalPerfectItemStar)
        {
            duration += SE_Constants.SCORE_DELAY_BONUS_FINAL_PERFECT_ITEM_STAR;
        }
        if (_playerController.HasShield)
        {
            duration += SE_Constants.SCORE_DELAY_BONUS_FINAL_PLAYER_INTACT;
        }
        return duration;
    }

    /// <summary>
    /// Plays up to three bonus steps in order, each waiting for the previous one's duration. A
    /// skipped step adds no time.
    /// </summary>
    private IEnumerator AddScoreBonus(float delay)
    {
        yield return new WaitForSeconds(delay);

        float duration = 0;

        // Goal is the HUD's collected count, compared with the level goal. Goal 10 with 13
        // collected gives goalBonus 3, which scores 3 × SCORE_BONUS_FINAL_ITEM_BEYOND_GOAL and
        // waits 1 s.
        int goalBonus = _hudController.Goal - _levelData.goal;
        if (goalBonus > 0)
        {
            _hudController.RemoveBeyondGoal();
            _hudController.AddScore(goalBonus * SE_Constants.SCORE_BONUS_FINAL_ITEM_BEYOND_GOAL);
            duration++;
        }

        yield return new WaitForSeconds(duration);
        duration = 0;

        if (_isBonusFinalPerfectItemStar)
        {
            _hudController.AddScore(SE_Constants.SCORE_BONUS_FINAL_PERFECT_ITEM_STAR);
            duration += SE_Constants.SCORE_DELAY_BONUS_FINAL_PERFECT_ITEM_STAR;

            SE_SoundController.Instance.PlaySound(_soundBonusEndPerfect);
            _endBonusAnim.Perfect();
        }

        yield return new WaitForSeconds(duration);
        duration = 0;

        // HasShield is read at the end of the game, so this bonus needs the shield to still be
        // present.
        if (_playerController.HasShield)
        {
            _hudController.AddScore(SE_Constants.SCORE_BONUS_FINAL_PLAYER_INTACT);
            duration += SE_Constants.SCORE_DELAY_BONUS_FINAL_PLAYER_INTACT;

            SE_SoundController.Instance.PlaySound(_soundBonusEndIntact);
            _endBonusAnim.Intact();
        }
    }

    #endregion

    #region PRIVATE _ STARTING METHODS
    /// <summary>
    /// Starting delays: obstacles after delayRoot, the first star after ITEM_STAR_FIRST_DELAY, the
    /// first bonus after 20% of the duration plus _bonusDelay, and bubz after _bubzDelay.
    /// </summary>
    private void Go()
    {
        _hudController.IsRunning = true;

        // Each handle is overwritten whenever its loop re-arms, so it always points at the pending
        // instance.
        _obstacleRoutine = StartCoroutine(LaunchObstacle(_obstacleNextDelay));
        _itemStarRoutine = StartCoroutine(LaunchItemStar(_itemStarFirstDelay));
        _itemBonusRoutine = StartCoroutine(LaunchItemBonus(_firstBonusDelay + _bonusDelay));
        _itemBubzRoutine = StartCoroutine(LaunchItemBubz(_bubzDelay));
    }

    private void Finish(bool timer)
    {
        // Only a timeout ends the obstacles; after a death they are left as they are.
        if (timer)
        {
            foreach (SE_ObstacleController obstacle in _obstaclesLeft)
            {
                obstacle.End();
            }
            foreach (SE_ObstacleController obstacle in _obstaclesRight)
            {
                obstacle.End();
            }
        }

        // Stops every coroutine on this component, including all four spawn loops and any parked
        // pattern wait.
        StopAllCoroutines();

        // Only active items are destroyed; inactive pool entries are left untouched.
        if (_itemBonus.gameObject.activeSelf)
        {
            _itemBonus.Destruct();
        }
        if (_itemStar.gameObject.activeSelf)
        {
            _itemStar.Destruct();
        }
        foreach (SE_ItemController item in _itemBubz)
        {
            if (item.gameObject.activeSelf)
            {
                item.Destruct();
            }
        }
    }

    /// <summary>
    /// Stops each spawn loop by its latest handle. The null checks cover loops that were never
    /// started because Go was not called.
    /// </summary>
    private void StopCoroutines()
    {
        if (_obstacleRoutine != null)
        {
            StopCoroutine(_obstacleRoutine);
        }

        if (_itemStarRoutine != null)
        {
            StopCoroutine(_itemStarRoutine);
        }
        if (_itemBonusRoutine != null)
        {
            StopCoroutine(_itemBonusRoutine);
        }
        if (_itemBubzRoutine != null)
        {
            StopCoroutine(_itemBubzRoutine);
        }
    }
    #endregion

    #region PRIVATE _ PLAYERCONTROLLER
    public void PlayerDead()
    {
        // Stops the HUD before ending the game. EndGame(false) without timer skips the score
        // bonuses.
        _hudController.IsRunning = false;
        EndGame(false);
    }

    public void PlayerAvoidObstacle()
    {
        _hudController.AddScore(SE_Constants.SCORE_OBSTACLE_AVOIDANCE);
        SE_SoundController.Instance.PlaySound(_soundAvoidance);
    }

    /// <summary>
    /// The time bonus is applied when the particle reaches its target, through EndLifeParticle, not
    /// at pickup.
    /// </summary>
    public void PlayerCollectBonus(Vector3 position)
    {
        GameObject particle = Instantiate(_particlePrefab);
        particle.transform.SetParent(_particleContainer.transform);
        particle.transform.localScale = new Vector3(0.8f, 0.8f, 1);

        PZ_ParticleController controller = particle.GetComponent<PZ_ParticleController>();
        controller.ScreenWidth = Screen.width;
        controller.ScreenHeight = Screen.height;

        // The particle flies to a fixed offset (-420, 780) and shows the time sprite.
        controller.Launch(position, new Vector3(-420, 780, 0), false, 1.5f, 0, EndLifeParticle, Resources.Load<Sprite>("Games/SplashEscape/sprites/game/time"));
    }

    private void EndLifeParticle(int value)
    {
        // Adds the level's configured seconds per time bonus to the HUD timer.
        _hudController.AddDuration(_levelData.bonus.timerValue);
    }

    public void PlayerCollectStar(int indexPosition)
    {
        _hudController.AddGoal(1);
        // Schedules the next star right away, since LaunchItemStar does not re-arm after a
        // successful spawn.
        _itemStarRoutine = StartCoroutine(LaunchItemStar(_itemStarNextDelay));

        // With chain 1 the score is SCORE_ITEM_STAR; with chain 3 it is SCORE_ITEM_STAR + 2 ×
        // SCORE_ITEM_STAR_CHAIN.
        int score = SE_Constants.SCORE_ITEM_STAR + SE_Constants.SCORE_ITEM_STAR_CHAIN * (_chain - 1);
        _hudController.AddScore(score);

        if (_chain > 0)
        {

            _chainAnimController[indexPosition].DisplayChain(_chain, score);

            RectTransform chainRT = _chainAnimController[indexPosition].transform as RectTransform;
            // Places the chain text 70 units below the collected item's slot position.
            chainRT.localPosition = new Vector3(0, SE_Constants.ITEM_POSITIONS[indexPosition] - 70f, 0);
            chainRT.localScale = Vector3.one;

            _chainEffectSide *= -1;
        }

        // Incremented after scoring, so the next star pays one more chain step.
        _chain++;

        _playerController.ChangeParticles(_chain);
    }

    /// <summary>
    /// The HUD bubz count rises only when the particle arrives, so LaunchItemBubz does not count
    /// particles still in flight.
    /// </summary>
    public void PlayerCollectBubz(Vector3 position)
    {
        GameObject particle = Instantiate(_particlePrefab);
        particle.transform.SetParent(_particleContainer.transform);
        particle.transform.localScale = new Vector3(40, 40, 1);

        SpriteRenderer renderer = particle.GetComponent<SpriteRenderer>();
        TrailRenderer trailRenderer = particle.GetComponent<TrailRenderer>();
        renderer.sortingOrder = 29;
        trailRenderer.sortingOrder = 28;

        PZ_ParticleController controller = particle.GetComponent<PZ_ParticleController>();
        controller.Launch(position, new Vector3(-400, 600, 0), false, 1.5f, 1, EndBubzParticle, null);
    }

    private void EndBubzParticle(int value)
    {
        _hudController.AddBubz(1, true);
    }
    #endregion

    #region PRIVATE _ OBSTACLES
    /// <summary>
    /// The pattern step and delays depend on _levelData, so InitializeConfig must run first.
    /// </summary>
    private void InitializeObstacles()
    {
        foreach (SE_ObstacleController obstacleController in _obstaclesLeft)
        {
            obstacleController.Initialize();
        }
        foreach (SE_ObstacleController obstacleController in _obstaclesRight)
        {
            obstacleController.Initialize();
        }

        _obstacleStep = ComputePatternStep();
        _obstacleCurrentStep = 0;
        _obstacleNextDelay = _levelData.obstacles.delayRoot;
    }

    /// <summary>
    /// Each run waits, fires either a pattern or one obstacle pair, then starts a new instance with
    /// the next delay.
    /// </summary>
    private IEnumerator LaunchObstacle(float delay)
    {
        yield return new WaitForSeconds(delay);


        int numPattern = _levelData.obstacles.numPatternEasy +
            _levelData.obstacles.numPatternMedium +
            _levelData.obstacles.numPatternHard +
            _levelData.obstacles.numPatternExpert;

        // Pre-increment counts this launch. With _obstacleStep 9, launches 9, 18, 27… are patterns
        // while any remain; the rest are single obstacles.
        if (++_obstacleCurrentStep % _obstacleStep == 0 && numPattern > 0)
        {
            SE_Pattern pattern = GetObstaclePattern();
            if (pattern.id < 0)
            {
                Debug.LogError("ERROR : PATTERN UNKNOWN !");
            }

            // Waits one frame at a time until no left obstacle is processing, so a pattern never
            // overlaps obstacles already in motion.
            bool isProcessingObstacle = true;
            while (isProcessingObstacle)
            {
                isProcessingObstacle = false;

                foreach (SE_ObstacleController obstacleController in _obstaclesLeft)
                {
                    if (obstacleController.IsProcessing)
                    {
                        isProcessingObstacle = true;
                        break;
                    }
                }

                if (isProcessingObstacle)
                {
                    yield return null;
                }
            }

            // pattern.value[i] addresses lane i on both sides, so a pattern may be no longer than
            // the obstacle arrays.
            for (int i = 0; i < pattern.value.Length; i++)
            {
                if (pattern.value[i])
                {
                    _obstaclesLeft[i].Alert();
                    _obstaclesRight[i].Alert();
                }
            }

            // After a pattern the fixed pause is used, and _obstacleNextDelay is not reduced.
            _obstacleRoutine = StartCoroutine(LaunchObstacle(SE_Constants.PATTERN_PAUSE_DURATION));
        }
        else
        {
            int obstaclePositionIndex = GetFreeObstacleIndex();
            _obstaclesLeft[obstaclePositionIndex].Alert();
            _obstaclesRight[obstaclePositionIndex].Alert();

            // With delayRoot 2, decrease 0.1 and target 1.2, the waits run 1.9, 1.8, … 1.2 and
            // then stay at 1.2.
            _obstacleNextDelay -= _levelData.obstacles.delayDecrease;
            if (_obstacleNextDelay < _levelData.obstacles.delayTarget)
            {
                _obstacleNextDelay = _levelData.obstacles.delayTarget;
            }

            _obstacleRoutine = StartCoroutine(LaunchObstacle(_obstacleNextDelay));
        }
    }

    /// <summary>
    /// Re-draws random lanes until it finds one whose left obstacle is not processing. The right
    /// side is not checked.
    /// </summary>
    private int GetFreeObstacleIndex()
    {
        int index;
        do
        {
            index = Random.Range(0, _obstaclesLeft.Length);
        } while (_obstaclesLeft[index].IsProcessing);
        return index;
    }


    /// <summary>
    /// Simulates the single-obstacle schedule over the level time minus 3 s per pattern, counting
    /// launches, and spaces the patterns evenly across them.
    /// </summary>
    private int ComputePatternStep()
    {
        int stepsNumber = 0;
        int numPattern = _levelData.obstacles.numPatternEasy +
            _levelData.obstacles.numPatternMedium +
            _levelData.obstacles.numPatternHard +
            _levelData.obstacles.numPatternExpert;
        float delay = _levelData.obstacles.delayRoot;
        // With duration 60, 2 patterns, delayRoot 2 and no decrease: 54 s remain, which gives 27
        // steps.
        float duration = _levelData.duration - (numPattern * 3f);
        while (duration > 0)
        {
            stepsNumber++;
            duration -= delay;

            if (delay > _levelData.obstacles.delayTarget)
            {
                delay -= _levelData.obstacles.delayDecrease;
            }
        }

        // The division is integer before FloorToInt. For the example: (27 + 2) / 3 = 9, so
        // patterns fall on launches 9 and 18.
        int patternStep = Mathf.FloorToInt((stepsNumber + numPattern) / (numPattern + 1));
        // When no steps fit, for example a duration no longer than 3 s per pattern, the step would
        // be 0, and the modulo in LaunchObstacle needs at least 1.
        if (patternStep <= 0)
        {
            patternStep = 1;
        }

        return patternStep;
    }

    /// <summary>
    /// Draws a random difficulty and retries until it finds one with patterns left, then uses one
    /// up. LaunchObstacle calls this only while the total is above zero.
    /// </summary>
    private SE_Pattern GetObstaclePattern()
    {
        int length = System.Enum.GetValues(typeof(SE_PatternDifficulty)).Length;
        bool validity = false;
        do
        {
            switch (Random.Range(0, length))
            {
                case (int)SE_PatternDifficulty.easy:
                    if (_levelData.obstacles.numPatternEasy > 0)
                    {
                        _levelData.obstacles.numPatternEasy--;
                        return _patternController.GetRandomPatternEasy();
                    }
                    break;
                case (int)SE_PatternDifficulty.medium:
                    if (_levelData.obstacles.numPatternMedium > 0)
                    {
                        _levelData.obstacles.numPatternMedium--;
                        return _patternController.GetRandomPatternMedium();
                    }
                    break;
                case (int)SE_PatternDifficulty.hard:
                    if (_levelData.obstacles.numPatternHard > 0)
                    {
                        _levelData.obstacles.numPatternHard--;
                        return _patternController.GetRandomPatternHard();
                    }
                    break;
                case (int)SE_PatternDifficulty.expert:
                    if (_levelData.obstacles.numPatternExpert > 0)
                    {
                        _levelData.obstacles.numPatternExpert--;
                        return _patternController.GetRandomPatternExpert();
                    }
                    break;
                // Reached only for a drawn value that matches none of the four cases. It ends the
                // loop and falls through to the fallback pattern.
                default:
                    Debug.LogError("ERROR : DIFFICULTY PATTERN NOT FOUND !");
                    validity = true;
                    break;
            }
        } while (!validity);
        Debug.LogError("ERROR : DEFAULT PATTERN !");

        // Fallback pattern marked by id -1, which LaunchObstacle logs. It alerts only the fourth
        // lane.
        return new SE_Pattern
        {
            id = -1,
            value = new bool[] { false, false, false, true, false, false, false },
            difficulty = SE_PatternDifficulty.easy
        };
    }
    #endregion

    #region PRIVATE _ ITEMS
    private void InitializeItems()
    {
        _itemStar.Initialize();
        _itemBonus.Initialize();

        // With duration 60 and 2 time bonuses: first 12, bonusDelay (60 − 24) / 3 = 12, so the
        // first bonus appears 24 s after Go and each later one 12 s after the previous spawn.
        _firstBonusDelay = _levelData.duration * 0.2f;
        // Kept as a float so the division below is not truncated.
        float numBonus = _levelData.bonus.timerNumber;
        _bonusDelay = (_levelData.duration - (_firstBonusDelay * 2)) / (numBonus + 1);

        foreach (SE_ItemController item in _itemBubz)
        {
            item.Initialize();
        }
        // With duration 60 and 3 bubz the spacing is 15 s; with 0 bubz it is the whole duration.
        _bubzDelay = _levelData.duration / (_gameBubz + 1);
    }

    /// <summary>
    /// On a successful spawn it does not re-arm; the next star comes from PlayerCollectStar or
    /// RestoreDestructedItem. If the star is still showing or no slot is free, it retries after the
    /// timeout delay.
    /// </summary>
    private IEnumerator LaunchItemStar(WaitForSeconds delay)
    {
        yield return delay;

        if (!_isFinished)
        {
            int obstacleIndex = GetFreeItemIndexPosition();
            if (obstacleIndex >= 0)
            {
                if (!_itemStar.gameObject.activeSelf)
                {
                    _itemStar.Enable(obstacleIndex);
                }
                else
                {
                    _itemStarRoutine = StartCoroutine(LaunchItemStar(_itemStarTimeoutDelay));
                }
            }
            else
            {
                _itemStarRoutine = StartCoroutine(LaunchItemStar(_itemStarTimeoutDelay));
            }
        }
    }

    /// <summary>
    /// Stops for good once timerNumber reaches zero. The counter drops only when an item actually
    /// appears, and busy or blocked cases retry after the timeout.
    /// </summary>
    private IEnumerator LaunchItemBonus(float delay)
    {
        yield return new WaitForSeconds(delay);
        int numBonus = _levelData.bonus.timerNumber;

        if (!_isFinished && numBonus > 0)
        {
            SE_BonusType type = GetBonusType();

            int obstacleIndex = GetFreeItemIndexPosition();
            if (obstacleIndex >= 0)
            {
                if (!_itemBonus.gameObject.activeSelf )
                {
                    _itemBonus.Enable(obstacleIndex);
                    _levelData.bonus.timerNumber--;

                    _itemBonusRoutine = StartCoroutine(LaunchItemBonus(_bonusDelay));
                }
                else
                {
                    _itemBonusRoutine = StartCoroutine(LaunchItemBonus(SE_Constants.ITEM_TIMEOUT_DELAY));
                }
            }
            else
            {
                _itemBonusRoutine = StartCoroutine(LaunchItemBonus(SE_Constants.ITEM_TIMEOUT_DELAY));
            }
        }
    }

    /// <summary>
    /// Uses the first inactive pooled item. Spawning stops when the HUD count reaches _gameBubz,
    /// and also when every pooled item is active, since then no new routine is started.
    /// </summary>
    private IEnumerator LaunchItemBubz(float delay)
    {
        yield return new WaitForSeconds(delay);

        if (!_isFinished && _hudController.GetBubz < _gameBubz)
        {
            foreach (SE_ItemController item in _itemBubz)
            {
                if (!item.gameObject.activeSelf)
                {
                    int obstacleIndex = GetFreeItemIndexPosition();
                    if (obstacleIndex >= 0)
                    {
                        item.Enable(obstacleIndex);

                        _itemBubzRoutine = StartCoroutine(LaunchItemBubz(_bubzDelay));
                    }
                    else
                    {
                        _itemBubzRoutine = StartCoroutine(LaunchItemBubz(SE_Constants.ITEM_TIMEOUT_DELAY));
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Picks an obstacle lane that no active item occupies. After 10000 tries it returns -1, and
    /// callers treat that as "retry after the timeout".
    /// </summary>
    private int GetFreeItemIndexPosition()
    {
        int indexPosition;
        bool isCollideBonus, isCollideStar, isCollideBubz;

        int safeCount = 0;
        do
        {
            indexPosition = GetFreeObstacleIndex();
            isCollideBonus = _itemBonus.gameObject.activeSelf && _itemBonus.IndexPosition == indexPosition;
            isCollideStar = _itemStar.gameObject.activeSelf && _itemStar.IndexPosition == indexPosition;
            isCollideBubz = false;
            foreach (SE_ItemController item in _itemBubz)
            {
                if (item.gameObject.activeSelf && item.IndexPosition == indexPosition)
                {
                    isCollideBubz = true;
                    break;
                }
            }

            // Pre-increment: the check counts the try just made.
            if (++safeCount == 10000)
            {
                return -1;
            }
        } while (isCollideBonus || isCollideStar || isCollideBubz);

        return indexPosition;
    }

    /// <summary>
    /// Draws a random enum index. Index 0 returns timer while any remain; index 0 with none left
    /// draws again; any other index ends the loop, which also returns timer.
    /// </summary>
    private SE_BonusType GetBonusType()
    {
        int length = System.Enum.GetValues(typeof(SE_BonusType)).Length;
        bool validity = false;

        do
        {
            switch (Random.Range(0, length))
            {
                case 0:
                    if (_levelData.bonus.timerNumber > 0)
                    {
                        return SE_BonusType.timer;
                    }
                    break;
                default:
                    validity = true;
                    break;
            }
        } while (!validity);
        return SE_BonusType.timer;
    }

    /// <summary>
    /// Only star losses have an effect: the chain resets, the perfect-star end bonus is lost, and
    /// the next star is scheduled. Other item types are ignored.
    /// </summary>
    public void RestoreDestructedItem(SE_ItemType type)
    {
        if (type == SE_ItemType.star)
        {
            _chain = 1;
            _isBonusFinalPerfectItemStar = false;
            _itemStarRoutine = StartCoroutine(LaunchItemStar(_itemStarNextDelay));
            _playerController.ChangeParticles(_chain);
        }
    }
    #endregion

    #region PARTICLES
    /// <summary>
    /// value is carried through the particle to its end callback. The sprite's sorting order of 29
    /// draws it above its trail at 28.
    /// </summary>
    public override void LaunchBubzParticleHUD(Vector3 fromPosition, int value)
    {
        GameObject particle = Instantiate(_particlePrefab);
        particle.transform.SetParent(_particleContainer.transform);
        particle.transform.localScale = new Vector3(50, 50, 1);

        SpriteRenderer renderer = particle.GetComponent<SpriteRenderer>();
        TrailRenderer trailRenderer = particle.GetComponent<TrailRenderer>();
        renderer.sortingOrder = 29;
        trailRenderer.sortingOrder = 28;

        PZ_ParticleController controller = particle.GetComponent<PZ_ParticleController>();
        controller.Launch(fromPosition, new Vector3(-400, 840, 0), false, 1.5f, value, EndBubzParticleHUD, null);
    }

    /// <summary>
    /// Only plays the arrival sound; the HUD is not changed here.
    /// </summary>
    private void EndBubzParticleHUD(int value)
    {
        SE_SoundController.Instance.PlaySound(_soundBubz);
    }

    /// <summary>
    /// Same flight as the bubz particle, but with the Zeep prefab, a larger scale and a different
    /// target offset.
    /// </summary>
    public override void LaunchZeepParticleHUD(Vector3 fromPosition, int value)
    {
        GameObject particle = Instantiate(_particleZeepPrefab);
        particle.transform.SetParent(_particleContainer.transform);
        particle.transform.localScale = new Vector3(60, 60, 1);

        SpriteRenderer renderer = particle.GetComponent<SpriteRenderer>();
        TrailRenderer trailRenderer = particle.GetComponent<TrailRenderer>();
        renderer.sortingOrder = 29;
        trailRenderer.sortingOrder = 28;

        PZ_ParticleController controller = particle.GetComponent<PZ_ParticleController>();
        controller.Launch(fromPosition, new Vector3(-340, 780, 0), false, 1.5f, value, EndZeepParticleHUD, null);
    }

    private void EndZeepParticleHUD(int value)
    {
        SE_SoundController.Instance.PlaySound(_soundZeep);
    }

    /// <summary>
    /// Flies toward the right side (+400 x). Its end callback does nothing.
    /// </summary>
    public override void LaunchCJParticleHUD(Vector3 fromPosition, int value)
    {
        GameObject particle = Instantiate(_particleCJPrefab);
        particle.transform.SetParent(_particleContainer.transform);
        particle.transform.localScale = new Vector3(80, 80, 1);

        SpriteRenderer renderer = particle.GetComponent<SpriteRenderer>();
        TrailRenderer trailRenderer = particle.GetComponent<TrailRenderer>();
        renderer.sortingOrder = 29;
        trailRenderer.sortingOrder = 28;

        PZ_ParticleController controller = particle.GetComponent<PZ_ParticleController>();
        controller.Launch(fromPosition, new Vector3(400, 840, 0), false, 1.5f, value, EndCJParticleHUD, null);
    }

    private void EndCJParticleHUD(int value) { }
    #endregion

    #region SOUNDS METHODS
    /// <summary>
    /// Both sound and music toggles are passed to the HUD controller and return its result.
    /// </summary>
    public override int ChangeSoundState()
    {
        return _hudController.ChangeSoundState();
    }
    public override int ChangeMusicState()
    {
        return _hudController.ChangeMusicState();
    }
    #endregion
}
