using UnityEngine;

/// <summary>
/// Runs in edit mode so the sorting shows without entering play mode.
/// </summary>
[ExecuteInEditMode]
public class SetSortingLayer : MonoBehaviour {

    public Renderer MyRenderer;

    public string MySortingLayer;
    public int MySortingOrderInLayer;

	// Use this for initialization
	void Start () {
        if (MyRenderer == null)
        {
            MyRenderer = GetComponent<Renderer>();
        }

        SetLayer();
	}

    /// <summary>
    /// Public so the layer can be reapplied after changing the fields. Falls back to this object's
    /// renderer when none is assigned.
    /// </summary>
    public void SetLayer()
    {
        if (MyRenderer == null)
        {
            MyRenderer = GetComponent<Renderer>();
        }

        MyRenderer.sortingLayerName = MySortingLayer;
        MyRenderer.sortingOrder = MySortingOrderInLayer;
    }
}
