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
                int chosen = -1;
                for (int i = 0; i < code.Count && next == null; i++)
                {
                    var instruction = code[i];
                    switch (instruction.operation)
                    {
                        case ByteCode.RunLine:
                            yield return dialogueUI.RunLine(new Line { text = (string)instruction.operandA });
                            break;
                        case ByteCode.RunCommand:
                            yield return dialogueUI.RunCommand(new Command { text = (string)instruction.operandA });
                            break;
                        case ByteCode.AddOption:
                            options.Add(instruction);
                            break;
                        case ByteCode.RunNode:
                            next = (string)instruction.operandA;
                            break;
                        case ByteCode.ShowOptions:
                            var labels = options.Select(o => (string)o.operandA).ToList();
                            yield return dialogueUI.RunOptions(new Options { options = labels }, index =>
                            {
                                if (index >= 0 && index < labels.Count)
                                    chosen = index;
                                else
                                    Debug.LogError("Yarn: no option " + index);
                            });
                            while (chosen < 0)
                                yield return null;
                            next = (string)options[chosen].operandB;
                            break;
                        case ByteCode.Stop:
                            i = code.Count;
                            break;
                    }
                }
            }
            isDialogueRunning = false;
            yield return dialogueUI.DialogueComplete();
            if (onComplete != null)
                onComplete();
        }
    }
}
