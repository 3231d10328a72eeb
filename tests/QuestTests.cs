using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>The side quests (J17): each condition completes its quest from play, each quest's actions do their work.</summary>
public class QuestTests
{
    static ReportResult Result
    {
        get { return ReportChecker.instance.reportResults.First(); }
    }

    [Fact]
    public void TheNewTenantIsWelcomedCharacterisedAndMovedOutAndHerWordFinesIvan()
    {
        var game = Game.MainScreen();
        var anna = Game.Get<Npc>("Tenant2");
        var ivan = Game.Get<Npc>("Tenant1");
        // A newspaper from the shelf; flat 2 repaired and let to Anna, whom the quest put in the ads.
        game.Do("click Lodge/Props/Shelf", "click Search", "wait 10", "click PropsInventoryWindow/List/newspaper/Select", "click PropsInventoryWindow/Take", "key Escape", "key Escape");
        game.Do("click apartment_02", "click MessageBox/Window/Ok", "wait 6", "click apartment_02", "click RentWindow/Ads/Ad(Clone)/Rent");
        Assert.True(game.Until(() => anna.transform.position.x > 4.5f, 40));

        // The next quest gave her its own dialogue: she tells of her books, then takes the newspaper and talks of Ivan.
        game.Do("wait 3", "click Mailbox", "click Open the mailbox", "wait 6", "key Escape", "click apartment_02/Door", "click Knock", "wait 12");
        game.Do("click Tenant2", "wait 3", "click LeftChoice");
        Assert.Contains("Could you spare something to read?", game.Do("show Dialogue"));
        game.Do("click LeftChoice1", "click LeftChoice", "wait 0.5");
        Assert.False(Game.Get<Quest>("Tenants/Newcomer").complete);
        game.Do("click Tenant2", "wait 3", "click LeftChoice", "click LeftChoice");
        Assert.Contains("Ivan next door wears foreign jeans", game.Do("show Dialogue"));
        game.Do("click LeftChoice", "wait 0.5");
        Assert.True(Game.Get<Quest>("Tenants/Newcomer").complete);
        Assert.Null(Player.instance.inventory.Find("newspaper"));
        Assert.Equal("Tenant2", anna.DialogId);
        Assert.Contains(Dossier.instance.GetDossier(ivan).forbiddenItems, i => i.Item != null && i.Item.name == "jeans");
        // The Ministry wants her characteristic: she stays where she is until it is sent.
        Assert.False(anna.Settler);

        game.Do("click Lodge/Props/Worktable", "click Sit at the desk", "wait 5", "click DossierNpcInfo(Clone)#2", "click worktable/Characteristic");
        foreach (var field in new[] { "Tenant Anna Sidorova", "Apartment 2", "Woman true", "Family Single", "Job Factory worker" })
            game.Do("set CharacteristicsWindow(Clone)/" + field);
        game.Do("drag npc_dossier/Interests/DossierInterestView(Clone) CharacteristicsWindow(Clone)", "click CharacteristicsWindow(Clone)/Send", "wait 0.5");
        Assert.True(Game.Get<Quest>("Tenants/Characteristic").complete);
        Assert.True(anna.Settler);

        // She moves out: her page in the book closes.
        Assert.True(game.Until(() => Game.Get<Apartment>("apartment_02").IsEmpty(), 30));

        // Ivan's jeans, reported: the militia search his flat, find them and fine him.
        game.Do("click Book/Dossier/Tab", "click DossierNpcInfo(Clone)", "click worktable/Report");
        foreach (var field in new[] { "Department Militia", "Tenant Ivan Petrov", "Apartment 1", "Directive 1", "Date 01.03.84" })
            game.Do("set RaportWindow(Clone)/" + field);
        game.Do("drag jeans RaportWindow(Clone)", "click RaportWindow(Clone)/Send");
        var seen = new System.Collections.Generic.HashSet<string>();
        Assert.True(game.Until(() =>
        {
            seen.UnionWith(Police.instance.Cops.Concat(new[] { ivan }).Where(n => n.CurrentAction != null).Select(n => n.CurrentAction.name));
            return Result.Complete;
        }, 60));
        Assert.Equal(ReportResult.NpcPunishment.Penalty, Result.Punishment);
        Assert.Subset(seen, new System.Collections.Generic.HashSet<string> { "cop_find", "cop_penalty_npc", "npc_penalty" });
        Assert.Null(Game.Get<SearchableProps>("apartment_01/Props/Bed").Inventory.Find("jeans"));

        Assert.Equal("", game.Runner.Log);
    }

