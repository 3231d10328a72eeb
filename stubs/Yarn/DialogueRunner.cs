// Stand-in for Yarn Spinner's Unity side (namespace Yarn.Unity): DialogueRunner keeps the nodes of
// every script added and runs one dialogue at a time in its own coroutine, handing each line,
// option set and command to its DialogueUIBehaviour and waiting for the UI's coroutines. The end
// of a node without options ends the dialogue: the UI's DialogueComplete runs, then onComplete.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Yarn.Unity
{
    public abstract class DialogueUIBehaviour : MonoBehaviour
    {
        public virtual IEnumerator DialogueStarted()
        {
            yield break;
        }

        public abstract IEnumerator RunLine(Line line);

        /// <summary>Shows the options; the dialogue goes on once optionChooser has been called.</summary>
        public abstract IEnumerator RunOptions(Options optionsCollection, OptionChooser optionChooser);

        public abstract IEnumerator RunCommand(Command command);

        public virtual IEnumerator DialogueComplete()
        {
            yield break;
        }
    }

    public class DialogueRunner : MonoBehaviour
    {
        public static DialogueRunner instance { get; private set; }

        /// <summary>Scripts read when the runner wakes.</summary>
        public TextAsset[] sourceText;

        public DialogueUIBehaviour dialogueUI;

        [NonSerialized] Program m_Program = new Program();

        public bool isDialogueRunning { get; private set; }

        void Awake()
        {
            instance = this;
            if (sourceText != null)
                foreach (var script in sourceText)
                    AddScript(script);
        }

        void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }

        public void AddScript(string text)
        {
            Parser.Parse(text, m_Program);
        }

        public void AddScript(TextAsset asset)
        {
            if (asset == null)
            {
                Debug.LogError("Yarn: AddScript was given no script");
                return;
            }
            AddScript(asset.text);
        }

        public void StartDialogue(string startNode, Action onComplete = null)
        {
            if (isDialogueRunning)
            {
                Debug.LogError("Yarn: can't start dialogue '" + startNode + "': a dialogue is already running");
                return;
            }
            if (dialogueUI == null)
            {
                Debug.LogError("Yarn: the DialogueRunner has no dialogueUI");
                return;
            }
            isDialogueRunning = true;
            StartCoroutine(RunDialogue(startNode, onComplete));
        }

        IEnumerator RunDialogue(string startNode, Action onComplete)
        {
            yield return dialogueUI.DialogueStarted();
            string next = startNode;
            while (next != null)
            {
                List<Instruction> code;
                if (!m_Program.nodes.TryGetValue(next, out code))
                {
                    Debug.LogError("Yarn: no node named '" + next + "'");
                    break;
                }
                next = null;
                var options = new List<Instruction>();
                bool stop = false;
                for (int i = 0; i < code.Count && next == null && !stop; i++)
                {
                    var instruction = code[i];
                    switch (instruction.kind)
                    {
                        case Instruction.Kind.Line:
                            yield return dialogueUI.RunLine(new Line { text = instruction.text });
                            break;
                        case Instruction.Kind.Command:
                            // Every command goes straight to the UI here; Yarn Spinner's runner
                            // first tries the command handlers registered with it and hands the UI
                            // only the commands none of them handled.
                            yield return dialogueUI.RunCommand(new Command { text = instruction.text });
                            break;
                        case Instruction.Kind.Option:
                            options.Add(instruction);
                            break;
                        case Instruction.Kind.Jump:
                            next = instruction.node;
                            break;
                        case Instruction.Kind.Stop:
                            stop = true;
                            break;
                    }
                }
                if (next != null || stop || options.Count == 0)
                    continue;
                // The node's body has ended with options: the chosen one's node comes next.
                int chosen = -1;
                var labels = options.Select(o => o.text).ToList();
                yield return dialogueUI.RunOptions(new Options { options = labels }, index =>
                {
                    if (index >= 0 && index < labels.Count)
                        chosen = index;
                    else
                        Debug.LogError("Yarn: no option " + index);
                });
                while (chosen < 0)
                    yield return null;
                next = options[chosen].node;
            }
            isDialogueRunning = false;
            yield return dialogueUI.DialogueComplete();
            if (onComplete != null)
                onComplete();
        }
    }
}
