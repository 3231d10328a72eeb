/*
 * On start, builds a unit cube and gives each group of shared vertex indices its own fully
 * saturated hue, spaced evenly around the colour wheel. It then writes the colours back and
 * refreshes the mesh.
 */
using UnityEngine;

public class HueCube : MonoBehaviour
{
    pb_Object pb;

    void Start ()
    {
        pb = pb_Shape_Generator.CubeGenerator(Vector3.one);

        int hueVariations = pb.sharedIndices.Length;

        Color[] colors = new Color[hueVariations];

        for(int i = 0; i < hueVariations; i++)
            colors[i] = HSVtoRGB( (float) i / hueVariations * 360f, 1f, 1f);

        Color[] pbColors = pb.colors;

        for (int i = 0; i < pb.sharedIndices.Length; i++)
        {
            foreach(int j in pb.sharedIndices[i].array)
                pbColors[j] = colors[i];
        }

        pb.SetColors(pbColors);
        pb.Refresh();
    }

    private static Color HSVtoRGB(float h, float s, float v)
    {
        if(s == 0)
        {
            return new Color(v,v,v,1f);
        }

        // h/60 selects one of six sectors, and f is the position inside it. For example, h 90
        // gives sector 1 with f 0.5, so with s and v both 1 the result is r 0.5, g 1, b 0.
        h /= 60;
        float r,g,b;

        int i = (int)Mathf.Floor(h);
        float f = h - i;
        float p = v * ( 1 - s );
        float q = v * ( 1 - s * f );
        float t = v * ( 1 - s * ( 1 - f ) );

        switch(i)
        {
            case 0:
                r = v;
                g = t;
                b = p;
	            break;
            case 1:
                r = q;
                g = v;
                b = p;
	            break;
            case 2:
                r = p;
                g = v;
                b = t;
	            break;
            case 3:
                r = p;
                g = q;
                b = v;
		        break;
            case 4:
                r = t;
                g = p;
                b = v;
		        break;
            default:
                r = v;
                g = p;
                b = q;
	            break;
        }

        return new Color(r,g,b,1);
    }
}
