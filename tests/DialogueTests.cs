/*
 * Plays conversations with tenants and a run of telegram days through commands. Dialogue answers
 * are chosen by button name, and money, inventory, dossier, quests and end screens are read to
 * check each outcome. Start seeds Unity's random generator with 7 before loading the main screen
 * so the scene's random choices repeat between runs. NextDay advances half a second at a time
 * until the day counter changes, then returns the telegram dump. Most tests chain the same steps:
 * answer the day's telegram, click a flat's door and knock, wait, click the tenant and pick
 * answers.
 */
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Talking to tenants and the dealer (J18), telegrams, game over and endings (J19).</summary>
public class DialogueTests
{
    static Game Start()
    {
        // The seed must be set before the scene loads; tests that rely on this order either call
        // Start or seed first themselves.
        Random.InitState(7);
        var game = new Game("main_screen");
        game.Do("wait 0.5");
        return game;
    }

    /// <summary>Runs to the next day's telegram.</summary>
    static string NextDay(Game game)
    {
        int day = TimeManager.instance.day;
        // The loop takes at most 40 steps of 0.5 s, 20 seconds of play. If the day never changes
        // it simply stops, and the current telegram is returned for the test's own assertions.
        for (int i = 0; i < 40 && TimeManager.instance.day == day; i++)
            game.Do("wait 0.5");
        return game.Do("show Telegram");
    }

    [Fact]
    public void TalkingBuysFromTheDealerGetsPapersAndTheirHandingOverWins()
    {
        var game = Start();
        // The knock and eight-second wait give the tenant time before he is clicked; each
        // RightChoice click picks the named answer in the dialogue.
        game.Do("click Telegram/Send", "click apartment_01/Door", "click Knock", "wait 8", "click Tenant1", "wait 3", "click RightChoice");
        Assert.Contains("RightChoice2", game.Do("show Dialogue"));
        game.Do("click RightChoice", "click RightChoice", "wait 0.1");
        // Buying the exit papers takes 200 from the starting 1000.
        Assert.Equal(800, Funds.instance.money);
        Assert.NotNull(Player.instance.inventory.Find("ExitPapers"));

        game.Do("click Tenant1", "wait 3", "click RightChoice", "click RightChoice1", "click RightChoice", "wait 0.1");
        Assert.Contains("Caption \"Ivan Petrov\"", game.Do("show NpcShopWindow"));
        game.Do("click NpcShopWindow/List/Medicine/Select", "click NpcShopWindow/Buy", "click NpcShopWindow/Close");
        // The medicine costs 150, so 800 - 150 = 650, and the dealer's stock of it drops from 2 to
        // 1.
        Assert.Equal(650, Funds.instance.money);
        Assert.Equal(1, CommandRunner.Resolve("Tenant1").GetComponent<Npc>().SaleItems.Find("Medicine").count);

        game.Do("click SpeedUp");
        // At ten times speed NextDay reaches the next telegram, which asks for the medicine;
        // ticking that request and sending it hands the medicine over.
        Assert.Contains("Label \"Medicine\"", NextDay(game));
        game.Do("click Telegram/Requests/Item(Clone)", "click Telegram/Send");
        // The following telegram asks for the exit papers, and sending them ends the game with the
        // crossing message.
        Assert.Contains("Label \"Exit papers\"", NextDay(game));
        Assert.Null(Player.instance.inventory.Find("Medicine"));
        game.Do("click Telegram/Requests/Item(Clone)", "click Telegram/Send");
        Assert.Null(Player.instance.inventory.Find("ExitPapers"));
        Assert.Contains("They have crossed the border", game.Do("show GameOver"));
        // Restart begins a fresh game, with the money back at 1000 and the first telegram's coal
        // request shown again.
        game.Do("click GameOver/Restart", "wait 0.5");
        Assert.Equal(1000, Funds.instance.money);
        Assert.Contains("SEND MONEY FOR COAL", game.Do("show Telegram"));
        Assert.Equal("", game.Runner.Log);
    }

