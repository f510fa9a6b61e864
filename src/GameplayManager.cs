/*
 * Runs one round of play for a level. Init clears the previous round, reads the difficulty and its
 * star thresholds, finds the critters and the side objective. Activate then starts play, and
 * Update drives the hidden-critter cycle only while the round is active. Points reach the total
 * through AddScore, either directly, per customer, or through EarnBonus. Each addition rechecks
 * the star thresholds and, when effects are on, flies coins and stars to the HUD. FinishGameplay
 * stops play, grants the level-end cleanliness bonus unless the round was interrupted, halts the
 * operatives and takes the coin results from M.PP.HandleScore.
 */
using System.Collections.Generic;
using Firebase;
using UnityEngine;
using Random = UnityEngine.Random;

public class GameplayManager : MonoBehaviour {
	
	/// <summary>
	/// Each bonus passes one of these values to M.EM.OnBonusEarned; in this class only Critter,
	/// AllClean and InARow are raised.
	/// </summary>
	public enum BonusType {
		Critter,
		AllClean,
		FullOrder,
		Combo,
		QuickService,
		InARow
	}
	
	public SideObjective currentSideObjective;
	
	// MAIN
	private bool _active;
	public bool IsActive {
		get {
			return _active;
		}
	}

	#region TALLYING
	// TALLYING
	private bool[] _coinsEarned = new bool[5];
	/// <summary>
	/// Holds five flags indexed by the *_DIAMOND_INDEX constants below. FinishGameplay replaces the
	/// array with the result of M.PP.HandleScore, and Clear resets it to all false.
	/// </summary>
	public bool[] CoinsEarned {
		get {
			return _coinsEarned;
		}
	}
	public int score;
	/// <summary>
	/// These are set only by SetupStarTresholds, and Clear does not reset them.
	/// </summary>
	public int star1Treshold;
	public int star2Treshold;
	public int star3Treshold;
	/// <summary>
	/// Counts thresholds crossed, from 0 to 3, always in order; CheckStars compares only the next
	/// one.
	/// </summary>
	public int starsReached;
	#endregion

	#region INTERRUPTION
	// INTERRUPTION HANDLING
	private GameObject _levelObject;
	private bool _interrupted;
	public bool Interrupted {
		get {
			return _interrupted;
		}
	}
	#endregion

	#region SERIES
	// SERIES HANDLING
	private OperativeTarget.InteractionType _seriesType;
	/// <summary>
	/// Counts interactions of _seriesType in the current run; it goes back to 0 when the type
	/// changes.
	/// </summary>
	private int _seriesCounter;
	#endregion

	public bool seenSummary;

	#region CURRENCY
	/// <summary>
	/// These are indices into CoinsEarned, so each must stay below its length of 5.
	/// </summary>
	public const int STAR_1_DIAMOND_INDEX = 0;
	public const int STAR_2_DIAMOND_INDEX = 1;
	public const int STAR_3_DIAMOND_INDEX = 2;
	public const int CRITTER_DIAMOND_INDEX = 3;
	public const int SIDE_OBJECTIVE_DIAMOND_INDEX = 4;

	public int CoinsCount {
		get {
			return _coinsCount;
		}
	}
	private int _coinsCount;
	#endregion

	#region BONUS CHECKS
	/// <summary>
	/// The All Clean bonus needs at least one cleaning, so a level where nothing was cleaned earns
	/// none even if every target is clean.
	/// </summary>
	private bool _anythingWasCleaned;
	#endregion

	#region CRITTER HIDING HANDLING
	private Critter[] _critters;
	private List<Critter> enabledCritters;
	private Critter _currentCritter;
	/// <summary>
	/// Seconds since the current critter last changed visibility; it is reset to 0 on every switch.
	/// </summary>
	private float _critterTimer;
	/// <summary>
	/// While this is positive, CritterUpdate only counts it down and the critter cycle pauses.
	/// </summary>
	private float _critterDelayTimer;
	private bool _critterFound;
	/// <summary>
	/// _instantShow makes the next hidden critter appear without waiting and is cleared after that
	/// first show; _dontHide keeps a shown critter visible.
	/// </summary>
	private bool _instantShow;
	private bool _dontHide;
	#endregion

