/*
 * Runs the HUD and menus of a timed level. It deals and clears cards by raising events, and keeps
 * the level clock in progressTimerBar's z scale. Start resets the bar to 0 and the _gamePaused
 * setter starts or stops a repeating tick. Each tick grows the bar, updates the live stars, and
 * ends the game at 0.97. Menus (pause, game over, level end, purchase panel) open and close by
 * sliding NGUI tweens, and each tween's callWhenFinished names the method that finishes the step.
 * Shared flags (_gamePaused, barInUse, levelCompleted, frozenTime, buttonPressed) keep these steps
 * from overlapping.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameUI : MonoBehaviour
{
    /// <summary>
    /// Update reuses this ray and hit for both the press and the release raycast against
    /// backButton3D.
    /// </summary>
    private RaycastHit touchRaycasthit;
    private Ray ray;

    /// <summary>
    /// LevelCompleted sets this when the level ends while a bonus score tween may still run.
    /// ResumeAfterBonusScore then starts LevelCompleteSequence, and every restart and next-level
    /// path clears it.
    /// </summary>
    private bool levelCompleted;
    /// <summary>
    /// Each menu action sets this when it starts its slide-out tween. The method named in the
    /// tween's finish callback clears it, or PurchaseSuccessful or CloseIAP does. Until then, a
    /// second tap during the roughly 0.3 s transition is ignored.
    /// </summary>
    private bool buttonPressed;

    /// <summary>
    /// Seconds between releasing a touch on backButton3D and running CloseIAP.
    /// </summary>
    public float delayOnTouch = 0.3f;
    private bool gamePaused;
    /// <summary>
    /// Time for the current level, read from the level list in Start and CallLoadNextLevel.
    /// SetProgressBar turns it into the tick interval in seconds.
    /// </summary>
    private float timeTotal;
    /// <summary>
    /// Start looks this up on the object tagged MainCamera. TimePowerUpEnded needs it to end the
    /// freeze on the card side.
    /// </summary>
    private CardSelection cardSelection;

    // The Event
    public delegate void EventInitCards();
    /// <summary>
    /// Every event in this class is raised only after a null check, so having no listeners is
    /// allowed. InitCards raises this one to deal a new set of cards.
    /// </summary>
    public event EventInitCards E_EventInitCards;

    public delegate void EventClearCards();
    /// <summary>
    /// ClearCards raises this one. Every restart and next-level path raises it just before the deal
    /// event.
    /// </summary>
    public event EventClearCards E_EventClearCards;

    public delegate void EventGameRestart();
    /// <summary>
    /// Raised by the three restart finishers (CallRestartGame, CallRestartInGame,
    /// CallRestartGameGameOver) before the bar is reset and cards are redealt.
    /// </summary>
    public event EventGameRestart E_EventGameRestart;

    public delegate void EventGamePause(bool _value);
    /// <summary>
    /// Listeners receive the pause state as it is after the change: true when a menu pauses play,
    /// false when play resumes.
    /// </summary>
    public event EventGamePause E_EventGamePause;

    public delegate void EventTimerEnds();
    /// <summary>
    /// GameOver raises this once the bar reaches the time limit.
    /// </summary>
    public event EventTimerEnds E_EventTimerEnds;

    public delegate void EventNewLevelLoaded();
    /// <summary>
    /// CallLoadNextLevel raises this after the level number has advanced and timeTotal has been
    /// reloaded.
    /// </summary>
    public event EventNewLevelLoaded E_EventNewLevelLoaded;

    public delegate void EventGetActualTime(float timeUsed);
    /// <summary>
    /// GetLevelTime passes the bar's z scale, which is the fraction of the level time used so far.
    /// </summary>
    public event EventGetActualTime E_EventGetActualTime;

    public Camera camera3D;

    /// <summary>
    /// Its localScale.z is the level clock. SetProgressBar sets it to 0, each tick adds
    /// totalDecreaseBar, and RecalculateNewBonusTime subtracts. Both star counts and game over are
    /// read from it.
    /// </summary>
    public GameObject progressTimerBar;

    public GameObject particleLight;
    public GameObject particleSmoke;

    public GameObject revealPowerButton;
    public GameObject freezeTimePowerButton;
    public GameObject equalCardsPowerButton;

    public GameObject revealSmoke;
    public GameObject freezeSmoke;
    public GameObject burnSmoke;
    public GameObject powerupParticles;
    public GameObject scoreLights;

    /// <summary>
    /// These bulbs show whether a bonus was bad or good. DeactivateParticleLight turns both off
    /// again.
    /// </summary>
    public GameObject YellowBulb;
    public GameObject RedBulb;

    public GameObject lightsGameOver;

    public GameObject groupped3DStuff;
    public GameObject pauseButtonToHide;
	public GameObject levelTextToHide;
	public GameObject scoreToHide;

    public GameObject pause3DObject;
	public GameObject blackPlane;

    /// <summary>
    /// During play these three objects show how many stars the current time still earns. The two
    /// bools remember that the star-loss sound has already played for the third and for the second
    /// star.
    /// </summary>
    public GameObject starGame1, starGame2, starGame3;
    public bool starGame3Bool, starGame2Bool;

    /// <summary>
    /// This is a serialized field; the code here does not read it.
    /// </summary>
    public GameObject pauseRootUI;
	public GameObject restartButtonEndLevel;

	public GameObject backButton3D;
	public TweenPosition backButton3DTween;

    /// <summary>
    /// scoreEndLevelLbl shows the saved score on the level-end panel. scoreLbl is the in-play
    /// score, and scoreBonusLbl shows each "GOOD"/"BAD" bonus while its tween runs.
    /// </summary>
    public UILabel scoreEndLevelLbl;
	public UILabel scoreLbl;
    public UILabel levelLbl;
    public UILabel scoreBonusLbl;

    /// <summary>
    /// LoadingPanel is shown by the exit paths just before LoadMenu runs. Tutorial is shown only
    /// for the first level.
    /// </summary>
    public UIPanel loadingPanel;
    public UIPanel Tutorial;

    /// <summary>
    /// The game-over and win sprites slide between x 0 and x 712.09, or to the screen size plus
    /// 200, to show and hide.
    /// </summary>
    public TweenPosition gameoverSprTween;
	public TweenPosition youwinSprTween;
	/// <summary>
	/// While scoreTween is enabled, a bonus is still being shown. PauseGame, PauseForRestartInGame
	/// and LevelCompleted all check this before acting.
	/// </summary>
	public TweenScale scoreTween;
	public TweenColor scoreColorTween;

	/// <summary>
	/// Every menu opens by sliding this 3D object from x 9.2 to 0.92 over 0.3 s and closes by
	/// reversing it. Its callWhenFinished picks the next step.
	/// </summary>
	public TweenPosition pause3DMenuTween;
	public TweenPosition pausePanelTween;

	public AudioSource soundGameOver;
	public AudioSource musicGame;
	public AudioSource FreezeReverse;
	public AudioSource loseStar;
	public AudioSource PauseAnimateIn;

    /// <summary>
    /// End-level star sprites. LevelCompleteSequence swaps outline for filled versions to show one,
    /// two or three stars earned.
    /// </summary>
    public UISprite star1, star2, star3, star1Filled, star2Filled, star3Filled;

    /// <summary>
    /// Copy of the freeze length taken in Start. TimePowerUpEnded restores it, so each freeze runs
    /// the full length again.
    /// </summary>
    private float oldTimePowerUpFreezeTimer;

    /// <summary>
    /// Seconds between bar ticks, computed by SetProgressBar.
    /// </summary>
    private float barTickInterval;

    /// <summary>
    /// While true, Update counts TimePowerUpFreezeTimer down.
    /// </summary>
    private bool frozenTime = false;

    /// <summary>
    /// When false, a bar tick does nothing. SetProgressBar sets it back to true, and GameOver and
    /// the game-over tick clear it.
    /// </summary>
    private bool barInUse;

    /// <summary>
    /// Amount added to the bar's z each tick, despite the name. For example, timeTotal 60 gives
    /// 0.006 per tick.
    /// </summary>
    private float totalDecreaseBar;

    /// <summary>
    /// Direction used by FadeAudio: In goes from volume 0 to 0.5, Out from 0.5 to 0.
    /// </summary>
    private enum Fade
    {
        In,
        Out
    }

    /// <summary>
    /// Pausing cancels the repeating bar tick. Unpausing starts it again, with the first tick after
    /// 0.5 s and then one every barTickInterval seconds. Each assignment of false schedules a new
    /// repeating tick. For that reason, callers such as LevelCanStart only unpause when the game is
    /// actually paused.
    /// </summary>
    [HideInInspector]
    public bool _gamePaused
    {
        get { return gamePaused; }
        set
        {
            gamePaused = value;

            if (gamePaused)
            {
                CancelInvoke("UpdateProgressBarTimer");
            }
            else
            {
                // InvokeRepeating keeps the interval it was given. A later SetProgressBar does not
                // change a tick that is already running until the game is paused and unpaused
                // again.
                InvokeRepeating("UpdateProgressBarTimer", 0.5f, barTickInterval);
            }
        }
    }

    /// <summary>
    /// Seconds a freeze lasts. Update decrements it while frozenTime is set.
    /// </summary>
    public float TimePowerUpFreezeTimer = 10.0f;

    /// <summary>
    /// Hides effects and the tutorial, starts the level music, and moves or scales the HUD for the
    /// screen's aspect ratio. Start depends on the layout being final when it sizes the bar.
    /// </summary>
    void Awake()
    {
        Tutorial.enabled = false;
        nextlevelnumber = GameManager.instance.levelNumber;
        scoreBonusLbl.enabled = false;
        // Starting paused means no bar tick runs until LevelCanStart or UnpauseGameAfterBonus
        // unpauses. At this point barTickInterval is still 0, but pausing only cancels.
        _gamePaused = true;
        loadingPanel.enabled = false;

        NGUITools.SetActive(particleLight, false);
        NGUITools.SetActive(particleSmoke, false);
        NGUITools.SetActive(revealSmoke, false);
        NGUITools.SetActive(freezeSmoke, false);
        NGUITools.SetActive(burnSmoke, false);

        // z -6.4 is the position every restart and next-level path returns powerupParticles to.
        // The menu paths move it to -15.
        powerupParticles.transform.localPosition = new Vector3(1.77f, -2.99f, -6.4f);

        NGUITools.SetActive(scoreLights, false);
        NGUITools.SetActive(YellowBulb, false);
        NGUITools.SetActive(RedBulb, false);
        NGUITools.SetActive(lightsGameOver, false);
        NGUITools.SetActive(blackPlane, false);
        NGUITools.SetActive(pause3DObject, false);
		
		NGUITools.SetActive (restartButtonEndLevel, false);

        // Music starts only when the saved settings allow it. It begins at volume 0 and fades up
        // to 0.5 over 3 seconds.
        if (GameManager.instance._dataSaved.musicEnabled)
        {
            // The clip is loaded from Resources under "Sounds/" plus the current level's
            // musicName. The "as" cast gives null if the asset is missing or is not an AudioClip.
            AudioClip music = Resources.Load("Sounds/" + GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].musicName) as AudioClip;
            musicGame.clip = music;
            musicGame.audio.volume = 0;
            musicGame.Play();
            StartCoroutine(FadeAudio(3, Fade.In));
        }

        // Ratios 1.33 and 1.5, and any ratio not listed, keep the scene's own layout. The other
        // cases place and scale HUD objects with fixed values.
        switch (ScreenSize.CalculateAspectRatio()) 
        {
		case ScreenSize.AspectRatio.ASPECT133:
			Debug.Log ("1.33 selected");
			break;
		case ScreenSize.AspectRatio.ASPECT150:
			Debug.Log ("1.5 selected");
			break;
		case ScreenSize.AspectRatio.ASPECT160:
			Debug.Log ("1.60 selected");
			gameScore.transform.localScale = new Vector3 (0.9f, 0.9f, 0.95f);
			gameScore.transform.localPosition = new Vector3 (-2.56f, -2.985f, 2.39f);
			timerObject.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
			timerObject.transform.localPosition = new Vector3(-3.1f, -2.824f, -4.45f);
			textScore.transform.localScale = new Vector3 (1f, 1f, 1f);
			textScore.transform.localPosition = new Vector3 (-5.47f, 0.65f, -0.0099f);
			levelLbl.transform.localPosition = new Vector3(-37.45f, 14.4f, 0f);
			pauseButton.transform.localPosition = new Vector3 (2.83f, -2.704f, -7.16f);
			pauseButton.transform.localScale = new Vector3 (0.15f, 0.15f, 0.15f);
			pauseButtonToHide.transform.localPosition = new Vector3(275.41f, 50.6f, 0f);
			pauseButtonToHide.transform.localScale = new Vector3 (0.6f, 0.6f, 0.6f);
			freezeTimePowerButton.transform.localPosition = new Vector3(0.21f, -2.51f, -7.08f);
			revealPowerButton.transform.localPosition = new Vector3(1.33f, -2.51f, -7.101f);
			equalCardsPowerButton.transform.localPosition = new Vector3(-0.99f, -2.526f, -7.09f);
			particleSmoke.transform.localPosition = new Vector3(-2.57f, 0.865f, 9.92f);
			particleLight.transform.localPosition = new Vector3 (-0.428f, 1.334f, 2.78f);
			YellowBulb.transform.localPosition = new Vector3(171.4f, -73.93f, 0f);
			scoreLights.transform.localPosition = new Vector3(58.48f, -185f, 0f);
			progressTimerBar.transform.localPosition = new Vector3 (-2.3356f, -2.8194f, -5.139f);
			timerRoot.transform.localScale = new Vector3 (0.9f, 0.9f, 0.9f);
			timerRoot.transform.localPosition = new Vector3 (-0.46f, -0.29f, -0.28f);
			starGame1.transform.localPosition = new Vector3 (-2.19f, -2.69f, -2.75f);
			starGame2.transform.localPosition = new Vector3 (-2.19f, -2.69f, -3.35f);
			starGame3.transform.localPosition = new Vector3 (-2.19f, -2.69f, -3.81f);
			starGame1.transform.localScale = new Vector3 (0.058f, 0.058f, 0.058f);
			starGame2.transform.localScale = new Vector3 (0.058f, 0.058f, 0.058f);
			starGame3.transform.localScale = new Vector3 (0.058f, 0.058f, 0.058f);
			break;
		// Same values as the 1.60 case except the x positions of textScore, levelLbl and
		// pauseButtonToHide.
		case ScreenSize.AspectRatio.ASPECT166:
			Debug.Log ("1.66 selected");
			gameScore.transform.localScale = new Vector3 (0.9f, 0.9f, 0.95f);
			gameScore.transform.localPosition = new Vector3 (-2.56f, -2.985f, 2.39f);
			timerObject.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
			timerObject.transform.localPosition = new Vector3(-3.1f, -2.824f, -4.45f);
			textScore.transform.localScale = new Vector3 (1f, 1f, 1f);
			textScore.transform.localPosition = new Vector3 (-16.1f, 0.65f, -0.0099f);
			levelLbl.transform.localPosition = new Vector3(-49.48f, 14.4f, 0f);
			pauseButton.transform.localPosition = new Vector3 (2.83f, -2.704f, -7.16f);
			pauseButton.transform.localScale = new Vector3 (0.15f, 0.15f, 0.15f);
			pauseButtonToHide.transform.localPosition = new Vector3(286f, 50.6f, 0f);
			pauseButtonToHide.transform.localScale = new Vector3 (0.6f, 0.6f, 0.6f);
			freezeTimePowerButton.transform.localPosition = new Vector3(0.21f, -2.51f, -7.08f);
			revealPowerButton.transform.localPosition = new Vector3(1.33f, -2.51f, -7.101f);
			equalCardsPowerButton.transform.localPosition = new Vector3(-0.99f, -2.526f, -7.09f);
			particleSmoke.transform.localPosition = new Vector3(-2.57f, 0.865f, 9.92f);
			particleLight.transform.localPosition = new Vector3 (-0.428f, 1.334f, 2.78f);
			YellowBulb.transform.localPosition = new Vector3(171.4f, -73.93f, 0f);
			scoreLights.transform.localPosition = new Vector3(58.48f, -185f, 0f);
			progressTimerBar.transform.localPosition = new Vector3 (-2.3356f, -2.8194f, -5.139f);
			timerRoot.transform.localScale = new Vector3 (0.9f, 0.9f, 0.9f);
			timerRoot.transform.localPosition = new Vector3 (-0.46f, -0.29f, -0.28f);
			starGame1.transform.localPosition = new Vector3 (-2.19f, -2.69f, -2.75f);
			starGame2.transform.localPosition = new Vector3 (-2.19f, -2.69f, -3.35f);
			starGame3.transform.localPosition = new Vector3 (-2.19f, -2.69f, -3.81f);
			starGame1.transform.localScale = new Vector3 (0.058f, 0.058f, 0.058f);
			starGame2.transform.localScale = new Vector3 (0.058f, 0.058f, 0.058f);
			starGame3.transform.localScale = new Vector3 (0.058f, 0.058f, 0.058f);
			break;
		// Besides the HUD values, this ratio also shrinks pause3DObject and moves and scales the
		// message and pause panels to 0.9.
		case ScreenSize.AspectRatio.ASPECT171:
			Debug.Log ("1.71 selected");
			gameScore.transform.localScale = new Vector3 (0.8f, 0.8f, 0.8f);
			gameScore.transform.localPosition = new Vector3 (-2.56f, -2.985f, 2.57f);
			timerObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			timerObject.transform.localPosition = new Vector3(-2.83f, -2.82f, -4.7f);
			textScore.transform.localScale = new Vector3 (0.8f, 0.8f, 0.8f);
			textScore.transform.localPosition = new Vector3 (-8.09f, -4.2f, -0.0099f);
			levelLbl.transform.localPosition = new Vector3(-39.6f, 3.96f, 0f);
			pauseButton.transform.localPosition = new Vector3 (2.738f, -2.704f, -7.16f);
			pauseButton.transform.localScale = new Vector3 (0.15f, 0.15f, 0.15f);
			pauseButtonToHide.transform.localPosition = new Vector3(286f, 50.6f, 0f);
			pauseButtonToHide.transform.localScale = new Vector3 (0.6f, 0.6f, 0.6f);
			freezeTimePowerButton.transform.localPosition = new Vector3(0.21f, -2.51f, -7.08f);
			revealPowerButton.transform.localPosition = new Vector3(1.33f, -2.51f, -7.101f);
			equalCardsPowerButton.transform.localPosition = new Vector3(-0.99f, -2.526f, -7.09f);
			particleSmoke.transform.localPosition = new Vector3(-2.57f, 0.865f, 9.92f);
			particleLight.transform.localPosition = new Vector3 (-0.428f, 1.334f, 2.78f);
			YellowBulb.transform.localPosition = new Vector3(171.4f, -73.93f, 0f);
			scoreLights.transform.localPosition = new Vector3(58.48f, -185f, 0f);
			progressTimerBar.transform.localPosition = new Vector3 (-2.3356f, -2.8194f, -5.139f);
			timerRoot.transform.localScale = new Vector3 (0.8f, 0.8f, 0.8f);
			timerRoot.transform.localPosition = new Vector3 (-0.465f, -0.5457f, -1f);
			starGame1.transform.localPosition = new Vector3 (-1.99f, -2.69f, -3.19158f);
			starGame2.transform.localPosition = new Vector3 (-1.99f, -2.69f, -3.70889f);
			starGame3.transform.localPosition = new Vector3 (-1.99f, -2.69f, -4.147f);
			starGame1.transform.localScale = new Vector3 (0.05f, 0.05f, 0.05f);
			starGame2.transform.localScale = new Vector3 (0.05f, 0.05f, 0.05f);
			starGame3.transform.localScale = new Vector3 (0.05f, 0.05f, 0.05f);
			pause3DObject.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);

			messagesPanel.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
			messagesPanel.transform.localPosition = new Vector3(6.95f, 13.61f, 0f);
			pausePanel.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
			pausePanel.transform.localPosition = new Vector3(6.95f, 13.61f, 0f);
			break;
		// Unlike the 1.60–1.71 cases, freezeTimePowerButton, particleLight, YellowBulb and
		// scoreLights keep their scene positions here.
		case ScreenSize.AspectRatio.ASPECT177:
			Debug.Log ("1.77 selected");
			gameScore.transform.localScale = new Vector3 (0.7f, 0.7f, 0.75f);
			gameScore.transform.localPosition = new Vector3 (-2.4f, -2.985f, 2.7f);
			textScore.transform.localScale = new Vector3 (0.8f, 0.8f, 0.8f);
			textScore.transform.localPosition = new Vector3 (-3.4f, 5.9f, -0.0099f);
			timerObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			timerObject.transform.localPosition = new Vector3(-2.83f, -2.82f, -4.7f);
			levelLbl.transform.localPosition = new Vector3(-48.1f, 6.1f, 0f);
			revealPowerButton.transform.localPosition = new Vector3(1.06f, -2.51f, -7.101f);
			equalCardsPowerButton.transform.localPosition = new Vector3(-0.99f, -2.526f, -7.09f);
			pauseButton.transform.localPosition = new Vector3 (2.54f, -2.704f, -7.16f);
			pauseButton.transform.localScale = new Vector3 (0.14f, 0.14f, 0.14f);
			pauseButtonToHide.transform.localPosition = new Vector3(277.99f, 51.67f, 0f);
			pauseButtonToHide.transform.localScale = new Vector3 (0.54f, 0.54f, 0.54f);

			starGame1.transform.localPosition = new Vector3 (-1.99f, -2.69f, -3.19158f);
			starGame2.transform.localPosition = new Vector3 (-1.99f, -2.69f, -3.70889f);
			starGame3.transform.localPosition = new Vector3 (-1.99f, -2.69f, -4.147f);
			starGame1.transform.localScale = new Vector3 (0.05f, 0.05f, 0.05f);
			starGame2.transform.localScale = new Vector3 (0.05f, 0.05f, 0.05f);
			starGame3.transform.localScale = new Vector3 (0.05f, 0.05f, 0.05f);

			progressTimerBar.transform.localPosition = new Vector3 (-2.3356f, -2.8194f, -5.139f);
			timerRoot.transform.localScale = new Vector3 (0.8f, 0.8f, 0.8f);
			timerRoot.transform.localPosition = new Vector3 (-0.465f, -0.5457f, -1.033f);
			particleSmoke.transform.localPosition = new Vector3(-2.34f, 0.307f, 9.92f);

			pause3DObject.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);

			messagesPanel.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
			messagesPanel.transform.localPosition = new Vector3(6.95f, 13.61f, 0f);
			pausePanel.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
			pausePanel.transform.localPosition = new Vector3(6.95f, 13.61f, 0f);
			break;
		default: 
			Debug.Log ("Default selected");
			break;
		}
	}

    /// <summary>
    /// Resets the live stars and end-level stars, shows the saved score, deals the cards, sets the
    /// level label, and resets the bar. Awake has already laid out the HUD by now.
    /// </summary>
    void Start()
    {
        // The scene must have an object tagged MainCamera that carries a CardSelection. Otherwise
        // GetComponent gives null and TimePowerUpEnded will fail.
        cardSelection = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CardSelection>();
        oldTimePowerUpFreezeTimer = TimePowerUpFreezeTimer;

		
		starGame3Bool = false;
		starGame2Bool = false;
        star1Filled.enabled = false;
        star2Filled.enabled = false;
        star3Filled.enabled = false;
        star1.enabled = true;
        star2.enabled = true;
        star3.enabled = true;
        scoreLbl.text = "" + GameManager.instance.loadedScore;
        if (GameManager.instance.levelNumber == 0)
        {
            // On the first level, the tutorial stays on screen for 10 seconds before the deal.
            // InitCards hides it again, but only when a listener is subscribed.
            Tutorial.enabled = true;
            Invoke("InitCards", 10f);
            Debug.Log("First Level");
        }
        else
        {
            InitCards();
        }

        // Levels from 144 on restart the displayed count. For example, level index 144 shows "1"
        // and index 150 shows "7". CallLoadNextLevel counts the same way.
        if (GameManager.instance.levelNumber < 144)
        {
            levelLbl.text = "" + (GameManager.instance.levelNumber + 1);
        }
        else
        {
            levelLbl.text = "" + (GameManager.instance.levelNumber - 143);
        }
        // timeTotal must be loaded before SetProgressBar, which derives the tick interval from it.
        timeTotal = GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].timeperLevel;
        SetProgressBar();
    }

    /// <summary>
    /// Frees assets nothing refers to any more, such as music clips loaded from Resources, when
    /// this component is disabled or destroyed.
    /// </summary>
    void OnDisable()
    {
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Freezing flips the pause state, which stops the bar tick through the _gamePaused setter.
    /// </summary>
    void FreezeTime()
    {
        // Setting this makes Update count the freeze timer down until TimePowerUpEnded runs.
        frozenTime = true;

        _gamePaused = !_gamePaused;
    }

    /// <summary>
    /// Ends a freeze, either from Update's countdown or from LevelCompleted. It restores the freeze
    /// length, tells cardSelection, and plays the reverse sound if sound is on.
    /// </summary>
    void TimePowerUpEnded()
    {
        frozenTime = false;
        TimePowerUpFreezeTimer = oldTimePowerUpFreezeTimer;
        cardSelection.PowerupFreezeBool = false;
        if (GameManager.instance.soundEnabled)
        {
            FreezeReverse.Play();
        }
        cardSelection.unfreezeTimer();

        // Flips the pause state back, undoing the flip in FreezeTime. If that unpauses, the bar
        // tick starts again after 0.5 s.
        _gamePaused = !_gamePaused;
    }

    void InitCards()
    {
        if (E_EventInitCards != null)
        {
            Tutorial.enabled = false;
            E_EventInitCards();
        }
    }

    void ClearCards()
    {
        if (E_EventClearCards != null)
        {
            E_EventClearCards();
        }
    }

    /// <summary>
    /// If a bonus tween is still running, this waits one tween duration and then starts a new
    /// coroutine that checks again. Bonuses that arrive close together are therefore shown one
    /// after another. For example, with a 1 s duration, a second bonus arriving mid-tween waits 1 s
    /// before it is checked again.
    /// </summary>
    IEnumerator ShowPositiveScore(long _score, bool isgood)
    {
        if (scoreTween.enabled)
        {
            yield return new WaitForSeconds(scoreTween.duration);
            CallLoopAgainPositiveScore(_score, isgood);
        }
        else
        {
            ShowExtraPositiveScorePoints(_score, isgood);
        }
    }

    void CallLoopAgainPositiveScore(long _score, bool isgood)
    {
        StartCoroutine(ShowPositiveScore(_score, isgood));
    }

    /// <summary>
    /// Shows one bonus: the red bulb and "BAD n" for a bad bonus, or the yellow bulb and "GOOD n"
    /// for a good one. It then replays the 1 s scale and color tweens from the start and lights the
    /// score effects for 0.7 s.
    /// </summary>
    void ShowExtraPositiveScorePoints(long _score, bool isgood)
    {
        if (!isgood)
        {
            NGUITools.SetActive(RedBulb, true);
            NGUITools.SetActive(YellowBulb, false);
            scoreBonusLbl.text = "BAD " + _score;
        }
        else if (isgood)
        {
            NGUITools.SetActive(YellowBulb, true);
            NGUITools.SetActive(RedBulb, false);
            scoreBonusLbl.text = "GOOD " + _score;
        }

        scoreBonusLbl.enabled = true;
        scoreTween.enabled = true;
        scoreColorTween.enabled = true;
        scoreTween.duration = 1f;
        scoreColorTween.Reset();
        scoreTween.Reset();
        NGUITools.SetActive(scoreLights, true);
        NGUITools.SetActive(particleLight, true);
        Invoke("DeactivateParticleLight", 0.7f);
        // When the scale tween finishes, NGUI calls ResumeAfterBonusScore by name. Until then
        // scoreTween.enabled stays true and blocks pausing.
        scoreTween.callWhenFinished = "ResumeAfterBonusScore";
    }


    void AddScoreBadTweenWithMessage(long scoreReceived)
    {
        StartCoroutine(ShowPositiveScore(scoreReceived, false));
    }

    void AddScoreGoodTweenWithMessage(long scoreReceived)
    {
        StartCoroutine(ShowPositiveScore(scoreReceived, true));
    }

    /// <summary>
    /// Finish callback of the bonus tween. It hides the bonus text and shows the saved score. If
    /// the level ended during the tween, it starts the level-end sequence 1.5 s later instead of
    /// LevelCompleted's 6 s delay.
    /// </summary>
    void ResumeAfterBonusScore()
    {
        scoreBonusLbl.enabled = false;

        scoreLbl.text = "" + GameManager.instance.loadedScore;
        if (levelCompleted)
        {
            levelCompleted = false;
            Invoke("LevelCompleteSequence", 1.5f);
        }
    }

    /// <summary>
    /// Reports the fraction of level time used, as the bar's z scale, to listeners.
    /// </summary>
    void GetLevelTime()
    {
        if (E_EventGetActualTime != null)
        {
            E_EventGetActualTime(progressTimerBar.transform.localScale.z);
        }
    }

    /// <summary>
    /// Turns off all bonus lights, both bulbs included, 0.7 s after a bonus starts.
    /// </summary>
    void DeactivateParticleLight()
    {
        NGUITools.SetActive(scoreLights, false);
        NGUITools.SetActive(particleLight, false);
        NGUITools.SetActive(YellowBulb, false);
        NGUITools.SetActive(RedBulb, false);
    }


    /// <summary>
    /// Runs 1.6 s after a level ends. Besides the smoke, it hides the play HUD so the end menu can
    /// replace it.
    /// </summary>
    void DeactivateParticleSmoke()
    {
        NGUITools.SetActive(particleSmoke, false);
        NGUITools.SetActive(groupped3DStuff, false);
        NGUITools.SetActive(pauseButtonToHide, false);
		NGUITools.SetActive(levelTextToHide, false);
		NGUITools.SetActive(scoreToHide, false);
    }

    /// <summary>
    /// Hides all three power-up smoke effects. LevelCompleted schedules this 1.6 s after the level
    /// ends.
    /// </summary>
    void DeactivatePowerupParticles()
    {
        NGUITools.SetActive(revealSmoke, false);
        NGUITools.SetActive(freezeSmoke, false);
        NGUITools.SetActive(burnSmoke, false);
    }

    void ActivatePowerupParticles()
    {
        NGUITools.SetActive(revealSmoke, true);
        NGUITools.SetActive(freezeSmoke, true);
        NGUITools.SetActive(burnSmoke, true);
    }

    /// <summary>
    /// Resets the bar to empty (z = 0) and derives the tick from timeTotal. For example, timeTotal
    /// 60 gives an interval of 0.6 − 0.2 = 0.4 s and a step of 0.006. The bar then reaches 0.97
    /// after 162 ticks, about 0.5 + 161 × 0.4 ≈ 64.9 s.
    /// </summary>
    void SetProgressBar()
    {
        barInUse = false;
        // Only the x and y scale differ by aspect ratio: 0.8 for 1.71 and 1.77, and 1 otherwise. Z
        // always starts at 0.
        switch (ScreenSize.CalculateAspectRatio())
        {
		case ScreenSize.AspectRatio.ASPECT133:
            progressTimerBar.transform.localScale = new Vector3(1f, 1f, 0);
			break;
		case ScreenSize.AspectRatio.ASPECT150:
            progressTimerBar.transform.localScale = new Vector3(1f, 1f, 0);
			break;
		case ScreenSize.AspectRatio.ASPECT166:
			progressTimerBar.transform.localScale = new Vector3(1f, 1f, 0);
			break;
		case ScreenSize.AspectRatio.ASPECT171:
			 progressTimerBar.transform.localScale = new Vector3(0.8f, 0.8f, 0);
			 break;
		case ScreenSize.AspectRatio.ASPECT177:
			progressTimerBar.transform.localScale = new Vector3(0.8f, 0.8f, 0);
			break;
		default:
			progressTimerBar.transform.localScale = new Vector3(1f, 1f, 0);
			break;
		}
        barTickInterval = timeTotal / 100;
        totalDecreaseBar = barTickInterval / 100;
        barTickInterval = barTickInterval - 0.2f;
        // Turned on last so ticks resume after a game over cleared the flag.
        barInUse = true;
    }

    /// <summary>
    /// Moves the bar back by newBonustime/100. For example, a bonus of 10 takes 0.1 off the time
    /// used, which can win back a star.
    /// </summary>
    void RecalculateNewBonusTime(float newBonustime)
    {
        progressTimerBar.transform.localScale = progressTimerBar.transform.localScale - new Vector3(0, 0, newBonustime / 100);
    }

    /// <summary>
    /// Finish callback of the pause menu's slide-in. It shows blackPlane once the menu is in place.
    /// </summary>
    void Hide3DStuffForMenus()
    {
        NGUITools.SetActive(blackPlane, true);
    }

    /// <summary>
    /// Opens the pause menu, only while playing and while no bonus is shown. It pauses and notifies
    /// listeners, then slides the 3D menu in over 0.3 s and the pause panel from x 712.09 to 0.
    /// </summary>
    void PauseGame()
    {
        if (!_gamePaused && !scoreTween.enabled)
        {
            _gamePaused = !_gamePaused;
            if (E_EventGamePause != null)
            {
                E_EventGamePause(_gamePaused);
            }
            if (GameManager.instance.soundEnabled)
            {
                PauseAnimateIn.Play();
            }
            // Moves the power-up particles to z -15 while a menu is open. The continue and restart
            // paths put them back at -6.4.
            powerupParticles.transform.localPosition = new Vector3(1.77f, -2.99f, -15f);

            NGUITools.SetActive(pause3DObject, true);
            NGUITools.SetActive(groupped3DStuff, false);
            NGUITools.SetActive(pauseButtonToHide, false);
            NGUITools.SetActive(levelTextToHide, false);
            NGUITools.SetActive(scoreToHide, false);
			NGUITools.SetActive (restartButtonEndLevel, false);

            pause3DMenuTween.from = new Vector3(9.2f, -2.3f, -0.68f);
            pause3DMenuTween.to = new Vector3(0.92f, -2.3f, -0.68f);
            pause3DMenuTween.duration = 0.3f;
            pause3DMenuTween.Reset();
            pause3DMenuTween.callWhenFinished = "Hide3DStuffForMenus";
            pause3DMenuTween.enabled = true;

            pausePanelTween.from = new Vector3(712.09f, 0f, -0.01f);
            pausePanelTween.to = new Vector3(0f, 0f, -0.01f);
            pausePanelTween.Reset();
            pausePanelTween.callWhenFinished = "";
            pausePanelTween.enabled = true;
        }
    }

    /// <summary>
    /// Same guard and pause as PauseGame, but it shows no menu. This is a public entry point before
    /// CallRestartInGame.
    /// </summary>
    void PauseForRestartInGame()
    {
        if (!_gamePaused && !scoreTween.enabled)
        {
            _gamePaused = !_gamePaused;
            if (E_EventGamePause != null)
            {
                E_EventGamePause(_gamePaused);
            }
            powerupParticles.transform.localPosition = new Vector3(1.77f, -2.99f, -15f);
        }
    }

    void LoadMenu()
    {
        LoadGame.LoadMenu();
    }

    /// <summary>
    /// Handles the end of a level: it stops the clock, shows smoke, saves, unlocks the next level
    /// when allowed, and schedules the end menu.
    /// </summary>
    void LevelCompleted()
    {
        // Ending a freeze first clears frozenTime. Otherwise Update could later call
        // TimePowerUpEnded, whose pause flip would undo the pause set below.
        if (frozenTime)
        {
            TimePowerUpEnded();
        }

        levelCompleted = true;

        NGUITools.SetActive(particleSmoke, true);
        Invoke("DeactivateParticleSmoke", 1.6f);
        Invoke("DeactivatePowerupParticles", 1.6f);

        _gamePaused = true;

        scoreEndLevelLbl.text = "" + GameManager.instance.loadedScore;

        GameManager.SavePreferencesValues();

        // If the next level is the purchase-gated one (levelIAP) and nothing has been bought, it
        // stays locked and this level is only marked as played. Otherwise the next level is
        // unlocked.
        if ((GameManager.instance.levelNumber + 1) == GameManager.instance.levelIAP && !GameManager.instance.isPurchased)
        {
            Debug.Log("Next Level still Locked");
            GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].levelAlreadyPlayed = true;
        }
        else
        {
            GameManager.instance.UnlockLevel();
        }

        // While a bonus tween runs, the end menu waits for ResumeAfterBonusScore, through
        // levelCompleted. Otherwise it appears after 6 s.
        if (!scoreTween.enabled)
        {
            Invoke("LevelCompleteSequence", 6);
        }
    }

    void LevelCompleteSequence()
    {
        levelCompleted = false;

        NGUITools.SetActive(groupped3DStuff, false);

        powerupParticles.transform.localPosition = new Vector3(1.77f, -2.99f, -15f);

        // The stars come from the fraction of time used. Up to 0.5 gives 3 stars, above that up
        // to 0.7 gives 2, and above 0.7 gives 1. UpdateStars uses the same bounds.
        if (progressTimerBar.transform.localScale.z <= 0.5f)
        {
            GameManager.instance.UnlockStarSystem(3);
            star1.enabled = false;
            star2.enabled = false;
            star3.enabled = false;
            star1Filled.enabled = true;
            star2Filled.enabled = true;
            star3Filled.enabled = true;
        }
        else if (progressTimerBar.transform.localScale.z <= 0.7f)
        {
            GameManager.instance.UnlockStarSystem(2);
            star1.enabled = false;
            star2.enabled = false;
            star3.enabled = true;
            star1Filled.enabled = true;
            star2Filled.enabled = true;
            star3Filled.enabled = false;
        }
        else if (progressTimerBar.transform.localScale.z <= 1f)
        {
            GameManager.instance.UnlockStarSystem(1);
            star1.enabled = false;
            star2.enabled = true;
            star3.enabled = true;
            star1Filled.enabled = true;
            star2Filled.enabled = false;
            star3Filled.enabled = false;
        }

        // The 3D menu slides in and, when done, ShowLevelCompletedUI reveals the restart button.
        // The win sprite slides in from x 712.09 at the same time.
        NGUITools.SetActive(pause3DObject, true);

        pause3DMenuTween.from = new Vector3(9.2f, -2.3f, -0.68f);
        pause3DMenuTween.to = new Vector3(0.92f, -2.3f, -0.68f);
        pause3DMenuTween.duration = 0.3f;
        pause3DMenuTween.Reset();
        pause3DMenuTween.callWhenFinished = "ShowLevelCompletedUI";
        pause3DMenuTween.enabled = true;

        youwinSprTween.to = new Vector3(0f, 0f, 0f);
        youwinSprTween.from = new Vector3(712.09f, 0f, 0f);
        youwinSprTween.Reset();
        youwinSprTween.callWhenFinished = "";
        youwinSprTween.enabled = true;
    }

    /// <summary>
    /// Finish callback of the level-end menu's slide-in. PauseGame and ShowGameOverButtons hide
    /// this button again.
    /// </summary>
    void ShowLevelCompletedUI()
    {
        NGUITools.SetActive(restartButtonEndLevel, true);
    }

    /// <summary>
    /// Resumes play and tells listeners. Nothing changes if already running.
    /// </summary>
    void LevelCanStart()
    {
        if (_gamePaused)
        {
            _gamePaused = false;
            if (E_EventGamePause != null)
            {
                E_EventGamePause(false);
            }
        }
    }

    /// <summary>
    /// Stops the bar without telling the pause listeners. UnpauseGameAfterBonus, unlike this
    /// method, does raise the event when it resumes.
    /// </summary>
    void PauseGameForBonus()
    {
        _gamePaused = true;
    }

    void UnpauseGameAfterBonus()
    {
        if (_gamePaused)
        {
            _gamePaused = false;
            if (E_EventGamePause != null)
            {
                E_EventGamePause(_gamePaused);
            }
        }

    }

    /// <summary>
    /// Closes the pause menu. It flips the pause state at once, so the bar tick restarts at the
    /// start of the 0.3 s slide. The live stars stay hidden until CallContinueGame re-evaluates
    /// them, and listeners are told only there.
    /// </summary>
    void ContinueGame()
    {
        if (!buttonPressed)
        {
            buttonPressed = true;

            _gamePaused = !_gamePaused;

            pausePanelTween.from = new Vector3(0f, 0f, -0.01f);
            pausePanelTween.to = new Vector3(ScreenSize.CalculateScreenSize() + 200, 0f, -0.01f);
            pausePanelTween.Reset();
            pausePanelTween.callWhenFinished = "";
            pausePanelTween.enabled = true;
            
            NGUITools.SetActive(starGame1, false);
            NGUITools.SetActive(starGame2, false);
            NGUITools.SetActive(starGame3, false);

            pause3DMenuTween.to = new Vector3(9.2f, -2.3f, -0.68f);
            pause3DMenuTween.from = new Vector3(0.92f, -2.3f, -0.68f);
            pause3DMenuTween.duration = 0.3f;
            pause3DMenuTween.Reset();
            pause3DMenuTween.callWhenFinished = "CallContinueGame";
            pause3DMenuTween.enabled = true;
        }
    }


    /// <summary>
    /// Closes the pause menu for a restart. _gamePaused is not changed here or in CallRestartGame,
    /// so the level stays paused until LevelCanStart or UnpauseGameAfterBonus runs.
    /// </summary>
    void RestartGame()
    {
        if (!buttonPressed)
        {
            buttonPressed = true;

            pausePanelTween.to = new Vector3(712.09f, 0f, -0f);
            pausePanelTween.from = new Vector3(0f, 0f, -0f);
            pausePanelTween.Reset();
            pausePanelTween.callWhenFinished = "";
            pausePanelTween.enabled = true;

            pause3DMenuTween.to = new Vector3(9.2f, -2.3f, -0.68f);
            pause3DMenuTween.from = new Vector3(0.92f, -2.3f, -0.68f);
            pause3DMenuTween.duration = 0.3f;
            pause3DMenuTween.Reset();
            pause3DMenuTween.callWhenFinished = "CallRestartGame";
            pause3DMenuTween.enabled = true;
        }
    }

    void ExitGame()
    {
        // Goes through CallFeaturedAdExitGame to CallExitGame.
        CallFeaturedAdExitGame();
    }

    /// <summary>
    /// Finish callback of RestartGame's tween. It clears the completion and star-sound flags,
    /// restores the play HUD, and raises the restart event. It then redeals with ClearCards before
    /// InitCards and releases buttonPressed last.
    /// </summary>
    void CallRestartGame()
    {
        levelCompleted = false;
		
		starGame3Bool = false;
        starGame2Bool = false;

        NGUITools.SetActive(blackPlane, false);
        NGUITools.SetActive(pause3DObject, false);

        NGUITools.SetActive(groupped3DStuff, true);
        NGUITools.SetActive(pauseButtonToHide, true);
        NGUITools.SetActive(levelTextToHide, true);
        NGUITools.SetActive(scoreToHide, true);
        NGUITools.SetActive(starGame1, true);
        NGUITools.SetActive(starGame2, true);
        NGUITools.SetActive(starGame3, true);

        revealPowerButton.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        revealPowerButton.renderer.material.color = new Color(1, 1, 1, 0.3f);

        powerupParticles.transform.localPosition = new Vector3(1.77f, -2.99f, -6.4f);

        if (E_EventGameRestart != null)
        {
            E_EventGameRestart();
        }

		// A level already played shows the saved total score. A first attempt shows the score from
		// before this level.
		if (GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].levelAlreadyPlayed)
		{
			scoreLbl.text = "" + GameManager.instance.loadedScore;
		}
		else 
		{
			scoreLbl.text = "" + GameManager.instance.previousScoreLevel;
        }
        scoreBonusLbl.enabled = false;

        SetProgressBar();

        ClearCards();
        InitCards();

        buttonPressed = false;
    }

    /// <summary>
    /// Same reset as CallRestartGame, but public, and it leaves the score label unchanged. The game
    /// stays paused, as PauseForRestartInGame left it.
    /// </summary>
    public void CallRestartInGame()
    {		
	    starGame3Bool = false;
        starGame2Bool = false;
        levelCompleted = false;

        NGUITools.SetActive(blackPlane, false);
        NGUITools.SetActive(pause3DObject, false);

        NGUITools.SetActive(groupped3DStuff, true);
        NGUITools.SetActive(pauseButtonToHide, true);
        NGUITools.SetActive(levelTextToHide, true);
        NGUITools.SetActive(scoreToHide, true);
        NGUITools.SetActive(starGame1, true);
        NGUITools.SetActive(starGame2, true);
        NGUITools.SetActive(starGame3, true);

        revealPowerButton.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        revealPowerButton.renderer.material.color = new Color(1, 1, 1, 0.3f);

        powerupParticles.transform.localPosition = new Vector3(1.77f, -2.99f, -6.4f);

        if (E_EventGameRestart != null)
        {
            E_EventGameRestart();
        }


        scoreBonusLbl.enabled = false;

        SetProgressBar();

        ClearCards();
        InitCards();

        buttonPressed = false;
    }

    /// <summary>
    /// Finish callback of ContinueGame's tween. It restores the play HUD and the particle position,
    /// shows the right number of live stars through UpdateStars, and raises the pause event with
    /// the state set by ContinueGame.
    /// </summary>
    void CallContinueGame()
    {
        NGUITools.SetActive(blackPlane, false);
        NGUITools.SetActive(pause3DObject, false);

        NGUITools.SetActive(groupped3DStuff, true);
        NGUITools.SetActive(pauseButtonToHide, true);
        NGUITools.SetActive(levelTextToHide, true);
        NGUITools.SetActive(scoreToHide, true);

        powerupParticles.transform.localPosition = new Vector3(1.77f, -2.99f, -6.4f);
        UpdateStars();

        if (E_EventGamePause != null)
        {
            E_EventGamePause(_gamePaused);
        }

        buttonPressed = false;
    }

    /// <summary>
    /// Goes straight to CallExitGame.
    /// </summary>
    void CallFeaturedAdExitGame()
    {
        CallExitGame();
    }

    /// <summary>
    /// Fades the music out over 0.3 s, shows the loading panel, and loads the menu after the same
    /// 0.3 s.
    /// </summary>
    public void CallExitGame()
    {
        StartCoroutine(FadeAudio(0.3f, Fade.Out));
        loadingPanel.enabled = true;

        Invoke("LoadMenu", 0.3f);
    }

    /// <summary>
    /// Leaves the game-over menu. The game-over sprite slides out to x 712.09 and the 3D menu
    /// slides out, then CallRestartGameGameOver resets the level.
    /// </summary>
    void RestartGameGameOver()
    {
        if (!buttonPressed)
        {
            buttonPressed = true;

            gameoverSprTween.from = new Vector3(0f, 0f, 0f);
            gameoverSprTween.to = new Vector3(712.09f, 0f, 0f);

            revealPowerButton.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            revealPowerButton.renderer.material.color = new Color(1, 1, 1, 0.3f);

            gameoverSprTween.Reset();
            gameoverSprTween.callWhenFinished = "";
            gameoverSprTween.enabled = true;

            pause3DMenuTween.to = new Vector3(9.2f, -2.3f, -0.68f);
            pause3DMenuTween.from = new Vector3(0.92f, -2.3f, -0.68f);
            pause3DMenuTween.duration = 0.3f;
            pause3DMenuTween.Reset();
            pause3DMenuTween.callWhenFinished = "CallRestartGameGameOver";
            pause3DMenuTween.enabled = true;
        }
    }

    /// <summary>
    /// Leaves the game-over menu for the main menu. No tween runs, so buttonPressed stays set until
    /// the scene changes.
    /// </summary>
    void ExitGameGameOver()
    {
        if (!buttonPressed)
        {
            buttonPressed = true;
            CallFeaturedAdExitGameGameOver();
        }
    }

    /// <summary>
    /// Goes straight to CallExitGameGameOver.
    /// </summary>
    void CallFeaturedAdExitGameGameOver()
    {
        CallExitGameGameOver();
    }

    /// <summary>
    /// Finish callback shared by the game-over and level-end restarts. It releases buttonPressed at
    /// the start rather than the end, restores the HUD and end-level star outlines, and redeals the
    /// same level.
    /// </summary>
    void CallRestartGameGameOver()
    {
		
		starGame3Bool = false;
        starGame2Bool = false;
        buttonPressed = false;
        levelCompleted = false;

        NGUITools.SetActive(blackPlane, false);
        NGUITools.SetActive(pause3DObject, false);

        NGUITools.SetActive(groupped3DStuff, true);
        NGUITools.SetActive(pauseButtonToHide, true);
        NGUITools.SetActive(levelTextToHide, true);
        NGUITools.SetActive(scoreToHide, true);

        // Shows the burn and freeze smoke again only for powers that GameManager reports as
        // disabled.
        if (!GameManager.instance.power2EqualCardsEnabled)
        {
            NGUITools.SetActive(burnSmoke, true);
        }

        if (!GameManager.instance.powerFreezeTimeEnabled)
        {
            NGUITools.SetActive(freezeSmoke, true);
        }
        powerupParticles.transform.localPosition = new Vector3(1.77f, -2.99f, -6.4f);
        revealPowerButton.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        revealPowerButton.renderer.material.color = new Color(1, 1, 1, 0.3f);

        if (E_EventGameRestart != null)
        {
            E_EventGameRestart();
        }
        NGUITools.SetActive(starGame1, true);
        NGUITools.SetActive(starGame2, true);
        NGUITools.SetActive(starGame3, true);
        star1Filled.enabled = false;
        star2Filled.enabled = false;
        star3Filled.enabled = false;
        star1.enabled = true;
        star2.enabled = true;
        star3.enabled = true;

        if (GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].levelAlreadyPlayed)
        {
            scoreLbl.text = "" + GameManager.instance.loadedScore;
        }
        else
        {
            scoreLbl.text = "" + GameManager.instance.previousScoreLevel;
        }

        SetProgressBar();

        ClearCards();
        InitCards();
    }

    /// <summary>
    /// Same exit sequence as CallExitGame: fade out over 0.3 s, show the loading panel, then load
    /// the menu 0.3 s later.
    /// </summary>
    public void CallExitGameGameOver()
    {
        StartCoroutine(FadeAudio(0.3f, Fade.Out));
        loadingPanel.enabled = true;

        Invoke("LoadMenu", 0.3f);
    }


    /// <summary>
    /// Leaves the level-end menu for the main menu. The win sprite and 3D menu slide out, then
    /// CallFeaturedAdExitGameGameEnd runs.
    /// </summary>
    void ExitGameEndLevel()
    {
        if (!buttonPressed)
        {
            buttonPressed = true;

            youwinSprTween.from = new Vector3(0f, 0f, 0f);
            youwinSprTween.to = new Vector3(712.09f, 0f, 0f);
            youwinSprTween.Reset();
            youwinSprTween.callWhenFinished = "";
            youwinSprTween.enabled = true;

            pause3DMenuTween.to = new Vector3(9.2f, -2.3f, -0.68f);
            pause3DMenuTween.from = new Vector3(0.92f, -2.3f, -0.68f);
            pause3DMenuTween.duration = 0.3f;
            pause3DMenuTween.Reset();
            pause3DMenuTween.callWhenFinished = "CallFeaturedAdExitGameGameEnd";
            pause3DMenuTween.enabled = true;
        }
    }

    /// <summary>
    /// Goes straight to CallExitGameEndLevel.
    /// </summary>
    void CallFeaturedAdExitGameGameEnd()
    {
        CallExitGameEndLevel();
    }

    /// <summary>
    /// Hides the 3D menu, saves the preferences, fades the music out over 0.3 s, and loads the menu
    /// after the same 0.3 s. Update also reaches this from Escape while paused.
    /// </summary>
    public void CallExitGameEndLevel()
    {
        NGUITools.SetActive(pause3DObject, false);
        GameManager.SavePreferencesValues();
        StartCoroutine(FadeAudio(0.3f, Fade.Out));
        loadingPanel.enabled = true;

        Invoke("LoadMenu", 0.3f);
    }

    /// <summary>
    /// Replays the same level from the level-end menu. The level number is not advanced, and the
    /// reset runs through CallRestartGameGameOver.
    /// </summary>
    void RestartGameEndLevel()
    {
        if (!buttonPressed)
        {
            buttonPressed = true;

            youwinSprTween.from = new Vector3(0f, 0f, -0.01f);
            youwinSprTween.to = new Vector3(ScreenSize.CalculateScreenSize() + 200, 0f, -0.01f);
            youwinSprTween.Reset();
            youwinSprTween.callWhenFinished = "";
            youwinSprTween.enabled = true;

            pause3DMenuTween.to = new Vector3(9.2f, -2.3f, -0.68f);
            pause3DMenuTween.from = new Vector3(0.92f, -2.3f, -0.68f);
            pause3DMenuTween.duration = 0.3f;
            pause3DMenuTween.Reset();
            pause3DMenuTween.callWhenFinished = "CallRestartGameGameOver";
            pause3DMenuTween.enabled = true;
        }
    }

    public int nextlevelnumber;
    public GameObject loadingProducts;
    public GameObject purchaseButton;

    public bool isInGameLoadingLevelForFeaturedAds;
    public bool isInGameLoadingLevelForFeaturedAdsGameOver;
    public bool isInGameLoadingLevelForFeaturedAdsGameWin;

    /// <summary>
    /// True while the purchase panel is open. CloseIAP acts only then.
    /// </summary>
    private bool iapEnabled;
    public TweenPosition IAPPanelTween;

    public GameObject gameScore;
    public GameObject textScore;
    public GameObject sparkParticle;
    public GameObject timerObject;
    public GameObject pauseButton;
    public GameObject timerRoot;
    public GameObject messagesPanel;
    public GameObject pausePanel;

    /// <summary>
    /// Leaves the level-end menu for the next level. If that level needs a purchase that has not
    /// been made, the back button and purchase panel slide in from the left instead, and
    /// buttonPressed stays set until PurchaseSuccessful or CloseIAP. Otherwise the level number
    /// advances first, and CallLoadNextLevel runs when the 3D menu has slid out.
    /// </summary>
    void LoadNextLevel()
    {
        if (!buttonPressed)
        {
            if ((GameManager.instance.levelNumber + 1) == GameManager.instance.levelIAP && !GameManager.instance.isPurchased)
            {
                Debug.Log("Game Locked In Game");
                backButton3DTween.to = new Vector3(-2.82f, -2.82f, -5.9f);
                backButton3DTween.from = new Vector3(-6f, -2.82f, -5.9f);
                backButton3DTween.callWhenFinished = "";
                backButton3DTween.Reset();
                backButton3DTween.enabled = true;

                youwinSprTween.from = new Vector3(0f, 0f, -0.01f);
                youwinSprTween.to = new Vector3(ScreenSize.CalculateScreenSize() + 200, 0f, -0.01f);
                youwinSprTween.Reset();
                youwinSprTween.callWhenFinished = "";
                youwinSprTween.enabled = true;

                pause3DMenuTween.to = new Vector3(9.2f, -2.3f, -0.68f);
                pause3DMenuTween.from = new Vector3(0.92f, -2.3f, -0.68f);
                pause3DMenuTween.duration = 0.3f;
                pause3DMenuTween.Reset();
                pause3DMenuTween.callWhenFinished = "";
                pause3DMenuTween.enabled = true;

                buttonPressed = true;
                NGUITools.SetActive(blackPlane, true);

                iapEnabled = true;

                IAPPanelTween.to = new Vector3(0f, 0f, -0.01f);
                IAPPanelTween.from = new Vector3(-(ScreenSize.CalculateScreenSize() + 400), 0f, -0.01f);
                IAPPanelTween.Reset();
                IAPPanelTween.callWhenFinished = "";
                IAPPanelTween.enabled = true;
            }
            else
            {
                buttonPressed = true;
                GameManager.instance.IncreaseLevelNumber();

                powerupParticles.transform.localPosition = new Vector3(1.77f, -2.99f, -6.4f);
                revealPowerButton.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                revealPowerButton.renderer.material.color = new Color(1, 1, 1, 0.3f);

                youwinSprTween.from = new Vector3(0f, 0f, -0.01f);
                youwinSprTween.to = new Vector3(ScreenSize.CalculateScreenSize() + 200, 0f, -0.01f);
                youwinSprTween.Reset();
                youwinSprTween.callWhenFinished = "";
                youwinSprTween.enabled = true;

                pause3DMenuTween.to = new Vector3(9.2f, -2.3f, -0.68f);
                pause3DMenuTween.from = new Vector3(0.92f, -2.3f, -0.68f);
                pause3DMenuTween.duration = 0.3f;
                pause3DMenuTween.Reset();
                pause3DMenuTween.callWhenFinished = "CallLoadNextLevel";
                pause3DMenuTween.enabled = true;
            }
        }
    }

    /// <summary>
    /// Continues only when Billing.Purchase returns true. Otherwise the purchase panel stays open.
    /// </summary>
    void PurchaseIAP()
    {
        if (Billing.Purchase())
        {
            PurchaseSuccessful();
        }
    }

    /// <summary>
    /// Unlocks and advances to the next level, marks the purchase, and saves, before the panel
    /// slides out. The level number has already moved on when the panel's finish callback runs
    /// CallLoadNextLevel.
    /// </summary>
    public void PurchaseSuccessful()
    {
        buttonPressed = false;

        backButton3DTween.from = new Vector3(-2.82f, -2.82f, -5.9f);
        backButton3DTween.to = new Vector3(-6f, -2.82f, -5.9f);
        backButton3DTween.callWhenFinished = "";
        backButton3DTween.Reset();
        backButton3DTween.enabled = true;

        GameManager.instance.UnlockLevel();
        GameManager.instance.IncreaseLevelNumber();
        GameManager.instance.isPurchased = true;
        GameManager.SavePreferencesValues();

        Debug.Log("Payement Done In Game");
        NGUITools.SetActive(blackPlane, false);

        IAPPanelTween.from = new Vector3(0f, 0f, -0.01f);
        IAPPanelTween.to = new Vector3(-(ScreenSize.CalculateScreenSize() + 400), 0f, -0.01f);
        IAPPanelTween.Reset();
        IAPPanelTween.callWhenFinished = "CallLoadNextLevel";
        IAPPanelTween.enabled = true;
        iapEnabled = false;
    }


    /// <summary>
    /// Sets up the level GameManager now points to. It resets the HUD and flags, loads its time and
    /// music, updates the labels, resets the bar, and redeals. Unlike the restart paths, it leaves
    /// all end-level star sprites disabled.
    /// </summary>
    void CallLoadNextLevel()
    {
        levelCompleted = false;

        NGUITools.SetActive(pause3DObject, false);

        NGUITools.SetActive(groupped3DStuff, true);
        NGUITools.SetActive(pauseButtonToHide, true);
        NGUITools.SetActive(levelTextToHide, true);
        NGUITools.SetActive(scoreToHide, true);
        NGUITools.SetActive(starGame1, true);
        NGUITools.SetActive(starGame2, true);
        NGUITools.SetActive(starGame3, true);
        star1Filled.enabled = false;
        star2Filled.enabled = false;
        star3Filled.enabled = false;
        star1.enabled = false;
        star2.enabled = false;
        star3.enabled = false;
        starGame3Bool = false;
        starGame2Bool = false;

        timeTotal = GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].timeperLevel;
        if (E_EventNewLevelLoaded != null)
        {
            E_EventNewLevelLoaded();
        }
        if (GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].levelAlreadyPlayed)
        {
            scoreLbl.text = "" + GameManager.instance.loadedScore;
        }
        else
        {
            scoreLbl.text = "" + GameManager.instance.previousScoreLevel;
        }
        scoreBonusLbl.enabled = false;

        // Music changes only when it is enabled, this is not the first level, and the new level's
        // musicName differs from the previous level's. Otherwise the current clip keeps playing.
        if (GameManager.instance.musicEnabled && GameManager.instance.levelNumber > 0 && GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].musicName != GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber - 1].musicName)
        {
            AudioClip music = Resources.Load("Sounds/" + GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].musicName) as AudioClip;
            musicGame.clip = music;
            musicGame.Play();
        }

        // Same numbering as Start: index 143 shows "144", and index 144 shows "1".
        levelLbl.text = "" + (GameManager.instance.levelNumber < 144 ? GameManager.instance.levelNumber + 1 : GameManager.instance.levelNumber - 143);
        SetProgressBar();

        ClearCards();
        InitCards();

        buttonPressed = false;
    }

    /// <summary>
    /// Stops the clock for good and pauses, which also cancels the repeating tick. It flashes the
    /// game-over lights and sound, tells listeners, and shows the game-over menu 0.4 s later.
    /// </summary>
    void GameOver()
    {
        barInUse = false;
        _gamePaused = true;

        NGUITools.SetActive(lightsGameOver, true);
        if (GameManager.instance.soundEnabled)
        {
            soundGameOver.Play();
        }

        if (E_EventTimerEnds != null)
        {
            E_EventTimerEnds();
        }

        Invoke("ShowGameOverButtons", 0.4f);
    }

    /// <summary>
    /// Replaces the play HUD with the game-over menu. The 3D menu slides in, and blackPlane appears
    /// when it finishes, while the game-over sprite slides in from x 712.09.
    /// </summary>
    void ShowGameOverButtons()
    {
        NGUITools.SetActive(lightsGameOver, false);
        NGUITools.SetActive(pauseButtonToHide, false);
        NGUITools.SetActive(pause3DObject, true);
		NGUITools.SetActive (restartButtonEndLevel, false);


        NGUITools.SetActive(groupped3DStuff, false);
		NGUITools.SetActive(levelTextToHide, false);
		NGUITools.SetActive(scoreToHide, false);
        powerupParticles.transform.localPosition = new Vector3(1.77f, -2.99f, -15f);

        pause3DMenuTween.from = new Vector3(9.2f, -2.3f, -0.68f);
        pause3DMenuTween.to = new Vector3(0.92f, -2.3f, -0.68f);
        pause3DMenuTween.duration = 0.3f;
        pause3DMenuTween.Reset();
        pause3DMenuTween.callWhenFinished = "ShowGameOverTextUI";
        pause3DMenuTween.enabled = true;

        gameoverSprTween.to = new Vector3(0f, 0f, 0f);
        gameoverSprTween.from = new Vector3(712.09f, 0f, 0f);
        gameoverSprTween.Reset();
        gameoverSprTween.callWhenFinished = "";
        gameoverSprTween.enabled = true;
    }

    /// <summary>
    /// Finish callback of the game-over menu's slide-in. It shows blackPlane behind the game-over
    /// menu.
    /// </summary>
    void ShowGameOverTextUI()
    {
        NGUITools.SetActive(blackPlane, true);
    }

    /// <summary>
    /// Moves the music volume between 0 and 0.5 over roughly `timer` seconds. Each loop adds
    /// deltaTime/timer to i, so timer 3 adds about 0.0056 per 60 fps frame. Mathf.Lerp clamps i, so
    /// the last step lands exactly on the end volume.
    /// </summary>
    IEnumerator FadeAudio(float timer, Fade fadeType)
    {
        float start = fadeType == Fade.In ? 0.0f : 0.5f;
        float end = fadeType == Fade.In ? 0.5f : 0.0f;
        float i = 0.0f;
        float step = 1.0f / timer;

        while (i <= 1.0f)
        {
            i += step * Time.deltaTime;
            musicGame.audio.volume = Mathf.Lerp(start, end, i);
            yield return new WaitForSeconds(step * Time.deltaTime);
        }
    }

    /// <summary>
    /// One bar tick. It adds totalDecreaseBar to z and refreshes the live stars, and ends the game
    /// once z reaches 0.97.
    /// </summary>
    void UpdateProgressBarTimer()
    {
        if (barInUse)
        {
            progressTimerBar.transform.localScale = progressTimerBar.transform.localScale + new Vector3(0, 0, totalDecreaseBar);

            UpdateStars();

            if (progressTimerBar.transform.localScale.z >= 0.97f)
            {
                GameOver();
                // Cleared so any tick that still arrives does nothing. GameOver's pause has
                // already cancelled the repeat.
                barInUse = false;
            }
        }
    }

    /// <summary>
    /// Shows three live stars up to z 0.5, two up to 0.7, and one up to 1, the same bounds
    /// LevelCompleteSequence uses. The star-loss sound plays once per lost star, because each Bool
    /// flag stays set until a restart or next-level path clears it.
    /// </summary>
    void UpdateStars()
    {
        if (progressTimerBar.transform.localScale.z <= 0.5f)
        {
            NGUITools.SetActive(starGame1, true);
            NGUITools.SetActive(starGame2, true);
            NGUITools.SetActive(starGame3, true);
        }
        else if (progressTimerBar.transform.localScale.z <= 0.7f)
        {
            NGUITools.SetActive(starGame1, true);
            NGUITools.SetActive(starGame2, true);
            NGUITools.SetActive(starGame3, false);

            if (!starGame3Bool)
            {
                if (GameManager.instance.soundEnabled)
                {
                    loseStar.Play();
                }
                starGame3Bool = true;
            }
        }
        else if (progressTimerBar.transform.localScale.z <= 1f)
        {
            NGUITools.SetActive(starGame1, true);
            NGUITools.SetActive(starGame2, false);
            NGUITools.SetActive(starGame3, false);

            if (!starGame2Bool)
            {
                if (GameManager.instance.soundEnabled)
                {
                    loseStar.Play();
                }
                starGame2Bool = true;
            }
        }

    }

    /// <summary>
    /// Closes the purchase panel opened by LoadNextLevel, but only while it is open. The back
    /// button and panel slide out, the win sprite and 3D menu slide back in, and buttonPressed is
    /// released so the level-end menu accepts input again.
    /// </summary>
    void CloseIAP()
    {
        if (iapEnabled)
        {
            backButton3DTween.from = new Vector3(-2.82f, -2.82f, -5.9f);
            backButton3DTween.to = new Vector3(-6f, -2.82f, -5.9f);
            backButton3DTween.callWhenFinished = "";
            backButton3DTween.Reset();
            backButton3DTween.enabled = true;

            IAPPanelTween.from = new Vector3(0f, 0f, -0.01f);
            IAPPanelTween.to = new Vector3(-(ScreenSize.CalculateScreenSize() + 400), 0f, -0.01f);
            IAPPanelTween.Reset();
            IAPPanelTween.callWhenFinished = "";
            IAPPanelTween.enabled = true;

            youwinSprTween.to = new Vector3(0f, 0f, -0.01f);
            youwinSprTween.from = new Vector3(ScreenSize.CalculateScreenSize() + 200, 0f, -0.01f);
            youwinSprTween.Reset();
            youwinSprTween.callWhenFinished = "";
            youwinSprTween.enabled = true;

            pause3DMenuTween.from = new Vector3(9.2f, -2.3f, -0.68f);
            pause3DMenuTween.to = new Vector3(0.92f, -2.3f, -0.68f);
            pause3DMenuTween.duration = 0.3f;
            pause3DMenuTween.Reset();
            pause3DMenuTween.callWhenFinished = "";
            pause3DMenuTween.enabled = true;

            buttonPressed = false;
        }

    }

    /// <summary>
    /// Each frame, Escape exits to the menu 0.3 s later when paused and opens the pause menu 0.3 s
    /// later when playing. Otherwise the frame runs the freeze countdown and checks touches on the
    /// back button.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (_gamePaused)
            {
                Invoke("CallExitGameEndLevel", 0.3f);
            }
            else
            {
                Invoke("PauseGame", 0.3f);
            }
        }
        else
        {
            if (frozenTime)
            {
                // Counts the freeze down in scaled game time. With the default of 10,
                // TimePowerUpEnded runs about 10 s after the freeze starts.
                TimePowerUpFreezeTimer -= Time.deltaTime;
                if (TimePowerUpFreezeTimer <= 0)
                {
                    TimePowerUpEnded();
                }
            }

            if (Input.GetMouseButtonDown(0))
            {
                ray = camera3D.ScreenPointToRay(Input.mousePosition);

                if (Physics.Raycast(ray, out touchRaycasthit))
                {
                    if (touchRaycasthit.collider.gameObject == backButton3D)
                    {

                    }
                }
            }
            // A touch released on backButton3D, found by a raycast from camera3D against
            // colliders, schedules CloseIAP after delayOnTouch. CloseIAP does nothing unless the
            // purchase panel is open.
            if (Input.GetMouseButtonUp(0))
            {
                ray = camera3D.ScreenPointToRay(Input.mousePosition);

                if (Physics.Raycast(ray, out touchRaycasthit))
                {
                    if (touchRaycasthit.collider.gameObject == backButton3D)
                    {
                        Invoke("CloseIAP", delayOnTouch);
                    }
                }
            }
        }
    }
}
