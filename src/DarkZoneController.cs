/*
 * Registers its object with the dark-zone renderer while enabled and removes it when disabled or
 * destroyed, in edit mode as well as in play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DarkZoneController : MonoBehaviour
{
    void Start()
    {
        Show();
    }

    void OnEnable()
    {
        Show();
    }

    void OnDisable()
    {
        Hide();
    }

    void OnDestroy()
    {
        Hide();
    }

    public void Show()
    {
        DarkZoneRenderer.Add(gameObject);
    }

    public void Hide()
    {
        DarkZoneRenderer.Rem(gameObject);
    }
}
