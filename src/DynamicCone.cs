/*
 * Builds a cone-like fan mesh on its own object, adding a MeshFilter and MeshRenderer if they are
 * missing. Count points lie on a circle of Radius, Height below the apex, and are moved by ShiftX
 * and ShiftZ. They are then clamped into a box of WidthX by WidthZ centred on CenterX, CenterZ.
 * Each unit a point is pulled in on x or z lifts it one unit, so the cone bends upward where it
 * meets the box walls. The apex sits at the local origin, and inspector edits rebuild the mesh
 * once it exists.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DynamicCone : MonoBehaviour
{
    [Header("Border:")]
    public float WidthX = 2;
    public float WidthZ = 2;

    [Header("")]
    public int Count = 16;
    public float Height = 1f;
    public float Radius = 1f;
    public float ShiftX;
    public float ShiftZ;
    public float CenterX;
    public float CenterZ;
    public Material Material;

    private MeshFilter m_Filter;
    private MeshRenderer m_Renderer;
    private Mesh m_Mesh;

    void Start()
    {
        Init();
    }

    void Init()
    {
        m_Filter = gameObject.GetComponent<MeshFilter>();
        m_Renderer = gameObject.GetComponent<MeshRenderer>();

        if (!m_Filter)
        {
            m_Filter = gameObject.AddComponent<MeshFilter>();
        }
        if (!m_Renderer)
        {
            m_Renderer = gameObject.AddComponent<MeshRenderer>();
        }
        m_Renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

        if (!m_Mesh)
        {
            m_Mesh = new Mesh();
            m_Mesh.name = "dynamic_cone";
        }

        m_Renderer.material = Material;
        m_Filter.sharedMesh = m_Mesh;

        UpdateCone();
    }

    private void UpdateCone()
    {
        if (m_Mesh == null)
        {
            return;
        }

        // Fewer than three points give no area, so Count is raised to 3 and written back to the
        // field.
        if (Count < 3)
        {
            Count = 3;
        }

        // Clearing the triangles first lets the vertex array change size without old indices
        // pointing past its end.
        m_Mesh.triangles = null;

        Vector3[] vert = new Vector3[Count + 1];
        int[] triangles = new int[Count * 3];

        float stepAngle = 360f / Count;
        for (int i = 0; i < Count; i++)
        {
            Vector3 point = (Quaternion.Euler(0, stepAngle * i, 0) * new Vector3(Radius, -Height, 0)) + new Vector3(ShiftX, 0, ShiftZ);
            float x = Mathf.Clamp(point.x, (-WidthX / 2) + CenterX, (WidthX / 2) + CenterX);
            float z = Mathf.Clamp(point.z, (-WidthZ / 2) + CenterZ, (WidthZ / 2) + CenterZ);
            // For example, a point at x = 1.5 with WidthX 2 and CenterX 0 is clamped to 1, and its
            // y rises by 0.5.
            float y = point.y + Mathf.Abs(point.x - x) + Mathf.Abs(point.z - z);
            vert[i] = new Vector3(x, y, z);
        }
        vert[Count] = new Vector3(0, 0, 0);

        int cc = 0;
        // Each triangle joins point i, point i+1 and the apex at index Count. After the loop, the
        // last triangle's middle index is set to 0 so the fan closes on the first point.
        for (int i = 0; i < triangles.Length; i += 3)
        {
            triangles[i] = cc;
            triangles[i + 1] = cc + 1;
            triangles[i + 2] = Count;
            cc++;
        }
        triangles[triangles.Length - 2] = 0;

        m_Mesh.vertices = vert;
        m_Mesh.triangles = triangles;
        m_Mesh.RecalculateNormals();
        m_Mesh.RecalculateBounds();
    }

    void OnValidate()
    {
        UpdateCone();
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;
        Gizmos.DrawWireCube(transform.position + new Vector3(CenterX, -Height / 2, CenterZ), new Vector3(WidthX, Height, WidthZ));
    }
}
