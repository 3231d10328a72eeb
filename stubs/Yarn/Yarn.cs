// Stand-in for Yarn Spinner's core (namespace Yarn): the values handed to a dialogue UI (Line,
// Options, Command, OptionChooser), a plain reader of Yarn text (Parser) that turns each node into
// a list of Instructions kept in a Program, and the Parser.Node and Analysis.Diagnosis the project's
// own Yarn files name. Read: nodes (header lines with "title: Name", "---", body, "==="), plain
// lines, options [[text|Node]] (offered together when the node's body ends), jumps [[Node]],
// <<command args>> lines (<<stop>> ends the dialogue) and // comments. Variables, conditions and
// shortcut options (->) are not read.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Yarn
{
    public struct Line
    {
        public string text;
    }

    public struct Options
    {
        public IList<string> options;
    }

    public struct Command
    {
        public string text;
    }

    /// <summary>The UI calls this with the index of the option the user chose.</summary>
    public delegate void OptionChooser(int selectedOptionIndex);

    /// <summary>One piece of a node's body: a line, a command, an option, a jump or <<stop>>.</summary>
    public class Instruction
    {
        public enum Kind
        {
            Line,
            Command,
            Option,
            Jump,
            Stop
        }

        public Kind kind;
        /// <summary>The line's or the option's text, or the command.</summary>
        public string text;
        /// <summary>The node an option or a jump leads to.</summary>
        public string node;
    }

    /// <summary>Every node read so far, by title.</summary>
    public class Program
    {
        public Dictionary<string, List<Instruction>> nodes = new Dictionary<string, List<Instruction>>();
    }

    public class Parser
    {
        public class Node
        {
        }

        static readonly Regex s_Link = new Regex(@"\[\[(.*?)\]\]");

        /// <summary>Reads every node of a Yarn text into the program; a node read again replaces the older one.</summary>
        public static void Parse(string text, Program program)
        {
            string title = null;
            List<Instruction> body = null;
            foreach (string raw in text.Replace("\r", "").Split('\n'))
            {
                string line = raw.Trim();
                if (body == null)
                {
                    if (line.StartsWith("title:"))
                        title = line.Substring(6).Trim();
                    else if (line == "---")
                        body = new List<Instruction>();
                    continue;
                }
                if (line == "===")
                {
                    Finish(program, title, body);
                    title = null;
                    body = null;
                }
                else if (line.Length == 0 || line.StartsWith("//"))
                {
                }
                else if (line.StartsWith("<<") && line.EndsWith(">>"))
                {
                    string command = line.Substring(2, line.Length - 4).Trim();
                    body.Add(new Instruction { kind = command == "stop" ? Instruction.Kind.Stop : Instruction.Kind.Command, text = command });
                }
                else
                {
                    string rest = s_Link.Replace(line, "").Trim();
                    if (rest.Length > 0)
                        body.Add(new Instruction { kind = Instruction.Kind.Line, text = rest });
                    foreach (Match m in s_Link.Matches(line))
                    {
                        string link = m.Groups[1].Value;
                        int bar = link.IndexOf('|');
                        if (bar < 0)
                            body.Add(new Instruction { kind = Instruction.Kind.Jump, node = link.Trim() });
                        else
                            body.Add(new Instruction { kind = Instruction.Kind.Option, text = link.Substring(0, bar).Trim(), node = link.Substring(bar + 1).Trim() });
                    }
                }
            }
            if (body != null)
                Finish(program, title, body);
        }

        static void Finish(Program program, string title, List<Instruction> body)
        {
            if (string.IsNullOrEmpty(title))
            {
                Debug.LogError("Yarn: a node has no title");
                return;
            }
            program.nodes[title] = body;
        }
    }
}

namespace Yarn.Analysis
{
    public class Diagnosis
    {
    }
}
