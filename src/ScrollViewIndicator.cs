/*
 * Shows up and down arrows on a vertical ScrollRect only when its content is taller than the view.
 * Each arrow is hidden once scrolling reaches that end, and the check is repeated every frame.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollViewIndicator : MonoBehaviour {
    const float eps = 0.0001f;

    public GameObject ArrowUp;
    public GameObject ArrowDown;

    ScrollRect scrollRect;
    RectTransform contentTransform;
    RectTransform scrollTransform;

    void Start () {
        scrollRect = GetComponent<ScrollRect>();
        scrollTransform = GetComponent<RectTransform>();
        contentTransform = scrollRect.content;
    }

    void Update()
    {
        UpdateArrows();        
    }

    void UpdateArrows()
    {
        // A normalised position of 1 is the top and 0 the bottom. The down arrow shows above the
        // bottom and the up arrow below the top, with eps absorbing float noise.
        bool active = contentTransform.rect.height > scrollTransform.rect.height;
        ArrowDown.SetActive(active && scrollRect.verticalNormalizedPosition > eps);
        ArrowUp.SetActive(active && scrollRect.verticalNormalizedPosition < 1.0 - eps);
    }
}