	public int currentDifficulty;
	
	
	// INIT & SETUP
	public void Init() {
		// Clear must run first, while _currentCritter and currentSideObjective still refer to the
		// old round, so they get hidden and cleared before being replaced. The difficulty must be
		// read before the thresholds, and CritterInit must run before CritterSetup, because the
		// setup filters _critters.
		Clear();
		_levelObject = M.MM.levelObject;
		
		currentDifficulty = M.PP.GetCurrentDifficulty();
		SetupStarTresholds();
		
		CritterInit();
		
		if (M.MM.CritterSheet != null) {
			CritterSetup(M.MM.CritterSheet.Enabled);
		}

		if (_levelObject != null) {
			currentSideObjective = _levelObject.GetComponentInChildren<SideObjective>();
		}
	}
	
	
	// CRITTER HANDLING
	public bool CritterFound {
		get {
			return _critterFound;
		}
	}
	private void CritterInit() {
		_critters = FindObjectsOfType<Critter>();
		foreach (Critter c in _critters) {
			c.Init();
		}
	}
	/// <summary>
	/// Splits on single spaces and matches the parts against GameObject names, so "A B" enables the
	/// critters named A and B. Duplicate parts collapse in the set.
	/// </summary>
	public void CritterSetup(string list, bool instantShow = false, bool dontHide = false) {
		HashSet<string> enabledCritters = new HashSet<string>(list.Split(' '));
		CritterSetup(enabledCritters, instantShow, dontHide);
	}
	public void CritterSetup(string[] list, bool instantShow = false, bool dontHide = false) {
		HashSet<string> enabledCritters = new HashSet<string>(list);
		CritterSetup(enabledCritters, instantShow, dontHide);
	}
	/// <summary>
	/// Random.Range with ints excludes the upper bound, so any enabled critter can be picked. If no
	/// name matches, _currentCritter keeps its previous value.
	/// </summary>
	public void CritterSetup(HashSet<string> list, bool instantShow = false, bool dontHide = false) {
		_instantShow = instantShow;
		_dontHide = dontHide;
		
		enabledCritters = new List<Critter>();
		
		foreach (Critter c in _critters) {
			if (list.Contains(c.name)) {
				enabledCritters.Add(c);
			}
		}
		if (enabledCritters.Count > 0) {
			_currentCritter = enabledCritters[Random.Range(0, enabledCritters.Count)];
		}
		
	}
	/// <summary>
	/// Runs at most once per round. It hides the critter, grants the bonus, then flies the
	/// difficulty's critter sprite from the critter to the HUD. The found event fires only when
	/// that flight lands.
	/// </summary>
	public void OnCritterClicked() {
		if (_critterFound)
			return;
		
		_critterFound = true;
		if (_currentCritter != null) {
			_currentCritter.Show(false, true);
		}
		EarnBonus(BonusType.Critter, "Critter Found", (int)M.BM.CritterBonus, 1, _currentCritter.gameObject);

		Vector3 HUDCritterPointPosition = M.UI.gamePlayMenu.currentHUD.GetComponent<HUD>().GetCritterPosition();
		Vector3 critterPosition = _currentCritter.transform.position;

		Sprite critterSprite = M.UI.GetDifficultyCritterSprite(currentDifficulty);
		
		M.UI.flyingCanvas.FlyItem(
			M.UI.flyingCanvas._prefab,
			FlyingCanvas.FlyingObjectType.Item,
			new Vector3(critterPosition.x, critterPosition.y, 0),
			HUDCritterPointPosition,
			critterSprite,
			() => {
				M.EM.OnCritterFound(M.LM.LevelID);
			}
		);
	}

	public void CritterUpdate() {
		
		if (_critterDelayTimer > 0) {
			_critterDelayTimer -= Time.deltaTime;
			return;
		}
		
		if (!_critterFound && _currentCritter != null) {
			CritterManage();

		}
	}
	
