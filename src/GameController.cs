/*
 * Runs one round of a wall-squeeze game: it resets and respawns the player, drives a timed cycle
 * in which the side walls and their spines creep in, slam together, hold and slide back, and ends
 * the round by saving score and coins and showing the game-over menu. FixedUpdate is the single
 * driver. It first slides the walls in or out, then waits until the new player's height drops
 * below set thresholds, and after that blends colors, moves spines and walls and tightens
 * difficulty on each tick. The wall cycle is a small state machine held in isMovingForward,
 * isWallsCollapsed and isMovingBackward, with wallTime as its clock. Color schemes, settings-panel
 * fields and the shared GameSettings._ values are kept in step by the helper methods below.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GameController : MonoBehaviour {
    public MenuController menuController;
    public AdsController adsController;
    public NativeStuffController nativeController;

    public Material WallMaterial;

    public GameObject LeftWall;
    public GameObject RightWall;

    public Player Player;
    public Spawner Spawner;
    public Text ui_labelScore;

    /// <summary>
    /// Seconds since the wall cycle last changed phase; moveWalls adds Time.deltaTime each tick,
    /// and the collapse, the start of a retreat and RestartGame set it back to 0.
    /// </summary>
    private float wallTime;

    /// <summary>
    /// Live wait before the walls slide in. incDifficulty lowers it, while
    /// GameSettings._.WallsSlideDelay keeps the starting value that RestartGame and the difficulty
    /// reset restore.
    /// </summary>
    public float WallsSlideDelay;
    /// <summary>
    /// In units per fixed tick, not per second, because moveWalls adds it without Time.deltaTime;
    /// moveLength 3 at speed 0.1 takes 30 ticks.
    /// </summary>
    public float WallsSlideSpeed;
    public float moveLength;
    public float preSlideMoveLength;
    /// <summary>
    /// Distance still to travel in the current forward or backward slide; set to moveLength when a
    /// slide starts and counted down by WallsSlideSpeed per tick.
    /// </summary>
    private float currentMovedLengthLeft;
    /// <summary>
    /// Phase flags of the wall cycle: forward slide, held together, and retreat. With all three
    /// false the walls wait at their idle position.
    /// </summary>
    private bool isMovingForward = false;
    private bool isMovingBackward = false;
    private bool isWallsCollapsed = false;
    public float WallsCollapsedTime;
    /// <summary>
    /// Static, so the value is shared by every GameController and read elsewhere through Score;
    /// RestartGame zeroes it.
    /// </summary>
    private static int score;
    private bool disableScoreInc;

    public int ScoreToChangeSchema = 2;
    public float colorChangeTime = 0.5f;
    /// <summary>
    /// Any value above colorChangeTime means no blend is running, so 1000 keeps the first scheme
    /// until a change is queued and started.
    /// </summary>
    private float colorChangeTimer = 1000;
    public GameObject ui_settingPanel;
    public GameObject ui_restartButton;
    public UnityEngine.UI.Button ui_pauseButton;

    /// <summary>
    /// Seconds since the last difficulty step; reset by incDifficulty and RestartGame.
    /// </summary>
    private float diffTime;
    public float DifficultyIncDelay;
    public float DecSlideDelay;
    public float DecSpinesDistance;
    public float MinSlideDelay;
    public float MinSpinesDistance;

    /// <summary>
    /// Fraction of WallsSlideDelay after which moveSpines starts the pre-slide creep and background
    /// fade; with delay 3 and 0.2 that is at 0.6 s.
    /// </summary>
    public float starPreSlidePersent = 0.2f;

    public Color32 SliderColor;
    public Color32 DefaultColor;
    public Camera mainCamera;
    
    public bool isGameFinished;

    /// <summary>
    /// Absolute x at which each wall rests between squeezes: the left wall sits at its negative,
    /// the right wall at its positive.
    /// </summary>
    public float wallIdlePosX;

    public SkinsManager skinsManager;

    public GameObject PlayerPrefab;

    /// <summary>
    /// PlayerPrefs key for the lifetime coin total, to which GameOver adds
    /// CoinCollectedLastSession.
    /// </summary>
    public static string PREFS_COINS_COUNT = "player_coins_count";
    
    public static string PREFS_GAMES_PLAYED = "games_played_count";


    /// <summary>
    /// Coins gathered in the current round; RestartGame clears it and GameOver adds it to the
    /// stored total.
    /// </summary>
    public int CoinCollectedLastSession = 0;
    /// <summary>
    /// Counts rounds ended by GameOver since Start; it is not written to PlayerPrefs here.
    /// </summary>
    private int gamesPlayed = 0;
    public int GamesPlayed {
        get {
            return gamesPlayed;
        }
    }

    /// <summary>
    /// Picks a random color scheme before Start runs, so currentColorScemaIndex is set when Start
    /// applies it. Screens whose longer side is at most 1024 pixels get quality level 0, larger
    /// ones level 1.
    /// </summary>
    void Awake()
    {
        Application.targetFrameRate = 60;

        if (Mathf.Max(Screen.width, Screen.height) <= 1024)
        {
            QualitySettings.SetQualityLevel(0);
        }
        else
        {
            QualitySettings.SetQualityLevel(1);
        }

        ColorSchema.init();
        currentColorScemaIndex = UnityEngine.Random.Range(0, ColorSchema.schemas.Length);
        ColorSchema.currentSchema = ColorSchema.schemas[currentColorScemaIndex];
   }

    /// <summary>
    /// True from Start or RestartGame until the player first drops below y 5. While it is set,
    /// FixedUpdate only follows the player and the wall cycle stays frozen.
    /// </summary>
    bool trackPlayerPos;
   /// <summary>
   /// Applies a scheme at once with no blend; Start uses it for the scheme chosen in Awake.
   /// </summary>
   void SetColorSchema(int index)
    {
        ColorSchema.currentSchema = ColorSchema.schemas[index];
        WallMaterial.color = ColorSchema.currentSchema.walls;
        Spawner.SpineColor =  ColorSchema.currentSchema.walls;
        DefaultColor = ColorSchema.currentSchema.bgDefault;
        SliderColor = ColorSchema.currentSchema.bgSlided;
        mainCamera.backgroundColor = DefaultColor;
    }

    void Start()
    {
        // Snapshots the current field values into GameSettings._, which RestartGame later reads
        // back as each round's starting values.
        updateSettings();
        ui_settingPanel.SetActive(false);
        trackPlayerPos = true;

        // Narrow screens, with width over height below 0.57 (1080x1920 gives 0.5625), move the
        // pause button 24 units left.
        if(1.0f * Screen.width / Screen.height < 0.57){
            ui_pauseButton.GetComponent<RectTransform>().anchoredPosition += new Vector2(-24,0);
        }
        
        SetColorSchema(currentColorScemaIndex);

        // An out-of-range stored skin index keeps the current PlayerPrefab.
        int index = PlayerPrefs.GetInt(SkinsManager.PREFS_CURRENT_SKIN_KEY, 0);
        if(index >= 0 && index < skinsManager.skinsPrefabs.Length){
            PlayerPrefab = skinsManager.skinsPrefabs[index];
        }

        gamesPlayed = 0;
    }

    public void incScore()
    {
        score++;
        ui_labelScore.text = score.ToString();
        // ScoreToChangeSchema must be above zero; with 2, a change is requested at scores 2, 4, 6
        // and so on.
        if(score % ScoreToChangeSchema == 0){
            startColorSchemaChanging();
        }
    }

    /// <summary>
    /// Only queues a change: it picks the next scheme and sets pendingChangeColorSchema, and the
    /// blend itself starts when the walls collapse. A request made while a blend runs is dropped.
    /// </summary>
    private void startColorSchemaChanging()
    {
        if(colorChangeTimer <= colorChangeTime)
            return;
        
        pendingChangeColorSchema = true;
        // Keeps the timer above colorChangeTime, so changeColorScema stays idle until
        // changeColorScemaImmediatly sets it to 0.
        colorChangeTimer = colorChangeTime + 1; //reset
        // Needs at least two schemes, or no different index exists and the loop never ends.
        do
        {
            nextColorScemaIndex = UnityEngine.Random.Range(0, ColorSchema.schemas.Length);
        } while (nextColorScemaIndex == currentColorScemaIndex);
    }

    /// <summary>
    /// Set when a scheme change is queued and cleared when changeColorScemaImmediatly starts the
    /// blend.
    /// </summary>
    bool pendingChangeColorSchema = false;
    int currentColorScemaIndex;
    int nextColorScemaIndex;
    /// <summary>
    /// Runs every tick but only does work while colorChangeTimer is at most colorChangeTime. Each
    /// tick it advances the timer, blends every scheme color by point = timer / colorChangeTime,
    /// and repaints the wall material, spines, barriers and UI. With colorChangeTime 0.5 and 0.02 s
    /// ticks the blend takes about 25 ticks.
    /// </summary>
    private void changeColorScema()
    {
        if(colorChangeTimer <= colorChangeTime){
            colorChangeTimer += Time.deltaTime;
            var currentShema = ColorSchema.schemas[currentColorScemaIndex];
            var nextSchema = ColorSchema.schemas[nextColorScemaIndex];
            float point = colorChangeTimer/colorChangeTime;
            // Clamping makes the last tick land exactly on the next scheme, so the commit below
            // runs.
            if(point > 1)
                point = 1;
            DefaultColor = Color32.Lerp(currentShema.bgDefault, nextSchema.bgDefault, point);
            SliderColor = Color32.Lerp(currentShema.bgSlided, nextSchema.bgSlided, point);
            ui_labelScore.color = Color32.Lerp(currentShema.ui, nextSchema.ui, point);
            ui_pauseButton.GetComponent<Image>().color = Color32.Lerp(currentShema.ui, nextSchema.ui, point);
            Color32 wallColor = Color32.Lerp(currentShema.walls, nextSchema.walls, point);
            WallMaterial.color = wallColor;
            if(isGamePaused){
                menuController.PauseLeftWall.GetComponent<Image>().color = wallColor;
                menuController.PauseRightWall.GetComponent<Image>().color = wallColor;
            }
            
            Spawner.SpineColor = wallColor;
            var objs = GameObject.FindGameObjectsWithTag("LeftSpine");
            foreach (var o in objs)
                o.GetComponent<SpriteRenderer>().color = wallColor;
            objs = GameObject.FindGameObjectsWithTag("RightSpine");
            foreach (var o in objs)
                o.GetComponent<SpriteRenderer>().color = wallColor;

            var barrierObjs = FindObjectsOfType<MovingBarrier>();
            foreach (var o in barrierObjs)
                o.GetComponent<SpriteRenderer>().color = wallColor;

            // The background is set here only when the walls are collapsed or idle; during a
            // slide, moveSpines and moveWalls set it instead.
            if(isWallsCollapsed){
                mainCamera.backgroundColor = SliderColor;
            } else if(!isMovingForward && !isMovingBackward){
                mainCamera.backgroundColor = DefaultColor;
            }
            // Commits the new scheme once the blend is complete, so the next request picks an
            // index different from this one.
            if(point == 1){
                currentColorScemaIndex = nextColorScemaIndex;
                ColorSchema.currentSchema = ColorSchema.schemas[nextColorScemaIndex];
            }
        }
        
    }
    
    /// <summary>
    /// Called when the walls finish colliding; it turns a queued request into a running blend by
    /// zeroing the timer.
    /// </summary>
    private void changeColorScemaImmediatly()
    {
        if(!pendingChangeColorSchema)
            return; 

        colorChangeTimer = 0;
        pendingChangeColorSchema = false;
    }

    public static int Score
    {
        get { return score; }
    }

    void CleanUpObjects()
    {
        // Destroy takes effect only at the end of the frame, so these objects still exist during
        // the rest of RestartGame.
        string[] tags  = {"LeftSpine","RightSpine", "Barrier","Background", "CheckPoints", "Gem"};
        foreach(var t in tags)
        {
            foreach (var o in GameObject.FindGameObjectsWithTag(t))
            {
                Destroy(o);
            }        
        }
    }

    /// <summary>
    /// Spawn point for each new player instance created in RestartGame.
    /// </summary>
    public Vector3 playerPosition;
    /// <summary>
    /// Set by PauseGame and ResumeGame; changeColorScema reads it to tint the pause menu's wall
    /// images as well.
    /// </summary>
    public bool isGamePaused = false;

  

    /// <summary>
    /// Rebuilds a round: it clears objects and score, restores the start difficulty from
    /// GameSettings._, replaces the player with a fresh instance of PlayerPrefab, and puts walls,
    /// camera and Destroyer at fixed positions. prepareWalls makes ShowWalls slide the walls in,
    /// and trackPlayerPos holds the wall cycle until the new player drops into view.
    /// </summary>
    public void RestartGame()
    {
        adsController.PrepareGameoverAds();
        prepareWalls = true;
        hidingWalls = false;

        trackPlayerPos = true;
        CleanUpObjects();
        score = 0;
        CoinCollectedLastSession = 0;
        ui_labelScore.text = "0";
        diffTime = 0;
        wallTime = 0;
        WallsSlideDelay = GameSettings._.WallsSlideDelay;
        Spawner.SpawnMinDistance = GameSettings._.SpawnMinDistance;
        ui_restartButton.SetActive(false);
        Time.timeScale = 1f;
        isGameFinished = false;

     
        mainCamera.transform.position = new Vector3(0.0f, 13.67f, mainCamera.transform.position.z);
        if(Player)
            Destroy(Player.gameObject);
           
        // Speeds are written to the prefab before Instantiate, so the new player copies the
        // GameSettings._ values.
        PlayerPrefab.GetComponent<Player>().speed = GameSettings._.speed;
        PlayerPrefab.GetComponent<Player>().turboSpeed = GameSettings._.turboSpeed;
        Player = (Instantiate(this.PlayerPrefab, playerPosition, Quaternion.identity) as GameObject).GetComponent<Player>();
        Player.gameObject.name = "Player";
        Player.startMoving(true);
        // Every Follower stops here, and FixedUpdate restarts them as the new player drops past y
        // 16.67 and 5.
        var followers = FindObjectsOfType(typeof(Follower));
        foreach (Follower f in followers)
        {
            f.StopFollow = true;
        }
        // A round restarted mid-collapse hands over to the retreat branch of moveWalls, which runs
        // once trackPlayerPos clears.
        if(isWallsCollapsed){
            isWallsCollapsed = false;
            isMovingBackward = true;
            wallTime = 0;
        }
        // Walls start at x ±8.63, and ShowWalls then moves them inward to ±wallIdlePosX.
        LeftWall.transform.position = new Vector3(-8.63f, 13, LeftWall.transform.position.z);
        RightWall.transform.position = new Vector3(8.63f, 13, RightWall.transform.position.z);
        GameObject.Find("Destroyer").transform.position = new Vector3(-6, 24, 0);

        ColorSchema sh = ColorSchema.currentSchema;
        Spawner.SpineColor = sh.walls;
        DefaultColor = sh.bgDefault;
        SliderColor = sh.bgSlided;

        Spawner.PrespawnBackground();
    }

    /// <summary>
    /// Ends a round: it saves the last score, adds the round's coins to the stored total, reports
    /// the score, updates highScore, then stops the camera and clears barriers and gems. If the
    /// walls are mid-squeeze or held together, the menu waits for moveWalls to finish the collapse
    /// instead of showing now.
    /// </summary>
    public void GameOver()
    {
        PlayerPrefs.SetInt("currentScore", score);
        int coinCount = PlayerPrefs.GetInt(PREFS_COINS_COUNT, 0);
        PlayerPrefs.SetInt(PREFS_COINS_COUNT, coinCount + CoinCollectedLastSession);
        nativeController.ReportScore(score);
        // A missing highScore key reads as 0, so any positive first score is stored.
        if (score > PlayerPrefs.GetInt("highScore"))
            PlayerPrefs.SetInt("highScore", score);
        gamesPlayed++;
        isGameFinished = true;
        mainCamera.GetComponent<Follower>().StopFollow = true;
        mainCamera.GetComponent<CameraShake>().Shake();
        // Cancels a retreat in progress, leaving the walls where they are until ShowGameOverMenu
        // starts hiding them.
        isMovingBackward = false;
        foreach (var o in GameObject.FindGameObjectsWithTag("Barrier"))
        {
            Destroy(o);
        }
        foreach (var o in GameObject.FindGameObjectsWithTag("Gem"))
        {
            Destroy(o);
        }
        if (!isMovingForward && !isWallsCollapsed)
        {
            ShowGameOverMenu();
        }
        adsController.ShowGameoverAds();
    }

    void ShowGameOverMenu()
    {
        // Makes HideWalls push walls and spines off screen on the following ticks.
        hidingWalls = true;
        mainCamera.backgroundColor = DefaultColor;
        menuController.ShowGameOverMenu();

    }

    /// <summary>
    /// Set by RestartGame so ShowWalls brings the walls in.
    /// </summary>
    bool prepareWalls = false;
    bool hidingWalls = false;

    /// <summary>
    /// ShowWalls and HideWalls run on every tick. Until trackPlayerPos clears, the rest waits on
    /// the player's height. After that the color blend, spines and walls move each tick, and
    /// difficulty keeps rising except when the round is over and no forward slide is finishing.
    /// </summary>
    void FixedUpdate()
    {
        ShowWalls();
        HideWalls();
        if (Player && trackPlayerPos)
        {    // перед стартом следуем за игроком 
            float playerYPos = Player.transform.position.y;
            // Two thresholds: below 16.67 the camera and both walls start following, and below 5
            // every Follower does and tracking ends, so from the next tick the wall cycle runs.
            // Both checks pass on the same tick once y is under 5.
            if (playerYPos < 5)
            {
                var followers = FindObjectsOfType(typeof(Follower));
                foreach (Follower f in followers)
                {
                    f.StopFollow = false;
                }
                trackPlayerPos = false;
            }
            if (playerYPos < 16.67f)
            {
                mainCamera.GetComponent<Follower>().StopFollow = false;
                LeftWall.GetComponent<Follower>().StopFollow = false;
                RightWall.GetComponent<Follower>().StopFollow = false;
            }

        }
        else
        {
            changeColorScema();
            moveSpines();
            moveWalls();
            if (isGameFinished && !isMovingForward)
                return;
            incDifficulty();
        }
    }

    /// <summary>
    /// Slides the walls inward at 5 units per second after a restart. Once the left wall reaches
    /// -wallIdlePosX, both snap to ±wallIdlePosX and the spawner builds the level. With
    /// wallIdlePosX 5, the 3.63 gap from 8.63 takes about 0.73 s.
    /// </summary>
    private void ShowWalls()
    {
        if (prepareWalls)
        {
            LeftWall.transform.position += new Vector3(5 * Time.deltaTime, 0, 0);
            RightWall.transform.position += new Vector3(-5 * Time.deltaTime, 0, 0);
            if (LeftWall.transform.position.x >= -wallIdlePosX)
            {
                prepareWalls = false;
                LeftWall.transform.position = new Vector3(-wallIdlePosX, LeftWall.transform.position.y, LeftWall.transform.position.z);
                RightWall.transform.position = new Vector3(wallIdlePosX, RightWall.transform.position.y, RightWall.transform.position.z);
                this.Spawner.prepareLevel();
            }
        }
    }

    /// <summary>
    /// Moves walls and spines outward at 5 units per second after game over, and stops once the
    /// left wall passes x -15.
    /// </summary>
    private void HideWalls()
    {
        if (hidingWalls)
        {
            var delta = 5 * Time.deltaTime;
            LeftWall.transform.position += new Vector3(-delta, 0, 0);
            RightWall.transform.position += new Vector3(delta, 0, 0);
            var objs = GameObject.FindGameObjectsWithTag("LeftSpine");
            foreach (var o in objs)
                o.transform.position += new Vector3(-delta, 0, 0);
            objs = GameObject.FindGameObjectsWithTag("RightSpine");
            foreach (var o in objs)
                o.transform.position += new Vector3(delta, 0, 0);

            if (LeftWall.transform.position.x < -15)
            {
                hidingWalls = false;
            }
        }
    }

    /// <summary>
    /// Adds the spine motion that the walls do not share. From starPreSlidePersent of
    /// WallsSlideDelay onward, unless the round is over or the walls retreat, spines creep inward
    /// and the background fades to SliderColor. During a retreat, spines move outward here as well
    /// as in moveWalls, so they travel at twice the wall speed.
    /// </summary>
    private void moveSpines()
    {
        if (Time.timeScale == 0)
            return;
        float preSlidePersent = WallsSlideDelay * starPreSlidePersent;
        if(!isGameFinished && wallTime >= preSlidePersent && !isMovingBackward){
            // t passes 1 once wallTime exceeds WallsSlideDelay; Color.Lerp clamps it, so the color
            // then stays at SliderColor.
            var t = (wallTime-preSlidePersent)/(WallsSlideDelay-preSlidePersent);
            mainCamera.backgroundColor = Color.Lerp(DefaultColor, SliderColor, t);
            // The creep speed is preSlideMoveLength per WallsSlideDelay seconds. With delay 3,
            // preSlideMoveLength 1 and fraction 0.2, spines cover about 0.8 before the slide
            // starts.
            float dist = preSlideMoveLength/WallsSlideDelay * Time.deltaTime;
            GameObject[] objs = GameObject.FindGameObjectsWithTag("LeftSpine");
            GameObject[] objs2 = GameObject.FindGameObjectsWithTag("RightSpine");
            foreach (var o in objs)
                o.transform.position += new Vector3(dist, 0, 0);
            foreach (var o in objs2)
                o.transform.position += new Vector3(-dist, 0, 0);
        }
        if (isMovingBackward){
            float dist = WallsSlideSpeed;
            GameObject[] objs = GameObject.FindGameObjectsWithTag("LeftSpine");
            GameObject[] objs2 = GameObject.FindGameObjectsWithTag("RightSpine");
            foreach (var o in objs)
                o.transform.position += new Vector3(-dist, 0, 0);
            foreach (var o in objs2)
                o.transform.position += new Vector3(dist, 0, 0);
        }
    }

    /// <summary>
    /// Snaps every spine to its exact collapsed x, which is the wall x plus the spawn offset plus
    /// preSlideMoveLength (mirrored on the right), removing drift from the per-tick moves. Spines
    /// whose name contains a hyphen use asymSpineSpawnPosX, and z is forced to 0.
    /// </summary>
    private void correctSpinesCollapsedPosition()
    {
        GameObject[] objs = GameObject.FindGameObjectsWithTag("LeftSpine");
        GameObject[] objs2 = GameObject.FindGameObjectsWithTag("RightSpine");
        float xPos;
        foreach (var o in objs)
        {
            if (o.name.Contains("-"))
                xPos = LeftWall.transform.position.x + Spawner.asymSpineSpawnPosX + preSlideMoveLength;
            else
                xPos = LeftWall.transform.position.x + Spawner.spineSpawnPosX + preSlideMoveLength;
            o.transform.position = new Vector3(xPos, o.transform.position.y, 0);
        }
        foreach (var o in objs2)
        {
            if (o.name.Contains("-"))
                xPos = RightWall.transform.position.x - Spawner.asymSpineSpawnPosX - preSlideMoveLength;
            else
                xPos = RightWall.transform.position.x - Spawner.spineSpawnPosX - preSlideMoveLength;
            o.transform.position = new Vector3(xPos, o.transform.position.y, 0);
        }
    }

    /// <summary>
    /// Same snap for the idle layout, measured from ±wallIdlePosX with no pre-slide offset; used
    /// when a retreat ends.
    /// </summary>
    private void correctSpinesIdlePosition()
    {
        GameObject[] objs = GameObject.FindGameObjectsWithTag("LeftSpine");
        GameObject[] objs2 = GameObject.FindGameObjectsWithTag("RightSpine");
        float xPos;
        foreach (var o in objs)
        {
            if (o.name.Contains("-"))
                xPos = -wallIdlePosX + Spawner.asymSpineSpawnPosX;
            else
                xPos = -wallIdlePosX + Spawner.spineSpawnPosX;
            o.transform.position = new Vector3(xPos, o.transform.position.y, 0);
        }
        foreach (var o in objs2)
        {
            if (o.name.Contains("-"))
                xPos = wallIdlePosX - Spawner.asymSpineSpawnPosX;
            else
                xPos = wallIdlePosX - Spawner.spineSpawnPosX;
            o.transform.position = new Vector3(xPos, o.transform.position.y, 0);
        }
    }

    public AudioClip[] CollapseSounds;

    /// <summary>
    /// Plays one random clip from CollapseSounds on the left wall's AudioSource; an empty array
    /// plays nothing.
    /// </summary>
    void playCollapsedSound()
    {
        if (CollapseSounds.Length == 0)
            return;
        var audio = LeftWall.GetComponent<AudioSource>();
        audio.clip = CollapseSounds[UnityEngine.Random.Range(0, CollapseSounds.Length)];
        audio.Play();
       
    }

    /// <summary>
    /// Wall state machine, run once per tick while the timescale is nonzero. Idle turns into a
    /// forward slide once wallTime passes WallsSlideDelay. The forward slide moves walls and spines
    /// inward by WallsSlideSpeed per tick until moveLength is covered, then collapses. The
    /// collapsed state waits WallsCollapsedTime, then retreats or, after game over, schedules the
    /// menu. The retreat moves everything back and snaps to the idle layout.
    /// </summary>
    private void moveWalls()
    {
        if (Time.timeScale == 0)
            return;
        wallTime += Time.deltaTime;

        if (!isGameFinished && wallTime > WallsSlideDelay && !isMovingForward && !isMovingBackward)
        {
            isMovingForward = true;
            currentMovedLengthLeft = moveLength;
        }
        if (isMovingForward) {
            GameObject[] objs = GameObject.FindGameObjectsWithTag("LeftSpine");
            GameObject[] objs2 = GameObject.FindGameObjectsWithTag("RightSpine");
            Vector3 pos;
            foreach (var o in objs)
            {
                pos = o.transform.position + new Vector3(WallsSlideSpeed, 0, 0);
                o.transform.position = pos;
            }
            LeftWall.transform.position += new Vector3(WallsSlideSpeed, 0, 0);
            foreach (var o in objs2)
            {
                pos = o.transform.position + new Vector3(-WallsSlideSpeed, 0, 0);
                o.transform.position = pos;
            }
            RightWall.transform.position += new Vector3(-WallsSlideSpeed, 0, 0);
            currentMovedLengthLeft -= WallsSlideSpeed;
            // The sound fires once, on the tick the remaining length reaches 1, which can be a tick
            // or more before the walls stop, so the clip lines up with the impact.
            if(currentMovedLengthLeft <= 1 && currentMovedLengthLeft + WallsSlideSpeed > 1){
                playCollapsedSound();
            }
            // On arrival the queued color blend starts, the spines snap to exact positions,
            // wallTime restarts to time the hold, and the player gets slowDown(false).
            if (currentMovedLengthLeft <= 0)
            {
                changeColorScemaImmediatly();
                correctSpinesCollapsedPosition();
                isMovingForward = false;
                isWallsCollapsed = true;
                wallTime = 0;
                Player.slowDown(false);
            }
        }
        else if (isMovingBackward)
        {
            // t falls from 1 toward 0 as the retreat proceeds, so the background fades from
            // SliderColor back to DefaultColor.
            float t = currentMovedLengthLeft/moveLength;
            mainCamera.backgroundColor = Color.Lerp(DefaultColor, SliderColor, t);
            GameObject[] objs = GameObject.FindGameObjectsWithTag("LeftSpine");
            GameObject[] objs2 = GameObject.FindGameObjectsWithTag("RightSpine");
            Vector3 pos;
            foreach (var o in objs)
            {
                pos = o.transform.position + new Vector3(-WallsSlideSpeed, 0, 0);
                o.transform.position = pos;
            }
            LeftWall.transform.position += new Vector3(-WallsSlideSpeed, 0, 0);
            foreach (var o in objs2)
            {
                pos = o.transform.position + new Vector3(WallsSlideSpeed, 0, 0);
                o.transform.position = pos;
            }
            RightWall.transform.position += new Vector3(WallsSlideSpeed, 0, 0);
            currentMovedLengthLeft -= WallsSlideSpeed;
            // Walls are snapped to ±wallIdlePosX because the last step can overshoot by up to one
            // WallsSlideSpeed.
            if (currentMovedLengthLeft <= 0)
            {
                isMovingBackward = false;
                mainCamera.backgroundColor = DefaultColor;
                LeftWall.transform.position = new Vector3(-wallIdlePosX, LeftWall.transform.position.y, LeftWall.transform.position.z);
                RightWall.transform.position = new Vector3(wallIdlePosX, RightWall.transform.position.y, RightWall.transform.position.z);
                correctSpinesIdlePosition();
            }
        }
        else if (isWallsCollapsed && wallTime >= WallsCollapsedTime)
        {
            if (!isGameFinished)
            {
                isMovingBackward = true;
                isWallsCollapsed = false;
                currentMovedLengthLeft = moveLength;
                wallTime = 0;
                Player.slowDown(true);
                // A slide delay that reached its floor in incDifficulty is restored to its start
                // value here, so difficulty restarts its cycle after each bottoming out.
                if(resetDifficultyToStart){
                    WallsSlideDelay = GameSettings._.WallsSlideDelay;
                    resetDifficultyToStart = false;
                }
            }
            else
            {
                isWallsCollapsed = false;
                // After game over the hold ends without a retreat, and the menu appears 0.5 s
                // later through the Timer coroutine.
                StartCoroutine(Timer.Start(0.5f, false, () => ShowGameOverMenu()));
            }
        }
    }
    /// <summary>
    /// Set by incDifficulty when WallsSlideDelay hits MinSlideDelay, and consumed when the next
    /// retreat starts.
    /// </summary>
    bool resetDifficultyToStart = false;
    
    /// <summary>
    /// Every DifficultyIncDelay seconds, shrinks the spawn spacing and the slide delay by fixed
    /// steps, each clamped to its minimum. With delay 3, step 0.5 and minimum 1, the delay runs 3,
    /// 2.5, 2, 1.5, 1; then 0.5 is clamped to 1 and the reset flag is set. Spawn spacing simply
    /// stays at its minimum.
    /// </summary>
    private void incDifficulty()
    {
        diffTime += Time.deltaTime;
        if (diffTime >= DifficultyIncDelay)
        {
            diffTime = 0;
            Spawner.SpawnMinDistance -= DecSpinesDistance;
            WallsSlideDelay -= DecSlideDelay;
            if(Spawner.SpawnMinDistance < MinSpinesDistance){
                Spawner.SpawnMinDistance = MinSpinesDistance;
            }
            if(WallsSlideDelay < MinSlideDelay){
                WallsSlideDelay = MinSlideDelay;
                resetDifficultyToStart = true;
            }
        }
    }

    /// <summary>
    /// Freezes time and fills the panel fields from the prefab, spawner and controller. The start
    /// distance and slide delay fields show the GameSettings._ starting values, not the live ones
    /// that incDifficulty has lowered. Fields are found by GameObject name, which only finds active
    /// objects, so the panel is activated first.
    /// </summary>
    public void showSettings()
    {
        Time.timeScale = 0;
        ui_settingPanel.SetActive(true);
        Player player = PlayerPrefab.GetComponent<Player>();
        GameObject.Find("ed_speed").GetComponent<InputField>().text = player.speed.ToString();
        GameObject.Find("ed_turbo").GetComponent<InputField>().text = player.turboSpeed.ToString();
        GameObject.Find("ed_spine_prob").GetComponent<InputField>().text = Spawner.SpineProbability.ToString();
        GameObject.Find("ed_barrier_prob").GetComponent<InputField>().text = Spawner.BarrierProbability.ToString();
        GameObject.Find("ed_coin_prob").GetComponent<InputField>().text = Spawner.CoinSpawnProbability.ToString();
        GameObject.Find("ed_start_distance").GetComponent<InputField>().text = GameSettings._.SpawnMinDistance.ToString();
        GameObject.Find("ed_spines_in_row").GetComponent<InputField>().text = Spawner.MaxSpinesInARow.ToString();
        GameObject.Find("ed_slide_speed").GetComponent<InputField>().text = WallsSlideSpeed.ToString();
        GameObject.Find("ed_slide_delay").GetComponent<InputField>().text = GameSettings._.WallsSlideDelay.ToString();
        GameObject.Find("ed_diff_inc_delay").GetComponent<InputField>().text = DifficultyIncDelay.ToString();
        GameObject.Find("ed_diff_dec_dist").GetComponent<InputField>().text = DecSpinesDistance.ToString();
        GameObject.Find("ed_diff_dec_dist_min").GetComponent<InputField>().text = MinSpinesDistance.ToString();
        GameObject.Find("ed_diff_dec_slide_delay").GetComponent<InputField>().text = DecSlideDelay.ToString();
        GameObject.Find("ed_diff_dec_slide_delay_min").GetComponent<InputField>().text = MinSlideDelay.ToString();
        GameObject.Find("ed_diff_dec_slide_delay").GetComponent<InputField>().text = DecSlideDelay.ToString();
        GameObject.Find("ed_moving_barrier_prob").GetComponent<InputField>().text = Spawner.MovingBarrierProbability.ToString();
        GameObject.Find("ed_moving_barrier_speed").GetComponent<InputField>().text = Spawner.MovingBarrier.GetComponent<MovingBarrier>().speed.ToString();
    }

    /// <summary>
    /// Parses every field back into the same members. TryParse writes 0 when the text does not
    /// parse, so a bad field sets its value to 0. Text is parsed with the current culture, matching
    /// the ToString calls in showSettings. The results are then copied to GameSettings._ and the
    /// panel closes, restoring timescale 1.
    /// </summary>
    public void applySettings()
    {
        Player player = PlayerPrefab.GetComponent<Player>();
        float.TryParse(GameObject.Find("ed_speed").GetComponent<InputField>().text, out player.speed);
        float.TryParse(GameObject.Find("ed_turbo").GetComponent<InputField>().text, out player.turboSpeed);
        float.TryParse(GameObject.Find("ed_spine_prob").GetComponent<InputField>().text, out Spawner.SpineProbability);
        float.TryParse(GameObject.Find("ed_barrier_prob").GetComponent<InputField>().text, out Spawner.BarrierProbability);
        float.TryParse(GameObject.Find("ed_coin_prob").GetComponent<InputField>().text, out Spawner.CoinSpawnProbability);
        float.TryParse(GameObject.Find("ed_start_distance").GetComponent<InputField>().text, out Spawner.SpawnMinDistance);
        int.TryParse(GameObject.Find("ed_spines_in_row").GetComponent<InputField>().text, out Spawner.MaxSpinesInARow);
        float.TryParse(GameObject.Find("ed_slide_speed").GetComponent<InputField>().text, out WallsSlideSpeed);
        float.TryParse(GameObject.Find("ed_slide_delay").GetComponent<InputField>().text, out WallsSlideDelay);
        float.TryParse(GameObject.Find("ed_diff_inc_delay").GetComponent<InputField>().text, out DifficultyIncDelay);
        float.TryParse(GameObject.Find("ed_diff_dec_dist").GetComponent<InputField>().text, out DecSpinesDistance);
        float.TryParse(GameObject.Find("ed_diff_dec_dist_min").GetComponent<InputField>().text, out MinSpinesDistance);
        float.TryParse(GameObject.Find("ed_diff_dec_slide_delay").GetComponent<InputField>().text, out DecSlideDelay);
        float.TryParse(GameObject.Find("ed_diff_dec_slide_delay_min").GetComponent<InputField>().text, out MinSlideDelay);
        float.TryParse(GameObject.Find("ed_moving_barrier_prob").GetComponent<InputField>().text, out Spawner.MovingBarrierProbability);
        float.TryParse(GameObject.Find("ed_moving_barrier_speed").GetComponent<InputField>().text, out Spawner.MovingBarrier.GetComponent<MovingBarrier>().speed);
        updateSettings();
        closeSettingsPanel();
    }

    /// <summary>
    /// Copies the live tuning values into GameSettings._. RestartGame reads the slide delay, spawn
    /// distance and player speeds back from there, so the values in force when this runs become the
    /// start values.
    /// </summary>
    public void updateSettings()
    {
        Player player = PlayerPrefab.GetComponent<Player>();
        GameSettings._.speed = player.speed;
        GameSettings._.turboSpeed = player.turboSpeed;
        GameSettings._.SpineProbability = Spawner.SpineProbability;
        GameSettings._.SpawnMinDistance = Spawner.SpawnMinDistance;
        GameSettings._.MaxSpinesInARow = Spawner.MaxSpinesInARow;
        GameSettings._.WallsSlideSpeed = WallsSlideSpeed;
        GameSettings._.WallsSlideDelay = WallsSlideDelay;
        GameSettings._.DifficultyIncDelay = DifficultyIncDelay;
        GameSettings._.DecSlideDelay = DecSlideDelay;
        GameSettings._.DecSpinesDistance = DecSpinesDistance;
        GameSettings._.MinSlideDelay = MinSlideDelay;
        GameSettings._.MinSpinesDistance = MinSpinesDistance;
        GameSettings._.BarrierProbability = Spawner.BarrierProbability;
        GameSettings._.CoinSpawnProbability = Spawner.CoinSpawnProbability;
        GameSettings._.MovingBarrierProbability = Spawner.MovingBarrierProbability;
        GameSettings._.MovingBarrierSpeed = Spawner.MovingBarrier.GetComponent<MovingBarrier>().speed;
    }

    /// <summary>
    /// Applies the panel fields first, so the values persisted by save are the edited ones.
    /// </summary>
    public void saveSettings()
    {
        applySettings();
        GameSettings._.save();
    }

    public void closeSettingsPanel()
    {
        // Always sets the timescale to 1, whatever it was before the panel opened.
        Time.timeScale = 1;
        ui_settingPanel.SetActive(false);
    }

    /// <summary>
    /// If GameSettings._.load reports failure, the current values are written as defaults and
    /// saved. Otherwise the stored values are pushed to the live Player, the prefab, the spawner
    /// and this controller, so Player must exist at that point.
    /// </summary>
    public void loadSettings()
    {
        if (!GameSettings._.load())
        {
            updateSettings();
            GameSettings._.save();
            return;
        }
        Player.speed = GameSettings._.speed;
        Player.turboSpeed = GameSettings._.turboSpeed;
        PlayerPrefab.GetComponent<Player>().speed = GameSettings._.speed;
        PlayerPrefab.GetComponent<Player>().turboSpeed = GameSettings._.turboSpeed;
        Spawner.SpineProbability = GameSettings._.SpineProbability;
        Spawner.SpawnMinDistance = GameSettings._.SpawnMinDistance;
        Spawner.MaxSpinesInARow = GameSettings._.MaxSpinesInARow;
        Spawner.BarrierProbability = GameSettings._.BarrierProbability;
        Spawner.CoinSpawnProbability = GameSettings._.CoinSpawnProbability;
        WallsSlideSpeed = GameSettings._.WallsSlideSpeed;
        WallsSlideDelay = GameSettings._.WallsSlideDelay;
        DifficultyIncDelay = GameSettings._.DifficultyIncDelay;
        DecSlideDelay = GameSettings._.DecSlideDelay;
        DecSpinesDistance = GameSettings._.DecSpinesDistance;
        MinSlideDelay = GameSettings._.MinSlideDelay;
        MinSpinesDistance = GameSettings._.MinSpinesDistance;
        Spawner.MovingBarrierProbability = GameSettings._.MovingBarrierProbability;
        Spawner.MovingBarrier.GetComponent<MovingBarrier>().speed = GameSettings._.MovingBarrierSpeed;
    }

    public void PauseGame()
    {
        isGamePaused = true;
        // Timescale 0 also stops moveSpines and moveWalls, which return early while it is 0.
        Time.timeScale = 0;
        
    }

    public void ResumeGame()
    {
        isGamePaused = false;
        Time.timeScale = 1;
    }
   

}
