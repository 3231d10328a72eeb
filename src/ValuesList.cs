/*
 * Carousel over a set of GameObjects: only the current element is active, and Previous/Next step
 * the index, clamped to the ends. Values can be appended, from a prefab or directly, and cleared;
 * every change goes through SetCurrentElement, which also refreshes the buttons.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ValuesList : MonoBehaviour
{
    public Button PreviousButton;
    public Button NextButton;
    public GameObject ValuePrefab;
    public GameObject[] Values;

    private int m_CurrentIndex;

    public int valuesCount { get { return Values.Length; } }
    public int currentIndex {  get { return m_CurrentIndex; } }
    public GameObject currentObject { get { return Values[m_CurrentIndex]; } }

    void Start()
    {
        PreviousButton.onClick.AddListener(() => SetCurrentElement(m_CurrentIndex - 1));
        NextButton.onClick.AddListener(() => SetCurrentElement(m_CurrentIndex + 1));

        UpdateButtons();
    }

    public void SetCurrentElement(GameObject element) 
    {
        // An element not in Values is ignored and the selection stays.
        int ind = System.Array.IndexOf(Values, element);

        if (ind != -1)
            SetCurrentElement(ind);
    }

    public void SetCurrentElement(int index)
    {
        // With no values the range is 0..−1 and Clamp(0, 0, −1) gives −1; the next AddElement
        // calls Clamp(−1, 0, 0), which gives 0.
        m_CurrentIndex = Mathf.Clamp(index, 0, valuesCount - 1);
        Values.ModifyIndexed((v, i) => v.SetActive(i == m_CurrentIndex));
        UpdateButtons();
    }

    public void AddElement(GameObject element)
    {
        List<GameObject> list = new List<GameObject>();
        list.AddRange(Values);
        list.Add(element);
        // Rebuilds the array, then reapplies the index so the new element is hidden unless it is
        // the current one.
        Values = list.ToArray();
        SetCurrentElement(m_CurrentIndex);
    }

    public GameObject AddPrefabElement()
    {
        if(!ValuePrefab)
        {
            Debug.LogError("value prefab is empty");
            return null;
        }

        GameObject g = Instantiate(ValuePrefab);
        // Parented beside the prefab with local layout kept (false), so it sits in the same
        // container.
        g.transform.SetParent(ValuePrefab.transform.parent, false);
        AddElement(g);

        return g;
    }

    public void ClearValues()
    {
        // Deactivated first, because Destroy only takes effect at the end of the frame.
        Values.ToList().ForEach(o => { o.SetActive(false); Destroy(o); });
        Values = new List<GameObject>().ToArray();
        SetCurrentElement(0);
    }

    private void UpdateButtons()
    {
        // Each button is disabled at its own end and both are disabled when the list is empty.
        PreviousButton.interactable = valuesCount > 0 && m_CurrentIndex != 0;
        NextButton.interactable = valuesCount > 0 && m_CurrentIndex != valuesCount - 1;
    }
}
