/*
 * Resolves translation ids to text from a main table, then a common one, and substitutes marker
 * tokens such as [name] into the result. Missing ids come back as the id itself, and flags can
 * wrap found or missing text in sign strings. A language change restarts a coroutine that reloads
 * the sheets before raising the language-changed event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LangManager : MonoBehaviour {
	private Coroutine _changeLanguageCoroutine = null;

	private Dictionary<string, string> _translations;
	/// <summary>
	/// Write-only; the tables are assigned from outside and may be null, which the indexer
	/// tolerates.
	/// </summary>
	public Dictionary<string, string> Translations {
		set { this._translations = value; }
	}

	private Dictionary<string, string> _commonTranslations;
	public Dictionary<string, string> CommonTranslations {
		set { this._commonTranslations = value; }
	}

	public const string MARKER_PROFILE = "[name]";
	public const string MARKER_ITEM = "[item]";
	public const string MARKER_QUANTITY = "[quantity]";
	public const string MARKER_CHARACTER = "[character]";
	public const string MARKER_BONUS = "[bonus]";
	public const string MARKER_LEVEL_ORDER = "[level_order]";
	public const string MARKER_LOCATION_NUMBER = "[location_number]";
	public const string MARKER_LOCATION_NAME = "[location_name]";

	/// <summary>
	/// A null or empty marker returns the source unchanged, avoiding the exception string.Replace
	/// throws for either.
	/// </summary>
	public string ReplaceInText(string source, string marker, string newText) {
		string value = source;

		if (marker != "" && marker != null) {
			value = source.Replace(marker, newText);
		}

		return value;
	}

	public string ReplaceInTranslation(string id, string marker, string newText) {
		return this.ReplaceInText(this[id], marker, newText);
	}

	/// <summary>
	/// Ids are trimmed and a blank id gives an empty string. TryGetValue sets value to null on a
	/// miss, so the fallback wraps id itself: a missing "foo" returns "foo", wrapped in the missing
	/// sign when that flag is on.
	/// </summary>
	public string this[string id] {
		get {
			id = id.Trim();

			if (id == "") {
				return "";
			}

			string value = id;

			if (this._translations != null && this._translations.TryGetValue(id, out value)) {
				value = this.AddTranslationSigns(value, C.IF_SHOW_TRANSLATION, C.TRANSLATION_SIGN);

				return value;
			}

			if (this._commonTranslations != null && this._commonTranslations.TryGetValue(id, out value)) {
				value = this.AddTranslationSigns(value, C.IF_SHOW_TRANSLATION, C.TRANSLATION_SIGN);

				return value;
			}

			value = this.AddTranslationSigns(id, C.IF_SHOW_MISSING_TRANSLATION, C.MISSING_TRANSLATION_SIGN);

			return value;
		}
	}

	private string AddTranslationSigns(string _string, bool condition, string sign) {
		if (condition) {
			_string = sign + _string + sign;
		}

		return _string;
	}

	/// <summary>
	/// Stops a change still running so only the latest one completes; OnLanguageChanged is raised
	/// only after LoadLangSheets has finished.
	/// </summary>
	public void ChangeLanguage(C.SupportedLanguages oldLanguage, C.SupportedLanguages newLanguage) {
		if (this._changeLanguageCoroutine != null) {
			this.StopCoroutine(_changeLanguageCoroutine);
		}

		this._changeLanguageCoroutine = this.StartCoroutine(this.ChangeLanguageCoroutine(oldLanguage, newLanguage));
	}

	IEnumerator ChangeLanguageCoroutine(C.SupportedLanguages oldLanguage, C.SupportedLanguages newLanguage) {
		yield return this.StartCoroutine(M.MM.LoadLangSheets());
		M.EM.OnLanguageChanged(oldLanguage, newLanguage);
	}
}
