/*
 * Draws the registered dark-zone objects through a command buffer attached to the main camera
 * after its depth texture. Objects join and leave through the static Add and Rem calls, which do
 * nothing until a renderer has set itself as instance in Awake. Every change only sets
 * NeedRefresh, and the buffer is rebuilt at most once per camera render in OnPreRender. A rebuild
 * draws each "light_zone" mesh with LightMask into a temporary target cleared to white. It then
 * draws each object's box mesh into the depth target, placed and scaled from the object's
 * BoxCollider.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System;
using System.Linq;
using System.Collections.Generic;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class DarkZoneRenderer : MonoBehaviour
{

    /// <summary>
    /// Set by the last renderer to run Awake; the static Add and Rem go through it.
    /// </summary>
    public static DarkZoneRenderer instance { get; private set; }

    public bool UseZ;
    public float BlurSize = 2f;
    public Material LightMask;
    [HideInInspector]
    public bool NeedRefresh;

    private CommandBuffer m_CommandBuffer;
    private Material m_BlurMaterial;
    private List<GameObject> m_Objects = new List<GameObject>();
    private bool m_Enable = true;

    public static void Add(GameObject _obj)
    {
        if (instance)
        {
            instance.AddObj(_obj);
        }
    }

    public static void Rem(GameObject _obj)
    {
        if (instance)
        {
            instance.RemObj(_obj);
        }
    }
    
    public void Enable(bool enable)
    {
        m_Enable = enable;
        NeedRefresh = true;
    }

#region Private
    private void AddObj(GameObject _obj)
    {
        // Keeps each object once, so repeated Show calls from a controller cause no double
        // drawing.
        if(m_Objects.Contains(_obj)) return;
        m_Objects.Add(_obj);
        NeedRefresh = true;
    }

    private void RemObj(GameObject _obj)
    {
        m_Objects.Remove(_obj);
        NeedRefresh = true;
    }

    void Awake()
    {
        instance = this;
    }

    void Start ()
    {
    }

    void Update()
    {
        if (Debug.isDebugBuild)
        {
            if (Input.GetKeyDown(KeyCode.X))
            {
                m_Enable = !m_Enable;
                NeedRefresh = true;
            }
        }
    }

    /// <summary>
    /// The first call makes the buffer and attaches it to Camera.main if there is one, and later
    /// calls clear it and record it again. With the effect off, the buffer stays attached but
    /// empty, which turns the effect off without detaching it.
    /// </summary>
    private void Refresh()
    {
        if (m_CommandBuffer == null)
        {
            m_CommandBuffer = new CommandBuffer();
            m_CommandBuffer.name = "DarkZone_Deferred";
            if (Camera.main)
            {
                Camera.main.AddCommandBuffer(CameraEvent.AfterDepthTexture, m_CommandBuffer);
            }
        }
        else
        {
            m_CommandBuffer.Clear();
        }
        
        if(!m_Enable)
        {
            return;
        }

        if (m_BlurMaterial == null)
        {
            m_BlurMaterial = new Material(Shader.Find("Hidden/SeparableGlassBlur"));
        }
        
        CommandBuffer cb = m_CommandBuffer;
        int tempRT = Shader.PropertyToID("_DarkZoneTemp");
        // Width and height of -1 give a target the size of the camera.
        cb.GetTemporaryRT(tempRT, -1, -1);
        if (UseZ)
        {
            // With UseZ the light masks are drawn with the camera's depth buffer bound; without it
            // only the temporary colour target is bound.
            cb.SetRenderTarget(tempRT, BuiltinRenderTextureType.Depth);
        }
        else
        {
            cb.SetRenderTarget(tempRT);
        }
        cb.ClearRenderTarget(false, true, Color.white);
        foreach (var item in m_Objects)
        {
            MeshRenderer[] renderers = item.GetComponentsInChildren<MeshRenderer>();
            foreach (var renderer in renderers)
            {
                if (renderer.name == "light_zone")
                {
                    cb.DrawRenderer(renderer, LightMask);
                }
            }
        }

        cb.SetRenderTarget(BuiltinRenderTextureType.Depth);

        foreach (var item in m_Objects)
        {
            BoxCollider collider = item.GetComponent<BoxCollider>();
            if (collider)
            {
                // The box mesh is moved to the collider's centre in world space, turned with the
                // object and scaled by the collider size times the object's world scale. For
                // example, a 2x1x4 collider on an object scaled by 2 gives a 4x2x8 box.
                cb.DrawMesh(item.GetComponent<MeshFilter>().sharedMesh, Matrix4x4.TRS(item.transform.TransformPoint(collider.center), item.transform.rotation, Vector3.Scale(collider.size, item.transform.lossyScale)), item.GetComponent<MeshRenderer>().sharedMaterial);
            }
        }

        cb.ReleaseTemporaryRT(tempRT);
    }

    void OnPreRender()
    {
        // Rebuilding only here gathers all changes made during a frame into one rebuild just
        // before this camera draws.
        if (NeedRefresh)
        {
            NeedRefresh = false;
            Refresh();
        }
    }

    /// <summary>
    /// Takes the command buffer off the camera and frees the material, so a disabled, destroyed or
    /// reloaded renderer leaves no pass behind; the next render once enabled builds them again.
    /// </summary>
    void OnDisable()
    {
        if (m_CommandBuffer == null)
        {
            return;
        }

        if (Camera.main)
        {
            Camera.main.RemoveCommandBuffer(CameraEvent.AfterDepthTexture, m_CommandBuffer);
        }
        m_CommandBuffer = null;
        // The material is made only when the buffer was filled with the effect on.
        if (m_BlurMaterial != null)
        {
            DestroyImmediate(m_BlurMaterial);
        }
        NeedRefresh = true;
    }
#endregion
}
