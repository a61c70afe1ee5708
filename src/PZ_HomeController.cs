/*
 * Builds and drives a home menu with three horizontally paged panels: worlds, levels and tutorial.
 * Start fills each panel with prefab cells placed by anchor fractions, and progress is read and
 * written through PZ_DatasController under keys scoped by gamePathPrefix. Each enable resets the
 * per-world unlocked flags and re-checks star thresholds, which can start unlock coroutines and
 * raise "keyWorld". Every panel keeps a 1-based current/total screen pair; the arrow buttons clamp
 * it, and Move*Scroll turns it into a scroll position and shows or hides the arrows. StartLevel
 * hands the chosen level to the game controller and hides this object, while a shared _lock flag
 * debounces switching between the worlds and tutorial panels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using System.Xml;
using System.IO;
using UnityEngine.UI;

public class PZ_HomeController :MonoBehaviour
{
	#region Editor Variables
	
	[Header("Game informations")]
	[SerializeField] private string gamePathPrefix;
	[SerializeField] private int gameNumWorlds;
	/// <summary>
	/// Indexed by world-1. A negative value on the last world shows it as coming soon, and a
	/// threshold of zero or less never triggers a star unlock in CheckUnlockWorld.
	/// </summary>
	[SerializeField] private int [] worldStarsToUnlock;
	[Space(10)]
	[SerializeField] private int gameNumLevels;
	/// <summary>
	/// Rows and columns of level cells on one page; their product is the number of levels per
	/// screen.
	/// </summary>
	[SerializeField] private int gameLevelsNumRows;
	[SerializeField] private int gameLevelsNumCols;
	
	[Header("Controller")]
	[SerializeField] private PZ_GameController gameController;
	[SerializeField] private PZ_WorldResourcesController wrController;
	
	[Header("Panels")]
	[SerializeField] private GameObject panelWorlds;
	[SerializeField] private GameObject panelLevels;
	[SerializeField] private GameObject panelTutorial;
	
	[Header("Paging")]
	[SerializeField] private PZ_PagingController pagingController;
	
	[Header("Transition")]
	[SerializeField] private PZ_TransitionController transitionController;
	
	[Header("Buttons")]
	[SerializeField] private Button buttonSound;
	[SerializeField] private Button buttonMusic;
	[SerializeField] private Button buttonLevels;
	[SerializeField] private Button buttonTutorial;
	[SerializeField] private Button buttonLeft;
	[SerializeField] private Button buttonRight;
	[SerializeField] private Button buttonPlay;
	[SerializeField] private Button buttonHome;
	
	[Header("Worlds")]
	[SerializeField] private GameObject worldPrefab;
	[SerializeField] private GameObject worldContainer;
	
	[Header("Levels")]
	[SerializeField] private GameObject levelPrefab;
	[SerializeField] private GameObject levelElitePrefab;
	[SerializeField] private GameObject levelContainer;
	[SerializeField] private Color32 levelTextColor;
	
	[Header("Tutorial")]
	[SerializeField] private GameObject tutorialPrefab;
	[SerializeField] private GameObject tutorialContainer;
	[SerializeField] private Color32 tutorialTextColor;
	
	[Header("Materials")]
	[SerializeField] private Material hueMaterial;
	
	[Header("Sounds")]
	[SerializeField] private AudioSource soundSource;
	[SerializeField] private AudioClip sound_buttonClicked;
	
	#endregion
	
	public int GameNumWorlds
	{
		get{return gameNumWorlds;}
	}

	#region Private Variables
	
	ScrollRect _worldScroll;
	int _worldTotalScreen;
	int _worldCurrentScreen;
	
	ScrollRect _levelScroll;
	int _levelTotalScreen;
	int _levelCurrentScreen;
	
	ScrollRect _tutorialScroll;
	int _tutorialTotalScreen;
	int _tutorialCurrentScreen;
	
	/// <summary>
	/// World number whose resources wrController last loaded; StartLevel compares against it to
	/// avoid reloading the same world.
	/// </summary>
	int _loadedWorldResources;
	
	[Header("User")]
	[SerializeField] private GameObject userPanel;
	
	int _uLives;
	/// <summary>
	/// True until a level is started; LevelsButtonClicked uses it to choose between the last played
	/// level and the highest won level when picking a page.
	/// </summary>
	bool _firstTime;
	/// <summary>
	/// Debounce flag set by the worlds and tutorial buttons and cleared half a second later by
	/// UnlockButton.
	/// </summary>
	bool _lock;
	#endregion
	
	#region Inits And Updates
	
	void Awake()
	{
		// Each panel must carry a ScrollRect; the Move*Scroll methods drive these directly.
		_worldScroll = this.panelWorlds.GetComponent<ScrollRect>();
		_levelScroll = this.panelLevels.GetComponent<ScrollRect>();
		_tutorialScroll = this.panelTutorial.GetComponent<ScrollRect>();
		
		this.buttonLeft.GetComponent<Image>().material = this.hueMaterial;
		this.buttonRight.GetComponent<Image>().material = this.hueMaterial;

		// Runs before anything reads "keyLevelsWon", so the won-level list exists before the
		// panels query it.
		DataControllerUpdateForWorlds();
	}
	
	void OnEnable()
	{
		// UnlockButton stops when the home is hidden, so the lock is released here.
		this._lock = false;
		// On the first activation Unity calls OnEnable before Start, so the world cells do not
		// exist yet and the world refresh below finds no children.
		WorldsButtonClicked();
		
		// RESET worlds unlocked
		for(int w = 1; w <= 3; ++w)
			PZ_DatasController.SaveIntValue(this.gamePathPrefix,"keyIsWorldUnlocked"+w,0);
		
		// UPDATE data (world stars for unlock)
		UpdateWorldsDatas();
		
		// A missing sound or music setting defaults to 1 and is shown as "on".
		this.UpdateButton(this.buttonSound,PZ_DatasController.RetrieveIntValue(this.gamePathPrefix,"keySoundState",1) == 0 ? "off" : "on");
		this.UpdateButton(this.buttonMusic,PZ_DatasController.RetrieveIntValue(this.gamePathPrefix,"keyMusicState",1) == 0 ? "off" : "on");
		
		this.gameController.IsGameDisplayed = false;
	}

	void Start()
	{
		InitializeWorlds();
		InitializeLevels();
		InitializeTutorial();
		
		this._firstTime = true;
		
		int level = PZ_DatasController.RetrieveIntValue(this.gamePathPrefix,"keyLevel",1);
		
		// WorldsButtonClicked in OnEnable has just set the lock, so it is cleared here or the
		// first panel switch below would be ignored.
		this._lock = false;
		// Shows the tutorial when it has never been shown (flag defaults to 1) or when the saved
		// next level is still 1; the flag is then stored as 0.
		if((PZ_DatasController.RetrieveIntValue(this.gamePathPrefix,"keyDisplayTutorial",1) == 1 || level == 1) )
		{
			this.TutorialButtonClicked();
			PZ_DatasController.SaveIntValue(this.gamePathPrefix,"keyDisplayTutorial",0);
		}
		else
		{
			this.WorldsButtonClicked();
		}
	}
	
	void InitializeWorlds()
	{
		// Resources for world 1 are taken as loaded at startup.
		this._loadedWorldResources = 1;

		this._worldCurrentScreen = 1;
		this._worldTotalScreen = 1;
		int numRowMax = 1;
		// Worlds use a fixed single page of one row by three columns, so widthGrid is 1/3 and
		// worlds 1 to 3 sit at x 0..1/3, 1/3..2/3 and 2/3..1.
		int numColMax = 3;
		this.worldContainer.GetComponent<RectTransform>().anchorMax = new Vector2(this._worldTotalScreen,1f);
		float heightGrid = 1.0f/numRowMax;
		float widthGrid = 1.0f/(this._worldTotalScreen*numColMax);
		
		int currentCol = 1;
		int currentGrid = (currentCol-1)*numColMax+1;
		
		int currentRow = numRowMax;
		
		float minX = (currentGrid-1)*widthGrid;
		float maxX = (currentGrid)*widthGrid;
		float minY = (currentRow-1)*heightGrid;
		float maxY = (currentRow)*heightGrid;
		
		// GET World Unlock
		int currentWorld = PZ_DatasController.RetrieveIntValue(this.gamePathPrefix,"keyWorld",1);
		
		for(int w = 1; w <= gameNumWorlds; ++w)
		{
			GameObject world = GameObject.Instantiate(worldPrefab);
			
			world.transform.SetParent(this.worldContainer.transform);
			RectTransform worldRect = world.GetComponent<RectTransform>();
			
			world.transform.localPosition = Vector3.zero;
			world.transform.localScale = Vector3.one;
			worldRect.offsetMin = new Vector2(0f,0f);
			worldRect.offsetMax = new Vector2(0f,0f);
			worldRect.anchorMin = new Vector2(minX,minY);
			worldRect.anchorMax = new Vector2(maxX,maxY);
			
			PZ_WorldType type = PZ_WorldType.Lock;
			// Worlds up to the saved "keyWorld" are shown unlocked; a negative threshold on the
			// last world overrides this with coming soon.
			if(w <= currentWorld)
				type = PZ_WorldType.Unlock;
			
			if(w == this.gameNumWorlds && this.worldStarsToUnlock[w-1] < 0)
				type = PZ_WorldType.ComingSoon;
			
			PZ_WorldData worldDatas = GetDatasForWorld(w);
			
			world.GetComponent<PZ_WorldController>().InitializeWithDatas(this.gamePathPrefix,w,type,worldDatas,this.hueMaterial,this.soundSource);
			
			// CHECK & UNLOCK world
			CheckUnlockWorld(worldDatas,currentWorld);
			
			// After every third world the row counts down; with one row it wraps at once and moves
			// to the next column block.
			if(w%numColMax == 0)
			{
				if(--currentRow== 0)
				{
					currentRow = numRowMax;
					++currentCol;
				}
				minY = (currentRow-1)*heightGrid;
				maxY = (currentRow)*heightGrid;
				
				currentGrid = (currentCol-1)*numColMax+1;
			}
			else
				++currentGrid;
			
			minX = (currentGrid-1)*widthGrid;
			maxX = (currentGrid)*widthGrid;
		}
	}
	
	void UpdateWorldsDatas()
	{
		int currentWorld = PZ_DatasController.RetrieveIntValue(this.gamePathPrefix,"keyWorld",1);
		
		foreach(PZ_WorldController worldController in this.worldContainer.GetComponentsInChildren<PZ_WorldController>())
		{
			PZ_WorldType type = PZ_WorldType.Lock;
			
			if(worldController.World <= currentWorld)
				type = PZ_WorldType.Unlock;
			
			if(worldController.World == this.gameNumWorlds && this.worldStarsToUnlock[worldController.World-1] < 0)
				type = PZ_WorldType.ComingSoon;
			
			PZ_WorldData worldDatas = GetDatasForWorld(worldController.World);
			worldController.InitializeWithDatas(this.gamePathPrefix,worldController.World,type,worldDatas,this.hueMaterial,this.soundSource);
			
			CheckUnlockWorld(worldDatas,currentWorld);
		}
	}
	
	/// <summary>
	/// Unlocks a world above 1 only when it is not yet flagged, the player's stars across all
	/// worlds reach its threshold and that threshold is positive. It starts the matching child's
	/// Unlock coroutine, raises "keyWorld" only if this world is higher, and sets the flag so a
	/// second check in the same session does nothing.
	/// </summary>
	void CheckUnlockWorld(PZ_WorldData worldDatas, int currentWorld)
	{
		if(worldDatas.world > 1 
			&& PZ_DatasController.RetrieveIntValue(this.gamePathPrefix,"keyIsWorldUnlocked"+worldDatas.world,0) != 1
			&& worldDatas.totalPlayerStars >= worldDatas.totalWorldStarsToUnlock
			&& worldDatas.totalWorldStarsToUnlock > 0)
		{
			foreach(PZ_WorldController worldController in this.worldContainer.GetComponentsInChildren<PZ_WorldController>())
			{
				if(worldController.World == worldDatas.world)
				{
					StartCoroutine(worldController.Unlock());
					
					break;
				}
			}
			
			if(worldDatas.world > currentWorld)
				PZ_DatasController.SaveIntValue(this.gamePathPrefix,"keyWorld",worldDatas.world);
			
			PZ_DatasController.SaveIntValue(this.gamePathPrefix,"keyIsWorldUnlocked"+worldDatas.world,1);
		}
	}
	
	void InitializeLevels()
	{
		this._levelCurrentScreen = 1;
		// Example: 21 levels on a 2-by-5 grid gives ceil(21/10) = 3 screens; the container becomes
		// 3 viewport widths wide, widthGrid is 1/15 and heightGrid is 1/2.
		this._levelTotalScreen = Mathf.CeilToInt((float)this.gameNumLevels/(this.gameLevelsNumRows*this.gameLevelsNumCols));
		this.levelContainer.GetComponent<RectTransform>().anchorMax = new Vector2(this._levelTotalScreen,1f);
		float heightGrid = 1.0f/this.gameLevelsNumRows;
		float widthGrid = 1.0f/(this._levelTotalScreen*this.gameLevelsNumCols);
		
		int currentCol = 1;
		int currentGrid = (currentCol-1)*this.gameLevelsNumCols+1;
		
		// Rows fill from the top: currentRow starts at the highest row, so the first cells span y
		// from 1/2 to 1 in the 2-row example.
		int currentRow = this.gameLevelsNumRows;
		
		float minX = (currentGrid-1)*widthGrid;
		float maxX = (currentGrid)*widthGrid;
		float minY = (currentRow-1)*heightGrid;
		float maxY = (currentRow)*heightGrid;
		
		for(int l = 1; l <= gameNumLevels; ++l)
		{
			GameObject level = null;
			if(l < gameNumLevels)
			{
				level = GameObject.Instantiate(this.levelPrefab);
			}
			else
				level = GameObject.Instantiate(this.levelElitePrefab);
			
			level.transform.SetParent(this.levelContainer.transform);
			RectTransform levelRect = level.GetComponent<RectTransform>();
			
			level.transform.localPosition = Vector3.zero;
			level.transform.localScale = Vector3.one;
			levelRect.offsetMin = new Vector2(0f,0f);
			levelRect.offsetMax = new Vector2(0f,0f);
			if(l < gameNumLevels)
			{
				levelRect.anchorMin = new Vector2(minX,minY);
				levelRect.anchorMax = new Vector2(maxX,maxY);
			}
			else
			{
				// The elite cell starts one cell to the right of where a normal cell would sit and
				// is two cells wide; in the 21-level example currentGrid is 11, so it spans x
				// 11/15 to 13/15 instead of 10/15 to 11/15.
				levelRect.anchorMin = new Vector2((currentGrid)*widthGrid,minY);
				levelRect.anchorMax = new Vector2((currentGrid+1+1)*widthGrid,maxY);
			}
			
			// After each full row the row counts down; when it passes the bottom it wraps to the
			// top and currentCol advances, so currentGrid jumps to the first cell of the next
			// screen, for example 6 after level 10 in the 2-by-5 example.
			if(l%this.gameLevelsNumCols == 0)
			{
				if(--currentRow == 0)
				{
					currentRow = this.gameLevelsNumRows;
					++currentCol;
				}
				minY = (currentRow-1)*heightGrid;
				maxY = (currentRow)*heightGrid;
				
				currentGrid = (currentCol-1)*this.gameLevelsNumCols+1;
			}
			else
				++currentGrid;
			
			minX = (currentGrid-1)*widthGrid;
			maxX = (currentGrid)*widthGrid;
		}
	}
	
	void InitializeTutorial()
	{
		this._tutorialCurrentScreen = 1;
		
		// The page count is the number of sprites in the game's tuto folder, and the overlay texts
		// come from the "tuto" text asset in the same folder.
		Sprite[] sprites = Resources.LoadAll<Sprite>("Games/"+this.gamePathPrefix+"/tuto/");
		
		TextAsset tutorialDatas = Resources.Load<TextAsset>("Games/"+this.gamePathPrefix+"/tuto/tuto");
		
		this._tutorialTotalScreen = sprites.Length;
		
		this.tutorialContainer.GetComponent<RectTransform>().anchorMax = new Vector2(this._tutorialTotalScreen,1f);
		
		float scale = 1.0f;
		
		int currentCol = 1;
		// With scale at 1 each page is exactly 1/n of the container, so page l spans x from
		// (l-1)/n to l/n.
		float columnWidth = (1.0f/this._tutorialTotalScreen)*(2-scale);
		float minX = (currentCol-1)*columnWidth*scale;
		float maxX = (currentCol)*columnWidth*scale;

		for(int l = 1; l <= _tutorialTotalScreen; ++l)
		{	
			GameObject page = GameObject.Instantiate(this.tutorialPrefab);
			
			page.transform.SetParent(this.tutorialContainer.transform);
			RectTransform pageRect = page.GetComponent<RectTransform>();
			
			page.transform.localPosition = Vector3.zero;
			page.transform.localScale = Vector3.one;
			pageRect.anchorMin = new Vector2(minX,0f);
			pageRect.anchorMax = new Vector2(maxX,1f);
			pageRect.offsetMin = new Vector2(0f,0f);
			pageRect.offsetMax = new Vector2(0f,0f);
			
			page.GetComponent<PZ_TutorialController>().InitializeWithDatas(this.gamePathPrefix, l, sprites[l-1],this.tutorialTextColor,GetTutorialImageText(tutorialDatas.text,l));
			
			++currentCol;
			minX = (currentCol-1)*columnWidth*scale;
			maxX = (currentCol)*columnWidth*scale;
		}
	}
	
	/// <summary>
	/// Collects the text entries of the &lt;tuto&gt; element whose id equals currentTutorial. The
	/// color is always white, and anchorMin and anchorMax are read from the nodes reached by the
	/// fixed Read() steps after each &lt;text&gt;. IsStartElement skips whitespace before testing,
	/// but an anchor element in another position leaves that anchor at its default. int.Parse
	/// throws on a missing or non-numeric id attribute.
	/// </summary>
	List<PZ_TutorialImageText> GetTutorialImageText(string xml, int currentTutorial)
	{
		List<PZ_TutorialImageText> textToDisplay = new List<PZ_TutorialImageText>();
		XmlReader reader = XmlReader.Create(new StringReader(xml));
		
		while(reader.Read())
		{
			if(reader.IsStartElement("tuto") && int.Parse(reader.GetAttribute("id")) == currentTutorial)
			{
				while(reader.Read())
				{
					if(reader.IsStartElement("text"))
					{
						PZ_TutorialImageText text = new PZ_TutorialImageText();
						
						text.id = int.Parse(reader.GetAttribute("id"));
						reader.Read();
						
						text.color = new Color(1f,1f,1f,1f);
						reader.Read();
						if(reader.IsStartElement("anchorMin"))
						{
							text.anchorMin = new Vector2(float.Parse(reader.GetAttribute("x"), System.Globalization.CultureInfo.InvariantCulture),float.Parse(reader.GetAttribute("y"), System.Globalization.CultureInfo.InvariantCulture));
						}
						reader.Read();
						if(reader.IsStartElement("anchorMax"))
						{
							text.anchorMax = new Vector2(float.Parse(reader.GetAttribute("x"), System.Globalization.CultureInfo.InvariantCulture),float.Parse(reader.GetAttribute("y"), System.Globalization.CultureInfo.InvariantCulture));
						}
						textToDisplay.Add(text);
						
						continue;
					}
					// Reaching the next <tuto> ends this entry; the outer loop then keeps scanning
					// for another match.
					if(reader.IsStartElement("tuto"))
						break;
				}
			}
		}
		
		return textToDisplay;
	}
	
	void SetActivePanelWorlds()
	{
		this.panelWorlds.SetActive(true);
		this.panelLevels.SetActive(false);
		this.panelTutorial.SetActive(false);
		
		// The play button reads play on the worlds and tutorial panels and return on the levels
		// panel, matching how PlayButtonClicked branches on which panel is active.
		this.buttonPlay.GetComponent<Image>().sprite = Resources.Load<Sprite>("Games/QuavebexGames/ui/ui-bt-play-on");
	}
	
	void SetActivePanelLevels()
	{
		this.panelWorlds.SetActive(false);
		this.panelLevels.SetActive(true);
		this.panelTutorial.SetActive(false);
		
		this.buttonPlay.GetComponent<Image>().sprite = Resources.Load<Sprite>("Games/QuavebexGames/ui/ui-bt-return-on");
	}
	
	void SetActivePanelTutorial()
	{
		this.panelWorlds.SetActive(false);
		this.panelLevels.SetActive(false);
		this.panelTutorial.SetActive(true);
		
		this.buttonPlay.GetComponent<Image>().sprite = Resources.Load<Sprite>("Games/QuavebexGames/ui/ui-bt-play-on");
	}
	
	
	/// <summary>
	/// Sums best score and stars over the world's own levels (world 2 with 21 levels covers 22 to
	/// 42), and sums stars over every level of every world to compare with the unlock threshold.
	/// </summary>
	PZ_WorldData GetDatasForWorld(int world)
	{
		PZ_WorldData worldDatas = new PZ_WorldData();
		
		worldDatas.world = world;
		worldDatas.totalPlayerWorldScore = 0;
		worldDatas.totalPlayerWorldStars = 0;
		worldDatas.totalEliteWorldStars = 3*this.gameNumLevels;
		worldDatas.totalPlayerStars = 0;
		worldDatas.totalWorldStarsToUnlock = this.worldStarsToUnlock[world-1];
		
		int firstLevel = (world-1)*this.gameNumLevels+1;
		int lastLevel = this.gameNumLevels * world;
		
		for(int l = firstLevel ; l <= lastLevel; l++)
		{
			worldDatas.totalPlayerWorldScore += PZ_DatasController.RetrieveIntValue(this.gamePathPrefix,"keyBestScoreLevel"+l,0);
			worldDatas.totalPlayerWorldStars += PZ_DatasController.RetrieveIntValue(this.gamePathPrefix,"keyStarsLevel"+l,0);
		}
		
		firstLevel = 1;
		lastLevel = this.gameNumLevels * this.gameNumWorlds;
		
		for(int l = firstLevel ; l <= lastLevel; l++)
		{
			worldDatas.totalPlayerStars += PZ_DatasController.RetrieveIntValue(this.gamePathPrefix,"keyStarsLevel"+l,0);
		}
		
		return worldDatas;
	}
	
	public int GetTotalStarsInWorld(int world)
	{
		int firstLevel = (world-1)*this.gameNumLevels+1;
		int lastLevel = this.gameNumLevels * world;
		int totalWorldStars = 0;
		
		// The strict bound leaves out the world's last level, so world 1 with 21 levels sums
		// levels 1 to 20; DisplayLevels pairs this with a maximum of 3*(gameNumLevels-1).
		for(int l = firstLevel ; l < lastLevel; l++)
		{
			totalWorldStars += PZ_DatasController.RetrieveIntValue(this.gamePathPrefix,"keyStarsLevel"+l,0);
		}
		
		return totalWorldStars;
	}
	
	/// <summary>
	/// "keyLevelsWon" is stored as "#1#2#3", so splitting on '#' yields an empty first token, which
	/// is skipped. The result is the highest won level inside the world's range, or 1 when none is
	/// found, even for worlds whose first level is higher.
	/// </summary>
	public int GetMaxLevelInWorld(int world)
	{
		string levelsWon = PZ_DatasController.RetrieveStringValue(this.gamePathPrefix,"keyLevelsWon","");
		
		int firstLevel = (world-1)*this.gameNumLevels + 1;
		int lastLevel = this.gameNumLevels * world;
		int levelWon;
		int result = 1;
		
		foreach(string level in levelsWon.Split('#'))
		{
			if(level != "")
			{
				levelWon = int.Parse(level);
				
				if(levelWon >= firstLevel && levelWon <= lastLevel)
				{
					if(levelWon > result)
					{
						result = levelWon;
					}
				}
			}
		}
		
		return result;
	}

	public int GetMaxLevel()
	{
		string levelsWon = PZ_DatasController.RetrieveStringValue(this.gamePathPrefix,"keyLevelsWon","");
		
		int levelWon;
		int result = 1;
		
		foreach(string level in levelsWon.Split('#'))
		{
			if(level != "")
			{
				levelWon = int.Parse(level);
				
				if(levelWon > result)
				{
					result = levelWon;
				}
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Returns -1 for a coming-soon world (negative threshold) or when the stars across all levels
	/// fall short; otherwise it returns the highest won level in any world.
	/// </summary>
	public int GetMaxLevelIfWorldUnlocked(int world)
	{
		int totalStars = 0;
		int starsToUnlock = this.worldStarsToUnlock[world-1];
		
		// Coming soon
		if(starsToUnlock < 0)
		{
			return -1;
		}
		
		int firstLevel = 1;
		int lastLevel = this.gameNumLevels * this.gameNumWorlds;
		
		for(int l = firstLevel ; l <= lastLevel; l++)
		{
			totalStars += PZ_DatasController.RetrieveIntValue(this.gamePathPrefix,"keyStarsLevel"+l,0);
		}
		
		if(totalStars < starsToUnlock)
			return -1;
		
		return GetMaxLevel();
	}
	
	public bool IsLevelWin(int level)
	{
		string[] levelsWon = PZ_DatasController.RetrieveStringValue(this.gamePathPrefix,"keyLevelsWon","").Split('#');
		
		// Matches whole tokens only, so level 1 is not matched by "#12".
		if(System.Array.Exists(levelsWon, element => element == level.ToString()))
			return true;
		
		return false;
	}
	
	#endregion
	
	#region Inputs

	public void StartLevel(int level)
	{
		soundSource.PlayOneShot(sound_buttonClicked,1f);

		this._firstTime = false;
		
		// Lives are set to 1 here, so the start branch below always runs.
		this._uLives = 1;
		
		if(this._uLives > 0)
		{
			Debug.Log("currentloaded = "+this._loadedWorldResources+", nextToLoad = "+Mathf.CeilToInt((float)level/this.gameNumLevels));
			
			// The level's world is ceil(level/gameNumLevels); for level 22 with 21 levels per
			// world that is 2, and resources are loaded only when it differs from the world
			// already loaded.
			if(this._loadedWorldResources != Mathf.CeilToInt((float)level/this.gameNumLevels))
			{
				Debug.Log("Need to change");
				this._loadedWorldResources = Mathf.CeilToInt((float)level/this.gameNumLevels);
				this.wrController.LoadWorldResources(this._loadedWorldResources);
			}
			
			Invoke("CloseHUD",0.75f);
			
			int bestScore = PZ_DatasController.RetrieveIntValue(this.gamePathPrefix,"keyBestScoreLevel"+level,0);
			
			// Random.Range with ints excludes the upper bound, hence the +1 so the maximum amount
			// can be drawn.
			int gameBubz = Random.Range(PZ_PlayFabController.GetMinInGameBubz(level),PZ_PlayFabController.GetMaxInGameBubz(level)+1);
			int[] starsZeep = PZ_PlayFabController.GetStarsZeep(level);
			
			int[] starsBubz = PZ_PlayFabController.GetStarsBubz(level);
			
			this.gameController.StartGame(level,starsZeep,gameBubz,starsBubz,bestScore);
		}
		
		// Without a transition controller the middle callback runs at once and this object is
		// deactivated immediately.
		if(transitionController)
			this.transitionController.StartTransition(HandleMiddleTransitionCallback,null);
		else
			HandleMiddleTransitionCallback();
	}
	
	private void CloseHUD()
	{
	}
	
	public void DisplayLevels(int world)
	{
		string levelsWon = PZ_DatasController.RetrieveStringValue(this.gamePathPrefix,"keyLevelsWon","");
		
		string[] levelsWonSplitted = levelsWon.Split('#');
		
		bool isVisible;
		// Won levels are visible, and so is the first level that is not won; previousDisabled is
		// cleared at that level, so every later level that is not won is hidden. With "#1#2" in
		// world 1, levels 1 to 3 show and the rest are hidden.
		bool previousDisabled = true;
		
		int level;
		int index = 1;
		
		// Level numbers follow the child order of levelContainer, which matches the order
		// InitializeLevels created them in.
		foreach(PZ_LevelController levelController in this.levelContainer.GetComponentsInChildren<PZ_LevelController>())
		{
			level = (world-1)*this.gameNumLevels+index;
			++index;
			
			int stars = PZ_DatasController.RetrieveIntValue(this.gamePathPrefix,"keyStarsLevel"+level,0);
			int score = PZ_DatasController.RetrieveIntValue(this.gamePathPrefix,"keyBestScoreLevel"+level,0);
			
			if(System.Array.Exists<string>(levelsWonSplitted,element => element == level.ToString()))
			{
				isVisible = true;
			}
			else
			{
				isVisible = false;
				
				if(previousDisabled)
				{
					isVisible = true;
					previousDisabled = false;
					
					// The world's last level stays hidden as the first unwon level unless the star
					// total of the world's other levels reaches the fixed threshold here.
					if(level % this.gameNumLevels == 0 && GetTotalStarsInWorld(world) < 3 * 20)
						isVisible = false;
				}
			}
			levelController.InitializeWithDatas(level,isVisible,score,stars,this.levelTextColor);
			levelController.SetHue(this.hueMaterial);

			if(level == gameNumLevels * world)
				levelController.UpdateTotalStars(GetTotalStarsInWorld(world),3*(gameNumLevels-1));
		}
		
		// The levels panel is opened without the _lock check used by the worlds and tutorial
		// buttons.
		LevelsButtonClicked(world,false);
	}
	
	void HandleMiddleTransitionCallback()
	{
		// Deactivating this object stops its coroutines, which is why OnEnable releases _lock.
		this.gameObject.SetActive(false);
		Invoke("HandleEndTransitionCallback",0.5f);
	}
	
	void HandleEndTransitionCallback()
	{
		this.gameController.IsGameDisplayed = true;
	}

	public void PlayButtonClicked()
	{
		// PZ_LevelController.isClicked is a shared static guard; it is set here before acting, so
		// a second press is ignored until that flag is cleared again.
		if(this.panelLevels.activeSelf)
		{
			if(!PZ_LevelController.isClicked)
			{
				PZ_LevelController.isClicked = true;
				WorldsButtonClicked(true);
			}
		}
		else
		{
			if(!PZ_LevelController.isClicked)
			{
				PZ_LevelController.isClicked = true;
				// Outside the levels panel, play starts the saved next level, which defaults to 1.
				StartLevel(PZ_DatasController.RetrieveIntValue(this.gamePathPrefix,"keyLevel",1));
			}
		}
	}
	
	public void WorldsButtonClicked(bool playSound = false)
	{
		if(!this._lock)
		{
			if(playSound)
				this.soundSource.PlayOneShot(this.sound_buttonClicked,1f);
			
			this.buttonTutorial.gameObject.SetActive(true);
			this.buttonLevels.gameObject.SetActive(false);
			
			SetActivePanelWorlds();
			
			this._worldCurrentScreen = 1;
			
			MoveWorldScroll();
			
			this.pagingController.InitializeWithDatas(this._worldTotalScreen,this._worldCurrentScreen-1);
			
			this._lock = true;
			StartCoroutine(UnlockButton());
		}
	}
	
	public void TutorialButtonClicked(bool playSound = false)
	{
		if(!this._lock)
		{
			if(playSound)
				this.soundSource.PlayOneShot(this.sound_buttonClicked,1f);
			
			this.buttonTutorial.gameObject.SetActive(false);
			this.buttonLevels.gameObject.SetActive(true);
			
			SetActivePanelTutorial();
			
			this._tutorialCurrentScreen = 1;
			
			MoveTutorialScroll();
			
			// The page-dot count is the number of Image components under the tutorial container,
			// not _tutorialTotalScreen.
			this.pagingController.InitializeWithDatas(tutorialContainer.GetComponentsInChildren<Image>().Length,this._tutorialCurrentScreen-1);
			
			this._lock = true;
			StartCoroutine(UnlockButton());
		}
	}
	
	IEnumerator UnlockButton()
	{
		yield return new WaitForSeconds(0.5f);
		
		this._lock = false;
	}
	
	void LevelsButtonClicked(int world, bool playSound = false)
	{
		if(playSound)
			this.soundSource.PlayOneShot(this.sound_buttonClicked,1f);
		
		this.buttonTutorial.gameObject.SetActive(true);
		this.buttonLevels.gameObject.SetActive(false);

		SetActivePanelLevels();

		// If the last played level is won, the page of the level after it is shown instead.
		int currentLevel = PZ_DatasController.RetrieveIntValue(this.gamePathPrefix,"lastLevelPlayed");
		if(IsLevelWin(currentLevel))
			currentLevel++;

		// The last played level decides the page only after a level has been started this session
		// and only when its world, as computed here, matches the world being opened; otherwise the
		// page of the highest won level plus one is used.
		if(!_firstTime && Mathf.CeilToInt(currentLevel /21.0f) == world)
		{
			// Clamping to the world's second-to-last level keeps the modulo from reaching 0.
			// Example with 21 levels and 10 per page: level 21 becomes 20, 20%21 = 20 and
			// ceil(2.0) = 2, so page 2 is shown.
			if(currentLevel >= this.gameNumLevels*world)
				currentLevel = this.gameNumLevels*world - 1;
			
			this._levelCurrentScreen = Mathf.CeilToInt((currentLevel %this.gameNumLevels)/(float)(this.gameLevelsNumRows*this.gameLevelsNumCols));
		}
		else
		{
			int maxLevel = GetMaxLevelInWorld(world)+1;
			
			if(maxLevel >= this.gameNumLevels*world)
				maxLevel = this.gameNumLevels*world - 1;
			
			this._levelCurrentScreen = Mathf.CeilToInt((maxLevel %this.gameNumLevels)/(float)(this.gameLevelsNumRows*this.gameLevelsNumCols));
		}
		MoveLevelScroll();
		
		this.pagingController.InitializeWithDatas(Mathf.CeilToInt((float)this.gameNumLevels/(this.gameLevelsNumRows*this.gameLevelsNumCols)),this._levelCurrentScreen-1);
	}

	public void LeftButtonClicked()
	{
		this.soundSource.PlayOneShot(this.sound_buttonClicked,1f);

		// Only the levels and tutorial panels are handled; with the worlds panel active the click
		// only plays the sound.
		if(this.panelLevels.activeSelf)
		{
			if(--this._levelCurrentScreen < 1)
				this._levelCurrentScreen = 1;
			
			this.pagingController.SelectScreen(this._levelCurrentScreen-1);
			
			MoveLevelScroll();
		}
		else if(this.panelTutorial.activeSelf)
		{
			if(--this._tutorialCurrentScreen < 1)
				this._tutorialCurrentScreen = 1;
			
			this.pagingController.SelectScreen(this._tutorialCurrentScreen-1);
			
			MoveTutorialScroll();
		}
	}
	
	public void RightButtonClicked()
	{
		this.soundSource.PlayOneShot(this.sound_buttonClicked,1f);

		if(this.panelWorlds.activeSelf)
		{
			if(++this._worldCurrentScreen > this._worldTotalScreen)
				this._worldCurrentScreen = this._worldTotalScreen;
			
			this.pagingController.SelectScreen(this._worldCurrentScreen-1);		
			
			MoveWorldScroll();
		}
		else if(this.panelLevels.activeSelf)
		{
			if(++this._levelCurrentScreen > this._levelTotalScreen)
				this._levelCurrentScreen = this._levelTotalScreen;
			
			this.pagingController.SelectScreen(this._levelCurrentScreen-1);		
			
			MoveLevelScroll();
		}
		else if(this.panelTutorial.activeSelf)
		{
			if(++this._tutorialCurrentScreen > this._tutorialTotalScreen)
				this._tutorialCurrentScreen = this._tutorialTotalScreen;
			
			this.pagingController.SelectScreen(this._tutorialCurrentScreen-1);		
			
			MoveTutorialScroll();
		}
	}
	
	void MoveWorldScroll()
	{
		// Screen s of n maps to (s-1)/(n-1), so screen 2 of 3 gives 0.5; a single screen uses 0 to
		// avoid dividing by zero.
		float delta = this._worldTotalScreen > 1 ? 1f/(this._worldTotalScreen-1) : 0f;
		
		this._worldScroll.horizontalNormalizedPosition = (this._worldCurrentScreen-1)*delta;
		
		EnableWorldArrow();
	}
	
	void MoveLevelScroll()
	{
		float delta = this._levelTotalScreen > 1 ? 1f/(this._levelTotalScreen-1) : 0f;
		
		this._levelScroll.horizontalNormalizedPosition = (this._levelCurrentScreen-1)*delta;
		
		EnableLevelArrow();
	}
	
	void MoveTutorialScroll()
	{
		float delta = this._tutorialTotalScreen > 1 ? 1f/(this._tutorialTotalScreen-1) : 0f;
		
		this._tutorialScroll.horizontalNormalizedPosition = (this._tutorialCurrentScreen-1)*delta;
		
		EnableTutorialArrow();
	}
	
	/// <summary>
	/// The left arrow hides on the first screen and the right arrow on the last; with one world
	/// screen both stay hidden.
	/// </summary>
	void EnableWorldArrow()
	{
		this.buttonLeft.gameObject.SetActive(this._worldCurrentScreen > 1);
		this.buttonRight.gameObject.SetActive(this._worldCurrentScreen < this._worldTotalScreen);
	}
	
	void EnableLevelArrow()
	{
		this.buttonLeft.gameObject.SetActive(this._levelCurrentScreen > 1);
		this.buttonRight.gameObject.SetActive(this._levelCurrentScreen < this._levelTotalScreen);
	}

	void EnableTutorialArrow()
	{
		this.buttonLeft.gameObject.SetActive(this._tutorialCurrentScreen > 1);
		this.buttonRight.gameObject.SetActive(this._tutorialCurrentScreen < this._tutorialTotalScreen);
	}	
	
	public void SoundButtonClicked()
	{
		this.soundSource.PlayOneShot(this.sound_buttonClicked,1f);
		
		int state = this.gameController.ChangeSoundState();
		this.UpdateButton(this.buttonSound,state == 0 ? "off" : "on");
	}
	
	public void MusicButtonClicked()
	{
		this.soundSource.PlayOneShot(this.sound_buttonClicked,1f);
		
		int state = this.gameController.ChangeMusicState();
		this.UpdateButton(this.buttonMusic,state == 0 ? "off" : "on");
	}
	
	/// <summary>
	/// Swaps the text after the sprite name's last '-' for the given state and reloads the sprite
	/// from the shared ui folder, so a name ending in "-on" becomes "-off". Sprites must follow
	/// this naming and live in that folder.
	/// </summary>
	void UpdateButton(Button button, string state)
	{
		Image image = button.GetComponent<Image>();
		
		string spritePath = "Games/QuavebexGames/ui/"+image.sprite.name;
		
		spritePath = spritePath.Substring(0,spritePath.LastIndexOf("-")+1)+state;
		
		image.sprite = Resources.Load<Sprite>(spritePath);
	}
	
	/// <summary>
	/// Runs once, guarded by a flag stored under an empty prefix. For each listed game prefix it
	/// records every level below the saved next level as won; a saved next level of 4 gives
	/// "#1#2#3", and a next level of 1 gives an empty string.
	/// </summary>
	void DataControllerUpdateForWorlds()
	{
		if(PZ_DatasController.RetrieveIntValue("","keyIsUpdateWorld",0) != 1)
		{
			string levelsWon;
			int nextLevel;
			foreach(string prefix in new string[]{"JardinSecret", "JellyBeach", "BatBatFurax", "TreasureHunt"})
			{
				levelsWon = "";
				
				nextLevel = PZ_DatasController.RetrieveIntValue(prefix,"keyLevel",1);
				for(int i = 1; i < nextLevel; ++i)
				{
					levelsWon +="#"+i;
				}
				
				PZ_DatasController.SaveStringValue(prefix,"keyLevelsWon",levelsWon);
			}
			
			PZ_DatasController.SaveIntValue("","keyIsUpdateWorld",1);
		}
	}
	
	/// <summary>
	/// Goes through WorldsButtonClicked, so it has no effect while _lock is set, and then
	/// re-evaluates world states and unlocks from the saved data.
	/// </summary>
	public void UpdateForReset()
	{
		this.WorldsButtonClicked();
		UpdateWorldsDatas();
	}

	/// <summary>
	/// Plays the click through the SE_SoundController singleton rather than this instance's
	/// soundSource, so it can be called without a home controller.
	/// </summary>
	public static void PlaySoundClick()
	{
		SE_SoundController.Instance.PlaySound(Resources.Load<AudioClip>("Games/QuavebexGames/sounds/sound-buttonClicked"));
	}
	#endregion

}
