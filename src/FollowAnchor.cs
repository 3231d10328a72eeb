using UnityEngine;

[ExecuteInEditMode]
public class FollowAnchor : MonoBehaviour
{
    public Transform MainCamera;

    public int Index;
    public Transform[] Cameras;

    [ExecuteInEditMode]
    public void Current(int index)
    {
        Index = index;
    }

    // Use this for initialization
    void Start () {
	
	}
	
    /// <summary>
    /// While enabled this drives the main camera, so the RTS controller is switched off to stop
    /// both writing the transform. Disabling hands control back.
    /// </summary>
    void OnEnable()
    {
        var main = MainCamera.GetComponentInParent<RTSCameraController>();
        if (main)
        {
            main.enabled = false;
        }
    }

    void OnDisable()
    {
        var main = MainCamera.GetComponentInParent<RTSCameraController>();
        if (main)
        {
            main.enabled = true;
        }
    }

	// Update is called once per frame
    [ExecuteInEditMode]
	void LateUpdate () {
        // Index must be valid for Cameras. World position and rotation are copied every frame, in
        // the editor too.
        MainCamera.position = Cameras[Index].position;
        MainCamera.rotation = Cameras[Index].rotation;
	}
}
