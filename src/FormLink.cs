/*
 * Opens a feedback form in the browser, choosing its address by the current localization language
 * and falling back to the English entry for any language without its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class FormLink : MonoBehaviour {
	
	private Dictionary<SystemLanguage, string> urls;
	
	public FormLink()
	{
		urls = new Dictionary<SystemLanguage, string>();
		urls.Add(SystemLanguage.Russian, "https://feedback.example/to/russian-form");
		urls.Add(SystemLanguage.English, "https://feedback.example/to/english-form");
	}
	
	public void OnClick() 
	{
		string url;
		if (!urls.TryGetValue(BehaviourSingleton<Localization>.instance.m_Settings.lang.Lang, out url))
			url = urls[SystemLanguage.English];
		Application.OpenURL(url);
	}
}
