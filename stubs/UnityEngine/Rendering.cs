// Stand-in for Unity's rendering objects: renderers, meshes, materials, shaders, a movie texture,
// particle systems, text meshes, gizmos and command buffers. They keep their values and draw
// nothing. A MovieTexture is a placeholder movie: playing for its duration in real time.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [NonSerialized] bool m_Instanced;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                    m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
        }

        /// <summary>The first material, copied for this renderer alone on first use, as Unity does.</summary>
        public Material material
        {
            get
            {
                Instance();
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                m_Instanced = true;
            }
        }

        void Instance()
        {
            if (m_Instanced)
                return;
            m_Instanced = true;
            m_Materials = m_Materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Bounds bounds;

        public void RecalculateNormals()
        {
        }

        public void RecalculateBounds()
        {
            bounds = new Bounds(vertices.Length > 0 ? vertices[0] : Vector3.zero, Vector3.zero);
            foreach (var v in vertices)
                bounds.Encapsulate(v);
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Properties = new Dictionary<string, int>();

        /// <summary>Every shader exists: the same object comes back for the same name.</summary>
        public static Shader Find(string name)
        {
            Shader shader;
            // An unknown name creates a new shader in this stub, while Unity returns null when no
            // shader of that name exists.
            if (!s_Shaders.TryGetValue(name, out shader))
                s_Shaders[name] = shader = new Shader { name = name };
            return shader;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!s_Properties.TryGetValue(name, out id))
                s_Properties[name] = id = s_Properties.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

        Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            m_Properties = new Dictionary<string, object>(source.m_Properties);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetColor(string name, Color value)
        {
            m_Properties[name] = value;
        }

        /// <summary>A color never set is white, as the usual shader default.</summary>
        public Color GetColor(string name)
        {
            object v;
            return m_Properties.TryGetValue(name, out v) && v is Color ? (Color)v : Color.white;
        }

        public void SetVector(string name, Vector4 value)
        {
            m_Properties[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            m_Properties[name] = value;
        }

        public Texture GetTexture(string name)
        {
            object v;
            return m_Properties.TryGetValue(name, out v) ? v as Texture : null;
        }
    }

    /// <summary>A placeholder movie: it plays for duration real seconds after Play.</summary>
    public class MovieTexture : Texture
    {
        public float duration = 2;

        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_Origin;
        [NonSerialized] float m_Elapsed;

        public bool isPlaying
        {
            get
            {
                if (m_Playing && Time.unscaledTime - m_Origin >= duration)
                {
                    m_Playing = false;
                    m_Elapsed = 0;
                }
                return m_Playing;
            }
        }

        public void Play()
        {
            if (m_Playing)
                return;
            m_Playing = true;
            m_Origin = Time.unscaledTime - m_Elapsed;
        }

        public void Pause()
        {
            if (!isPlaying)
                return;
            m_Playing = false;
            m_Elapsed = Time.unscaledTime - m_Origin;
        }
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public class ParticleSystem : Component
    {
        /// <summary>The simulated seconds; nothing else is simulated.</summary>
        public float time;

        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            // Only the time value changes here. withChildren is ignored and no particles are
            // emitted or moved, while Unity simulates the system and, by default, its children.
            time = restart ? t : time + t;
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    /// <summary>
    /// Every draw call has an empty body and color is only stored, while Unity draws these shapes
    /// in the Scene view.
    /// </summary>
    public static class Gizmos
    {
        public static Color color = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }

    public enum CameraEvent
    {
        BeforeDepthTexture,
        AfterDepthTexture,
        BeforeForwardOpaque = 10,
        BeforeImageEffectsOpaque = 12
    }

    public enum BuiltinRenderTextureType
    {
        CameraTarget = 2,
        Depth = 3
    }

    /// <summary>What a command renders to; nothing is drawn, so it names nothing here.</summary>
    public struct RenderTargetIdentifier
    {
        public static implicit operator RenderTargetIdentifier(int nameID)
        {
            return new RenderTargetIdentifier();
        }

        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type)
        {
            return new RenderTargetIdentifier();
        }
    }

    /// <summary>A list of rendering commands; here the commands are accepted and nothing is drawn.</summary>
    public class CommandBuffer
    {
        public string name = "";

        public void Clear()
        {
        }

        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer = 0, FilterMode filter = FilterMode.Point)
        {
        }

        public void ReleaseTemporaryRT(int nameID)
        {
        }

        public void SetRenderTarget(RenderTargetIdentifier rt)
        {
        }

        public void SetRenderTarget(RenderTargetIdentifier color, RenderTargetIdentifier depth)
        {
        }

        public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1)
        {
        }

        public void DrawRenderer(Renderer renderer, Material material, int submeshIndex = 0, int shaderPass = -1)
        {
        }

        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex = 0, int shaderPass = -1)
        {
        }

        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest)
        {
        }

        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat, int pass = -1)
        {
        }

        public void SetGlobalVector(string name, Vector4 value)
        {
        }
    }
}