    /// <summary>Answers the phone: the Ministry's call (its quest rang the bell).</summary>
    static void AnswerThePhone(Game game)
    {
        var bell = Game.Get<Animator>("Phone/Bell");
        Assert.Equal(1, bell.GetInteger("state"));
        Assert.True(Game.Get<AudioSource>("Phone/Bell").isPlaying);
        // (The book's quest page shows the condition's words too: the button goes by place.)
        game.Do("click Phone", "click PlayerActionsUI/ActionButton(Clone)", "wait 8");
        Assert.Contains("The Ministry speaking.", game.Do("show Dialogue"));
        game.Do("click RightChoice", "click RightChoice", "click RightChoice", "wait 0.5");
        Assert.Equal(0, bell.GetInteger("state"));
        Assert.True(Game.Get<Quest>("Call").complete);
    }

    [Fact]
    public void TheMinistryCallsWritesSendsACameraAndRaidsTheHouse()
    {
        var game = Game.MainScreen();
        // The call and the letter, one group, share a view in the book.
        game.Do("click BookToggle", "click Book/Quests/Tab");
        Assert.Contains("Header \"The Ministry's letter\"", game.Do("show Book/Quests/Content"));
        Assert.Contains("text \"Answer the phone\"\n            Mark\n          Condition(Clone)\n            text \"Read both sides of the letter\"", game.Do("show Book/Quests/Content"));
        game.Do("click BookToggle");
        AnswerThePhone(game);

        game.Do("click Mailbox", "click Open the mailbox", "wait 6", "click MailboxWindow/Turn", "click MailboxWindow/Close", "wait 0.5");
        Assert.True(Game.Get<Quest>("Mail").complete);
        game.Do("click apartment_02/CameraSlot", "click camera", "wait 12");
        Assert.True(Game.Get<Quest>("Watch").complete);
        Assert.Equal(0, Game.Get<CameraDeviceController>("apartment_02/CameraSlot").CurrentLevel());

        // The raid: the view goes down to the street, the militia search the rented flats and fine Ivan for his jeans.
        var ivan = Game.Get<Npc>("Tenant1");
        var seen = new System.Collections.Generic.HashSet<string>();
        Assert.True(game.Until(() =>
        {
            seen.UnionWith(Police.instance.Cops.Concat(new[] { ivan }).Where(n => n.CurrentAction != null).Select(n => n.CurrentAction.name));
            return seen.Contains("npc_penalty");
        }, 40));
        Assert.Contains("cop_find", seen);
        Assert.Null(Game.Get<SearchableProps>("apartment_01/Props/Bed").Inventory.Find("jeans"));
        var camera = Camera.main.transform;
        Assert.InRange(camera.localPosition.y, -6.05f, -5.95f);
        Assert.True(game.Until(() => Game.Get<Quest>("Raid").complete, 40));
        // Over: the view may leave the street again.
        Input.MoveMouse(new Vector3(960, 540));
        game.Do("scroll -100", "wait 10");
        Assert.InRange(camera.localPosition.z, -20.05f, -19.95f);
    }

    [Fact]
    public void AMissedOrderOfTheMinistryEndsInArrest()
    {
        var game = Game.MainScreen();
        AnswerThePhone(game);
        game.Do("click Mailbox", "click Open the mailbox", "wait 6", "click MailboxWindow/Turn", "click MailboxWindow/Close", "click SpeedUp");
        Assert.NotNull(Player.instance.inventory.Find("camera"));
        Assert.True(game.Until(() => TimeManager.instance.day == 2, 30));
        game.Do("wait 0.5", "click Telegram/Send");
        // A day after the call the camera is still not in flat 2: the militia take it and the player.
        Assert.True(game.Until(() => CommandRunner.Resolve("FinalScreen/Arrest").activeSelf, 60));
        Assert.Null(Player.instance.inventory.Find("camera"));
    }