	/// <summary>
	/// Cycles critters. Suppose CritterHideTime is 2 and CritterShowTime is 4: a hidden critter
	/// appears after 2 s and stays 4 s. Then a new random critter, possibly the same one, is chosen
	/// while hidden, and it appears 2 s later.
	/// </summary>
	private void CritterManage() {
		_critterTimer += Time.deltaTime;

		if (_currentCritter.visible && _critterTimer >= M.BM.CritterShowTime && !_dontHide) {
			_critterTimer = 0;
			_currentCritter.Show(false);
			_currentCritter = enabledCritters[Random.Range(0, enabledCritters.Count)];
		}
		else if (!_currentCritter.visible) {
			if (_critterTimer >= M.BM.CritterHideTime || _instantShow) {
				_instantShow = false;
				_critterTimer = 0;
				_currentCritter.Show(true);
				M.EM.OnCritterShowed();
			}
		}
	}
	
	
	// MAIN GAMEPLAY HANDLING
	private void Update() {
		// Critters only move while the round is active.
		if (!_active) {
			return;
		}
		CritterUpdate();
	}
	public void Activate() {
		_active = true;
		
		if (currentSideObjective != null) {
			currentSideObjective.Init();
		}

		// Places a popup 0.65 units above each item listed in M.LM.newItems.
		Item[] itemsInLevel = FindObjectsOfType<Item>();
		foreach (Item i in itemsInLevel) {
			if (M.LM.newItems.Contains(i.name)) {
				GameObject newItemPopup = GameObject.Instantiate(M.UI.newItemPopupPrefab, i.transform.parent);
				
				newItemPopup.GetComponentInChildren<UnityEngine.UI.Text>().text = M.LANG["ui_new_item"];
				Vector3 itemPos = i.transform.position;
				newItemPopup.transform.position = new Vector3(itemPos.x, itemPos.y + 0.65f, 0);
			}
		}
		
		foreach (Stageable s in M.LM.stageables) {
			s.Init();
		}
	}
	
	// SCORE
	public void AddScore(int score, GameObject scoreSource = null, bool showLabel = true) {
		// The active HUD receives the added amount, not the new total.
		if (M.UI.gamePlayMenu.hudHorizontal.gameObject.activeSelf) {
			M.UI.gamePlayMenu.hudHorizontal.UpdateScoreLabel(score);
		}
		else if (M.UI.gamePlayMenu.hudVertical.gameObject.activeSelf) {
			M.UI.gamePlayMenu.hudVertical.UpdateScoreLabel(score);
		}

		// The parameter shadows the field, so this.score is the running total.
		this.score += score;
		M.DM.Log($"Added {score} score. Total score is {this.score}");
		CheckStars();
		
		// START - COIN VFX
		Vector3 givenSourcePosition;
		if (scoreSource != null) {
			givenSourcePosition = scoreSource.transform.position;
		}
		else {
			// Without a source, coins fly from the world origin.
			givenSourcePosition = new Vector3(0,0,0);
		}
		Vector3 HUDProgressBarDestination = M.UI.gamePlayMenu.currentHUD.GetComponent<HUD>().GetProgressBarEndPosition();

		if (_useVFX) {
			M.UI.flyingCanvas.FlyItem(
				M.UI.flyingCanvas._prefab,
				FlyingCanvas.FlyingObjectType.Coin,
				new Vector3(givenSourcePosition.x, givenSourcePosition.y, 0),
				HUDProgressBarDestination,
				M.UI.coinSprites,
				null,
				FlyingObject.FadeType.None,
				true
			);
		}
		// COIN VFX - END

		BubbleSpeaker givenSource = null;
		if (scoreSource != null) {
			givenSource = scoreSource.GetComponent<BubbleSpeaker>();
		}

		if (givenSource != null && showLabel) {
			M.UI.scoreLabelCanvas.ShowScoreLabel(givenSource, score);
		}
		
		M.EM.OnScoreAdded(score);
	}
	
	public void AddScore(Customer cust) {
		AddScore(GetCustomerValue(cust), cust.gameObject);
	}
	/// <summary>
	/// The heart part adds whole hearts times ScorePerHeart, plus the fraction scaled over the
	/// heart threshold span and clamped to it. Take a span of 0.5, ScorePerHeart 100 and
	/// satisfaction 2.3: that gives 200 + (0.3/0.5)*100 = 260.
	/// </summary>
	private int GetCustomerValue(Customer cust) {
		int value = 0;
		float multiplier = 1f;
		float multIncrease = M.BM.OrderSequenceScoreMultiplierIncrement;

		foreach (Order o in cust.orders) {
		
			// Each order's base is its own OrderSize times ScorePerItem, truncated, then scaled
			// by a multiplier that grows by the increment per order. With base 10 and increment
			// 0.5, three orders give 10 + 15 + 20 = 45.
			int tempScore = (int)(o.OrderSize * M.BM.ScorePerItem);
			tempScore = Mathf.CeilToInt(tempScore*multiplier);
			value += tempScore;
			multiplier += multIncrease;
		}
		
		int hearts = (int) cust.satisfaction;
		value += (int)(hearts * M.BM.ScorePerHeart);
		
		var temp = cust.satisfaction - hearts;
		float t = (Bubble.heartMaxThreshold - Bubble.heartMinThreshold);
		var ratio = Mathf.Clamp(temp, 0, t) / t;
		
		value += (int)(ratio * M.BM.ScorePerHeart);
		
		return value;
	}
	
