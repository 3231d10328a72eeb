// Stand-in for ProBuilder's pb_Object, pb_IntArray and pb_Shape_Generator.CubeGenerator: a shape
// made of faces (four vertices each) with a colour per vertex; sharedIndices groups the vertices
// that sit at the same position. No mesh is drawn, so Refresh has nothing to rebuild.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class pb_IntArray
{
    public int[] array;

    public pb_IntArray(int[] array)
    {
        this.array = array;
    }
}

public class pb_Object : MonoBehaviour
{
    public Vector3[] vertices = new Vector3[0];
    public Color[] colors = new Color[0];
    public pb_IntArray[] sharedIndices = new pb_IntArray[0];

    public void SetVertices(Vector3[] positions)
    {
        vertices = positions;
        colors = Enumerable.Repeat(Color.white, positions.Length).ToArray();
        var groups = new List<List<int>>();
        for (int i = 0; i < positions.Length; i++)
        {
            var group = groups.FirstOrDefault(g => positions[g[0]] == positions[i]);
            if (group == null)
                groups.Add(new List<int> { i });
            else
                group.Add(i);
        }
        sharedIndices = groups.Select(g => new pb_IntArray(g.ToArray())).ToArray();
    }

    public void SetColors(Color[] newColors)
    {
        if (newColors.Length != vertices.Length)
        {
            Debug.LogError("pb_Object: " + newColors.Length + " colours for " + vertices.Length + " vertices");
            return;
        }
        colors = (Color[])newColors.Clone();
    }

    public void Refresh()
    {
    }
}

public static class pb_Shape_Generator
{
    /// <summary>A new "Cube" object: six faces of four vertices each, 24 vertices at 8 corners.</summary>
    public static pb_Object CubeGenerator(Vector3 size)
    {
        Vector3 h = size * 0.5f;
        var corners = new Vector3[8];
        for (int i = 0; i < 8; i++)
            corners[i] = new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z);
        int[][] faces =
        {
            new[] { 0, 1, 3, 2 }, new[] { 4, 6, 7, 5 }, new[] { 0, 4, 5, 1 },
            new[] { 2, 3, 7, 6 }, new[] { 0, 2, 6, 4 }, new[] { 1, 5, 7, 3 }
        };
        var pb = new GameObject("Cube").AddComponent<pb_Object>();
        pb.SetVertices(faces.SelectMany(f => f.Select(c => corners[c])).ToArray());
        return pb;
    }
}
