/*
 * Drives the game's menu UI, keeping the main, gameover, pause, settings and skins panels in step
 * with the game state and animating every change of panel. Public handlers, called by buttons or
 * by the game, move almost nothing themselves: they set start positions and raise showing or
 * hiding flags. Update and the handle*Transitions methods then read those flags each frame and
 * move RectTransforms at fixed speeds times Time.unscaledDeltaTime until a target coordinate is
 * crossed, then snap to it and clear the flag. Because unscaled time is used, the animations keep
 * running while the game is paused. Sound, music, coin total, high score and the tutorial flag are
 * read from PlayerPrefs, and sound and music are also written there.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MenuController : MonoBehaviour
{
	public GameController		gameController;
	public AdsController		adsController;
	public GameObject			ui_ingame;				// panel for gameplay buttons
	public GameObject			ui_main;				// panel for main menu buttons	
	public GameObject			wrapperTutorial;		// wrapper for tutorial
	public GameObject			panelButtonsMain;		// panel buttons main
	public GameObject			panelButtonsGameover;	// panel buttons gameover
	public GameObject			panelReward;			// panel buttons panel reward
	public RectTransform		titleMain;				// title main
	public RectTransform		titleGameover;			// title gameover panel
		
	public GameObject			PausePanel;				// panel for pause state
	public RectTransform		PausePanelButtons;		// buttons for pause state
	public RectTransform		PausePanelTitle;		// text for pause state
	public RectTransform		PauseLeftWall;			// left black wall for pause state
	public RectTransform		PauseRightWall;			// right black wall for pause state
	public GameObject 			BtnPause;				// pause/menu button
	
	public GameObject			SettingsPanel;				// panel for settings
	public RectTransform		SettingsPanelButtons;		// buttons for settings
	public RectTransform		SettingsPanelTitle;			// text for settings
	public RectTransform		SettingsLeftWall;			// left black wall for settings
	public RectTransform		SettingsRightWall;			// right black wall for settings

	public RectTransform 		wrapper_menu;				// wrapper for all menu panels and buttons

	public Sprite 				spriteSoundOn;				// in settings to change sound state
	public Sprite 				spriteSoundOff;				// in settings to change sound state
	public Sprite 				spriteMusicOn;				// in settings to change music state
	public Sprite 				spriteMusicOff;				// in settings to change music state

	public RectTransform 		MainPanel;					// panel containing main menu
	public RectTransform 		SkinsPanel;					// panel containing skins carousel
	public SkinsManager 		skinsCarousel;				// carousel script contains all skins logic
	public Text 				labelScore;					// label for score in gameover panel
	public Text 				labelHighScore;				// label for highScore in gameover panel
	public Text 				labelCoinsCount;			// label for sum count in menu panel

	public int					GameToRevardedVideoCount;	// how many games should be finished to show rewarded video
	public GameObject 			btnRevardedVideo;			// revarded video						
	public GameObject 			btnSkins;					// skins carousel button

	public int 					CoinsRevard;

	/// <summary>
	/// Built by ShowSkinsMenu from the ColoredUI components under panelButtonsMain plus the
	/// rewarded video button. They shrink and spin while the skins panel slides in and are restored
	/// when it slides out. Stays null until ShowSkinsMenu first runs, which is why
	/// setupSkinsPanelHiddenPosition checks for null.
	/// </summary>
	ColoredUI[] buttonsToHide;

	int _totalCoinsCount;

	/// <summary>
	/// Assign through the property, not the field, so the coin label stays in sync. The setter does
	/// not save anything: the value is reread from PlayerPrefs in Start, ShowGameOverMenu and
	/// ShowMainMenu.
	/// </summary>
	public int TotalCoinsCount 
	{
		get 
		{
			return _totalCoinsCount;
		}
		set 
		{
			_totalCoinsCount = value;
			labelCoinsCount.text = _totalCoinsCount.ToString();		
		}
	}

	private bool _isSoundOn = true;
	/// <summary>
	/// The setter returns at once when the value is unchanged, so no pref is written and no audio
	/// is touched. Otherwise it stores 1 or 0 under "settings_sound", sets mute on the coin,
	/// barrier, player prefab, left wall and this object's AudioSources, then saves. Because
	/// _isSoundOn starts true, loading a stored 1 in Start changes nothing.
	/// </summary>
	public bool IsSoundOn 
	{
		get
		{
			return _isSoundOn;
		}
		set
		{
			if (_isSoundOn == value)
				return;
			
			_isSoundOn = value;
			
			if (_isSoundOn)
			{
				PlayerPrefs.SetInt ("settings_sound", 1);
				gameController.Spawner.Coin.GetComponent<AudioSource> ().mute = false;
				gameController.Spawner.Barrier.GetComponent<AudioSource> ().mute = false;
				gameController.PlayerPrefab.GetComponent<AudioSource> ().mute = false;
				gameController.LeftWall.GetComponent<AudioSource> ().mute = false;
				GetComponent<AudioSource> ().mute = false;
			}
			else 
			{
				PlayerPrefs.SetInt ("settings_sound", 0);
				gameController.Spawner.Coin.GetComponent<AudioSource> ().mute = true;
				gameController.Spawner.Barrier.GetComponent<AudioSource> ().mute = true;
				gameController.PlayerPrefab.GetComponent<AudioSource> ().mute = true;
				gameController.LeftWall.GetComponent<AudioSource> ().mute = true;
				GetComponent<AudioSource> ().mute = true;
			}
			PlayerPrefs.Save ();
		}
	}
	
	private bool _isMusicOn = true;
	/// <summary>
	/// Same early return as IsSoundOn. A change stores 1 or 0 under "settings_music" and plays or
	/// stops the main camera's AudioSource. A stored 1 read in Start is equal to the initial true,
	/// so Start does not call Play.
	/// </summary>
	public bool IsMusicOn 
	{
		get
		{
			return _isMusicOn;
		}
		set
		{
			if (_isMusicOn == value)
				return;
			
			_isMusicOn = value;
			
			if (_isMusicOn)
			{
				PlayerPrefs.SetInt ("settings_music", 1);
				gameController.mainCamera.GetComponent<AudioSource> ().Play ();
			}
			else 
			{
				PlayerPrefs.SetInt ("settings_music", 0);
				gameController.mainCamera.GetComponent<AudioSource> ().Stop ();
			}
			PlayerPrefs.Save ();
		}
	}

	void Start () 
	{
		// Convert.ToBoolean maps 0 to false and any other int to true. The default of 1 means
		// sound and music are on when no key exists yet.
		IsSoundOn = Convert.ToBoolean (PlayerPrefs.GetInt ("settings_sound", 1));
		IsMusicOn = Convert.ToBoolean (PlayerPrefs.GetInt ("settings_music", 1));

		ui_ingame.SetActive (false);
		ui_main.SetActive (true);

		panelButtonsMain.SetActive (true);
		panelButtonsGameover.SetActive (false);
		
		titleMain.gameObject.SetActive (true);		
		titleGameover.gameObject.SetActive (false);

		MainPanel.gameObject.SetActive (true);
		SkinsPanel.gameObject.SetActive (false);

		labelScore.text = "0";
		// GetInt without a default yields 0 when "highScore" has never been stored.
		labelHighScore.text = PlayerPrefs.GetInt ("highScore").ToString ();

		PausePanel.SetActive (false);
		
		SettingsPanel.SetActive (false);

		TotalCoinsCount = PlayerPrefs.GetInt (GameController.PREFS_COINS_COUNT, 0);
		
		btnRevardedVideo.SetActive (false);
		// Safe to raise while the button is inactive, because rotateButton returns early for
		// buttons not active in the hierarchy.
		isRotatingRewardedButton = true;

		isMainMenuOpened = true;

		checkSkinsButtonRotation ();

		panelReward.SetActive (false);
		// The tutorial opens only while "tutorial_shown" is 0. The flag is written and saved at
		// once, so it will not open on later launches even if the player starts a game without
		// closing it.
		if (PlayerPrefs.GetInt ("tutorial_shown", 0) == 0)
		{
			isTutorialOpened = true;
			wrapperTutorial.SetActive (true);
			PlayerPrefs.SetInt ("tutorial_shown", 1);
			PlayerPrefs.Save ();
		} 
		else 
		{
			wrapperTutorial.SetActive (false);		
		}
	}
	/// <summary>
	/// Each open state is checked on its own, so a single Escape press can start several closing
	/// animations in the same frame.
	/// </summary>
	void LateUpdate () 
	{
		if (Input.GetKeyUp (KeyCode.Escape))
		{
			if (isSettingsOpened)
				OnCloseSettings ();
			if (isSkinsMenuOpened)
				BackToMainMenuFromSkins ();
			if (isPauseMenuOpened)
				OnResume ();
		}
	}

	/// <summary>
	/// Y position of wrapper_menu when the menu is off screen. It is where the show slide starts
	/// and where the hide slide stops.
	/// </summary>
	private float hidenMenuWrapperPos = 900f;
	private bool isMenuShowing;
	private bool isMenuHiding;
	private bool isMainMenuOpened;

	private bool isGameoverMenuOpened;

	private bool isShowingPause;
	private bool isHidingPause;

	private bool isShowingPauseWalls;
	private bool isHidingPauseWalls;

	/// <summary>
	/// Becomes true only when the pause slide-in finishes, so Escape pressed during the slide-in
	/// does not resume.
	/// </summary>
	private bool isPauseMenuOpened;

	private bool isShowingSettings;
	private bool isHidingSettings;

	private bool isShowingSettingsWalls;
	private bool isHidingSettingsWalls;

	private bool isSettingsMenuOpened;

	private bool isShowingSkinsMenu;
	private bool isHidingSkinsMenu;

	private bool isSkinsMenuOpened;

	private bool isShowinMainAfterGameoverMenu;

	private bool isRotatingSkinsButton;
	public float maxSkinButtonRotateAngle;
	public float skinsButtonRotationSpeed;
	/// <summary>
	/// Shared by the skins and rewarded buttons. When both rotate, whichever reaches its limit
	/// first flips the direction for both.
	/// </summary>
	private bool isSkinsButtonRotatingLeft;

	private bool isRotatingRewardedButton;
	public bool isShowingRewardPanel;


	private bool isSettingsOpened;
	public ParticleSystem reward;

	/// <summary>
	/// Name of the screen the last handler switched to: Main, Gameover, Pause, Gameplay, Settings
	/// or Skins.
	/// </summary>
	private string currentScreen;

	private bool isTutorialOpened;

	void Update()
	{
		if (isMenuShowing)
		{
			// At 1500 units per second the wrapper covers the 900 units from the hidden position
			// in 0.6 s. At 60 fps that is 25 units per frame, so it reaches 0 after 36 frames.
			wrapper_menu.anchoredPosition += new Vector2 (0, -1500 * Time.unscaledDeltaTime);
			if(wrapper_menu.anchoredPosition.y<=0)
			{
				isMenuShowing = false;
				wrapper_menu.anchoredPosition = Vector2.zero;
				isMainMenuOpened = true;
			}
		}
		
		// Only when the hide slide ends are the main and in-game UI roots swapped, so the menu
		// stays visible while it slides away.
		if (isMenuHiding)
		{
			wrapper_menu.anchoredPosition += new Vector2 (0, 1500 * Time.unscaledDeltaTime);
			if(wrapper_menu.anchoredPosition.y>=hidenMenuWrapperPos)
			{
				isMenuHiding = false;
				wrapper_menu.anchoredPosition = new Vector2 (0, hidenMenuWrapperPos);
				ui_main.SetActive(false);
				ui_ingame.SetActive(true);
				isMainMenuOpened = false;
			}
		}

		// The gameover title and buttons leave to the left at 1700 per second. The main title
		// moves down from 240 and the main buttons up from -685 at 1200 per second. Only the title
		// is tested: it covers 423 units to -183 in about 0.35 s, and the buttons move the same
		// 423 units to about -262. The main elements are not snapped at the end, so their final
		// position includes the last frame's overshoot.
		if (isShowinMainAfterGameoverMenu)
		{
			titleGameover.anchoredPosition += new Vector2(-1700 * Time.unscaledDeltaTime, 0);
			panelButtonsGameover.GetComponent<RectTransform>().anchoredPosition +=  new Vector2(-1700 * Time.unscaledDeltaTime, 0);
			titleMain.anchoredPosition += new Vector2(0, -1200 * Time.unscaledDeltaTime);
			panelButtonsMain.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, 1200 * Time.unscaledDeltaTime);
			if(titleMain.anchoredPosition.y<=-183)
			{
				isMainMenuOpened = true;				
				setupGameoverToMenuPositionEnded();
				isShowinMainAfterGameoverMenu = false;
			}
		}

		handlePauseMenuTransitions ();
		handleSettingsMenuTransitions ();
		handleSkinsMenuTransitions();
		
		if (isRotatingSkinsButton)
		{
			rotateButton(btnSkins);
		}
		
		if(isRotatingRewardedButton)
		{
			rotateButton(btnRevardedVideo, 0.6f);
		}
		
		if (isShowingRewardPanel)
		{
			// Scale grows 4 per second from the zero set by ShowRewardPanel, so it reaches 1 after
			// 0.25 s and is clamped there.
			panelReward.transform.localScale += Vector3.one * 4 * Time.unscaledDeltaTime;
			if(panelReward.transform.localScale.x>=1)
			{
				panelReward.transform.localScale = Vector3.one;
				isShowingRewardPanel = false;
			}			
		}
	}

	/// <summary>
	/// Swings a button back and forth around z, between plus and minus maxSkinButtonRotateAngle
	/// times angleScale. eulerAngles.z runs from 0 to 360, so values above 180 are shifted down:
	/// 350 becomes -10 and can be compared with the negative limit. The step is capped at the full
	/// amplitude so a long frame cannot jump far past a limit. When a limit is reached the
	/// direction flips and movement resumes the next frame. Example: max 10 and scale 0.6 swing the
	/// rewarded button between about -6 and 6 degrees.
	/// </summary>
	private void rotateButton(GameObject button, float angleScale = 1)
	{
		if (!button.activeInHierarchy)
			return;
		
		float angle = button.transform.rotation.eulerAngles.z;
		if (angle > 180)
			angle -= 360;
		
		float speed = skinsButtonRotationSpeed*Time.unscaledDeltaTime*angleScale;
		if (speed > maxSkinButtonRotateAngle*angleScale)
			speed = maxSkinButtonRotateAngle*angleScale;
		
		if (isSkinsButtonRotatingLeft)
		{
			if (angle > -maxSkinButtonRotateAngle*angleScale)
				button.transform.Rotate(0,0,-speed);
			else
				isSkinsButtonRotatingLeft = false;
		}
		else 
		{
			if (angle < maxSkinButtonRotateAngle*angleScale)
				button.transform.Rotate(0,0,speed);
			else
				isSkinsButtonRotatingLeft = true;
		}
	}

	/// <summary>
	/// The pause title enters from x -520 and the buttons from 520 at 1500 per second, which takes
	/// about 0.35 s. They leave faster, at 2000 per second. The walls close from plus and minus 450
	/// at 2400 per second and open at 900 per second, about 0.5 s. The game is resumed only when
	/// the walls finish opening, which is why OnResume just raises flags.
	/// </summary>
	public void handlePauseMenuTransitions()
	{
		if (isShowingPause)
		{
			PausePanelTitle.anchoredPosition += new Vector2(1500*Time.unscaledDeltaTime,0);
			PausePanelButtons.anchoredPosition += new Vector2(-1500*Time.unscaledDeltaTime,0);
			if(PausePanelTitle.anchoredPosition.x>=0)
			{
				isPauseMenuOpened = true;		
				isShowingPause = false;
				PausePanelTitle.anchoredPosition = new Vector2(0, -90);
				PausePanelButtons.anchoredPosition = new Vector2(0, 0);
			}
		}
		if (isHidingPause)
		{
			PausePanelTitle.anchoredPosition += new Vector2(-2000*Time.unscaledDeltaTime,0);
			PausePanelButtons.anchoredPosition += new Vector2(2000*Time.unscaledDeltaTime,0);
			if(PausePanelTitle.anchoredPosition.x<=-520)
			{
				isPauseMenuOpened = false;
				isHidingPause = false;
				PausePanelTitle.anchoredPosition = new Vector2(-520, -90);
				PausePanelButtons.anchoredPosition = new Vector2(520, 0);
			}
		}
		if (isShowingPauseWalls)
		{
			PauseLeftWall.anchoredPosition += new Vector2(2400*Time.unscaledDeltaTime,0);
			PauseRightWall.anchoredPosition += new Vector2(-2400*Time.unscaledDeltaTime,0);
			if(PauseLeftWall.anchoredPosition.x>=0)
			{
				isShowingPauseWalls = false;
				PauseLeftWall.anchoredPosition = new Vector2(0, 0);
				PauseRightWall.anchoredPosition = new Vector2(0, 0);
			}
		}
		if (isHidingPauseWalls)
		{
			PauseLeftWall.anchoredPosition += new Vector2(-900*Time.unscaledDeltaTime,0);
			PauseRightWall.anchoredPosition += new Vector2(900*Time.unscaledDeltaTime,0);
			if(PauseLeftWall.anchoredPosition.x<=-450)
			{
				isHidingPauseWalls = false;
				PauseLeftWall.anchoredPosition = new Vector2(-450, 0);
				PauseRightWall.anchoredPosition = new Vector2(450, 0);
				PausePanel.SetActive(false);
				BtnPause.SetActive(true);
				gameController.ResumeGame();
			}
		}
	}

	/// <summary>
	/// Same pattern as the pause transitions, with smaller offsets. The title enters from -340 at
	/// 750 per second, about 0.45 s, and the walls from plus and minus 225. The panel is
	/// deactivated only after the walls finish opening, which takes 0.5 s at 450 per second.
	/// </summary>
	public void handleSettingsMenuTransitions()
	{
		if (isShowingSettings)
		{
			SettingsPanelTitle.anchoredPosition += new Vector2(750*Time.unscaledDeltaTime,0);
			SettingsPanelButtons.anchoredPosition += new Vector2(-750*Time.unscaledDeltaTime,0);
			if(SettingsPanelTitle.anchoredPosition.x>=0)
			{
				isSettingsOpened = true;				
				isShowingSettings = false;
				SettingsPanelTitle.anchoredPosition = new Vector2(0, -120);
				SettingsPanelButtons.anchoredPosition = new Vector2(0, -5);
			}
		}
		if (isHidingSettings)
		{
			SettingsPanelTitle.anchoredPosition += new Vector2(-1500*Time.unscaledDeltaTime,0);
			SettingsPanelButtons.anchoredPosition += new Vector2(1500*Time.unscaledDeltaTime,0);
			if(SettingsPanelTitle.anchoredPosition.x<=-340)
			{
				isSettingsOpened = false;
				isHidingSettings = false;
				SettingsPanelTitle.anchoredPosition = new Vector2(-340, -120);
				SettingsPanelButtons.anchoredPosition = new Vector2(340, -5);
			}
		}
		if (isShowingSettingsWalls)
		{
			SettingsLeftWall.anchoredPosition += new Vector2(1200*Time.unscaledDeltaTime,0);
			SettingsRightWall.anchoredPosition += new Vector2(-1200*Time.unscaledDeltaTime,0);
			if(SettingsLeftWall.anchoredPosition.x>=0)
			{
				isShowingSettingsWalls = false;
				SettingsLeftWall.anchoredPosition = new Vector2(0, 0);
				SettingsRightWall.anchoredPosition = new Vector2(0, 0);
			}
		}
		if (isHidingSettingsWalls)
		{
			SettingsLeftWall.anchoredPosition += new Vector2(-450*Time.unscaledDeltaTime,0);
			SettingsRightWall.anchoredPosition += new Vector2(450*Time.unscaledDeltaTime,0);
			if(SettingsLeftWall.anchoredPosition.x<=-225)
			{
				isHidingSettingsWalls = false;
				SettingsLeftWall.anchoredPosition = new Vector2(-225, 0);
				SettingsRightWall.anchoredPosition = new Vector2(225, 0);
				SettingsPanel.SetActive(false);
				
				isSettingsOpened = false;
			}
		}
	}

	private void handleSkinsMenuTransitions()
	{
		// Each button shrinks by 5 per second, reaching zero in 0.2 s, while turning 360 degrees
		// per second. The break at the first zero-scale button relies on every button shrinking in
		// step from scale 1, which setupSkinsPanelHiddenPosition sets. The main panel leaves to
		// the left while the skins panel drops from 800 at 1400 per second, about 0.57 s. The main
		// panel is deactivated once the skins panel reaches y 0.
		if (isShowingSkinsMenu)
		{
			foreach (ColoredUI btn in buttonsToHide)
			{
				if (btn.transform.localScale.x <= 0)
					break;
				btn.transform.localScale -= Vector3.one*5*Time.unscaledDeltaTime;
				btn.transform.Rotate(new Vector3(0,0,360*Time.unscaledDeltaTime));
				if (btn.transform.localScale.x < 0)
					btn.transform.localScale = Vector3.zero;
			}			
			MainPanel.anchoredPosition += new Vector2(-1400*Time.unscaledDeltaTime,0);
			SkinsPanel.anchoredPosition += new Vector2(0,-1400*Time.unscaledDeltaTime);
			if(SkinsPanel.anchoredPosition.y<=0)
			{
				isSkinsMenuOpened = true;				
				isShowingSkinsMenu = false;
				setupSkinsPanelShownPosition();
				MainPanel.gameObject.SetActive(false);
			}
		}
		
		// Reverses the slide-in: buttons grow back and unspin, then are snapped to scale 1 and
		// upright. This slide ends on the main panel reaching x 0, not on the skins panel. The
		// carousel is then released and the skins button wiggle is rechecked.
		if (isHidingSkinsMenu)
		{
			foreach (ColoredUI btn in buttonsToHide)
			{
				if (btn.transform.localScale.x >= 1)
					break;
				btn.transform.localScale += Vector3.one*5*Time.unscaledDeltaTime;
				btn.transform.Rotate(new Vector3(0,0,-360*Time.unscaledDeltaTime));
				if (btn.transform.localScale.x > 1)
				{
					btn.transform.localScale = Vector3.one; 
					btn.transform.rotation = Quaternion.identity;
				}
			}
			MainPanel.anchoredPosition += new Vector2(1400*Time.unscaledDeltaTime,0);
			SkinsPanel.anchoredPosition += new Vector2(0,1400*Time.unscaledDeltaTime);
			if(MainPanel.anchoredPosition.x>=0)
			{
				isSkinsMenuOpened = false;
				isHidingSkinsMenu = false;
				setupSkinsPanelHiddenPosition();
				SkinsPanel.gameObject.SetActive(false);
				skinsCarousel.Release();

				checkSkinsButtonRotation();
			}
		}
	}

	/// <summary>
	/// Places the main title above and the main buttons below the screen before Update slides them
	/// in and the gameover elements out.
	/// </summary>
	public void ReturnToMainFromGameoverMenu()
	{
		isGameoverMenuOpened = false;
		setupGameoverToMenuPosition();
		isShowinMainAfterGameoverMenu = true;
		checkSkinsButtonRotation();
		RefreshMenuColors();
	}

	void setupGameoverToMenuPosition() // update bottom and top #1
	{
		titleMain.gameObject.SetActive (true);
		panelButtonsMain.SetActive (true);
		titleMain.anchoredPosition = new Vector2(0, 240);
		panelButtonsMain.GetComponent<RectTransform>().anchoredPosition =  new Vector2(0, -685);
	}
	void setupGameoverToMenuPositionEnded() // update bottom and top #2
	{
		titleGameover.anchoredPosition = new Vector2(0, -211);
		panelButtonsGameover.GetComponent<RectTransform>().anchoredPosition =  new Vector2(0, -262);
		titleGameover.gameObject.SetActive (false);
		panelButtonsGameover.SetActive (false);
	}

	private void setupSkinsPanelShownPosition() // show center #1
	{
		MainPanel.anchoredPosition = new Vector2(-800, 0);
		SkinsPanel.anchoredPosition = new Vector2(0, 0);
	}

	private void setupSkinsPanelHiddenPosition() // hide center #2
	{
		MainPanel.anchoredPosition = new Vector2(0, 0);
		SkinsPanel.anchoredPosition = new Vector2(0, 800);
		if (buttonsToHide != null)
		{
			foreach (ColoredUI btn in buttonsToHide)
			{
				btn.transform.localScale = Vector3.one;
				btn.transform.rotation = Quaternion.identity;
			}
		}
	}
	/// <summary>
	/// Switches the wrapper's contents to gameover mode and parks it at the hidden position, so the
	/// isMenuShowing slide brings it down. The rewarded button is shown only if the ads controller
	/// reports a video is available.
	/// </summary>
	private void setupGameoverMenuHiddenPosition()
	{
		panelButtonsMain.SetActive (false);
		panelButtonsGameover.SetActive (true);
		titleMain.gameObject.SetActive (false);		
		titleGameover.gameObject.SetActive (true);
		wrapper_menu.anchoredPosition = new Vector2 (0, hidenMenuWrapperPos);
		
		btnRevardedVideo.SetActive (adsController.CheckRewardedVideoAviable ());
		panelButtonsGameover.GetComponent<RectTransform>().anchoredPosition =  (Vector2)new Vector3(0,-262);

		MainPanel.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// If the skins menu is open, the carousel's current skin becomes the player prefab and the
	/// game does not start when it is null. If the carousel is sitting on a different index, it
	/// slides back to the last selected one, and that index is saved as the current skin.
	/// isMenuShowing is cleared before isMenuHiding is raised so the two wrapper slides do not work
	/// against each other.
	/// </summary>
	public void OnStartGame()
	{
		if (isTutorialOpened)
		{
			isTutorialOpened = false;
			wrapperTutorial.SetActive(false);
		}
		
		if (isSkinsMenuOpened)
		{
			GameObject skin = skinsCarousel.CurrentSkinPrefab;
			if (skin == null)
				return;
			if (skinsCarousel.LastSelectedSkinIndex != skinsCarousel.SelectedIndex )
				skinsCarousel.SlideToIndex (skinsCarousel.LastSelectedSkinIndex, false);
			PlayerPrefs.SetInt(SkinsManager.PREFS_CURRENT_SKIN_KEY, skinsCarousel.LastSelectedSkinIndex);
			PlayerPrefs.Save();
			gameController.PlayerPrefab = skin;
		}
		
		HideAllOpenedNonMainMenus ();
		isMenuShowing = false;
		isMenuHiding = true;
		PausePanel.SetActive(false);
		gameController.RestartGame();
		isGameoverMenuOpened = false;
	}

	/// <summary>
	/// The guard keeps repeat calls from re-running the menu until OnStartGame or
	/// ReturnToMainFromGameoverMenu clears the flag. If the game is paused, the pause panel starts
	/// hiding, the game resumes and the player dies, in that order.
	/// </summary>
	public void ShowGameOverMenu()
	{
		if (isGameoverMenuOpened)
			return;
		isGameoverMenuOpened = true;

		currentScreen = "Gameover";
		
		TotalCoinsCount = PlayerPrefs.GetInt (GameController.PREFS_COINS_COUNT, 0);
		
		if (gameController.isGamePaused)
		{
			OnResume ();	
			gameController.ResumeGame ();			
			gameController.Player.Die ();
		}

		HideAllOpenedNonMainMenus ();
		isMenuHiding = false;
		isMenuShowing = true;
		
		ui_ingame.SetActive(false);
		ui_main.SetActive(true);

		// The skins menu is closed at once, with no animation, because the wrapper is already
		// sliding in with gameover content.
		if (isSkinsMenuOpened)
		{
			setupSkinsPanelHiddenPosition();
			SkinsPanel.gameObject.SetActive(false);
			MainPanel.gameObject.SetActive(true);
			isSkinsMenuOpened = false;
		}
		
		labelScore.text = GameController.Score.ToString();
		labelHighScore.text = PlayerPrefs.GetInt ("highScore").ToString ();
		
		setupGameoverMenuHiddenPosition ();
		
		RefreshMenuColors ();	
		panelReward.SetActive(false);
	}
	
	/// <summary>
	/// Unlike ShowGameOverMenu there is no guard. The wrapper is parked off screen and slid down,
	/// and an open skins menu is closed with its animation.
	/// </summary>
	public void ShowMainMenu()
	{		
		isGameoverMenuOpened = false;

		TotalCoinsCount = PlayerPrefs.GetInt (GameController.PREFS_COINS_COUNT, 0);
		
		if (gameController.isGamePaused)
		{
			OnResume ();
			gameController.ResumeGame ();
			gameController.Player.Die ();
		}
		
		HideAllOpenedNonMainMenus ();
		isMenuShowing = true;
		
		ui_ingame.SetActive (false);
		ui_main.SetActive (true);
		wrapper_menu.anchoredPosition = new Vector2 (0, hidenMenuWrapperPos);
		
		if (isSkinsMenuOpened)
			BackToMainMenuFromSkins();
		
		labelScore.text = GameController.Score.ToString();
		labelHighScore.text = PlayerPrefs.GetInt ("highScore").ToString ();
		panelButtonsMain.SetActive (true);
		panelButtonsGameover.SetActive (false);
		titleMain.gameObject.SetActive (true);
		titleGameover.gameObject.SetActive (false);
		btnRevardedVideo.SetActive (adsController.CheckRewardedVideoAviable ());
		
		RefreshMenuColors ();		
		currentScreen = "Main";
		checkSkinsButtonRotation ();
		panelReward.SetActive(false);
	}

	/// <summary>
	/// FindObjectsOfType returns only active objects, so inactive panels are skipped. Pause and
	/// settings recolor their own children when they open.
	/// </summary>
	public void RefreshMenuColors()
	{
		ColoredUI[] btns =  FindObjectsOfType<ColoredUI> ();
		foreach (ColoredUI btn in btns)
		{
			btn.RefreshColor();
		}
	}

	/// <summary>
	/// Resets the title, buttons and walls to their off-screen starts before activating the panel,
	/// so each pause replays the full slide. The wall colors come from the current color schema.
	/// </summary>
	public void OnPause()
	{
		isShowingPause = true;
		isShowingPauseWalls = true;
		PausePanelTitle.anchoredPosition = new Vector2(-520, -90);
		PausePanelButtons.anchoredPosition = new Vector2(520, 0);
		PauseLeftWall.anchoredPosition = new Vector2(-450, 0);
		PauseRightWall.anchoredPosition = new Vector2(450, 0);
		PausePanel.SetActive(true);
		
		PauseLeftWall.GetComponent<Image>().color = ColorSchema.currentSchema.walls;
		PauseRightWall.GetComponent<Image>().color = ColorSchema.currentSchema.walls;
		
		ColoredUI[] btns = PausePanel.GetComponentsInChildren<ColoredUI> ();
		foreach (ColoredUI btn in btns)
		{
			btn.RefreshColor();
		}
		BtnPause.SetActive(false);
		gameController.PauseGame();
		currentScreen = "Pause";
	} 	
	/// <summary>
	/// Starts the hide animations only. The pause button and game resume are restored when the
	/// walls finish opening in handlePauseMenuTransitions.
	/// </summary>
	public void OnResume()
	{
		isHidingPause = true;
		isHidingPauseWalls = true;
		currentScreen = "Gameplay";
	}

	/// <summary>
	/// Acts as a toggle: a second call while settings are open closes them. isSettingsOpened is set
	/// at once, not at the end of the slide, so Escape can close settings mid-animation.
	/// </summary>
	public void OnShowSettings()
	{
		if (isSettingsOpened)
		{
			OnCloseSettings();
			return;		
		}
		isSettingsOpened = true;
		isShowingSettings = true;
		isShowingSettingsWalls = true;
		SettingsPanelTitle.anchoredPosition = new Vector2(-340, -120);
		SettingsPanelButtons.anchoredPosition = new Vector2(340, -5);
		SettingsLeftWall.anchoredPosition = new Vector2(-225, 0);
		SettingsRightWall.anchoredPosition = new Vector2(225, 0);
		SettingsPanel.SetActive(true);
		
		SettingsLeftWall.GetComponent<Image>().color = ColorSchema.currentSchema.walls;
		SettingsRightWall.GetComponent<Image>().color = ColorSchema.currentSchema.walls;
		
		ColoredUI[] btns = SettingsPanel.GetComponentsInChildren<ColoredUI> ();
		foreach (ColoredUI btn in btns)
		{
			btn.RefreshColor();
		}
		
		// Transform.Find searches direct children by name, so renaming "btn_sound" or "btn_music"
		// makes it return null and this line throw.
		SettingsPanelButtons.Find("btn_sound").GetComponent<Button>().image.sprite = _isSoundOn ? spriteSoundOn : spriteSoundOff;
		SettingsPanelButtons.Find("btn_music").GetComponent<Button>().image.sprite = _isMusicOn ? spriteMusicOn : spriteMusicOff;
		
		currentScreen = "Settings";
	}
	
	public void OnCloseSettings()
	{
		if (!isSettingsOpened)
			return;
		isHidingSettings = true;
		isHidingSettingsWalls = true;
		currentScreen = "Main";
	}
	
	public void OnSettingsSound()
	{
		IsSoundOn = !IsSoundOn;
		SettingsPanelButtons.Find("btn_sound").GetComponent<Button>().image.sprite = _isSoundOn ? spriteSoundOn : spriteSoundOff;
	}
	
	public void OnSettingsMusic()
	{
		IsMusicOn = !IsMusicOn;
		SettingsPanelButtons.Find("btn_music").GetComponent<Button>().image.sprite = _isMusicOn ? spriteMusicOn : spriteMusicOff;
	}

	/// <summary>
	/// panelButtonsMain is activated before collecting buttons, because GetComponentsInChildren
	/// skips inactive objects by default. The array holds those n buttons plus the rewarded button
	/// at index n. setupSkinsPanelHiddenPosition then places the skins panel at y 800, where the
	/// slide starts.
	/// </summary>
	public void ShowSkinsMenu()
	{
		if (isSkinsMenuOpened)
			return;

		HideAllOpenedNonMainMenus ();
		
		isSkinsMenuOpened = true;
		isShowingSkinsMenu = true;
		SkinsPanel.gameObject.SetActive(true);
		
		skinsCarousel.Init();

		panelButtonsMain.gameObject.SetActive (true);
		ColoredUI[] btns = panelButtonsMain.GetComponentsInChildren<ColoredUI> ();
		buttonsToHide = new ColoredUI[btns.Length + 1];
		Array.Copy(btns, buttonsToHide, btns.Length);
		buttonsToHide [btns.Length] = btnRevardedVideo.GetComponent<ColoredUI> ();
		
		setupSkinsPanelHiddenPosition ();
		currentScreen = "Skins";
		
		panelReward.SetActive(false);
	}
	
	/// <summary>
	/// The main panel is reactivated right away because the slide-in deactivated it, and it has to
	/// be visible while sliding back.
	/// </summary>
	public void BackToMainMenuFromSkins()
	{
		if (!isSkinsMenuOpened)
			return;		
		isHidingSkinsMenu = true;
		MainPanel.gameObject.SetActive (true);
		
		checkSkinsButtonRotation ();
		
		currentScreen = "Main";
	}
	
	public void OnNoads()
	{
		adsController.ShowHeyzapTest ();
	}

	/// <summary>
	/// Only raises hide flags, so the open panels close over the following frames instead of at
	/// once.
	/// </summary>
	private void HideAllOpenedNonMainMenus()
	{
		if(isSettingsOpened)
			isHidingSettings = isHidingSettingsWalls = true;		
		
		if(isSkinsMenuOpened)
			isHidingSkinsMenu = true;		
		
		if(isPauseMenuOpened)
			isHidingPause = isHidingPauseWalls = true;
		
		panelReward.SetActive(false);
	}

	/// <summary>
	/// The skins button wiggles while the carousel reports that something can be unlocked.
	/// Otherwise it stops and is reset upright.
	/// </summary>
	private void checkSkinsButtonRotation ()
	{
		if(skinsCarousel.CanUnlockSomething())
		{
			isRotatingSkinsButton = true;					
		}
		else
		{	
			isRotatingSkinsButton = false;					
			btnSkins.transform.rotation = Quaternion.identity;
		}
	}

	/// <summary>
	/// Starts the panel at scale zero so Update can grow it to 1, and hides the rewarded button
	/// while the panel is shown.
	/// </summary>
	public void ShowRewardPanel()
	{
		btnRevardedVideo.SetActive (false);
		isShowingRewardPanel = true;
		panelReward.SetActive(true);
		panelReward.transform.localScale = Vector3.zero;
		panelReward.GetComponentInChildren<Text>().color = ColorSchema.currentSchema.walls;
		panelReward.GetComponent<ColoredUI>().RefreshColor();
		reward.Play ();
	}

	#region tutorial
	
	/// <summary>
	/// Lets the tutorial be reopened on demand. OnStartGame also closes it through
	/// isTutorialOpened.
	/// </summary>
	public void OnTutorialShow()
	{
		wrapperTutorial.SetActive (true);
		isTutorialOpened = true;
	}
	
	public void OnTutorialClose()
	{
		wrapperTutorial.SetActive (false);
		isTutorialOpened = false;
	}
	
	#endregion
}
