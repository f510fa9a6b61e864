/*
 * Language selection popup: Init builds one button for each C.SupportedLanguages value under
 * _languageButtonsParent, and clicking a button sets C.LANGUAGE and closes the popup, which
 * OnClose deactivates.
 */
using Root;
using System;
using UnityEngine;

public class LanguagePopup : Popup
{
    [SerializeField]
    private GameObject languageButtonPrefab;

    [SerializeField]
    private Transform _languageButtonsParent;

    public override void Init()
    {
        base.Init();
        foreach (C.SupportedLanguages language in Enum.GetValues(typeof(C.SupportedLanguages)))
        {
            CreateButtonForLanguage(language);
        }

    }

    public override void OnClose()
    {
        this.gameObject.SetActive(false);
    }

    void CreateButtonForLanguage(C.SupportedLanguages language)
    {
        // The click lambda captures this per-call copy, so each button sets its own language.
        var tempLanguage = language;

        GameObject langButton = Instantiate(languageButtonPrefab, _languageButtonsParent);
        Text txt = langButton.GetComponentInChildren<Text>();

        // The label is set to a key such as "lng_" followed by the enum value's name.
        string lngStr = "lng_" + language.ToString();
        txt.text = lngStr;
        langButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            C.LANGUAGE = tempLanguage;
            Close();
        });
    }
}
