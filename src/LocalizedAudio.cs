/*
 * On wake, picks the audio clip for the current language, falling back to the default language's
 * clip when none is listed, assigns it to the AudioSource and plays it.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;
using FullInspector;

[RequireComponent(typeof(AudioSource))]
public class LocalizedAudio: MonoBehaviour{
    public LocalizedAudioData Data;
	
	private void Awake(){
		if(Data.Clips.ContainsKey(Localization.instance.currentLanguage))
			GetComponent<AudioSource>().clip = Data.Clips[Localization.instance.currentLanguage];
		else
			GetComponent<AudioSource>().clip = Data.Clips[Localization.instance.m_Settings.m_DefaultLanguage];
	   	
        GetComponent<AudioSource>().Play();
	}

	private void Update(){
	}
}

public class LocalizedAudioData :BalanceObject{
	/// <summary>
	/// Keyed by language; the default language's entry is the fallback.
	/// </summary>
	public Dictionary<SystemLanguage, AudioClip> Clips;
}