    [Fact]
    public void TheDealerSellsEachWareHisJobListsAndOnlyTheOneTalkedToOpensHisShop()
    {
        Random.InitState(7);
        var game = new Game("main_menu");
        // His job lists a second ware with its own count; Anna deals too.
        Resources.Load<Job>("Npc/Orderly").SaleItems[Resources.Load<InventoryItemBase>("Items/vodka")] = 3;
        game.Do("wait 0.5", "click NewGame", "key Space", "wait 5", "click Telegram/Send");
        // Giving Tenant2 a Dealer as well makes two dealers, so the shop's caption shows which one
        // opened it.
        Game.Get<Npc>("Tenant2").gameObject.AddComponent<Dealer>();
        game.Do("click apartment_01/Door", "click Knock", "wait 8", "click Tenant1", "wait 3", "click RightChoice", "click RightChoice1", "click RightChoice", "wait 0.1");
        var shop = game.Do("show NpcShopWindow");
        Assert.Contains("Caption \"Ivan Petrov\"", shop);
        // The pattern expects the medicine row with count 2, then a vodka row with count 3, each
        // count three lines below its item's name.
        Assert.Matches("Medicine\n(.*\n){2}.*Count \"2\"\n.*vodka\n(.*\n){2}.*Count \"3\"", shop);
        Assert.Equal("", game.Runner.Log);
    }

    [Fact]
    public void ATenantsSecretGoesToTheDossierAndTheMilitiaBeatsTheInformer()
    {
        var game = Start();
        var tenant = Game.Get<Npc>("Tenant1");
        game.Do("click Telegram/Send", "click apartment_01/Door", "click Knock", "wait 8", "click Tenant1", "wait 3", "click RightChoice");
        // The third right-hand answer leads to his secret, and the dossier then holds an interest
        // whose action is read_samizdat.
        game.Do("click RightChoice3", "click RightChoice", "click RightChoice", "click RightChoice", "wait 0.1");
        Assert.Contains(Dossier.instance.GetDossier(tenant).interests, i => i.action != null && i.action.name == "read_samizdat");
        // The secret also adds 25 to the starting 300 state points and gives full access to flat
        // 1.
        Assert.Equal(325, Funds.instance.statePoints);
        Assert.True(Game.Get<Apartment>("apartment_01").FullAccess);

        game.Do("click Tenant1", "wait 3", "click RightChoice", "click RightChoice3", "click RightChoice", "click RightChoice1", "click RightChoice", "wait 0.1");
        // Informing this time brings the militia; the beating takes 300, so Until waits for 1000
        // to fall to 700.
        Assert.True(game.Until(() => Funds.instance.money == 700, 40));
        Assert.Equal("", game.Runner.Log);
    }

    [Fact]
    public void IvanHangsTheGivenPosterShowsAndHidesHisBoxAndConfrontsTheManager()
    {
        var game = Game.MainScreen();
        // The spot is fetched before the poster is bought, so its emptiness can be polled once it
        // has been handed over.
        var spot = Game.Get<PosterController>("apartment_01/PosterSpot");
        game.Do("click Hud/Shop", "click ShopWindow/Furniture/poster/Buy", "click ShopWindow/Close", "click apartment_01/Door", "click Knock", "wait 11");
        game.Do("click Tenant1", "wait 3", "click RightChoice", "click RightChoice4", "click RightChoice", "wait 0.1");
        // RightChoice4 gives the bought poster away, so it leaves the player's inventory.
        Assert.Null(Player.instance.inventory.Find("poster"));
        // He takes it to his table, then puts it up on his wall.
        Assert.True(game.Until(() => !spot.IsEmpty(), 20));
        // Once the poster hangs on the wall, it is no longer in the table's inventory either.
        Assert.Null(Game.Get<SearchableProps>("apartment_01/Props/Table").Inventory.Find("poster"));

        var box = CommandRunner.Resolve("apartment_01/Box");
        game.Do("click Tenant1", "wait 3", "click RightChoice", "click RightChoice5");
        // Asking about the box (RightChoice5) shows it, and ending the talk hides it again.
        Assert.True(box.activeSelf);
        game.Do("click RightChoice", "click RightChoice", "wait 0.5");
        Assert.False(box.activeSelf);
        // The icons layer then shows the cops icon with its negative mark.
        Assert.Contains("icon <cops>\n      negative <negative>", game.Do("show IconsLayer"));

        game.Do("click RightChoice", "click Tenant1", "wait 3", "click RightChoice", "click RightChoice5", "click RightChoice", "click RightChoice1", "click RightChoice");
        // The third talk takes RightChoice1 into the confrontation, and Until polls the dialogue
        // dump until his reply appears.
        Assert.True(game.Until(() => game.Do("show Dialogue").Contains("Keep your nose out of my things!"), 10));
        game.Do("click RightChoice");
        Assert.Equal("", game.Runner.Log);
    }