	/// <summary>
	/// int.Parse throws on non-numeric level data. A difficulty outside 0–2 leaves the thresholds
	/// as they were.
	/// </summary>
	private void SetupStarTresholds() {
		switch ( currentDifficulty ) {
			case 0:
				star1Treshold = int.Parse(M.LM.levelData.star1Easy);
				star2Treshold = int.Parse(M.LM.levelData.star2Easy);
				star3Treshold = int.Parse(M.LM.levelData.star3Easy);
				M.DM.Log("Set star tresholds for easy difficulty");
				break;
			case 1:
				star1Treshold = int.Parse(M.LM.levelData.star1Medium);
				star2Treshold = int.Parse(M.LM.levelData.star2Medium);
				star3Treshold = int.Parse(M.LM.levelData.star3Medium);
				M.DM.Log("Set star tresholds for medium difficulty");
				break;
			case 2:
				star1Treshold = int.Parse(M.LM.levelData.star1Hard);
				star2Treshold = int.Parse(M.LM.levelData.star2Hard);
				star3Treshold = int.Parse(M.LM.levelData.star3Hard);
				M.DM.Log("Set star tresholds for hard difficulty");
				break;
		}
		
		M.DM.Log($"Star tresholds: S1: {star1Treshold} | S2: {star2Treshold} | S3: {star3Treshold}");
	}
	
	// STARS
	private void CheckStars() {
		// ReachStar calls back here, so one large addition can cross several thresholds. With
		// thresholds 100/200/300, going from 0 to 250 reaches two stars. The recursion stops at 3
		// because no clause matches.
		if (
			(starsReached == 0 && score >= star1Treshold) ||
			(starsReached == 1 && score >= star2Treshold) ||
			(starsReached == 2 && score >= star3Treshold)) {
			ReachStar();
		}
	}
	private void ReachStar() {
		starsReached += 1;
		// The callback uses this copy, because starsReached may grow again before the flight
		// lands.
		int tempStarsReached = starsReached;

		if (_useVFX) {
			Vector3 HUDStarDestination = Vector3.zero;
			Vector3 starSource = transform.position;
			HUD currentHUD = M.UI.gamePlayMenu.currentHUD.GetComponent<HUD>();

			#region starDestinations
			if (starsReached == 1) {
				HUDStarDestination = currentHUD.star1Image.transform.position;
			}

			if (starsReached == 2) {
				HUDStarDestination = currentHUD.star2Image.transform.position;
			}

			if (starsReached == 3) {
				HUDStarDestination = currentHUD.star3Image.transform.position;
			}
			#endregion

			Sprite difficultyStar = M.UI.GetDifficultyStarSprite(M.GM.currentDifficulty);

			M.UI.flyingCanvas.FlyItem(
				M.UI.flyingCanvas.starPrefab,
				FlyingCanvas.FlyingObjectType.Star,
				starSource,
				HUDStarDestination,
				difficultyStar,
				() => {
					currentHUD.DisplayStar(tempStarsReached);
				}
			);
		}

		M.EM.OnStarReached(starsReached);
		CheckStars();
	}
	
