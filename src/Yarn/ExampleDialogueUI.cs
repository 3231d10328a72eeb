using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Yarn.Unity.Example
{
    /// <summary>
    /// The project's dialogue UI, shown through the DialogueController's bubbles (it needs one in
    /// the scene and no parts of its own). The resident's line goes into the resident's bubble and
    /// waits until the player clicks the choice button, labelled with ContinueLabel. Options go
    /// into the player's bubble: the first on the choice button itself, the others on copies of it
    /// beside it (named like it with the option's index after it). Commands go to CommandEvent.
    /// A dialogue starts with the SetOrientation and SetAvatar messages, handed on to the controller.
    /// </summary>
    public class ExampleDialogueUI : DialogueUIBehaviour
    {
        /// <summary>
        /// A command's name and its arguments: "give_item vodka 2" gives "give_item" and
        /// { "vodka", "2" }.
        /// </summary>
        public static event Action<string, string[]> CommandEvent;

        private Text         m_Answer;
        private Button       m_Choice;
        private List<Button> m_Copies = new List<Button>();
        private int          m_Chosen;

        private DialogueController controller
        {
            get { return BehaviourSingleton<DialogueController>.instance; }
        }

        /// <summary>
        /// The resident's bubble and the player's choice button are on opposite sides, as the
        /// controller sets them.
        /// </summary>
        void SetOrientation(bool right)
        {
            controller.SetOrientation(right);
            m_Answer = right ? controller.RightAnswer : controller.LeftAnswer;
            m_Choice = right ? controller.LeftChoice : controller.RightChoice;
        }

        void SetAvatar(Sprite avatar)
        {
            controller.SetNpcAvatar(avatar);
        }

        public override IEnumerator DialogueStarted()
        {
            m_Answer.text = string.Empty;
            controller.SendMessage("OnStartedHandler");
            yield break;
        }

        public override IEnumerator RunLine(Line line)
        {
            m_Answer.text = LC.T(line.text);
            ShowChoices(new[] { controller.ContinueLabel });
            while (m_Chosen < 0)
            {
                yield return null;
            }
        }

        public override IEnumerator RunOptions(Options optionsCollection, OptionChooser optionChooser)
        {
            ShowChoices(optionsCollection.options);
            while (m_Chosen < 0)
            {
                yield return null;
            }
            optionChooser(m_Chosen);
        }

        public override IEnumerator RunCommand(Command command)
        {
            string[] words = command.text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 0 && CommandEvent != null)
            {
                string[] args = new string[words.Length - 1];
                Array.Copy(words, 1, args, 0, args.Length);
                CommandEvent(words[0], args);
            }
            yield break;
        }

        public override IEnumerator DialogueComplete()
        {
            RemoveCopies();
            controller.SendMessage("OnEndedHandler");
            yield break;
        }

        /// <summary>
        /// Puts each text on a choice button; clicking one sets m_Chosen to its index.
        /// </summary>
        private void ShowChoices(IList<string> texts)
        {
            RemoveCopies();
            m_Chosen = -1;
            for (int i = 0; i < texts.Count; i++)
            {
                Button button = m_Choice;
                if (i > 0)
                {
                    button = Instantiate(m_Choice, m_Choice.transform.parent);
                    button.name = m_Choice.name + i;
                    button.transform.SetSiblingIndex(m_Choice.transform.GetSiblingIndex() + i);
                    m_Copies.Add(button);
                }

                int index = i;
                button.GetComponentInChildren<Text>().text = LC.T(texts[i]);
                // The copies carry the original's listener, so every button gets its own anew.
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => m_Chosen = index);
            }
        }

        private void RemoveCopies()
        {
            foreach (Button copy in m_Copies)
            {
                // Out of the bubble at once, since Destroy waits for the end of the frame.
                copy.gameObject.SetActive(false);
                copy.transform.SetParent(null);
                Destroy(copy.gameObject);
            }
            m_Copies.Clear();
        }
    }
}
