using UnityEngine;

public class CutsceneBlur : MonoBehaviour
{
    public float BlurSize = 1;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Offsets are in UV units: 2 on a 1920 pixel wide screen gives about 0.001. sharedMaterial
    /// changes every renderer using that material.
    /// </summary>
    void OnValidate()
    {
        var mat = GetComponent<Renderer>().sharedMaterial;
        mat.SetVector("offsets", new Vector4(BlurSize / Screen.width, BlurSize / Screen.height, 0, 0));
    }
}
