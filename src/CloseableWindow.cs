/*
 * Marks a window the shared window stack can close and exposes OnEscape as the action the stack
 * invokes.
 */
using UnityEngine;
using UnityEngine.Events;

[AddComponentMenu("UI/Closeable Window")]
public class CloseableWindow : MonoBehaviour
{
	public UnityEvent OnEscape;

	/// <summary>
	/// Ensures OnEscape is non-null for the stack's Invoke even when nothing was wired.
	/// </summary>
	void Awake() {
		if (OnEscape == null)
			OnEscape = new UnityEvent();
	}

	public void AddToStack() {
		BehaviourSingleton<CloseableWindowsStack>.instance.Add(this);
	}

	public void RemoveFromStack() {
		BehaviourSingleton<CloseableWindowsStack>.instance.Remove(this);
	}
}
