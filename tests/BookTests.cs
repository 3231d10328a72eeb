/*
 * End-to-end tests that load the main screen through the Game harness and drive it with text steps
 * passed to Game.Do (waiting, clicking named objects or menu entries, and showing an object, whose
 * text dump Do returns). They check those dumps, the singletons behind the book (Directives,
 * Dossier, Funds, TimeManager, Book) and the runner's log. Game.Until waits for a condition and
 * returns false if it never holds within its limit. Each test builds its own Game, and two of them
 * seed UnityEngine.Random first so the tenant's movements repeat.
 */
using UnityEngine;
using Xunit;

/// <summary>The book and its pages (J11), directives (J12) and quests (J17).</summary>
public class BookTests
{
    /// <summary>
    /// Looks the asset up under the Items folder of Resources, so only item names kept there work
    /// with this helper.
    /// </summary>
    static InventoryItemBase Item(string name)
    {
        return Resources.Load<InventoryItemBase>("Items/" + name);
    }

    [Fact]
    public void DirectivesPublishDayByDayForbidAndCancel()
    {
        var game = new Game("main_screen");
        game.Do("wait 1", "click Telegram/Send", "click BookToggle", "click Book/Directives/Tab");
        Assert.Contains("Directive No. 1\"\n      Date \"01.03.84\"", game.Do("show Book/Directives/Content"));
        var directives = Directives.instance;
        var tv = Resources.Load<NPCAction>("watch_tv");
        // Whether jeans count as forbidden depends on the importance asked about: true at Middle,
        // false at Hard; vodka, asked about with no importance, is not forbidden under directive
        // No. 1, while the TV action is.
        Assert.True(directives.IsItemForbidden(Item("jeans"), Directive.Importance.Middle));
        Assert.False(directives.IsItemForbidden(Item("jeans"), Directive.Importance.Hard));
        Assert.False(directives.IsItemForbidden(Item("vodka")));
        Assert.True(directives.IsActionForbidden(tv));

        // Directive No. 2 comes a few frames after the day starts and raises the tenant's patriotism.
        game.Do("click SpeedUp", "wait 17");
        var tenant = Host.CommandRunner.Resolve("Tenant1").GetComponent<Npc>();
        float patriotism = 0;
        // Each step records the patriotism until a second directive is active, so patriotism keeps
        // the value from the last step before No. 2 arrived; the assert below expects exactly 4
        // more, e.g. 50 before gives 54.
        Assert.True(game.Until(() =>
        {
            if (directives.activeDirectives.Length >= 2)
                return true;
            patriotism = tenant.Stats.Patriotism;
            return false;
        }, 10));
        Assert.Equal(patriotism + 4, tenant.Stats.Patriotism);
        Assert.Equal(2, TimeManager.instance.day);
        var page = game.Do("show Book/Directives/Content");
        Assert.Contains("New \"New\"\n      Number \"Directive No. 2\"", page);
        Assert.DoesNotContain("No. 3", page);

        // Directive No. 3 also forbids the foreign magazine at neither high nor medium importance.
        var third = Game.Get<Directive>("Directive3");
        // This changes the list on the object Game.Get returns, keeping its first entry, before
        // the telegram is sent, so the day 3 publication already holds the magazine.
        third.ForbiddenObjects = new[] { third.ForbiddenObjects[0], new Directive.ForbiddenObject { Importance = Directive.Importance.Any, Object = Item("foreign_magazine") } };
        game.Do("click Telegram/Send", "wait 18.5");
        Assert.Equal(3, TimeManager.instance.day);
        page = game.Do("show Book/Directives/Content");
        Assert.Contains("Number \"Directive No. 3\"\n      Date \"03.03.84\"", page);
        // Publishing No. 3 cancels No. 1: its state line sits three lines below its number, jeans
        // and the TV stop being forbidden, and vodka is now forbidden at Middle.
        Assert.Matches("Number \"Directive No. 1\"\n.*\n.*\n      State \"Canceled\"", page);
        Assert.False(directives.IsItemForbidden(Item("jeans")));
        Assert.False(directives.IsActionForbidden(tv));
        Assert.Equal(Directive.Importance.Middle, (Directive.Importance)directives.GetForbiddenItemImportance(Item("vodka")));

        game.Do("click Book/Forbidden/Tab");
        page = game.Do("show Book/Forbidden/Content");
        Assert.Matches("Red\n    DirectiveItemView\\(Clone\\)\n      Icon.*\n      Name \"Bible\"", page);
        Assert.Contains("Name \"Vodka\"\n      Importance \"Medium\"", page);
        // The magazine added with Importance.Any is listed in the Yellow group and shown as "Low",
        // while the Bible heads the Red group.
        Assert.Contains("Yellow\n    DirectiveItemView(Clone)\n      Icon <foreign_magazine>\n      Name \"Foreign magazine\"\n      Importance \"Low\"", page);
        Assert.DoesNotContain("Jeans", page);
        // Fails the test on any exception the run logged, even one that did not stop the steps
        // above.
        Assert.DoesNotContain("Exception", game.Runner.Log);
    }

