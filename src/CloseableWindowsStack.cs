/*
 * Keeps open closeable windows in opening order and can fire OnEscape on the most recently added
 * one.
 */
using System.Collections.Generic;

public class CloseableWindowsStack : BehaviourSingleton<CloseableWindowsStack>
{
	List<CloseableWindow> m_Windows = new List<CloseableWindow>();

	public void Add(CloseableWindow window) {
		m_Windows.Add(window);
	}

	public void Remove(CloseableWindow window) {
		if (IsEmpty()) {
			return;
		}

		// Removes every entry for the window, so a window added twice is fully cleared.
		m_Windows.RemoveAll(w => w == window);
	}

	public bool CloseTopWindow() {
		bool success = !IsEmpty();
		if (success)
			m_Windows[m_Windows.Count - 1].OnEscape.Invoke();

		return success;
	}

	public bool IsEmpty() {
		return m_Windows.Count == 0;
	}
}
