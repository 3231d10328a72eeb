using UnityEngine;
using UnityEngine.UI;
using Yarn.Unity;
using Yarn.Unity.Example;

namespace Host
{
    /// <summary>
    /// Talking and the family's mail: the dialogue bubbles (DialogueController), the dialogue
    /// runner with its UI and the tenants' scripts, the tenants' shop, the day's telegram and the
    /// game over window.
    /// </summary>
    public static partial class Scenes
    {
        static partial void BuildDialogues()
        {
            DialogueBubbles();
            var runner = Build.Add<DialogueRunner>("DialogueRunner", s_Managers);
            runner.dialogueUI = runner.gameObject.AddComponent<ExampleDialogueUI>();
            runner.AddScript(Build.Asset<TextAsset>("Dialogues/Tenants"));
            Telegram();
        }

        /// <summary>
        /// The tenants' shop, its items shown like the inventory's; the first tenant deals on the
        /// side, in what his job gives him.
        /// </summary>
        static partial void WireDialogues()
        {
            var shop = Window<NpcShopWindow>("NpcShopWindow");
            shop.m_Caption = Build.Label(shop.transform, "Caption");
            shop.m_List = List("List", shop.transform, Part<InventoryWindow>().m_List.m_ItemPrefab);
            shop.m_Description = Build.Label(shop.transform, "Description");
            shop.m_BuyButton = Build.Button(shop.transform, "Buy", null, "$9605");
            shop.m_CloseButton = Build.Button(shop.transform, "Close", null, "$9602");
            s_SceneGui.m_NpcShopWindow = shop;
            GameObject.Find("Tenant1").AddComponent<Dealer>();
        }

        /// <summary>
        /// A blocker over the screen holding the widget: a side each for the tenant and the player,
        /// an avatar and a bubble holding the tenant's answer or the player's choices.
        /// </summary>
        static void DialogueBubbles()
        {
            var blocker = Build.Image(s_Gui.transform, "Dialogue");
            blocker.enabled = false;
            var dialogue = blocker.gameObject.AddComponent<DialogueController>();
            dialogue.ContinueLabel = "$9704";
            dialogue.Player = Build.Asset<Sprite>("Photos/Player");
            dialogue.PlayerBubbleColor = new Color(1f, 0.9f, 0.7f);
            dialogue.Widget = Build.Ui("Widget", blocker.transform);
            var widget = dialogue.Widget.transform;
            dialogue.LeftAvatar = Build.Ui("LeftAvatar", widget).AddComponent<RawImage>();
            var bubble = Build.Image(widget, "LeftBubble").transform;
            dialogue.LeftAnswer = Build.Label(bubble, "LeftAnswer");
            dialogue.LeftChoice = Build.Button(bubble, "LeftChoice", null, "");
            dialogue.RightAvatar = Build.Ui("RightAvatar", widget).AddComponent<RawImage>();
            bubble = Build.Image(widget, "RightBubble").transform;
            dialogue.RightAnswer = Build.Label(bubble, "RightAnswer");
            dialogue.RightChoice = Build.Button(bubble, "RightChoice", null, "");
        }

        /// <summary>
        /// The telegram: its text, a toggle for paying the money owed, a toggle for each item asked
        /// (copies of a sample with its icon, name and a lock mark), the Send button; one telegram
        /// a day from Resources/Telegrams/Day1, Day2...
        /// </summary>
        static void Telegram()
        {
            // Time stands still under the telegram: it covers the screen, so a click goes to nothing
            // beneath it.
            var telegram = Build.Ui("Telegram", s_Gui.transform, new Vector2(960, 540), new Vector2(1920, 1080)).AddComponent<TelegramsController>();
            telegram.gameObject.AddComponent<Image>();
            telegram.gameObject.AddComponent<UniqueId>().UID = "Telegram";
            telegram.Unit = "$";
            telegram.MainText = Build.Label(telegram.transform, "Text");
            var requests = Build.Ui("Requests", telegram.transform).transform;
            telegram.MoneySample = Build.Toggle(requests, "Money");
            Build.Label(telegram.MoneySample.transform, "Label");
            telegram.ItemSample = Build.Toggle(requests, "Item");
            Build.Image(telegram.ItemSample.transform, "Image");
            Build.Label(telegram.ItemSample.transform, "Label");
            Build.Image(telegram.ItemSample.transform, "enable");
            Build.Button(telegram.transform, "Send", telegram.Answer, "$9806");
            telegram.WinItem = Build.Asset<InventoryItem>("ExitPapers");
            var days = new System.Collections.Generic.List<Telegram>();
            for (Telegram day; (day = Resources.Load<Telegram>("Telegrams/Day" + (days.Count + 1))) != null;)
                days.Add(day);
            telegram.Telegrams = days.ToArray();

            var over = Build.Image(s_Gui.transform, "GameOver").gameObject.AddComponent<GameOverWindow>();
            over.m_Text = Build.Label(over.transform, "Text", "$749");
            Build.Button(over.transform, "Exit", over.OnExit, "$9002");
            Build.Button(over.transform, "Restart", over.OnRestart, "$9000");
            over.gameObject.SetActive(false);
            telegram.GameOver = over;
            s_SceneGui.m_Telegram = telegram;
        }
    }
}
