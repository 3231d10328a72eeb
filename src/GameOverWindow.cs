/*
 * Game-over panel: Show pauses time and displays the given message, exit unpauses and quits the
 * level, and restart reloads the main screen scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameOverWindow : MonoBehaviour {
	public Text m_Text;

	public void Show(string text) {
		BehaviourSingleton<TimeManager>.instance.Pause(true);
		gameObject.SetActive(true);
		m_Text.text = text;
	}

	void Start () {
	}

	public void OnExit() {
		BehaviourSingleton<TimeManager>.instance.Pause(false);
		BehaviourSingleton<Level>.instance.ApplicationQuit();
	}

	public void OnRestart() {
		SceneManager.LoadScene("main_screen");
	}
}
