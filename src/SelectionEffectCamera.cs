/*
 * Draws a pulsing, blurred glow around selected objects. Static SelectObject and UnselectObject
 * edit a shared list and flag a rebuild. OnPreRender then has Refresh re-record a command buffer
 * on the main camera, which draws the selected renderers into a mask, blurs it and composites it
 * onto the camera target. Update ping-pongs a timer that pulses the apply material's color between
 * ColorMin and ColorMax.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

[RequireComponent( typeof(Camera) )]
public class SelectionEffectCamera : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance shares it; Awake empties it, which drops any selection made before
    /// this component awakes.
    /// </summary>
    private static List<GameObject>     m_SelectedObjects = new List<GameObject>();
    private static bool                 m_NeedRefresh = false;

    private static readonly int         m_MaskMaterialsSize = 5;

    public static void SelectObject( GameObject _obj )
    {
        // Removing first keeps entries unique and moves a reselected object to the end.
        m_SelectedObjects.Remove( _obj );
        m_SelectedObjects.Add( _obj );
        m_NeedRefresh = true;
    }

    public static void UnselectObject( GameObject _obj )
    {
        m_SelectedObjects.Remove( _obj );
        m_NeedRefresh = true;
    }
    public LayerMask    SelectionMask;
    public Color        ColorMin;
    public Color        ColorMax;

    public float        BlurSize;
    public float        Seconds;

    private CommandBuffer   m_CommandBuffer;
    private Material        m_BlurMaterial;
    private Material[]      m_MaskMaterialsBuffer;
    private Material        m_ApplyMaterial;

    private float           m_BlurSize;
    private float           m_CurrentTime;
    private float           m_Direction = 1;

    private void Awake()
    {
        m_SelectedObjects.Clear();
    }

    void Start()
    {

    }

    void Update()
    {
        if( m_ApplyMaterial != null )
        {
            // The bounds are checked before stepping, so the timer can pass 0 or Seconds by one
            // frame's step before it turns back.
            if( m_CurrentTime < 0 )
            {
                m_CurrentTime = 0;
                m_Direction = 1;
            }
            else if( m_CurrentTime > Seconds )
            {
                m_CurrentTime = Seconds;
                m_Direction = -1;
            }

            // Unscaled time keeps the pulse running when timeScale is 0.
            m_CurrentTime += Time.unscaledDeltaTime * m_Direction;

            // The raw timer is the Lerp factor, and Color.Lerp clamps it to 0..1.
            m_ApplyMaterial.SetColor( "_Color", Color.Lerp( ColorMin, ColorMax, m_CurrentTime ) );
        }
    }

    private bool IsValidLayer( GameObject _obj )
    {
        // Exact equality: true only when the mask holds just this one layer. Layer 8 gives 256,
        // but a mask of layers 8 and 9 is 768.
        return ( 1 << _obj.layer ) == SelectionMask.value;
    }

    private void Refresh()
    {
        // Created and attached once, to Camera.main rather than necessarily this camera; later
        // refreshes clear and re-record it.
        if( m_CommandBuffer == null )
        {
            m_CommandBuffer = new CommandBuffer();
            m_CommandBuffer.name = "SelectionEffect_Deferred";

            if( Camera.main )
            {
                Camera.main.AddCommandBuffer( CameraEvent.BeforeImageEffectsOpaque, m_CommandBuffer );
            }
        }
        else
        {
            m_CommandBuffer.Clear();
        }

        {
            var commandBuffer = m_CommandBuffer;

            var tempMask = Shader.PropertyToID( "_Temp" );
            commandBuffer.GetTemporaryRT( tempMask, -1, -1 );

            // Binding the camera's depth lets scene geometry hide occluded parts of the selected
            // renderers; only color is cleared, so the depth is kept.
            commandBuffer.SetRenderTarget( tempMask, BuiltinRenderTextureType.CameraTarget );
            commandBuffer.ClearRenderTarget( false, true, Color.clear );

            if( m_MaskMaterialsBuffer == null )
            {
                m_MaskMaterialsBuffer = new Material[ m_MaskMaterialsSize ];

                for( int i = 0; i < m_MaskMaterialsSize; i++ )
                {
                    m_MaskMaterialsBuffer[ i ] = new Material( Shader.Find( "Unlit/Transparent" ) );
                }
            }

            {
                // index counts submeshes across all selected renderers, so the five mask materials
                // bound the draws in one refresh; submeshes past the fifth are not drawn.
                int index = 0;

                foreach( var obj in m_SelectedObjects )
                {
                    var renderers = obj.GetComponentsInChildren<Renderer>();

                    foreach( var r in renderers )
                    {
                        if( r && r.enabled && IsValidLayer( r.gameObject ) )
                        {
                            Debug.Assert( index + r.sharedMaterials.Length <= m_MaskMaterialsBuffer.Length, "Renderer " + r + " has too many materials" );

                            for( int i = 0; i < r.sharedMaterials.Length && index < m_MaskMaterialsBuffer.Length; i++ )
                            {
                                // Copying each source texture makes the mask's alpha follow the
                                // original materials.
                                m_MaskMaterialsBuffer[ index ].mainTexture = r.sharedMaterials[ i ].mainTexture;
                                commandBuffer.DrawRenderer(r, m_MaskMaterialsBuffer[index++], i);
                            }
                        }
                    }
                }
            }

            if( !m_ApplyMaterial )
            {
                m_ApplyMaterial = new Material( Shader.Find( "Hidden/ApplySelectionEffect" ) );
            }

            {
                var tempMask2 = Shader.PropertyToID( "_Mask" );
                commandBuffer.GetTemporaryRT( tempMask2, -1, -1 );
                // Pass 1 of the apply shader turns the raw mask into _Mask, which is then copied
                // to _Blur for blurring.
                commandBuffer.Blit( tempMask, tempMask2, m_ApplyMaterial, 1 );

                var tempBlur = Shader.PropertyToID( "_Blur" );
                commandBuffer.GetTemporaryRT( tempBlur, -1, -1 );
                commandBuffer.Blit( tempMask2, tempBlur );

                if( !m_BlurMaterial )
                {
                    m_BlurMaterial = new Material( Shader.Find( "Hidden/SeparableGlassBlur" ) );
                }

                int tempBlur2 = Shader.PropertyToID( "_TempBlur" );
                // -2 requests half the camera resolution, so the blur works on fewer pixels.
                commandBuffer.GetTemporaryRT( tempBlur2, -2, -2, 0, FilterMode.Bilinear );
                // Separable blur: a horizontal pass into the half-size texture, then a vertical
                // pass back, with offsets of BlurSize screen pixels.
                commandBuffer.SetGlobalVector("offsets", new Vector4(BlurSize / Screen.width, 0, 0, 0));
                commandBuffer.Blit( tempBlur, tempBlur2, m_BlurMaterial );
                commandBuffer.SetGlobalVector("offsets", new Vector4(0, BlurSize / Screen.height, 0, 0));
                commandBuffer.Blit( tempBlur2, tempBlur, m_BlurMaterial );

                // Pass 0 composites the blurred result onto the camera image.
                commandBuffer.Blit( tempBlur, BuiltinRenderTextureType.CameraTarget, m_ApplyMaterial, 0 );

                commandBuffer.ReleaseTemporaryRT( tempBlur2 );
                commandBuffer.ReleaseTemporaryRT( tempBlur );
                commandBuffer.ReleaseTemporaryRT( tempMask );
            }
        }
    }

    void OnPreRender()
    {
        // Rebuilding here turns any number of select calls in a frame into one Refresh.
        if( m_NeedRefresh )
        {
            m_NeedRefresh = false;
            Refresh();
        }
    }
}