    [Fact]
    public void SearchingTheFlatCompletesTheQuestAndTheNextStarts()
    {
        // With the seed fixed, the tenant's random choices come out the same each run, so the
        // waits on his action and position below end the same way.
        UnityEngine.Random.InitState(7);
        var game = new Game("main_screen");
        var tenant = Host.CommandRunner.Resolve("Tenant1").GetComponent<Npc>();
        var flat = Host.CommandRunner.Resolve("apartment_01").GetComponent<Apartment>();
        Assert.Contains("Text \"Inspection\"\n      Time \"12 h left\"", game.Do("wait 0.1", "click Telegram/Send", "show QuestLog"));
        // The book shows the hours left as well.
        Assert.Contains("text \"Search apartment 1\"\n            Mark\n        Time\n          Hours \"12\"", game.Do("click BookToggle", "click Book/Quests/Tab", "show Book/Quests/Content"));
        game.Do("click BookToggle");
        // The search below starts only once the tenant is on his way to work and past x = 2.
        Assert.True(game.Until(() => tenant.CurrentAction != null && tenant.CurrentAction.name == "go_to_work" && tenant.transform.position.x > 2, 30));
        game.Do("click apartment_01/Door", "click Unlock the door", "wait 3", "click apartment_01/Props/Wardrobe", "click Search");
        // Money is 1000 until the quest reward lands some time after the search; the asserts then
        // expect 1150 money and 310 state points.
        Assert.True(game.Until(() => Funds.instance.Money != 1000, 15));
        Assert.Equal(1150, Funds.instance.Money);
        Assert.Equal(310, Funds.instance.StatePoints);
        Assert.Contains("Text \"First day\"", game.Do("wait 0.1", "show QuestLog"));
        game.Do("click BookToggle", "click Book/Quests/Tab");
        var page = game.Do("show Book/Quests/Content");
        // After the reward the book moves Inspection to Done and First day to Current, and the
        // done quest's task gains a line child.
        Assert.Contains("Current\n      QuestView(Clone)\n        Header \"First day\"", page);
        Assert.Contains("Done\n      QuestView(Clone)\n        Header \"Inspection\"", page);
        Assert.Contains("text \"Search apartment 1\"\n              line", page);
    }

    [Fact]
    public void DayStartsCompleteQuestsAMissedDeadlineFinesAndTheGiverIsMarked()
    {
        var game = new Game("main_screen");
        game.Do("wait 1", "click Telegram/Send", "click SpeedUp", "wait 10");
        // 950 after the first day's start; reaching day 2 adds the First day reward, 950 + 100 =
        // 1050.
        Assert.Equal(950, Funds.instance.Money);
        Assert.Contains("Text \"First day\"", game.Do("show QuestLog"));
        Assert.DoesNotContain("QuestGiverIcon", game.Do("show IconsLayer"));

        game.Do("wait 9");
        Assert.Equal(2, TimeManager.instance.day);
        Assert.Equal(1050, Funds.instance.Money);
        // The day's quest reward counts in that day's figures.
        Assert.Equal(100, Funds.instance.dailyProfitMoney);
        Assert.Contains("Text \"Evidence\"", game.Do("show QuestLog"));
        // No quest giver icon existed earlier; once day 2's Evidence quest appears, the icons
        // layer holds one.
        Assert.Contains("QuestGiverIcon(Clone)", game.Do("show IconsLayer"));
        Assert.DoesNotContain("Exception", game.Runner.Log);

        game.Do("wait 20");
        // A fresh Game given no scene name and continued from its menu must still list First day
        // and Inspection under Done, so finished quests carry over from the first run.
        game = new Game();
        game.Do("wait 3", "click Continue", "wait 3", "click BookToggle", "click Book/Quests/Tab");
        Assert.Matches("Done\n(.|\n)*Header \"First day\"(.|\n)*Header \"Inspection\"", game.Do("show Book/Quests/Content"));
    }