	// FINISH
	public void FinishGameplay(string levelName, bool interrupted = false) {
		// The bonus check runs before HandleScore so that All Clean counts in the stored score.
		// Dirty targets are reset only afterwards, because the check reads their dirt. The
		// critter's second Show argument is true only on a normal finish.
		if (interrupted) {
			SetAsInterrupted();
		}

		_active = false;

		if (_currentCritter != null) {
			_currentCritter.Show(false, !interrupted);
		}

		if (!interrupted) {
			CheckLevelEndBonuses();
		}

		if (currentSideObjective != null && !currentSideObjective.IsComplete) {
			currentSideObjective.Complete(currentSideObjective.succeedAtTimelineEnd);
		}

		if (interrupted) {
			M.UI.gamePlayMenu.objectives.Hide();
		}
		else {
			// On a normal finish the objectives panel stays visible for one more second.
			M.UI.gamePlayMenu.objectives.Invoke("HideObjective", 1f);
		}

		HaltOperatives();
		_coinsEarned = M.PP.HandleScore(levelName, out _coinsCount);

		foreach (OrderTarget ot in M.LM.orderTargetsOnScene) {
			if (ot.cleanable && ot.isDirty) {
				ot.SetDirty(false);
			}
		}
	}
	/// <summary>
	/// AddScore is called with showLabel false so that only this labelled message appears. Without
	/// a source, the label falls back to this object's BubbleSpeaker, and it shows only when
	/// effects are on.
	/// </summary>
	public void EarnBonus(BonusType bonusType, string message, int score, int seriesSize = 1, GameObject bonusSource = null) {
		M.DM.Log($"Earned bonus: {message} + {score}");
		AddScore(score, bonusSource, false);
		M.EM.OnBonusEarned(bonusType, seriesSize);

		BubbleSpeaker givenSource = null;
		if (bonusSource != null) {
			givenSource = bonusSource.GetComponent<BubbleSpeaker>();
		} else {
			givenSource = GetComponent<BubbleSpeaker>();
		}

		if (givenSource != null && _useVFX) {
			M.UI.scoreLabelCanvas.ShowScoreLabel(givenSource, score, message);
		}
	}
	public void SetAsInterrupted() {
		_interrupted = true;
	}
	private void CheckLevelEndBonuses() {
		// A non-cleanable point always passes. TrueForAll on an empty list returns true.
		bool isClean = M.OM.orderPoints.TrueForAll((OrderTarget op) => {
															 return (op.cleanable && op.isDirty == false) || !op.cleanable;
														 }
													 );

		if (_anythingWasCleaned && isClean) {
			EarnBonus(BonusType.AllClean, "All Clean", (int)M.BM.AllCleanBonus);
		}
	}
	public void SetCleaningFlag() {
		_anythingWasCleaned = true;
	}

	#region INTERACTION SERIES

	/// <summary>
	/// A new type starts a fresh series at 0; the same type keeps the count.
	/// </summary>
	public void CheckInteractionSeries(OperativeTarget.InteractionType interactionType) {
		if (interactionType != _seriesType) {
			_seriesType = interactionType;
			_seriesCounter = 0;
		}
	}
	/// <summary>
	/// Counts only matching interactions. Service and Cleaning runs earn Base + Increment*(n-1)
	/// from the second one on; with Base 50 and Increment 25, two in a row give 75 and three give
	/// 100.
	/// </summary>
	public void CheckSeriesBonus(OperativeTarget.InteractionType interactionType) {
		if (_seriesType == interactionType) {
			_seriesCounter++;

			if (_seriesType == OperativeTarget.InteractionType.Service || _seriesType == OperativeTarget.InteractionType.Cleaning) {
				if (_seriesCounter > 1) {
					int _bonusPoints = (int)(M.BM.SeriesBonusBase + (M.BM.SeriesBonusIncrement * (_seriesCounter - 1)));
					M.GM.EarnBonus(BonusType.InARow, _seriesCounter.ToString() + " in a row", _bonusPoints, 1, M.LM.GetMainOperative().gameObject);
				}
			}
			M.EM.OnInteractionSeries(interactionType, _seriesCounter);
		}
	}
	#endregion

	// UTILITY
	public void Clear() {
		// Star thresholds, _seriesType and _critterTimer are not reset. _currentCritter is hidden
		// but kept for Init.
		_critterDelayTimer = 0;
		score = 0;
		starsReached = 0;
		_seriesCounter = 0;
		_useVFX = true;
		_interrupted = false;
		_anythingWasCleaned = false;
		_coinsEarned = new bool[5];
		_critterFound = false;
		_active = false;

		if (_currentCritter != null) {
			_currentCritter.Show(false);
		}

		if (currentSideObjective != null) {
			currentSideObjective.Clear();
		}
	}

	private void HaltOperatives() {
		foreach (Operative op in M.LM.operatives) {
			// Null entries in the operatives list are skipped.
			if (op != null) {
				op.Halt();
			}
		}
	}

	/// <summary>
	/// This gates the coin and star flights and the bonus labels, and Clear turns it back on.
	/// </summary>
	private bool _useVFX;
	public void SwitchVFX(bool value) {
		_useVFX = value;
	}

	public float GetGameplayEndDelay() {
		// With effects off, the outro has nothing to wait for.
		if (!_useVFX) {
			return 0f;
		}
		
		return M.CFG.mainConfig.OutroDelay;
	}
}
