/*
 * Fills a language dropdown from the supported languages in the localization settings each time it
 * is enabled and selects the current language. When the user picks another entry, it switches the
 * localization to that language.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(DropdownEx))]
public class LocalizationChanger: MonoBehaviour{
	private DropdownEx m_Dropdown;

	private void Awake()
	{
		m_Dropdown = GetComponent<DropdownEx>();
		m_Dropdown.onValueChanged.AddListener(OnValueChanged);
	}
		
	private void OnEnable()
	{
		List<DropdownEx.OptionData> list = new List<DropdownEx.OptionData>();
		foreach (var l in Localization.instance.m_Settings.m_SupportedLanguages)
			list.Add(new DropdownEx.OptionData(l.SreID));
		m_Dropdown.options = list;
		// IndexOf returns -1 when the current language is not in the supported list.
		m_Dropdown.value = Localization.instance.m_Settings.m_SupportedLanguages.IndexOf(Localization.instance.m_Settings.GetLanguage(Localization.instance.currentLanguage));
	}

	private void OnValueChanged(int idx) {
    	// idx indexes the same supported list the options were built from in OnEnable, so entries
    	// stay aligned.
    	Localization.instance.ChangeLocalization(Localization.instance.m_Settings.m_SupportedLanguages[idx].Lang);
	}

	private void Update()
	{
	}
}
