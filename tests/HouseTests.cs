using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>The house: the player's actions (J4), the tenants' day (J5), repairs (J7), spy devices (J10).</summary>
public class HouseTests
{
    static T Get<T>(string path) where T : Component
    {
        return CommandRunner.Resolve(path).GetComponent<T>();
    }

    static Npc Tenant
    {
        get { return Get<Npc>("Tenant1"); }
    }

    static Game Start()
    {
        Random.InitState(7);
        var game = new Game("main_screen");
        game.Do("wait 0.5");
        return game;
    }

    /// <summary>Runs until the tenant takes up the action (polled each 0.1 s), at most the seconds given.</summary>
    static bool Until(Game game, string action, float seconds)
    {
        for (float t = 0; t < seconds; t += 0.1f)
        {
            if (Tenant.CurrentAction != null && Tenant.CurrentAction.name == action)
                return true;
            game.Do("wait 0.1");
        }
        return false;
    }

    [Fact]
    public void ClickingADoorOffersItsActionsAndAKnockBringsTheTenant()
    {
        var game = Start();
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
        var flat = Get<Apartment>("apartment_01");
        Assert.True(flat.FullAccess);
        Assert.True(Get<Door>("apartment_01/Door").FullPermission);
    }

    [Fact]
    public void UnlockingTheDoorWithTheTenantHomeIsTrespass()
    {
        var game = Start();
        game.Do("click apartment_01/Door", "click Unlock the door");
        Assert.True(Until(game, "offence", 3));
        Assert.False(Get<Apartment>("apartment_01").Access);
        Assert.False(Get<Door>("apartment_01/Door").FullPermission);
    }

    [Fact]
    public void MailboxPosterAndBox()
    {
        var game = Start();
        game.Do("click Mailbox", "click Open the mailbox", "wait 2", "click MailboxWindow/Turn");
        Assert.Contains("Signed: the Ministry of Housing.", game.Do("show MailboxWindow"));
        Assert.True(TimeManager.instance.paused);
        game.Do("click MailboxWindow/Close");

        game.Do("click PosterWall", "click Take the poster down", "wait 2.5");
        Assert.True(Get<PosterController>("PosterWall").IsEmpty());
        game.Do("click Lodge/Box", "click Clear the box away", "wait 7");
        Assert.False(CommandRunner.Resolve("Lodge/Box").activeSelf);
        Assert.NotNull(Player.instance.inventory.Find("poster"));
    }

    [Fact]
    public void TenantLivesItsDayByTimeAndStats()
    {
        var game = Start();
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
        Assert.True(seen.Count >= 3, string.Join(",", seen));
        Assert.DoesNotContain("sleep", seen);
        Assert.True(mood > 0);
        Assert.InRange(TimeManager.instance.seconds, 8 * 3600, 9 * 3600);
    }

    [Fact]
    public void RepairingAFlatAsksPaysAndCountsDown()
    {
        var game = Start();
        game.Do("click apartment_03");
        Assert.Contains("The repair costs $400.", game.Do("show MessageBox"));
        game.Do("click MessageBox/Window/Ok", "wait 1");
        Assert.Equal(600, Funds.instance.money);
        var flat = Get<Apartment>("apartment_03");
        Assert.True(flat.repairing);
        Assert.Matches(@"^\d\d:\d\d$", Get<UnityEngine.UI.Text>("apartment_03/Info/Timer/Text").text);
        game.Do("wait 20");
        Assert.True(flat.repaired);
        Assert.True(flat.m_Props.activeSelf);
        Assert.True(flat.CanRent());
    }
}
