/*
 * Runs the skin selection carousel. Init instantiates one copy of each skin prefab side by side
 * under this RectTransform, and swipes or unlock requests call SlideToIndex, which sets a target
 * offset that Update eases toward each frame. When a slide ends, OnSlideEnded records the
 * selection if that skin is unlocked. Unlocked indices are saved in PlayerPrefs as a
 * semicolon-separated list, and locked skins are drawn with a flat wall-coloured look until they
 * are unlocked. Unlocking slides to random locked skins five times, then unlocks the last one and
 * spends coins. Release destroys the instances so the next Init rebuilds them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime;
using System.Runtime.CompilerServices;
using UnityEngine.UI;

#pragma warning disable 0169 // "Never used" warning, look to the SlideEnded()

/// <summary>
/// Skins manager.
/// Controls UI Slider for skins selection
/// Controls Unlock of skins
/// </summary>
public class SkinsManager : MonoBehaviour
{
    /// <summary>
    /// Set to SlideEnded in Start and invoked from Update at the end of every slide, with the
    /// selected prefab.
    /// </summary>
    public SkinsManager.OnSlideEndedDelegate OnSlideEnded;

    public static string PREFS_CURRENT_SKIN_KEY = "player_skin_index";
    public static string PREFS_UNLOCKED_SKINS_KEY = "player_unlocked_skins";


    public GameObject[] skinsPrefabs;
    public float distance;

    public float slideSpeed;
    public int unlockCost;


    private GameObject[] skins;

    /// <summary>
    /// -1 means no skin is selected yet; Init resets it to -1 after building the instances.
    /// </summary>
    public int SelectedIndex = -1;
    private List<int> unlockedSkinsIndicies = new List<int>();


    private float slideToPos;
    private RectTransform rect;

    private Shader shaderGUItext;
    private Shader shaderSpritesDefault;

    public MenuController mc;
    public GameObject btnUnlock;
    public Text progressLabel;

    private bool isSliding;
    private int lastSelectedSkinIndex;
    /// <summary>
    /// Number of upcoming Update calls that reapply lockSkin to locked skins; Init sets it to 3.
    /// </summary>
    private int checkSkinsLockedViews = 0;

    public SkeletonAnimation unlockEffect;

    public Vector3 defaultScale;
    public Vector3 selectedScale;


    /// <summary>
    /// Prevets jubb swiping on screen by first touch for next fauslty sliding?
    /// </summary>
    private bool disableSwiping = false;

    void Awake()
    {
        shaderGUItext = Shader.Find("GUI/Text Shader");
        shaderSpritesDefault = Shader.Find("Sprites/Default");

        // The default "0" means skin 0 is unlocked on first run; a saved value looks like
        // "0;3;5;", and the trailing separator yields an empty entry that is skipped.
        string unlocked = PlayerPrefs.GetString(PREFS_UNLOCKED_SKINS_KEY, "0");
        string[] unlockedSplitted = unlocked.Split(';');

        foreach (string w in unlockedSplitted)
        {
            if (w == string.Empty) { continue; }

            int index = -1;
            // On failure TryParse sets index to 0, so an unreadable entry counts as skin 0;
            // duplicates and negative values are dropped.
            Int32.TryParse(w, out index);

            if (index > -1 && !unlockedSkinsIndicies.Contains(index))
            {
                unlockedSkinsIndicies.Add(index);
            }
        }
    }

    void Start()
    {
        rect = GetComponent<RectTransform>();

        OnSlideEnded = SlideEnded;
    }

    private float currentUnroundedIndex;

    void Update()
    {
        // Swiping sliding
        if (!isUnlocking && !disableSwiping)
        {
			if (SwipeManager.swipeDirection == Swipe.Left)
			{
				float swipeLength = SwipeManager.SwipeLength;
				if (swipeLength > 1)
				{
					// Longer swipes are amplified, by 5 to the left and by 10 to the right, and
					// added to the fractional index, so the carousel can move past whole skins.
					swipeLength *= 5;
				}

                SlideToIndex(currentUnroundedIndex + swipeLength);
			}
			else if (SwipeManager.swipeDirection == Swipe.Right)
			{
				float swipeLength = SwipeManager.SwipeLength;
				if (swipeLength > 1)
				{
					swipeLength *= 10;
				}

                SlideToIndex(currentUnroundedIndex - swipeLength);
			}
			else if (SwipeManager.swipeDirection == Swipe.Ended)
			{
                // Snaps to the nearest skin: index n sits at x = -64·distance·n, so with distance
                // 2 an x of -300 gives round(2.34) = 2.
                int index = Mathf.RoundToInt(-rect.anchoredPosition.x / (64 * distance));

                SlideToIndex(index, force: true);
			}
        }

        // Sliding process
        if (isSliding)
        {
            fitScale();

            if (Mathf.Abs(slideToPos) > 0.1f)
            {
                // Each frame moves slideToPos·dt·slideSpeed of the remaining distance, an
                // ease-out; for example, with 100 left, slideSpeed 5 and dt 0.02 it moves 10.
                // Unscaled time keeps the carousel moving when Time.timeScale is 0.
                float pos = slideToPos * Time.unscaledDeltaTime * slideSpeed;

                slideToPos -= pos;
                rect.anchoredPosition += new Vector2(pos, 0);
            }
            else
            {
                // Within 0.1 of the target the remainder is applied at once, so the slide ends
                // exactly on the target.
                rect.anchoredPosition += new Vector2(slideToPos, 0);

                slideToPos = 0f;
                isSliding = false;

                // Swiping has been blocked since Init until this first slide finished.
                if (disableSwiping) { disableSwiping = false; }

                // During an unlock, each finished slide asks SlideToUnlockIndex for the next step;
                // it returns true only once the skin has actually been unlocked.
                if (isUnlocking && SlideToUnlockIndex())
                {
                    normalizeSkin(skins[SelectedIndex].gameObject);

                    isUnlocking = false;

                    // Show unlock effect
                    unlockEffect.gameObject.SetActive(true);
                    Spine.TrackEntry trackEntry = unlockEffect.state.SetAnimation(0, "Effect", false);
                    // The effect object hides itself when its animation completes.
                    trackEntry.Complete += (Spine.AnimationState state, int trackIndex, int loopCount) => unlockEffect.gameObject.SetActive(false);
                }

                // Send event
                OnSlideEnded(skinsPrefabs[SelectedIndex]);
            }
        }

        // Reset 'masked' effect of skin when it is merged
        if (checkSkinsLockedViews > 0)
        {
            for (int i = 0; i < skins.Length; i++)
            {
                if (!unlockedSkinsIndicies.Contains(i)) { lockSkin(skins[i]); }
            }

            checkSkinsLockedViews--;
        }
    }

    /// <summary>
    /// Fit scales of prev and next skins
    /// </summary>
    private void fitScale()
    {
        // d is the distance to the next whole index. At 2.3, d = 0.7, so skin 2 gets 0.7 of
        // selectedScale and skin 3 gets 0.3. At a whole index nothing changes.
        float d = Mathf.CeilToInt(currentUnroundedIndex) - currentUnroundedIndex;

        if (d == 0) { return; }

        int i1 = Mathf.FloorToInt(currentUnroundedIndex);
        int i2 = Mathf.CeilToInt(currentUnroundedIndex);

        // Bounds are checked against skinsPrefabs, which has the same length as skins once Init
        // has built them.
        if (i1 >= 0 && i1 < skinsPrefabs.Length) { skins[i1].transform.localScale = selectedScale * d + defaultScale * (1 - d); }
        if (i2 >= 0 && i2 < skinsPrefabs.Length) { skins[i2].transform.localScale = selectedScale * (1 - d) + defaultScale * d; }
    }

    /// <summary>
    /// Slide to index
    /// </summary>
    /// <param name="index">Index for slide</param>
    /// <param name="force">Slide even if {index} is already selected</param>
    public void SlideToIndex(float index, bool force = false)
    {
        // Rounds to the nearest skin; out-of-range values are clamped and also replace the
        // fractional index, so the target lands exactly on an end skin.
        int targetIndex = Mathf.RoundToInt(index);

        // Clamp index
        if (targetIndex < 0) { index = targetIndex = 0; }
        else if (targetIndex >= skinsPrefabs.Length) { index = targetIndex = skinsPrefabs.Length - 1; }

        // Repeated requests for the current skin are ignored unless forced or unlocking.
        if (!force && !isUnlocking && index == SelectedIndex) { return; }

        // Stop animation for prev selection
        if (SelectedIndex >= 0 && targetIndex != SelectedIndex)
        {
            // The previous skin loses its trail and enlarged scale; its animation is frozen only
            // if it is unlocked, because lockSkin already freezes locked Spine skins.
            skins[SelectedIndex].GetComponent<Player>().SetTrailEnabled(false);
            skins[SelectedIndex].transform.localScale = defaultScale;

            if (unlockedSkinsIndicies.Contains(SelectedIndex)) {
                SkeletonAnimation anim = skins[SelectedIndex].GetComponent<SkeletonAnimation>();
                if (anim) { anim.timeScale = 0; }
            }
        }
        else
        {
            SelectedIndex = 0;
        }

        // Offset still to travel: target x minus current x; Update consumes it.
        slideToPos = -(64 * distance * index) - rect.anchoredPosition.x;

        SelectedIndex = targetIndex;
        // The fractional index drives fitScale and is the base for the next swipe.
        currentUnroundedIndex = index;

        isSliding = true;

        // Start animation for current selection
        if (unlockedSkinsIndicies.Contains(SelectedIndex) && force)
        {
            // Animation restarts only on forced slides, such as the snap at swipe end, Init and
            // the unlock steps.
            SkeletonAnimation anim = skins[SelectedIndex].GetComponent<SkeletonAnimation>();
            if (anim) { anim.timeScale = 1; }
        }
    }

    /// <summary>
    /// Returns the last unlocked skin that was selected, not necessarily the one under the carousel
    /// centre.
    /// </summary>
    public GameObject CurrentSkinPrefab { get { return skinsPrefabs[lastSelectedSkinIndex]; } }
    public int LastSelectedSkinIndex { get { return lastSelectedSkinIndex; } }

    public void Init()
    {
        lastSelectedSkinIndex = PlayerPrefs.GetInt(PREFS_CURRENT_SKIN_KEY, 0);
        // A saved choice that is no longer unlocked falls back to skin 0.
        if (!unlockedSkinsIndicies.Contains(LastSelectedSkinIndex)) { lastSelectedSkinIndex = 0; }

        // Instantiate skins
        if (skins == null)
        {
            skins = new GameObject[skinsPrefabs.Length];

            Vector3 pos = transform.position;
            for (int i = 0; i < skinsPrefabs.Length; i++)
            {
                GameObject skin = Instantiate(skinsPrefabs[i], pos, Quaternion.identity) as GameObject;
                // Each instance is placed distance further right in world space.
                pos.x += distance;

                skin.transform.parent = transform;

                // Disables
                skin.GetComponent<Player>().SetTrailEnabled(false);
                // Trails and colliders are switched off on the preview copies.
                skin.GetComponent<Collider2D>().enabled = false;

                // Shop animation
                SkeletonAnimation anim = skin.GetComponent<SkeletonAnimation>();
                // Plays the looping animation named by the skin's animation name plus "Shop";
                // every skin except the saved one starts frozen.
                anim.state.SetAnimation(0, anim.AnimationName + "Shop", true);
                if (i != lastSelectedSkinIndex) { anim.timeScale = 0; }

                skins[i] = skin;
            }

            // No skin counts as selected, so the following SlideToIndex has no previous skin to
            // reset.
            SelectedIndex = -1;

            checkSkinsLockedViews = 3;          // For check lock of skin for next simulation steps
        }

        SetupUnlockButton();

        // Refresh color scheme

        ColoredUI[] colored = transform.parent.GetComponentsInChildren<ColoredUI>();
        foreach (var c in colored) { c.RefreshColor(); }

        // Blocks swipes until the initial slide to the saved skin finishes.
        disableSwiping = true;
        SlideToIndex(lastSelectedSkinIndex, true);
    }

    private void SetupUnlockButton()
    {
        // Three states: when everything is unlocked both controls are hidden; when the unlock is
        // affordable the button shows; otherwise the label shows progress such as "40 / 100".
        if (unlockedSkinsIndicies.Count == skinsPrefabs.Length)
        {
            btnUnlock.SetActive(false);
            progressLabel.gameObject.SetActive(false);
        }
        else if (mc.TotalCoinsCount >= unlockCost)
        {
            btnUnlock.SetActive(true);
            progressLabel.gameObject.SetActive(false);
        }
        else
        {
            btnUnlock.SetActive(false);
            progressLabel.gameObject.SetActive(true);

            progressLabel.text = mc.TotalCoinsCount + " / " + unlockCost;
        }
    }

    public void Release()
    {
        if (skins == null) { return; }

        foreach (var skin in skins)
        {
            // Destroying every instance and nulling skins lets the next Init rebuild them, and the
            // offset returns to the first skin.
            Destroy(skin.gameObject);
        }

        skins = null;

        isSliding = false;
        slideToPos = 0f;

        rect.anchoredPosition = new Vector2(0f, rect.anchoredPosition.y);
    }

    public delegate void OnSlideEndedDelegate(GameObject prefab);
    private void SlideEnded(GameObject prefab)
    {
        // Only unlocked skins become the current choice, so browsing to a locked skin leaves
        // CurrentSkinPrefab unchanged.
        if (unlockedSkinsIndicies.Contains(SelectedIndex))
        {
            lastSelectedSkinIndex = SelectedIndex;
        }
    }

    private void lockSkin(GameObject skin)
    {
        SpriteRenderer r = skin.GetComponent<SpriteRenderer>();

        if (r != null)
        {
            // Sprite skins switch to the GUI/Text shader, tinted with the wall colour of the
            // current colour schema.
            Material mat = skin.GetComponent<SpriteRenderer>().material;

            mat.shader = shaderGUItext;
            mat.color = ColorSchema.currentSchema.walls;
        }
        else
        {
            // Spine skins are frozen and tinted, and _TextureFade is set to 1; normalizeSkin sets
            // it back to 0.
            SkeletonAnimation anim = skin.GetComponent<SkeletonAnimation>();
            anim.timeScale = 0;

            Material mat = skin.GetComponent<Renderer>().material;
            mat.color = ColorSchema.currentSchema.walls;
            mat.SetFloat("_TextureFade", 1);
        }
    }

    private void normalizeSkin(GameObject skin)
    {
        Material mat;

        SpriteRenderer r = skin.GetComponent<SpriteRenderer>();

        // Reverses lockSkin for either kind of skin and restarts the Spine animation.
        if (r != null)
        {
            mat = skin.GetComponent<SpriteRenderer>().material;
            mat.shader = shaderSpritesDefault;   // products also does;
            mat.color = Color.white;
        }
        else
        {
            mat = skin.GetComponent<Renderer>().material;
            mat.color = Color.white;
            mat.SetFloat("_TextureFade", 0);

            SkeletonAnimation anim = skin.GetComponent<SkeletonAnimation>();
            anim.timeScale = 1;
        }
    }

    private bool isUnlocking = false;
    private int UnlockingNextSlideIteration;
    private int indexToUnlock;
    private List<int> lockedIndecies;

    private bool SlideToUnlockIndex()
    {
        // OnUnlock starts the counter at 5. Calls with 5 down to 1 each pick a random locked skin
        // and slide there, so the skin reached by the fifth slide is unlocked on the next call,
        // with 0. The same skin can be picked more than once.
        if (UnlockingNextSlideIteration <= 0)
        {
            UnlockSkin();
            return true;
        }


        UnlockingNextSlideIteration--;

        indexToUnlock = lockedIndecies[UnityEngine.Random.Range(0, lockedIndecies.Count)];
        SlideToIndex(indexToUnlock, true);

        return false;
    }

    private void UnlockSkin()
    {
        // indexToUnlock is the skin the last random slide landed on.
        unlockedSkinsIndicies.Add(indexToUnlock);    // Unlock skin

        string value = string.Empty;   // Prefs save
        foreach (int i in unlockedSkinsIndicies)
        {
            // The saved string is rebuilt from the whole list, so [0, 3] becomes "0;3;", the
            // format Awake parses.
            value += i + ";";
        }

        // Re-setup unlock button
        mc.TotalCoinsCount -= unlockCost;
        // Runs after the coins are deducted, so the button reflects the new balance.
        SetupUnlockButton();

        // Save prefs
        PlayerPrefs.SetInt(GameController.PREFS_COINS_COUNT, mc.TotalCoinsCount);
        PlayerPrefs.SetString(PREFS_UNLOCKED_SKINS_KEY, value);

        PlayerPrefs.Save();
    }

    public void OnUnlock()
    {
        // Nothing to do once every skin is unlocked.
        if (unlockedSkinsIndicies.Count >= skinsPrefabs.Length) { return; }

        lockedIndecies = new List<int>();
        for (int i = 0; i < skinsPrefabs.Length; i++)
        {
            if (!unlockedSkinsIndicies.Contains(i)) { lockedIndecies.Add(i); }
        }

        // isUnlocking also blocks swipes in Update until the unlock sequence finishes.
        isUnlocking = true;
        UnlockingNextSlideIteration = 5;

        SlideToUnlockIndex();
    }

    public void OnDevReset()
    {
        // Restores the first-run state, with only skin 0 unlocked and no coins, both in memory and
        // in PlayerPrefs.
        unlockedSkinsIndicies.Clear();
        unlockedSkinsIndicies.Add(0);

        PlayerPrefs.SetString(PREFS_UNLOCKED_SKINS_KEY, "0");
        PlayerPrefs.SetInt(GameController.PREFS_COINS_COUNT, 0);
        PlayerPrefs.Save();

        lastSelectedSkinIndex = 0;
        SelectedIndex = 0;

        mc.TotalCoinsCount = 0;

        mc.BackToMainMenuFromSkins();   // 'Cause anim from skins using dozen resources
    }

    public void OnDevUnlockAll()
    {
        unlockedSkinsIndicies.Clear();
        // Marks every skin unlocked and saves the list in the same format as UnlockSkin.
        for (int i = 0; i < skinsPrefabs.Length; i++)
        {
            unlockedSkinsIndicies.Add(i);
        }

        string value = string.Empty;   // Prefs save
        foreach (int i in unlockedSkinsIndicies)
        {
            value += i + ";";
        }

        PlayerPrefs.SetString(PREFS_UNLOCKED_SKINS_KEY, value);
        PlayerPrefs.Save();

        mc.BackToMainMenuFromSkins();   // 'Cause anim from skins using dozen resources
    }

    public bool CanUnlockSomething()
    {
        // True only when at least one skin is unlocked, at least one skin is still locked, and
        // there are enough coins for one unlock.
        return unlockedSkinsIndicies.Count > 0 && unlockedSkinsIndicies.Count != skinsPrefabs.Length && mc.TotalCoinsCount >= unlockCost;
    }
}
