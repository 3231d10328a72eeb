/*
 * Mounts a spy camera item on a spot in the scene. The item's Level picks which of the
 * CameraLevels objects is shown. Mounting or removing a camera flags the dark-zone renderer to
 * rebuild. Hovering the pointer highlights the object through the selection effect. Saving writes
 * the mounted item's name and then the collider's enabled state, and loading reads them back in
 * the same order, looking the item up by name among all loaded spy-device objects.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;
using System.Collections.Generic;

public class CameraDeviceController : BaseBehaviour, IPointerEnterHandler, IPointerExitHandler, SaveLoadHandler
{

    public GameObject[] CameraLevels;
    public InventoryItemSpyDevice Preinstall;
    private InventoryItemSpyDevice m_Camera;
    private DarkZoneController m_DarkZone;

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        SelectionEffectCamera.SelectObject(gameObject);
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        SelectionEffectCamera.UnselectObject(gameObject);
    }

    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        data.Enqueue(m_Camera == null ? "null" : m_Camera.name);
        data.Enqueue(GetComponent<Collider>().enabled);
    }

    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        // Clears any camera already mounted, so loading never leaves two level objects active.
        if (m_Camera != null)
        {
            RemCamera();
        }

        string id = (string)data.Dequeue();
        // The literal "null" is the marker OnSave writes when no camera is mounted.
        if (id != "null")
        {
            InventoryItemSpyDevice camera = Resources.FindObjectsOfTypeAll<InventoryItemSpyDevice>()
                                                     .FirstOrDefault(i => i.name.Equals(id));

            // A found item can still fail when its Level is outside CameraLevels. Then nothing is
            // mounted and an error is logged, but the collider flag below is still read, so the
            // queue stays in step.
            if (camera == null || !SetCamera(camera))
            {
                Debug.LogError("Cannot load camera device " + id);
            }
        }

        GetComponent<Collider>().enabled = (bool)data.Dequeue();
    }

    string SaveLoadHandler.HandlerID()
    {
        return SaveLoadManager.GetUID(gameObject);
    }

    void Awake()
    {
        SaveLoadManager.Handle(this);
    }

    void Start()
    {
        if(Preinstall)
        {
            SetCamera(Preinstall);
        }
    }

    public bool SetCamera(InventoryItemSpyDevice _item)
    {
        // Level must index CameraLevels: with three entries only levels 0, 1 and 2 are accepted,
        // and any other level returns false and changes nothing.
        if (_item.Level < CameraLevels.Length && _item.Level > -1)
        {
            CameraLevels[_item.Level].SetActive(true);
            m_Camera = _item;

            DarkZoneRenderer.instance.NeedRefresh = true;
            ActionAudioPlayer.PlayActionAudio(this);
            return true;
        }
        return false;
    }

    public int CurrentLevel()
    {
        if (m_Camera == null)
        {
            return -1;
        }
        return m_Camera.Level;
    }

    public InventoryItemSpyDevice RemCamera()
    {
        // The removed item is returned so the caller can take it back; CurrentLevel gives -1
        // afterwards.
        InventoryItemSpyDevice tmp = m_Camera;

        m_Camera = null;

        CameraLevels[tmp.Level].SetActive(false);

        DarkZoneRenderer.instance.NeedRefresh = true;

        return tmp;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
