/*
 * Holds gameplay balance numbers and hands them out as read-only properties or by name. The values
 * come from three places: Inspector fields, timing values copied from the global balance config,
 * and balance sheet rows matched to field names through reflection, using the column for the
 * player's difficulty. Init loads the config and the sheet. AddModifiers then puts level modifiers
 * on top, and GetValue adds any per-object modifier to a named value.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public class BalanceManager : MonoBehaviour
{
    /// <summary>
    /// Thresholds, bonuses, scores and idle times are set only in the Inspector; nothing in this
    /// class loads them.
    /// </summary>
    [Header("Mood thresholds")]
    [SerializeField] private float happyTreshold;
    [SerializeField] private float neutralTreshold;
    [SerializeField] private float annoyedTreshold;

    [Header("Bonus params")]
    [SerializeField] private float fullOrderBonus = default;
    [SerializeField] private float quickServiceBonus = default;
    [SerializeField] private float quickServiceTime = default;
    [SerializeField] private float critterBonus = default;
    [SerializeField] private float seriesBonusBase = default;
    [SerializeField] private float seriesBonusIncrement = default;
	[SerializeField] private float cashComboBonus = default;
	[SerializeField] private float allCleanBonus = default;
	
	[Header("Score params")] 
	[SerializeField] private float scorePerHeart;
	[SerializeField] private float scorePerItem;
	[SerializeField] private float orderSequenceScoreMultiplierIncrement;

	[Header("Idle animation params")]
	[SerializeField] private float idleMinTime = 5f;
	[SerializeField] private float idleMaxTime = 11f;
	
	// BALANCE CONFIG

	private float cleaningTime = default;
    private float workTime = default;
    private float serveTime = default;
    private float serveWithTextTime = default;
    private float tableEatTime = default;
    private float thinkTime = default;
    private float boatAwayTime = default;
    private float storyCustomerTableEatTime = default;
    private float checkoutTime = default;
    private float firstCustomerThinkTime = default;
    private float simpleServiceRenewDelay = default;
    private float serviceConsumeTime = default;

	// BALANCE SHEET

    private float satisfactionTable = default;
    private float satisfactionCash = default;
    private float satisfactionDropSpeed = default;
    private float simpleServiceDropSpeed = default;
    private float simpleServiceThinkTime = default;
	private float critterShowTime = default;
	private float critterHideTime = default;

    public float HappyTreshold => happyTreshold;
    public float NeutralTreshold => neutralTreshold;
    public float AnnoyedTreshold => annoyedTreshold;
    public float FullOrderBonus => fullOrderBonus;
    public float QuickServiceBonus => quickServiceBonus;
    public float QuickServiceTime => quickServiceTime;
    public float CritterBonus => critterBonus;
    public float SeriesBonusBase => seriesBonusBase;
    public float SeriesBonusIncrement => seriesBonusIncrement;
    public float CashComboBonus => cashComboBonus;
    public float AllCleanBonus => allCleanBonus;
    public float ScorePerHeart => scorePerHeart;
    public float ScorePerItem => scorePerItem;
    public float OrderSequenceScoreMultiplierIncrement => orderSequenceScoreMultiplierIncrement;
    public float IdleMinTime => idleMinTime;
    public float IdleMaxTime => idleMaxTime;
    public float CleaningTime => cleaningTime;
    public float WorkTime => workTime;
    public float ServeTime => serveTime;
    public float ServeWithTextTime => serveWithTextTime;
    public float TableEatTime => tableEatTime;
    public float ThinkTime => thinkTime;
    public float BoatAwayTime => boatAwayTime;
    public float StoryCustomerTableEatTime => storyCustomerTableEatTime;
    public float CheckoutTime => checkoutTime;
    public float FirstCustomerThinkTime => firstCustomerThinkTime;
    public float SimpleServiceRenewDelay => simpleServiceRenewDelay;
    public float ServiceConsumeTime => serviceConsumeTime;
    public float SatisfactionTable => satisfactionTable;
    public float SatisfactionCash => satisfactionCash;
    public float SatisfactionDropSpeed => satisfactionDropSpeed;
    public float SimpleServiceDropSpeed => simpleServiceDropSpeed;
	public float CritterShowTime => critterShowTime;
	public float CritterHideTime => critterHideTime;
	
	public bool Initialized => _initialized;
	
	private BalanceSheet _bs;
	private int _difficulty;
	
	private bool _initialized;
	/// <summary>
	/// A key that is a plain field name changes that field in AddModifiers. A key of the form
	/// param@object is added only for that object in GetValue.
	/// </summary>
	private Dictionary<string, float> _levelModifiers;
	
	/// <summary>
	/// _difficulty and _bs must be set before the Set calls, because SetParameter picks the column
	/// from _difficulty and reads rows from _bs. Clearing _levelModifiers drops the per-object
	/// modifiers from any earlier AddModifiers call.
	/// </summary>
	public void Init()
	{
		_initialized = true;
		
		_difficulty = M.PP.GetCurrentDifficulty();

		_bs = M.MM.BalanceSheet;
		_levelModifiers = null;
		
		SetBalanceConfigParams();
		SetBalanceSheetParams();
		
		// simpleServiceThinkTime is loaded here by a literal name, outside the nameof list in
		// SetBalanceSheetParams.
		SetParameter("simpleServiceThinkTime");
	}

	private void SetBalanceConfigParams()
	{
		if (M.CFG.balanceConfig != null)
		{
			var balanceConfig = M.CFG.balanceConfig;

			cleaningTime = balanceConfig.CleaningTime;
			workTime = balanceConfig.WorkTime;
			serveTime = balanceConfig.ServeTime;
			serveWithTextTime = balanceConfig.ServeWithTextTime;
			tableEatTime = balanceConfig.TableEatTime;
			boatAwayTime = balanceConfig.BoatAwayTime;
			thinkTime = balanceConfig.ThinkTime;
			storyCustomerTableEatTime = balanceConfig.StoryCustomerTableEatTime;
			checkoutTime = balanceConfig.CheckoutTime;
			firstCustomerThinkTime = balanceConfig.FirstCustomerThinkTime;
			simpleServiceRenewDelay = balanceConfig.SimpleServiceRenewDelay;
			serviceConsumeTime = balanceConfig.ServiceConsumeTime;
		}
	}

	private void SetBalanceSheetParams()
	{
		SetParameter(nameof(satisfactionTable));
		SetParameter(nameof(satisfactionCash));
		SetParameter(nameof(satisfactionDropSpeed));
		SetParameter(nameof(simpleServiceDropSpeed));
		SetParameter(nameof(critterShowTime));
		SetParameter(nameof(critterHideTime));
	}


	/// <summary>
	/// Finds the private instance field with exactly this name. If the sheet has a row of that
	/// name, it parses the column for the difficulty into the field: 0 easy, 1 medium, 2 hard, and
	/// medium for any other value. A missing field or row leaves the field unchanged. Parsing uses
	/// the invariant culture, so 0.5 reads the same under any system locale; text that is not a
	/// number throws.
	/// </summary>
	private void SetParameter(string parameterName)
	{
		var field = GetType().GetField(parameterName, BindingFlags.NonPublic | BindingFlags.Instance);
		if (field != null && _bs.rows.ContainsKey(parameterName))
		{
			var value = "";
			switch (_difficulty)
			{
				case 0: value = _bs.rows[parameterName].easy; break;
				case 1: value = _bs.rows[parameterName].medium; break;
				case 2: value = _bs.rows[parameterName].hard; break;
				default: value = _bs.rows[parameterName].medium; break; 
			}
			field.SetValue(this, float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture));
		}
	}
	
	/// <summary>
	/// For each key that names a private field, the field is first reloaded from the sheet and the
	/// modifier is then added. A sheet-backed field therefore ends as sheet value plus modifier,
	/// even on a repeat call. A field with no sheet row, such as a config value, is not reloaded,
	/// so the modifier adds to its current value. Keys must name float fields because of the cast.
	/// </summary>
	public void AddModifiers(Dictionary<string, float> levelModifiers)
	{
		_levelModifiers = levelModifiers;
		
		if(levelModifiers!=null)
			foreach (KeyValuePair<string, float> kv in levelModifiers)
			{
				var field = GetType().GetField(kv.Key, BindingFlags.NonPublic | BindingFlags.Instance);
				if (field != null)
				{
					SetParameter($"{kv.Key}");
					
					field.SetValue(this, (float)field.GetValue(this) + kv.Value);
				}
			}
	}

	private string GetModifierName(string param, string obj)
	{
		return param+"@"+obj;
	}

	/// <summary>
	/// Uses the GameObject's name as the object key.
	/// </summary>
	public float GetValue(string paramName, GameObject go)
	{
		return GetValue(paramName, go.name);
	}

	/// <summary>
	/// Sums the named field's value, or 0 if there is no such field, and the modifier stored under
	/// param@object. Example: if satisfactionDropSpeed holds 1.5 and satisfactionDropSpeed@Table2
	/// is 0.5, the result is 2.0 for Table2 and 1.5 for any other object.
	/// </summary>
	public float GetValue(string paramName, string objectName)
	{
		float value = 0f;
		var field = GetType().GetField(paramName, BindingFlags.NonPublic | BindingFlags.Instance);
		if (field != null)
		{
			value += (float)field.GetValue(this);
		}

		var modifierName = GetModifierName(paramName, objectName);
		if (_levelModifiers != null && _levelModifiers.ContainsKey(modifierName))
			value += _levelModifiers[modifierName];

		return value;
	}
}
