/*
 * Runs one round of the card-matching game. Update raycasts each left click while input is
 * unpaused, taking the first free card as matchOne and the next as matchTwo. RevealCardTwo then
 * compares their names and either removes the pair and adds points or flips both back and counts a
 * miss. Score is kept twice, as this run's score and as GameManager's saved total, and Start,
 * NewLevel, RestartGame and EndGame share previousScoreLevel so that a replayed level counts only
 * its best run. GameUI events drive pausing, restarts, level changes and the time bonus, and three
 * power-up buttons are awarded, pressed and reset through NGUI scale and colour tweens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CardSelection : MonoBehaviour {

	/// <summary>
	/// The three power-up buttons. Update hit-tests each against its own collider, and the rest
	/// scale Awake gives each must match the start of its award tween and the end of its restore
	/// tween.
	/// </summary>
	public GameObject revealPowerButton;
	public GameObject freezeTimePowerButton;
	public GameObject equalCardsPowerButton;
	
	/// <summary>
	/// Start disables these tweens, so they run only after an award in NewLevel or RevealCardTwo or
	/// after a press in Update.
	/// </summary>
	public TweenScale revealButtonScaleTween;
	public TweenColor revealButtonColorTween;

	public TweenScale freezeButtonScaleTween;
	public TweenColor freezeButtonColorTween;

	public TweenScale burnButtonScaleTween;
	public TweenColor burnButtonColorTween;

	Color revealColor;
	
	/// <summary>
	/// Each smoke is shown when its power is awarded and hidden when the power is used; reset hides
	/// the reveal smoke too.
	/// </summary>
	public GameObject revealSmoke;
	public GameObject freezeSmoke;
	public GameObject burnSmoke;

	public AudioSource matchSound;
	public AudioSource cardFlipUpSound;
	public AudioSource cardFlipDownSound;
	public AudioSource PowerupRevealSound;
	public AudioSource PowerupRevealSoundReversed;
	public AudioSource PowerupRevealSoundCollect;
	public AudioSource PowerupFreezeSound;
	public AudioSource PowerupFreezeSoundCollect;
	public AudioSource PowerupBurnSound;
	public AudioSource PowerupBurnSoundCollect;
	public AudioSource levelStart;
	public AudioSource levelEnd;
	public AudioSource timerLose;
	public AudioSource scoreLose;

	
	/// <summary>
	/// CheckBonusTime adds this when the level is cleared fast enough.
	/// </summary>
	public int bonusScore=100;
	/// <summary>
	/// EndGame adds this when the reveal power was earned but not used, because using it clears
	/// gotPowerUpRevealCards.
	/// </summary>
	public int bonusRevealPower=300;
	/// <summary>
	/// While true, Update ignores all clicks. It starts true, and RevealCardTwo also sets it while
	/// the second card animates so that a third card cannot be picked.
	/// </summary>
	bool gamePaused=true;
	/// <summary>
	/// Points taken from both score and the saved total when numberOfMisses reaches
	/// missesToDecreasePoints.
	/// </summary>
	int scoreFailedMatch=5;
	/// <summary>
	/// Sent to GameUI as RecalculateNewBonusTime when a level that does not end on misses reaches
	/// its miss limit.
	/// </summary>
	int timeFailedMatch=-5;
	/// <summary>
	/// A match resets the miss count. On a non-game-over level, reaching the limit also resets it
	/// before this check, so with a limit of 2 the point penalty never fires.
	/// </summary>
	int missesToDecreasePoints=2;
	/// <summary>
	/// Both raycasts in Update share this field; the button raycast overwrites the card hit, which
	/// has been used by then.
	/// </summary>
	RaycastHit hit;
	
	//powerFreezeTime
	public bool PowerupFreezeBool=false;
	public bool PowerupBurnBool=false;


	
	/// <summary>
	/// Layer masks passed to Physics.Raycast in Update, one for the buttons and one for the cards,
	/// so each raycast only sees its own kind of collider.
	/// </summary>
	int layerMaskPowerUpButtons = 2048;
	int layerMaskCards = 8192;
	
	/// <summary>
	/// matchOne is set by the first click and matchTwo by the second. RevealCardTwo nulls both at
	/// its end so the next click starts a new pair.
	/// </summary>
	GameObject matchOne;
	GameObject matchTwo;

	/// <summary>
	/// These are found by child name on each card's parent, and a miss turns their renderers back
	/// on.
	/// </summary>
	Transform thisShadowPlaneOne;
	Transform thisShadowPlaneTwo;
	
	CardGenerator cardGenerator;

	/// <summary>
	/// Drops by two for each removed pair; reaching 0 schedules EndGame.
	/// </summary>
	int cardsLeft;
	int scoreMatch;
	/// <summary>
	/// Kept apart from the saved total so that EndGame can compare this run with the level's best.
	/// </summary>
	int score;

	GameUI gameUI;

	/// <summary>
	/// Counts consecutive matches since the last miss or use of the reveal power; the third one
	/// awards the reveal power.
	/// </summary>
	int piecesMatchOk;
	/// <summary>
	/// Counts consecutive misses, capped at the level's numberOfMisses.
	/// </summary>
	int numberOfMisses;

	public TweenColor timerColorTween;

	/// <summary>
	/// True from the reveal award until the button is used or the level resets. It gates the button
	/// in Update and the bonus in EndGame.
	/// </summary>
	bool gotPowerUpRevealCards=false;

	/// <summary>
	/// Puts every button in its unusable look: rest scale and 0.3 alpha.
	/// </summary>
	void Awake()
	{
		NGUITools.SetActive(revealSmoke,false);
		NGUITools.SetActive(freezeSmoke,false);
		NGUITools.SetActive(burnSmoke,false);


		revealPowerButton.transform.localScale=new Vector3(0.8f,0.8f,0.8f);
		freezeTimePowerButton.transform.localScale=new Vector3(0.7f,0.7f,0.7f);
		equalCardsPowerButton.transform.localScale=new Vector3(0.85f,0.85f,0.85f);

		revealPowerButton.renderer.material.color= new Color(1f,1f,1f,0.3f);
		freezeTimePowerButton.renderer.material.color= new Color(1f,1f,1f,0.3f);
		equalCardsPowerButton.renderer.material.color= new Color(1f,1f,1f,0.3f);

	}


	void Start () 
	{
		
		revealPowerButton.transform.localScale=new Vector3(0.8f,0.8f,0.8f);
		freezeTimePowerButton.transform.localScale=new Vector3(0.7f,0.7f,0.7f);
		equalCardsPowerButton.transform.localScale=new Vector3(0.85f,0.85f,0.85f);

		revealButtonScaleTween.enabled=false;
		revealButtonColorTween.enabled=false;

		freezeButtonScaleTween.enabled=false;
		freezeButtonColorTween.enabled=false;

		burnButtonScaleTween.enabled=false;
		burnButtonColorTween.enabled=false;

		// Objects tagged CardGenerator and GameController must exist when this component starts.
		cardGenerator = GameObject.FindGameObjectWithTag("CardGenerator").GetComponent<CardGenerator>();

		cardsLeft = 
			GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].numberOfCards;
		scoreMatch=
			GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].scorePerMatch;

		gameUI=GameObject.FindGameObjectWithTag("GameController").GetComponent<GameUI>();
		
		// OnDisable removes these same handlers, so the two lists must stay in step.
		gameUI.E_EventGamePause+=PauseGame;
		gameUI.E_EventGameRestart+=RestartGame;
		gameUI.E_EventTimerEnds+=GameLost;
		gameUI.E_EventNewLevelLoaded+=NewLevel;
		gameUI.E_EventGetActualTime+=CheckBonusTime;
		gameUI.E_EventClearCards+=ClearCards;
		gameUI.E_EventInitCards+=InitCards;

		score=0;
		//if level completed before rest level score
		if (GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].levelAlreadyPlayed==true)
		{
			// Keeps the total from before this run, then takes the old best out so the run's
			// points are added onto a base without it. Example: a total of 1000 with a best of 300
			// gives previousScoreLevel 1000 and loadedScore 700.
			GameManager.instance.previousScoreLevel=GameManager.instance.loadedScore;

			GameManager.instance.loadedScore-=GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].scoreLevel;
			if (GameManager.instance.loadedScore<=0)
			{
				GameManager.instance.loadedScore=0;
			}
		}
		else
		{
			GameManager.instance.previousScoreLevel=GameManager.instance.loadedScore;
		}
		
	}
	
	void OnDisable()
	{
		gameUI.E_EventGamePause-=PauseGame;
		gameUI.E_EventGameRestart-=RestartGame;
		gameUI.E_EventTimerEnds-=GameLost;
		gameUI.E_EventNewLevelLoaded-=NewLevel;
		gameUI.E_EventGetActualTime-=CheckBonusTime;
		gameUI.E_EventClearCards-=ClearCards;
		gameUI.E_EventInitCards-=InitCards;
	}

	//initialize cards from generator
	void InitCards()
	{
		// Board setup is left to the generator.
		cardGenerator.InitCards();
		if (GameManager.instance.soundEnabled==true)
		{
			levelStart.Play();
		}
	}
	
	//destroy all cards in generator
	void ClearCards()
	{
		cardGenerator.ClearCards();
	}
	
	//pause/unpause game from pausemenu
	void PauseGame(bool _value)
	{
		gamePaused = _value;
	}
	
	//restart game from pausemenu
	void RestartGame()
	{
		if (GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].levelAlreadyPlayed==true)
		{
			
			// Rewinds to the total saved at level start or at a new best, then removes the best
			// again, the same way Start does.
			GameManager.instance.loadedScore=GameManager.instance.previousScoreLevel;
			
			GameManager.instance.loadedScore-=GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].scoreLevel;
			if (GameManager.instance.loadedScore<=0)
			{
				GameManager.instance.loadedScore=0;
			}
		}
		else
		{
			GameManager.instance.loadedScore=GameManager.instance.previousScoreLevel;
		}
		
		// Clears the run as NewLevel does, but keeps scoreMatch and does not re-award freeze or
		// burn.
		gotPowerUpRevealCards=false;
		
		numberOfMisses=0;
		
		// The match pitch rises 0.1 per pair and starts again at 0.8.
		matchSound.pitch = 0.8f;

		piecesMatchOk=0;
		score=0;
		cardsLeft = 
			GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].numberOfCards;
		gamePaused = true;
		
		NGUITools.SetActive(revealSmoke,false);
	}
	

	//game lost
	void GameLost()
	{
		gamePaused = true;
	}

	//new level/finished win window and popup it
	void NewLevel()
	{
		if (GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].levelAlreadyPlayed==true)
		{
			GameManager.instance.previousScoreLevel=GameManager.instance.loadedScore;
			GameManager.instance.loadedScore-=GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].scoreLevel;
		
			if (GameManager.instance.loadedScore<=0)
			{
				GameManager.instance.loadedScore=0;
			}
		}
		else
		{
			GameManager.instance.previousScoreLevel=GameManager.instance.loadedScore;
		}
		
		
		gotPowerUpRevealCards=false;
		
		// Freeze and burn are awarded here, between levels, once GameManager's star counts reach
		// their thresholds. Setting the flag to false is what lets Update accept the button.
		if (GameManager.instance.GetStarsCollectedFreeze()>=GameManager.instance.numberOfStarsForFreezeTime)
		{
			GameManager.instance.powerFreezeTimeEnabled=false;
			if (GameManager.instance.soundEnabled==true)
			{
				PowerupFreezeSoundCollect.Play();
			}
			NGUITools.SetActive(freezeSmoke,true);
			
			// Grows the button from rest and fades it to full alpha. The end scale, 0.9, is where
			// TweenFreezeButton starts its press animation.
			freezeButtonScaleTween.from = new Vector3(0.7f,0.7f,0.7f);
			freezeButtonScaleTween.to = new Vector3(0.9f,0.9f,0.9f);
			freezeButtonScaleTween.duration = 1f;
			freezeButtonScaleTween.Reset();
			freezeButtonScaleTween.enabled = true;
			
			freezeButtonColorTween.to = new Color(1,1,1,1);
			freezeButtonColorTween.from = new Color(1,1,1,0.3f);
			freezeButtonColorTween.duration = 1f;
			freezeButtonColorTween.Reset();
			freezeButtonColorTween.enabled = true;
		}
		
		if (GameManager.instance.GetStarsCollectedInThreeLevels()>=GameManager.instance.numberOfStarsForDeleteCards)
		{
			GameManager.instance.power2EqualCardsEnabled=false;
			
			if (GameManager.instance.soundEnabled==true)
			{
				PowerupBurnSoundCollect.Play();
			}
			
			NGUITools.SetActive(burnSmoke,true);
			
			// The award ends at 1.15, the start of TweenEqualCardsButton.
			burnButtonScaleTween.from = new Vector3(0.85f,0.85f,0.85f);
			burnButtonScaleTween.to = new Vector3(1.15f,1.15f,1.15f);
			burnButtonScaleTween.duration = 1f;
			burnButtonScaleTween.Reset();
			burnButtonScaleTween.enabled = true;
			
			burnButtonColorTween.to = new Color(1,1,1,1);
			burnButtonColorTween.from = new Color(1,1,1,0.3f);
			burnButtonColorTween.duration = 1f;
			burnButtonColorTween.Reset();
			burnButtonColorTween.enabled = true;
		}
		
		
	
		score=0;
		numberOfMisses=0;
		matchSound.pitch = 0.8f;

		piecesMatchOk=0;
		cardsLeft = 
			GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].numberOfCards;
		// Reread because the level number may have changed.
		scoreMatch=
			GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].scorePerMatch;
		gamePaused = true;
		
		NGUITools.SetActive(revealSmoke,false);
	}

	//check bonus time for additional points when level is completed
	void CheckBonusTime(float timeUsed)
	{
		// Bonus applies only when 0.2 or less of the level time is used.
		if (timeUsed<=0.2f)
		{
			// The bonus goes into both the run score and the saved total.
			score+=bonusScore;
			GameManager.instance.loadedScore+=bonusScore;
			gameUI.gameObject.SendMessage("AddScoreGoodTweenWithMessage",bonusScore,SendMessageOptions.DontRequireReceiver);
		}
	}
	
	//REVEAL CARD 1
	void RevealCardOne()
	{
		// Marking the card in use stops Update from taking it again as the second card.
		matchOne.GetComponent<PieceInUse>().isInUse=true;

		thisShadowPlaneOne=matchOne.transform.parent.FindChild("shadowPlaneCards(Clone)");

		// At speed 2 the reveal clip plays in half its length.
		matchOne.animation["reveal"].speed=2f;
		matchOne.animation.Play("reveal");
		if (GameManager.instance.soundEnabled==true)
		{
			cardFlipUpSound.Play();
		}
	}
	
	//REVEAL CARD 2
	IEnumerator RevealCardTwo()
	{
		// Input stays blocked until this coroutine has judged the pair.
		gamePaused=true;
		
		matchTwo.GetComponent<PieceInUse>().isInUse=true;
		
		thisShadowPlaneTwo=matchTwo.transform.parent.FindChild("shadowPlaneCards(Clone)");
		
		matchTwo.animation["reveal"].speed=2f;
		matchTwo.animation.Play("reveal");
		if (GameManager.instance.soundEnabled==true)
		{
			cardFlipUpSound.Play();
		}
		
		yield return new WaitForSeconds(0.1f);
		yield return new WaitForSeconds(matchTwo.animation.clip.length);
		
		
		// Two cards match when their GameObject names are equal.
		if (matchOne.name==matchTwo.name)
		{
			// On the last pair only levelEnd plays, not the match sound; the pair is still counted here.
			if (cardsLeft!=2)
			{
				if (GameManager.instance.soundEnabled==true)
				{
					matchSound.Play();
				}
			}
			
			// The pitch is never lowered on a miss; only NewLevel and RestartGame reset it.
			matchSound.pitch+=0.1f;
			
			cardGenerator.DestroyCardsSelected(matchOne.GetComponent<CardID>().thisCardID);
			cardGenerator.DestroyCardsSelected(matchTwo.GetComponent<CardID>().thisCardID);
			
			// cardsLeft drops here, after the last-pair check above, so a board of 2 reaches 0 on
			// this pair.
			ReduceCardsAndIncreaseScore();
			piecesMatchOk++;
			
			gamePaused=false;
			
			numberOfMisses=0;
			
			if (cardsLeft==0)
			{
				if (GameManager.instance.soundEnabled==true)
				{
					levelEnd.Play();
				}
				// EndGame is run by name 0.1 s later.
				Invoke("EndGame",0.1f);
			}
			else
			{
				// Only the third consecutive match awards the reveal power, and only when it isn't
				// already held; later matches in the same streak do nothing.
				switch(piecesMatchOk)
				{
					case 3:
						if (gotPowerUpRevealCards==false)
						{
							gotPowerUpRevealCards=true;
							if (GameManager.instance.soundEnabled==true)
							{
								PowerupRevealSoundCollect.Play();
							}
							NGUITools.SetActive(revealSmoke,true);
							
							// The award ends at 1.1, the start of TweenFlipCardsButton.
							revealButtonScaleTween.from = new Vector3(0.8f,0.8f,0.8f);
							revealButtonScaleTween.to = new Vector3(1.1f,1.1f,1.1f);
							revealButtonScaleTween.duration = 1f;
							revealButtonScaleTween.Reset();
							revealButtonScaleTween.enabled = true;
							
							revealButtonColorTween.to = new Color(1,1,1,1);
							revealButtonColorTween.from = new Color(1,1,1,0.3f);
							revealButtonColorTween.duration = 1f;
							revealButtonColorTween.Reset();
							revealButtonColorTween.enabled = true;
						}
					break;
				}
			}
		}
		else
		{
			yield return new WaitForSeconds(0.1f);
			
			matchOne.animation["hide"].speed=2f;
			matchTwo.animation["hide"].speed=2f;
			matchOne.animation.Play("hide");
			matchTwo.animation.Play("hide");
			
			if (GameManager.instance.soundEnabled==true)
			{
				cardFlipDownSound.Play();
			}
			// The hide clip plays at speed 2, so half its length is the time the flip takes before
			// the cards become selectable again.
			yield return new WaitForSeconds(matchTwo.animation["hide"].length*0.5f);
			
			matchOne.GetComponent<PieceInUse>().isInUse=false;
			matchTwo.GetComponent<PieceInUse>().isInUse=false;
			
			// Re-showing the shadow planes and clearing isInUse above return both cards to play.
			thisShadowPlaneOne.renderer.enabled=true;
			thisShadowPlaneTwo.renderer.enabled=true;

			// A miss breaks the streak toward the reveal power.
			piecesMatchOk=0;
			gamePaused=false;

			// On a game-over level, reaching the limit sends GameOver. Otherwise it sends
			// timeFailedMatch, flashes the timer and restarts the count. Example, limit 3 on a
			// timed level: the 2nd miss costs points below, and the 3rd costs time and resets the
			// count to 0.
			if (GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].isGameOverOnMiss==true)
			{
				if (numberOfMisses<GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].numberOfMisses)
				{
					numberOfMisses++;
				}
				if (numberOfMisses==GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].numberOfMisses)
				{
					gameUI.gameObject.SendMessage("GameOver",0,SendMessageOptions.DontRequireReceiver);
				}
			}
			else if 
				(GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].isGameOverOnMiss==false)
			{
				
				if (numberOfMisses<GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].numberOfMisses)
				{
					numberOfMisses++;
				}
				if (numberOfMisses==
				    GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].numberOfMisses)
				{
					gameUI.gameObject.SendMessage("RecalculateNewBonusTime",timeFailedMatch,SendMessageOptions.DontRequireReceiver);
					if (GameManager.instance.soundEnabled==true)
					{
						timerLose.Play();
					}


					StartCoroutine(animateTimer());
					
					numberOfMisses=0;
				}
			}
			
			// This runs after the limit handling, so a count just reset to 0 skips it. The run
			// score and the saved total are each floored at 0 on their own.
			if (numberOfMisses==missesToDecreasePoints)
			{
				//lose score//show score lose on glass
				score-=scoreFailedMatch;

				if (GameManager.instance.soundEnabled==true)
				{
					scoreLose.Play();
				}

				if (score<=0)
				{
					score=0;
				}
				GameManager.instance.loadedScore-=scoreFailedMatch;
				if (GameManager.instance.loadedScore<=0)
				{
					GameManager.instance.loadedScore=0;
				}
				
				gameUI.gameObject.SendMessage("AddScoreBadTweenWithMessage",scoreFailedMatch,SendMessageOptions.DontRequireReceiver);
			}
			
		}
		
		// Clearing both picks lets the next click start a new pair.
		if (matchOne!=null)
		{
			matchOne=null;
		}
		
		if (matchTwo!=null)
		{
			matchTwo=null;
		}
	}

/// <summary>
/// Flashes the timer back and forth between white and a red tint for 0.4 s. It then eases the timer
/// over 0.2 s to FreezeTime's tint while PowerupFreezeBool is set, or to white otherwise.
/// </summary>
IEnumerator animateTimer()
{
	timerColorTween.to = new Color(1f,0.4392157f,0.4392157f,1);
	timerColorTween.from = new Color(1,1,1,1);
	timerColorTween.duration = 0.1f;
	timerColorTween.style = UITweener.Style.PingPong;
	timerColorTween.callWhenFinished = string.Empty;									
	timerColorTween.Reset();
	timerColorTween.enabled = true;
	
	yield return new WaitForSeconds(0.4f);
	
	timerColorTween.from = new Color(1f,0.4392157f,0.4392157f,1);
	if (PowerupFreezeBool==true)
	{
		timerColorTween.to = new Color(0.34509805f,0.5882353f,1f,1);
	}
	else
	{
		timerColorTween.to = new Color(1,1,1,1);
	}
	timerColorTween.duration = 0.2f;
	timerColorTween.style = UITweener.Style.Once;
	timerColorTween.callWhenFinished = string.Empty;									
	timerColorTween.Reset();
	timerColorTween.enabled = true;
	}

	//re calculate card quantity and score
	void ReduceCardsAndIncreaseScore()
	{	
		// Used for real matches and for the burn power, which credits a pair before removing a
		// card.
		cardsLeft = cardsLeft - 2;
		score+=scoreMatch;
		GameManager.instance.loadedScore+=scoreMatch;
		
		gameUI.gameObject.SendMessage("AddScoreGoodTweenWithMessage",scoreMatch,SendMessageOptions.DontRequireReceiver);
	}
	
	//POWER: 1
	void UsePowerToRevealCards()
	{
		// FlipAllCards runs by name 0.3 s later; meanwhile input is paused and GameUI is told to
		// pause for the bonus.
		Invoke("FlipAllCards",0.3f);
		if (GameManager.instance.soundEnabled==true)
		{
			PowerupRevealSound.Play();
		}
		if (GameManager.instance.soundEnabled==true)
		{
			PowerupRevealSoundReversed.Play(120200);
		}
		
		// Using the power restarts the streak and spends it, so it can neither be pressed again
		// nor earn bonusRevealPower.
		piecesMatchOk=0;
		gamePaused=true;
		
		gameUI.gameObject.SendMessage("PauseGameForBonus",0,SendMessageOptions.DontRequireReceiver);
		gotPowerUpRevealCards=false;
		
		NGUITools.SetActive(revealSmoke,false);
	}
	
	//reveal all cards
	void FlipAllCards()
	{
		// The reveal behaviour lives in CardRevealBonus; this method only attaches it to each
		// available card.
		List<GameObject> availableCards = cardGenerator.ReturnAvailableCards();
		
		for (int x = 0; x < availableCards.Count; x++) 
		{
			availableCards[x].AddComponent<CardRevealBonus>();
		}
	}
	
	//POWER: 2
	void DestroyTwoCardsMatch()
	{
		// True marks burn as spent, so Update ignores the button until NewLevel sets it false
		// again; the three-level star count restarts.
		GameManager.instance.power2EqualCardsEnabled=true;
		GameManager.instance.ResetAchievedStars3Levels();
		PowerupBurnBool=true;
		if (GameManager.instance.soundEnabled==true)
		{
			PowerupBurnSound.Play();
		}
		NGUITools.SetActive(burnSmoke,false);
		
		// The pair is credited before a card is chosen, so cardsLeft already counts the removal.
		ReduceCardsAndIncreaseScore();
		
		//load cards on array
		List<GameObject> availableCards = cardGenerator.ReturnAvailableCards();
		int[] ids = new int[availableCards.Count];
		
		for (int x = 0; x < availableCards.Count; x++) {
			ids[x] = availableCards[x].GetComponent<CardID>().thisCardID;
		}
		
		//select one card randomly
		int randomCard = Random.Range (0, ids.Length); 
		cardGenerator.DestroyCardsSelected(ids[randomCard]);
		
		// Burning the last pair ends the level like a final match, but without the levelEnd sound.
		if (cardsLeft==0)
		{
			Invoke("EndGame",0.1f);
		}
	}

	//POWER: 3
	void FreezeTime()
	{

		// As with burn, true marks freeze as spent; GameUI handles the FreezeTime message sent
		// below.
		GameManager.instance.powerFreezeTimeEnabled=true;
		GameManager.instance.ResetAchievedStarsFreezeTime();

		PowerupFreezeBool=true;
		if (GameManager.instance.soundEnabled==true)
		{
			PowerupFreezeSound.Play();
		}

		// unfreezeTimer runs the reverse of this tint.
		timerColorTween.to = new Color(0.34509805f,0.5882353f,1f,1);
		timerColorTween.from = new Color(1,1,1,1);
		timerColorTween.duration = 0.5f;
		timerColorTween.style = UITweener.Style.Once;
		timerColorTween.callWhenFinished = string.Empty;									
		timerColorTween.Reset();
		timerColorTween.enabled = true;



		gameUI.gameObject.SendMessage("FreezeTime",0,SendMessageOptions.DontRequireReceiver);

		NGUITools.SetActive(freezeSmoke,false);
	}

/// <summary>
/// Reverses FreezeTime's timer tint, back to white over 0.5 s.
/// </summary>
public void unfreezeTimer()
{


	timerColorTween.from = new Color(0.34509805f,0.5882353f,1f,1);
	timerColorTween.to = new Color(1,1,1,1);
	timerColorTween.duration = 0.5f;
	timerColorTween.style = UITweener.Style.Once;
	timerColorTween.callWhenFinished = string.Empty;									
	timerColorTween.Reset();
	timerColorTween.enabled = true;
}


	//level finished, add rest of score
	void EndGame()
	{
		// The unused reveal bonus is added first, so the best-score comparison includes it.
		if (gotPowerUpRevealCards)
		{
			score+=bonusRevealPower;
			GameManager.instance.loadedScore+=bonusRevealPower;
			gameUI.gameObject.SendMessage("AddScoreGoodTweenWithMessage",bonusRevealPower,SendMessageOptions.DontRequireReceiver);
		}

		gameUI.gameObject.SendMessage("GetLevelTime",0,SendMessageOptions.DontRequireReceiver);
		
		// On a replay, the run replaces the best only when it is higher. Example: total 1000, best
		// 300. A run of 400 gives 700 + 400 = 1100 and a best of 400, while a run of 200 restores
		// 1000. An equal run hits neither branch and keeps the accumulated loadedScore.
		if (GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].levelAlreadyPlayed==true)
		{
			if (score<GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].scoreLevel)
			{
				GameManager.instance.loadedScore=GameManager.instance.previousScoreLevel;
			}
			else if (score>GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].scoreLevel)
			{
				// The new best takes the old best's place in the total.
				GameManager.instance.loadedScore=GameManager.instance.previousScoreLevel-GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].scoreLevel;
				GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].scoreLevel=score;
				GameManager.instance.loadedScore+=score;
				GameManager.instance.previousScoreLevel=GameManager.instance.loadedScore;
			}
		}
		else if (GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].levelAlreadyPlayed==false)
		{
			// A first play stores the run as the best; its points are already in loadedScore.
			GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].scoreLevel=score;
			GameManager.instance.previousScoreLevel=GameManager.instance.loadedScore;
		}
		
		// cardsLeft moves off 0 and only drops by even steps, so the cardsLeft==0 checks cannot
		// fire again until NewLevel or RestartGame reloads it.
		cardsLeft=999;
		gamePaused=true;
		
		GameWon();
	}
	
	//release level completed
	void GameWon()
	{
		gameUI.gameObject.SendMessage("LevelCompleted",0,SendMessageOptions.DontRequireReceiver);
	}

	
	void Update () 
	{
		// One ray is tested against the card layer and then the button layer.
		if (gamePaused==false)
		{
			if (Input.GetMouseButtonDown(0))
			{
				
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				if(Physics.Raycast(ray, out hit, 100, layerMaskCards))//layerMaskCards, when mask makes card layer untouchable
				{
					
					//get first card
					if(matchOne==null && !hit.collider.gameObject.GetComponent<PieceInUse>().isInUse)
					{
						matchOne=hit.transform.gameObject;
						RevealCardOne();
					}
					//get second card
					else
					{
						if (!hit.collider.gameObject.GetComponent<PieceInUse>().isInUse)
						{
							matchTwo=hit.transform.gameObject;
							StartCoroutine(RevealCardTwo());
						}
					}
				}

				if(Physics.Raycast(ray, out hit, 100, layerMaskPowerUpButtons))
				{
					// Reveal is gated by this class's own flag, while freeze and burn use
					// GameManager flags where false means available.
					if(hit.collider.gameObject==revealPowerButton)
					{
						if (gotPowerUpRevealCards==true)
						{
							TweenFlipCardsButton();
							UsePowerToRevealCards();
						}
						
					}
					if(hit.collider.gameObject==freezeTimePowerButton)
					{
						if (GameManager.instance.powerFreezeTimeEnabled==false)
						{
							TweenFreezeButton();
							FreezeTime();
						}
					}
					if(hit.collider.gameObject==equalCardsPowerButton)
					{
						if (GameManager.instance.power2EqualCardsEnabled==false)
						{
							TweenEqualCardsButton();
							DestroyTwoCardsMatch();
						}
					}
					
				}
			}
		}
	}


/// <summary>
/// Runs by name when TweenEqualCardsButton finishes. It shrinks the button from its peak to rest
/// and fades it to 0.3, clearing the callback so the chain stops here.
/// </summary>
void RestoreEqualCardsButton()
{
	
	burnButtonScaleTween.from = new Vector3(1.25f,1.25f,1.25f);
	burnButtonScaleTween.to = new Vector3(0.85f,0.85f,0.85f);
	burnButtonScaleTween.duration = 0.3f;
	burnButtonScaleTween.callWhenFinished = string.Empty;
	burnButtonScaleTween.Reset();
	burnButtonScaleTween.enabled = true;
	
	burnButtonColorTween.from = new Color(1,1,1,1);
	burnButtonColorTween.to = new Color(1,1,1,0.3f);
	burnButtonColorTween.duration = 0.3f;
	burnButtonColorTween.Reset();
	burnButtonColorTween.enabled = true;

}


/// <summary>
/// The press animation grows the button from its award size to a peak, then hands off to
/// RestoreEqualCardsButton.
/// </summary>
void TweenEqualCardsButton()
{
	burnButtonScaleTween.from = new Vector3(1.15f,1.15f,1.15f);
	burnButtonScaleTween.to = new Vector3(1.25f,1.25f,1.25f);
	burnButtonScaleTween.duration = 0.3f;
	burnButtonScaleTween.Reset();
	burnButtonScaleTween.callWhenFinished = "RestoreEqualCardsButton";
	burnButtonScaleTween.enabled = true;
}


/// <summary>
/// The second half of the reveal press animation, back to rest and 0.3 alpha.
/// </summary>
void RestoreFlipCardsButton()
{
	revealButtonScaleTween.from = new Vector3(1.2f,1.2f,1.2f);
	revealButtonScaleTween.to = new Vector3(0.8f,0.8f,0.8f);
	revealButtonScaleTween.duration = 0.3f;
	revealButtonScaleTween.callWhenFinished = string.Empty;
	revealButtonScaleTween.Reset();
	revealButtonScaleTween.enabled = true;
	
	revealButtonColorTween.from = new Color(1,1,1,1);
	revealButtonColorTween.to = new Color(1,1,1,0.3f);
	revealButtonColorTween.duration = 0.3f;
	revealButtonColorTween.Reset();
	revealButtonColorTween.enabled = true;
}
/// <summary>
/// Goes from the award size to a peak, then runs RestoreFlipCardsButton.
/// </summary>
void TweenFlipCardsButton()
{
	revealButtonScaleTween.from = new Vector3(1.1f,1.1f,1.1f);
	revealButtonScaleTween.to = new Vector3(1.2f,1.2f,1.2f);
	revealButtonScaleTween.duration = 0.3f;
	revealButtonScaleTween.Reset();
	
	revealButtonScaleTween.callWhenFinished = "RestoreFlipCardsButton";

	revealButtonScaleTween.enabled = true;
}
/// <summary>
/// The second half of the freeze press animation, back to rest and 0.3 alpha.
/// </summary>
void RestoreFreezeButton()
{
	freezeButtonScaleTween.from = new Vector3(1f,1f,1f);
	freezeButtonScaleTween.to = new Vector3(0.7f,0.7f,0.7f);
	freezeButtonScaleTween.duration = 0.3f;
	freezeButtonScaleTween.callWhenFinished = string.Empty;
	freezeButtonScaleTween.Reset();
	freezeButtonScaleTween.enabled = true;

	freezeButtonColorTween.from = new Color(1,1,1,1);
	freezeButtonColorTween.to = new Color(1,1,1,0.3f);
	freezeButtonColorTween.duration = 0.3f;
	freezeButtonColorTween.Reset();
	freezeButtonColorTween.enabled = true;
}


/// <summary>
/// Goes from the award size to a peak, then runs RestoreFreezeButton.
/// </summary>
void TweenFreezeButton()
{
	freezeButtonScaleTween.from = new Vector3(0.9f,0.9f,0.9f);
	freezeButtonScaleTween.to = new Vector3(1f,1f,1f);
	freezeButtonScaleTween.duration = 0.3f;
	freezeButtonScaleTween.Reset();
	freezeButtonScaleTween.callWhenFinished = "RestoreFreezeButton";

		freezeButtonScaleTween.enabled = true;
}
}
