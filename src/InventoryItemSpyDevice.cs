using UnityEngine;

/// <summary>
/// A spy camera or a phone tap; Level picks the camera model a CameraDeviceController shows.
/// </summary>
public class InventoryItemSpyDevice : InventoryItem
{
    public enum DeviceType
    {
        Camera,
        Tap
    }

    public DeviceType Type;
    public int Level;
    public Sprite Preview;
}