    [Fact]
    public void DossierListsWhatWasFoundAboutTheTenant()
    {
        UnityEngine.Random.InitState(7);
        var game = new Game("main_screen");
        var tenant = Host.CommandRunner.Resolve("Tenant1").GetComponent<Npc>();
        game.Do("click Telegram/Send", "click BookToggle", "click Book/Dossier/Tab", "click DossierNpcInfo(Clone)");
        Assert.Contains("Name \"Ivan Petrov\"\n  Age \"Age: 45\"", game.Do("show npc_dossier"));

        // The camera shows him watching television (at the set), which directive No. 1 forbids: his bubble is evidence.
        Assert.True(game.Until(() => tenant.CurrentAction != null && tenant.CurrentAction.name == "watch_tv" && tenant.transform.position.x <= -4.5, 120));
        // The book, closed, opens on his page for the bubble.
        game.Do("click BookToggle", "wait 2.5", "click action/frame", "wait 0.5");
        // After the bubble is clicked, the TV is the only forbidden entry before the interests
        // title.
        Assert.Contains("Forbidden\n    DossierForbiddenItemView(Clone)\n      Icon <tv>\n  InterestsTitle", game.Do("show npc_dossier"));

        // What his talk gives away: what he is interested in joins the interests, vodka is not forbidden yet.
        var dossier = Dossier.instance;
        dossier.AddItem(tenant, Item("jeans"));
        dossier.AddItem(tenant, Item("vodka"));
        dossier.AddItem(tenant, Resources.Load<InventoryItemBase>("samizdat"));
        dossier.AddAction(tenant, Resources.Load<NPCAction>("read_samizdat"));
        var page = game.Do("wait 1", "show npc_dossier");
        // Jeans joins the TV among forbidden entries; samizdat's icon appears twice after
        // Interests, the second after a later DossierInterestView, matching the samizdat item and
        // the read_samizdat action added above.
        Assert.Matches("Icon <tv>(.|\n)*Icon <jeans>(.|\n)*Interests\n(.|\n)*Icon <samizdat>(.|\n)*DossierInterestView(.|\n)*Icon <samizdat>", page);
        Assert.DoesNotContain("vodka", page);

        // Closing the book sends the page back to the index, which lists the flats, not the lodge: the desk opens it there.
        page = game.Do("click BookToggle", "wait 1", "click Lodge/Props/Worktable", "click Sit at the desk", "wait 5", "show Book/Dossier");
        Assert.Contains("index\n      Apartments\n        DossierApartmentInfo(Clone)\n          Name \"1\"", page);
    }

    [Fact]
    public void MoneyOnTheHudOpensTheEconomicsPage()
    {
        var game = new Game("main_screen");
        game.Do("wait 1");
        Funds.instance.AddQuestMoney(250);
        Funds.instance.AddQuestMoney(-40);
        Funds.instance.AddQuestSP(15);
        game.Do("click Hud/Money", "wait 1");
        Assert.True(Book.instance.m_Toggle.isOn);
        var page = game.Do("show Book/Economics/Content");
        // 1000 + 250 - 40 = 1210: the negative quest money counts as an expense of 40 instead of
        // lowering income; state points go 300 + 15 = 315 with no expenses.
        Assert.Contains("TotalMoney \"Total money: $1210\"", page);
        Assert.Contains("Money \"Money\"\n        Income \"250\"\n        Expenses \"40\"\n        Total \"1210\"", page);
        Assert.Contains("Income \"15\"\n        Expenses \"0\"\n        Total \"315\"", page);
    }
}
