/*
 * Plays one of the ending sequences as a state machine driven by animation callbacks. ShowFinal
 * mutes both mixers, picks the matching Final and triggers a fade in; OnFadedIn reveals the ending
 * and fades out, OnFadedOut advances the ending animator's step, and each OnAnimationStep waits
 * for any key before the next step. When the step reaches Steps, a second fade in restores the
 * saved volumes and quits the level. The state never returns to Disabled here, so only the first
 * ending requested runs.
 */
using UnityEngine;
using UnityEngine.Audio;

public class FinalScreen : BehaviourSingleton<FinalScreen>
{
	public enum FinalTypes { Success, Arrest, Death }

	[System.Serializable]
	public struct Final {
		public FinalTypes    Type;
		public GameObject    Object;
		/// <summary>
		/// Upper bound for the ending animator's step integer; once reached, the next advance ends
		/// the sequence.
		/// </summary>
		public int           Steps;
	}
	public Final[] Finals;
	public AudioMixer SoundMixer;
	public AudioMixer EnvironmentMixer;

	GameObject m_Final;
	Animator m_FinalAnimator;
	Animator m_Animator;
	AudioSource m_Audio;
	int m_StepsCount;

	enum InternalStates {
		Disabled,
		StartFadeIn,
		StartFadeOut,
		FinalStepAnimation,
		FinalStepWaitClick,
		EndFadeIn
	};
	InternalStates m_InternalState = InternalStates.Disabled;

	float m_SoundVolume;
	float m_EnvironmentVolume;

	void Start() {
		m_Animator = GetComponent<Animator>();
		m_Audio = GetComponent<AudioSource>();
	}

	void Update() {
		if (m_InternalState == InternalStates.FinalStepWaitClick && 
			Input.anyKeyDown)
			NextStep();
	}

	public void FinalSuccess() {
		SaveLoadManager.GameSettings.SetValue("success_final", true);
		SaveLoadManager.GameSettings.Save();
		ShowFinal(FinalTypes.Success);
	}
	public void FinalArrest() {
		ShowFinal(FinalTypes.Arrest);
	}
	public void FinalDeath() {
		ShowFinal(FinalTypes.Death);
	}

	void ShowFinal(FinalTypes type) {
		// Ignores further ending requests while one is already running.
		if (m_InternalState != InternalStates.Disabled) {
			return;
		}
		PrepareScene();
		Final final = System.Linq.Enumerable.FirstOrDefault(Finals, f => f.Type == type);
		m_Final = final.Object;
		m_StepsCount = final.Steps;
		m_FinalAnimator = m_Final.GetComponent<Animator>();
		m_InternalState = InternalStates.StartFadeIn;
		m_Audio.enabled = true;
		m_Audio.Play();
		m_Animator.SetTrigger("fade_in");
	}

	public void OnFadedIn() {
		switch (m_InternalState) {
		// First fade completed: the ending is shown behind the covered screen before fading back
		// out.
		case InternalStates.StartFadeIn:
			m_Final.SetActive(true);
			m_Animator.SetTrigger("fade_out");
			break;
		// Closing fade completed: the volumes saved in PrepareScene are put back before quitting.
		case InternalStates.EndFadeIn:
			EnvironmentMixer.SetFloat("Volume", m_EnvironmentVolume);
			SoundMixer.SetFloat("Volume", m_SoundVolume);
			BehaviourSingleton<Level>.instance.ApplicationQuit();
			break;
		default:
			Debug.LogError("final scene is in wrong state");
			break;
		}
	}

	public void OnFadedOut() {
		NextStep();
		m_Animator.SetTrigger("any_key");
	}

	public void OnAnimationStep() {
		m_InternalState = InternalStates.FinalStepWaitClick;
	}

	void PrepareScene() {
		BehaviourSingleton<SceneGui>.instance.AccelerationOff();
		BehaviourSingleton<MusicPlayer>.instance.Pause();
		// Current volumes are saved before muting both mixers to -80 so the end of the sequence
		// can restore them.
		EnvironmentMixer.GetFloat("Volume", out m_EnvironmentVolume);
		SoundMixer.GetFloat("Volume", out m_SoundVolume);
		EnvironmentMixer.SetFloat("Volume", -80f);
		SoundMixer.SetFloat("Volume", -80f);
	}

	void NextStep() {
		m_InternalState = InternalStates.FinalStepAnimation;
		int currentStep = m_FinalAnimator.GetInteger("step");
		// If step starts at 0 and Steps is 3, OnFadedOut sets 1, two key presses set 2 and 3, and
		// the third press ends the sequence.
		if (currentStep >= m_StepsCount) {
			OnFinalAnimationEnded();
			return;
		}

		m_FinalAnimator.SetInteger("step", currentStep + 1);
	}

	void OnFinalAnimationEnded() {
		m_InternalState = InternalStates.EndFadeIn;
		m_Animator.SetTrigger("fade_in");
	}
}
