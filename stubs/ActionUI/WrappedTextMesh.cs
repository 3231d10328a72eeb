// Stand-in for ActionUI's WrappedTextMesh: wraps the text of the TextMesh on the same object so no
// line is longer than width characters (there are no font metrics here), breaking between words.
using System.Collections.Generic;
using UnityEngine;

namespace ActionUI
{
    public class WrappedTextMesh : MonoBehaviour
    {
        /// <summary>Longest line, in characters.</summary>
        public int width = 40;

        public void FitToWidth()
        {
            var mesh = GetComponent<TextMesh>();
            if (mesh == null || mesh.text == null)
                return;
            var lines = new List<string>();
            foreach (string paragraph in mesh.text.Replace("\r", "").Split('\n'))
            {
                string line = "";
                foreach (string word in paragraph.Split(' '))
                {
                    if (line.Length > 0 && line.Length + 1 + word.Length > width)
                    {
                        lines.Add(line);
                        line = word;
                    }
                    else
                        line = line.Length == 0 ? word : line + " " + word;
                }
                lines.Add(line);
            }
            mesh.text = string.Join("\n", lines);
        }
    }
}
