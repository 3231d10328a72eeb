/*
 * Keeps a counter that Increase and Decrease move by one. All child objects are set active when
 * the counter lands on zero and inactive otherwise. The gizmo draws the child named "area" green
 * at zero and red otherwise.
 */
using UnityEngine;

public class TapDeviceController : MonoBehaviour
{
    private int m_Count;

    void Start()
    {
    }

    void Update()
    {
    }

    private void Active(bool _active)
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            transform.GetChild(i).gameObject.SetActive(_active);
        }
    }

    public void Increase()
    {
        Active(++m_Count == 0);
    }

    public void Decrease()
    {
        Active(--m_Count == 0);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = m_Count == 0 ? Color.green : Color.red;
        Transform area = transform.FindChild("area");
        Gizmos.DrawWireCube(area.position, area.localScale);
    }
}
