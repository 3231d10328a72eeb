/*
 * Steps the required Scrollbar by a tenth of its range per click: Next lowers the value and
 * Previous raises it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Scrollbar))]
public class ScrollbarWithButtons : MonoBehaviour
{
    public Button Next;
    public Button Previous;

    private Scrollbar m_ScrollBar;

    void Start()
    {
        m_ScrollBar = GetComponent<Scrollbar>();
        Next.onClick.AddListener(() => m_ScrollBar.value -= 0.1f);
        Previous.onClick.AddListener(() => m_ScrollBar.value += 0.1f);
    }
}
