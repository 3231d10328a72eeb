using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>The house: the player's actions (J4), the tenants' day (J5), repairs (J7), spy devices (J10).</summary>
public class HouseTests
{
    static Npc Tenant
    {
        get { return Game.Get<Npc>("Tenant1"); }
    }

    /// <summary>Runs until the tenant takes up the action (polled each 0.1 s), at most the seconds given.</summary>
    static bool Until(Game game, string action, float seconds)
    {
        return game.Until(() => Tenant.CurrentAction != null && Tenant.CurrentAction.name == action, seconds);
    }

    [Fact]
    public void ClickingADoorOffersItsActionsAndAKnockBringsTheTenant()
    {
        var game = Game.MainScreen();
        game.Do("click apartment_02/Door");
        Assert.Contains("Text \"Knock\"", game.Do("show PlayerActionsUI"));
        // Nobody lives in apartment_02: knocking is offered but not available.
        game.Do("click Knock", "wait 2");
        Assert.Equal(0, Player.instance.transform.position.x, 1);
        // The menu stays over the world until a right click closes it.
        game.Do("key Mouse1");
        Assert.DoesNotContain("Knock", game.Do("show PlayerActionsUI"));

        game.Do("click apartment_01/Door", "click Knock");
        Assert.True(Until(game, "open_door", 6));
        game.Do("wait 5");
        var flat = Game.Get<Apartment>("apartment_01");
        Assert.True(flat.FullAccess);
        Assert.True(Game.Get<Door>("apartment_01/Door").FullPermission);
    }

    [Fact]
    public void UnlockingTheDoorWithTheTenantHomeIsTrespass()
    {
        var game = Game.MainScreen();
        game.Do("click apartment_01/Door", "click Unlock the door");
        Assert.True(Until(game, "offence", 3));
        Assert.False(Game.Get<Apartment>("apartment_01").Access);
        Assert.False(Game.Get<Door>("apartment_01/Door").FullPermission);
    }

    [Fact]
    public void MailboxPosterBoxAndTap()
    {
        var game = Game.MainScreen();
        Player.instance.inventory.Add(InventoryItemBase.FindItem("tap"));
        game.Do("click Mailbox", "click Open the mailbox", "wait 2", "click MailboxWindow/Turn");
        Assert.Contains("Signed: the Ministry of Housing.", game.Do("show MailboxWindow"));
        Assert.True(TimeManager.instance.paused);
        game.Do("click MailboxWindow/Close");

        // A poster from the shop goes up on the stairs' wall and comes down again.
        game.Do("click Hud/Shop", "click ShopWindow/Furniture/poster/Buy", "click ShopWindow/Close", "click PosterWall", "click PlayerActionsUI/ActionButton(Clone)", "wait 4");
        Assert.False(Game.Get<PosterController>("PosterWall").IsEmpty());
        game.Do("click PosterWall", "click Take the poster down", "wait 4");
        Assert.True(Game.Get<PosterController>("PosterWall").IsEmpty());
        game.Do("click Lodge/Box", "click Clear the box away", "wait 7");
        Assert.False(CommandRunner.Resolve("Lodge/Box").activeSelf);
        Assert.NotNull(Player.instance.inventory.Find("poster"));
        // In the manager's own room the tap goes into the shelf.
        game.Do("click Lodge/Props/Shelf", "click PlayerActionsUI/ActionButton(Clone)#2", "wait 4");
        Assert.False(CommandRunner.Resolve("Lodge/Props/Shelf/Tap/area").activeSelf);
        Assert.Null(Player.instance.inventory.Find("tap"));
    }

    [Fact]
    public void TenantLivesItsDayByTimeAndStats()
    {
        var game = Game.MainScreen();
        var seen = new System.Collections.Generic.HashSet<string>();
        float mood = 0;
        for (int i = 0; i < 150 && !seen.Contains("go_to_work"); i++)
        {
            game.Do("wait 0.2");
            if (Tenant.CurrentAction != null)
                seen.Add(Tenant.CurrentAction.name);
            mood = Mathf.Max(mood, Tenant.Stats.Mood);
        }
        Assert.Contains("go_to_work", seen);
        Assert.True(seen.Count >= 2, string.Join(",", seen));
        Assert.DoesNotContain("sleep", seen);
        Assert.True(mood > 0);
        Assert.InRange(TimeManager.instance.seconds, 8 * 3600, 9 * 3600);
    }

