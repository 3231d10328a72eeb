/*
 * Draws a blurred outline around registered objects on the main camera. Each OutlineSpriteEffect
 * registers with the single OutlineSpriteRenderer instance while enabled, and any change to that
 * set flags a rebuild. Before the next render, the renderer records a command buffer that draws
 * those objects' renderers offscreen, blurs the result in two passes and composites it over the
 * camera image. The buffer is a snapshot, so renderers added under a registered object later
 * appear only after the next add or removal.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections.Generic;

[ExecuteInEditMode]
public class OutlineSpriteEffect : MonoBehaviour
{
    public Transform DrawObject;

    void Start()
    {
        // Start and OnEnable both register; the duplicate check in AddObj makes the second call a
        // no-op.
        OutlineSpriteRenderer.Add(this);
    }

    void OnEnable()
    {
        OutlineSpriteRenderer.Add(this);
    }

    void OnDisable()
    {
        OutlineSpriteRenderer.Rem(this);
    }

    void OnDestroy()
    {
        OutlineSpriteRenderer.Rem(this);
    }
}

[RequireComponent(typeof(Camera)), ExecuteInEditMode]
public class OutlineSpriteRenderer : MonoBehaviour
{
    public Color EffectColor = new Color(255, 255, 255);
    public float BlurSize = 1.0f;

    static public OutlineSpriteRenderer instance { get; private set; }

    /// <summary>
    /// Calls made before any renderer has run Awake are dropped, so such an effect stays
    /// unregistered until it is enabled again.
    /// </summary>
    static public void Add(OutlineSpriteEffect _obj)
    {
        if (instance)
            instance.AddObj(_obj);
    }

    static public void Rem(OutlineSpriteEffect _obj)
    {
        if (instance)
            instance.RemObj(_obj);
    }

    private bool m_NeedRefresh = false;

    private List<OutlineSpriteEffect> m_Objects = new List<OutlineSpriteEffect>();

    private void AddObj(OutlineSpriteEffect _obj)
    {
        if (m_Objects.Contains(_obj))
            return;

        m_Objects.Add(_obj);
        m_NeedRefresh = true;
    }

    private void RemObj(OutlineSpriteEffect _obj)
    {
        m_Objects.Remove(_obj);
        m_NeedRefresh = true;
    }

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
    }

    private CommandBuffer m_CommandBuffer;

    private GameObject m_OutlineEffect;
    private Material m_BlurMaterial;
    private Material m_ApplyOutlineMaterial;

    private void Refresh()
    {
        if (m_CommandBuffer == null)
        {
            m_CommandBuffer = new CommandBuffer();
            m_CommandBuffer.name = "OutlineEffect_Deferred";
            // The buffer is attached to Camera.main, not to this component's own camera, and runs
            // after the opaque scene is drawn, on its image and depth.
            if (Camera.main)
                Camera.main.AddCommandBuffer(CameraEvent.BeforeImageEffectsOpaque, m_CommandBuffer);
        }
        else
            m_CommandBuffer.Clear();

        if (!m_ApplyOutlineMaterial)
        {
            m_ApplyOutlineMaterial = new Material(Shader.Find("Hidden/ApplyOutlineEffect"));
        }

        if(!m_BlurMaterial)
        {
            m_BlurMaterial = new Material(Shader.Find("Hidden/SeparableGlassBlur"));
        }

        CommandBuffer cb = m_CommandBuffer;

        int tempRT = Shader.PropertyToID("_Temp");
        // Width and height of -1 mean the camera's pixel size; the unchanged scene image is kept
        // here for the final composite.
        cb.GetTemporaryRT(tempRT, -1, -1);
        cb.Blit(BuiltinRenderTextureType.CameraTarget, tempRT);

        int outlineRT = Shader.PropertyToID("_Outline");
        cb.GetTemporaryRT(outlineRT, -1, -1);
        // Colour goes to the outline target while the camera's depth buffer is used for depth;
        // only colour is cleared, to EffectColor, and the scene depth is kept.
        cb.SetRenderTarget(outlineRT, BuiltinRenderTextureType.CameraTarget);
        cb.ClearRenderTarget(false, true, EffectColor);
        foreach (var obj in m_Objects)
        {
            Transform trans = obj.DrawObject;
            if (trans == null)
                trans = obj.transform;

            var renderers = trans.GetComponentsInChildren<Renderer>();
            foreach (var r in renderers)
            {
                // Each renderer draws with its own shared material, using submesh 0 by default.
                cb.DrawRenderer(r, r.sharedMaterial);
            }
        }

        int tempBlur = Shader.PropertyToID("_TempBlur");
        // A size of -2 means half the camera size, so a 1920×1080 view is blurred at 960×540 with
        // bilinear filtering.
        cb.GetTemporaryRT(tempBlur, -2, -2, 0, FilterMode.Bilinear);
        // The offsets are in UV units: BlurSize 1 on a 1920-pixel-wide screen gives 1/1920, one
        // pixel across, followed by the same step vertically.
        cb.SetGlobalVector("offsets", new Vector4(BlurSize / Screen.width, 0, 0, 0));
        cb.Blit(outlineRT, tempBlur, m_BlurMaterial);
        cb.SetGlobalVector("offsets", new Vector4(0, BlurSize / Screen.height, 0, 0));
        cb.Blit(tempBlur, outlineRT, m_BlurMaterial);
        // Pass 0 of the apply material writes the saved scene back to the camera; the blurred
        // outline can be read through the _Outline global that GetTemporaryRT sets.
        cb.Blit(tempRT, BuiltinRenderTextureType.CameraTarget, m_ApplyOutlineMaterial, 0);

        cb.ReleaseTemporaryRT(tempBlur);
        cb.ReleaseTemporaryRT(outlineRT);
        cb.ReleaseTemporaryRT(tempRT);
    }

    void OnPreRender()
    {
        if (m_NeedRefresh)
        {
            m_NeedRefresh = false;
            Refresh();
        }
    }

    /// <summary>
    /// Takes the command buffer off the camera and frees the materials, so a disabled, destroyed or
    /// reloaded renderer leaves no pass behind; the next render once enabled builds them again.
    /// </summary>
    void OnDisable()
    {
        if (m_CommandBuffer == null)
            return;

        if (Camera.main)
            Camera.main.RemoveCommandBuffer(CameraEvent.BeforeImageEffectsOpaque, m_CommandBuffer);
        // Clearing the field makes the next Refresh build and attach a new buffer instead of
        // clearing a detached one.
        m_CommandBuffer = null;
        DestroyImmediate(m_BlurMaterial);
        DestroyImmediate(m_ApplyOutlineMaterial);
        m_NeedRefresh = true;
    }
}
