/*
 * Blinks a selection object: it stays on for 1 s, then turns off and on in steps of 0.2, 0.4, 0.2
 * and 0.2 s, and ends hidden.
 */
using UnityEngine;
using System.Collections;

public class ItemHighlightingEffect : MonoBehaviour {
	public GameObject m_Selection;

	private const float effectDuration = 2f;
	private float m_EffectShownTime;

	public void ShowSelectionEffect(){
		m_EffectShownTime = effectDuration;
		StartCoroutine(SelectionEffectCoroutine());
	}

	IEnumerator SelectionEffectCoroutine(){
		m_Selection.SetActive(true);
		yield return new WaitForSeconds(1f);
		m_Selection.SetActive(false);
		yield return new WaitForSeconds(0.2f);
		m_Selection.SetActive(true);
		yield return new WaitForSeconds(0.4f);
		m_Selection.SetActive(false);
		yield return new WaitForSeconds(0.2f);
		m_Selection.SetActive(true);
		yield return new WaitForSeconds(0.2f);
		m_Selection.SetActive(false);
		m_EffectShownTime = 0f;
	}

	/// <summary>
	/// Counts down the same 2 s as the blink sequence and hides the selection when the count runs
	/// out. A repeat call restarts the count and starts another sequence alongside the first.
	/// </summary>
	void Update(){
		if(m_EffectShownTime > 0f){
			m_EffectShownTime -= Time.deltaTime;
			if(m_EffectShownTime <= 0f){
				m_Selection.SetActive(false);
			}
		}
	}
}