    [Fact]
    public void RepairingAFlatAsksPaysCountsDownAndTheMinistrysWorkerMovesIn()
    {
        var game = Game.MainScreen();
        game.Do("click apartment_03");
        Assert.Contains("The repair costs $400.", game.Do("show MessageBox"));
        game.Do("click MessageBox/Window/Ok", "wait 1");
        Assert.Equal(600, Funds.instance.money);
        var flat = Game.Get<Apartment>("apartment_03");
        Assert.True(flat.repairing);
        Assert.Matches(@"^\d\d:\d\d$", Game.Get<UnityEngine.UI.Text>("apartment_03/Info/Timer/Text").text);
        game.Do("wait 20");
        Assert.True(flat.repaired);
        Assert.True(flat.m_Props.activeSelf);
        // The repair completes the side quest: the Ministry moves its worker in; the bus brings him up to his floor.
        var pyotr = Game.Get<Npc>("Tenant3");
        Assert.Equal(new[] { pyotr }, flat.roomers);
        Assert.Contains("Header \"A worker for flat 3\"", game.Do("click BookToggle", "click Book/Quests/Tab", "show Book/Quests/Content/View/Done"));
        Assert.True(game.Until(() => pyotr.transform.position.y > 0, 40));
        Assert.Equal("", game.Runner.Log);
    }

    [Fact]
    public void ACameraShowsTheTenantsBubblesAndAClickRecordsTheFact()
    {
        var game = Game.MainScreen(3);
        var reading = Resources.FindObjectsOfTypeAll<NPCAction>().First(a => a.name == "read_samizdat");
        Assert.True(game.Until(() => Tenant.CurrentAction == reading && CommandRunner.Resolve("action/frame").activeInHierarchy, 10));
        var frame = CommandRunner.Resolve("action/frame");
        Assert.Contains("icon <samizdat>", game.Do("show IconsLayer"));
        game.Do("click action/frame");
        Assert.True(Dossier.instance.GetDossier(Tenant).HasAction(reading));
        Assert.Equal("Npc/Samizdat", "Npc/" + Dossier.instance.GetDossier(Tenant).interests.First().interest.name);

        // A bubble of no kind hides the shown one, and it stays hidden when the tenant hides and shows again.
        frame.transform.parent.parent.GetComponent<BubbleController>().ShowBubble(BubbleController.BubbleActions.None, null);
        Tenant.SetAlpha(0);
        Tenant.SetAlpha(1);
        Assert.False(frame.activeSelf);

        // Taking the camera out (the tenant lets the player in) gives the device back; the tenant's bubbles go.
        game.Do("key Mouse1", "click apartment_01/Door", "click Knock", "wait 8");
        game.Do("click apartment_01/CameraSlot", "click Take the camera out", "wait 6");
        Assert.NotNull(Player.instance.inventory.Find("camera"));
        Assert.False(CommandRunner.Resolve("apartment_01/CameraSlot/Level0").activeSelf);
        Assert.Equal(-1, Game.Get<CameraDeviceController>("apartment_01/CameraSlot").CurrentLevel());
        game.Do("click apartment_02/CameraSlot", "click camera", "wait 12");
        Assert.Equal(0, Game.Get<CameraDeviceController>("apartment_02/CameraSlot").CurrentLevel());
        Assert.Null(Player.instance.inventory.Find("camera"));
    }

    [Fact]
    public void ThroughTheSpyholeTheTenantsBubblesShowButAClickRecordsNothing()
    {
        var game = Game.MainScreen(3);
        var reading = Resources.FindObjectsOfTypeAll<NPCAction>().First(a => a.name == "read_samizdat");
        // His flat's camera goes to flat 2; back from work, he is watched through his door's spyhole.
        game.Do("click apartment_01/Door", "click Knock", "wait 8", "click apartment_01/CameraSlot", "click Take the camera out", "wait 6");
        game.Do("click apartment_02/CameraSlot", "click camera", "wait 12");
        Assert.True(game.Until(() => Tenant.transform.position.x < -6, 90));
        game.Do("wait 2", "click apartment_01/Door", "click Peep through the spyhole");
        Assert.True(game.Until(() => Tenant.CurrentAction == reading && CommandRunner.Resolve("action/frame").activeInHierarchy, 30));
        game.Do("click action/frame");
        Assert.False(Dossier.instance.GetDossier(Tenant).HasAction(reading));
    }

    [Fact]
    public void BrokenPropIsMendedAndATapIsNotPlantedUnderTheTenantsEyes()
    {
        var game = Game.MainScreen();
        foreach (var item in new[] { "tap", "toolkit" })
            Player.instance.inventory.Add(InventoryItemBase.FindItem(item));
        // With the tool kit at hand comes the next chore: its quest breaks Ivan's table.
        game.Do("wait 0.1");
        var table = Game.Get<SearchableProps>("apartment_01/Props/Table");
        Assert.True(table.Broke);

        var flat = Game.Get<Apartment>("apartment_01");
        game.Do("click apartment_01/Door", "click Knock");
        Assert.True(game.Until(() => flat.FullAccess, 10));
        game.Do("click apartment_01/Props/Table", "click toolkit");
        Assert.True(Until(game, "look_repaired", 9));
        Assert.False(table.Broke);
        Assert.Null(Player.instance.inventory.Find("toolkit"));

        game.Do("click apartment_01/Props/Table", "click tap", "wait 3");
        Assert.NotNull(Player.instance.inventory.Find("tap"));
        Assert.True(CommandRunner.Resolve("apartment_01/Props/Table/Tap/area").activeSelf);
        Assert.False(flat.FullAccess);
    }
}