    [Fact]
    public void ChoresMendIvansTableAndFurnishHisFlat()
    {
        var game = Game.MainScreen();
        var ivan = Game.Get<Npc>("Tenant1");
        var table = Game.Get<SearchableProps>("apartment_01/Props/Table");
        // Taking the tool kit from the shelf leads to the next chore: Ivan's table breaks.
        game.Do("click Lodge/Props/Shelf", "click Search", "wait 10", "click PropsInventoryWindow/List/toolkit/Select", "click PropsInventoryWindow/Take", "key Escape", "key Escape", "wait 0.1");
        Assert.True(Game.Get<Quest>("Tools").complete);
        Assert.True(table.Broke);

        // While Ivan is at work: the table mended, then a television and a poster for his flat.
        var flat = Game.Get<Apartment>("apartment_01");
        Assert.True(game.Until(() => !ivan.IsVisible() && !flat.GetBoundedNpcs().Any(), 60));
        int money = Funds.instance.money;
        // (An action button shows its item, as does the inventory's row of that name: the buttons go by place.)
        game.Do("click apartment_01/Door", "click Unlock the door", "wait 12", "click apartment_01/Props/Table", "click PlayerActionsUI/ActionButton(Clone)#2");
        Assert.True(game.Until(() => !table.Broke, 10));
        Assert.Equal(money + 30, Funds.instance.money);

        game.Do("click Hud/Furniture", "click Slot/Cell/Canvas/Shop", "click ShopWindow/Pieces/TV", "click Hud/Furniture");
        game.Do("click Hud/Shop", "click ShopWindow/Furniture/poster/Buy", "click ShopWindow/Close", "click apartment_01/PosterSpot", "click PlayerActionsUI/ActionButton(Clone)", "wait 4");
        Assert.False(Game.Get<PosterController>("apartment_01/PosterSpot").IsEmpty());
        Assert.True(Game.Get<Quest>("Decor").complete);
        Assert.Equal("", game.Runner.Log);
    }

    [Fact]
    public void TheDealerFoundOutPaysInHisWaresSellsPapersAndWeeps()
    {
        var game = Game.MainScreen();
        var ivan = Game.Get<Npc>("Tenant1");
        var flat = Game.Get<Apartment>("apartment_01");
        // His jeans turn up in his bed while he is at work: the next quest puts vodka among his wares.
        Assert.True(game.Until(() => !ivan.IsVisible() && !flat.GetBoundedNpcs().Any(), 60));
        game.Do("click apartment_01/Door", "click Unlock the door", "wait 6", "click apartment_01/Props/Bed", "click Search");
        Assert.True(game.Until(() => Game.Get<Quest>("Jeans").complete, 12));
        game.Do("key Escape", "key Escape", "wait 0.1");
        Assert.Equal(new[] { "Medicine", "vodka" }, ivan.SaleItems.Select(i => i.name));

        // Blackmailed with what the camera saw, he pays in what his job gives him to sell.
        Dossier.instance.AddAction(ivan, Resources.Load<NPCAction>("watch_tv"));
        game.Do("click Lodge/Props/Worktable", "click Sit at the desk", "wait 10", "click DossierNpcInfo(Clone)", "click worktable/Blackmail");
        foreach (var field in new[] { "Tenant Ivan Petrov", "Apartment 1", "Directive 1", "Date 01.03.84", "Demand Medicine" })
            game.Do("set BlackmailWindow(Clone)/" + field);
        game.Do("drag npc_dossier/Forbidden/DossierForbiddenItemView(Clone) BlackmailWindow(Clone)", "click BlackmailWindow(Clone)/Send");
        var table = Game.Get<SearchableProps>("apartment_01/Props/Table");
        Assert.True(game.Until(() => table.Inventory.Find("Medicine") != null, 60));

        // He sells the player exit papers: found out and stripped, he weeps.
        game.Do("key Escape", "click apartment_01/Door", "click Knock");
        bool opening = false;
        Assert.True(game.Until(() => (opening |= ivan.CurrentAction != null && ivan.CurrentAction.name == "open_door") && ivan.CurrentAction == null, 20));
        game.Do("click Tenant1", "wait 3", "click RightChoice", "click RightChoice", "click RightChoice", "wait 0.1");
        Assert.NotNull(Player.instance.inventory.Find("ExitPapers"));
        Assert.True(Game.Get<Quest>("Dealer").complete);
        Assert.True(game.Until(() => ivan.CurrentAction != null && ivan.CurrentAction.name == "cry", 5));
        Assert.Equal("", game.Runner.Log);
    }
}