    [Fact]
    public void TelegramsChargeWhatIsPaidCarryTheDebtAndTheLastDayEndsTheGame()
    {
        var game = Start();
        // The first telegram asks 300, and paying it leaves 1000 - 300 = 700.
        Assert.Contains("Label \"300$\"", game.Do("show Telegram"));
        game.Do("click Telegram/Requests/Money", "click Telegram/Send", "click SpeedUp");
        Assert.Equal(700, Funds.instance.money);
        string day2 = NextDay(game);
        Assert.Contains("YOUR MONEY CAME", day2);
        // The medicine asked for is not held: its toggle is locked and marked.
        game.Do("click Telegram/Requests/Item(Clone)");
        // After the click the medicine toggle is still unticked, and its own dump shows the enable
        // state that locks it.
        Assert.Contains("Item(Clone) [ ]", game.Do("show Telegram"));
        Assert.Contains("enable", game.Do("show Telegram/Requests/Item(Clone)"));
        game.Do("click Telegram/Send");
        string day3 = NextDay(game);
        Assert.Contains("NO MONEY CAME", day3);
        // Nothing was paid on day 2, so day 3 reports NO MONEY CAME and asks 900.
        Assert.Contains("Label \"900$\"", day3);
        // 900 owed is more than is held: the money cannot be ticked, so nothing is paid.
        int held = Funds.instance.money;
        game.Do("click Telegram/Requests/Money");
        Assert.Contains("Money [ ]", game.Do("show Telegram"));
        game.Do("click Telegram/Send");
        // Sending with the money unticked leaves the funds exactly as held.
        Assert.Equal(held, Funds.instance.money);
        NextDay(game);
        game.Do("click Telegram/Send");
        // One more day on, sending that day's telegram ends the game with the family gone and time
        // paused.
        Assert.Contains("Your family is gone", game.Do("show GameOver"));
        Assert.True(TimeManager.instance.paused);
        game.Do("click GameOver/Exit", "wait 0.5");
        Assert.Equal("main_menu", game.Scene);
    }

    [Fact]
    public void ThreateningTheTenantEndsInDeath()
    {
        var game = Start();
        game.Do("click Telegram/Send", "click apartment_01/Door", "click Knock", "wait 8", "click Tenant1", "wait 3");
        // RightChoice2 threatens him, and seven seconds later the message box reports the death.
        game.Do("click RightChoice", "click RightChoice2", "click RightChoice", "wait 7");
        Assert.Contains("You have been killed.", game.Do("show MessageBox"));
        game.Do("click MessageBox/Window/Ok", "wait 3");
        Assert.Contains("You are dead.", game.Do("show FinalScreen"));
        // The ending pauses the music: no next track starts over it.
        Assert.DoesNotContain("MusicPlayer plays", game.Do("show"));
        // The Return presses are spaced out by waits, and after the second one the game is back at
        // the main menu.
        game.Do("wait 2", "key Return", "wait 2.5", "key Return", "wait 2");
        Assert.Equal("main_menu", game.Scene);
    }

    [Fact]
    public void SuccessEndingIsKeptInTheSettings()
    {
        var game = Start();
        game.Do("click Telegram/Send");
        // The story's last quest (as a loaded game would have it) completes on a report proved true.
        var promotion = Game.Get<Quest>("Story/Promotion");
        // Enabling the quest's state directly makes it active without playing the story up to it.
        promotion.fsm.EnableState(promotion);
        game.Do("wait 0.5");
        // Invoking SendReportCondition directly with flat 1 and Tenant1 completes the quest
        // without filing a report.
        QuestManager.instance.InvokeCondition<SendReportCondition>(Game.Get<Apartment>("apartment_01"), Game.Get<Npc>("Tenant1"));
        game.Do("wait 3");
        Assert.Contains("The house prospers", game.Do("show FinalScreen"));
        // The promoted manager wears a new look.
        Assert.Equal("Promoted", Game.Get<SkeletonAnimation>("Player/Body").skeletonDataAsset.name);
        // Reloading the settings from storage shows the success flag was written out, not only
        // held in memory.
        SaveLoadManager.GameSettings.Load();
        Assert.True(SaveLoadManager.GameSettings.GetValue<bool>("success_final"));
    }
}
