/*
 * Pause menu that stops time and joins the closeable window stack while shown, and undoes both
 * when closed. Exit unpauses before quitting the level; new game reloads the main screen scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class InGameMenuWindow : MonoBehaviour
{
	public Button m_ContinueButton;
	public Button m_NewGameButton;

	public void Show() {
		// Returns early when already visible, so repeated calls neither pause again nor push a
		// second stack entry.
		if (gameObject.activeSelf)
			return;

		gameObject.SetActive(true);
		BehaviourSingleton<TimeManager>.instance.Pause(true);
		GetComponent<CloseableWindow>().AddToStack();
	}

	void OnEnable () {
		// Each time the menu is enabled, Continue is shown and New Game hidden.
		m_ContinueButton.gameObject.SetActive(true);
		m_NewGameButton.gameObject.SetActive(false); 
	}

	public void OnNewGameButtonPressed() {
		SceneManager.LoadScene("main_screen");
	}

	public void OnCloseButtonPressed() {
		gameObject.SetActive(false);
		BehaviourSingleton<TimeManager>.instance.Pause(false);
		GetComponent<CloseableWindow>().RemoveFromStack();
	}

	public void OnExitButtonPressed() {
		BehaviourSingleton<TimeManager>.instance.Pause(false);
		BehaviourSingleton<Level>.instance.ApplicationQuit();
	}
}
