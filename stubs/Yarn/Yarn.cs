// Stand-in for Yarn Spinner's core (namespace Yarn): the values handed to a dialogue UI (Line,
// Options, Command, OptionChooser), a plain reader of Yarn text (Parser) that turns each node into
// a list of Instructions kept in a Program, and the Analysis.Diagnosis the project's own Yarn files
// name. Read: nodes (header lines with "title: Name", "---", body, "==="), plain lines, options
// [[text|Node]] (offered together when the node's body ends), jumps [[Node]], <<command args>>
// lines (<<stop>> ends the dialogue) and // comments. Variables, conditions and shortcut options
// (->) are not read.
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

    public enum ByteCode
    {
        RunLine,
        RunCommand,
        AddOption,
        ShowOptions,
        RunNode,
        Stop
    }

    /// <summary>One step of a node: a line, a command, an option (text, node), showing the options, a jump or the end.</summary>
    public class Instruction
    {
        public ByteCode operation;
        public object operandA;
        public object operandB;

        public Instruction(ByteCode operation, object operandA = null, object operandB = null)
        {
            this.operation = operation;
            this.operandA = operandA;
            this.operandB = operandB;
        }

        public override string ToString()
        {
            return operation + " " + operandA + " " + operandB;
        }
    }

    /// <summary>Every node read so far, by title.</summary>
    public class Program
    {
        public Dictionary<string, List<Instruction>> nodes = new Dictionary<string, List<Instruction>>();
    }

    public class Parser
    {
        /// <summary>A node as written.</summary>
        public class Node
        {
            public string name;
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
                    body.Add(command == "stop" ? new Instruction(ByteCode.Stop) : new Instruction(ByteCode.RunCommand, command));
                }
                else
                {
                    string rest = s_Link.Replace(line, "").Trim();
                    if (rest.Length > 0)
                        body.Add(new Instruction(ByteCode.RunLine, rest));
                    foreach (Match m in s_Link.Matches(line))
                    {
                        string link = m.Groups[1].Value;
                        int bar = link.IndexOf('|');
                        if (bar < 0)
                            body.Add(new Instruction(ByteCode.RunNode, link.Trim()));
                        else
                            body.Add(new Instruction(ByteCode.AddOption, link.Substring(0, bar).Trim(), link.Substring(bar + 1).Trim()));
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
            bool options = body.Exists(i => i.operation == ByteCode.AddOption);
            body.Add(new Instruction(options ? ByteCode.ShowOptions : ByteCode.Stop));
            program.nodes[title] = body;
        }
    }
}

namespace Yarn.Analysis
{
    /// <summary>A finding about a node.</summary>
    public class Diagnosis
    {
        public string message;
        public string nodeName;
        public int lineNumber;

        public override string ToString()
        {
            return nodeName + ":" + lineNumber + ": " + message;
        }
    }
}
