using UnityEngine;
using Xunit;

/// <summary>The book and its pages (J11), directives (J12) and quests (J17).</summary>
public class BookTests
{
    static InventoryItemBase Item(string name)
    {
        return Resources.Load<InventoryItemBase>("Items/" + name);
    }

    [Fact]
    public void DirectivesPublishDayByDayForbidAndCancel()
    {
        var game = new Game("main_screen");
        game.Do("wait 1", "click BookToggle", "click Book/Directives/Tab");
        Assert.Contains("Directive No. 1\"\n      Date \"01.03.84\"", game.Do("show Book/Directives/Content"));
        var directives = Directives.instance;
        var radio = Resources.Load<NPCAction>("Actions/listen_radio");
        Assert.True(directives.IsItemForbidden(Item("jeans"), Directive.Importance.Middle));
        Assert.False(directives.IsItemForbidden(Item("jeans"), Directive.Importance.Hard));
        Assert.False(directives.IsItemForbidden(Item("vodka")));
        Assert.True(directives.IsActionForbidden(radio));

        game.Do("click SpeedUp", "wait 19");
        Assert.Equal(2, TimeManager.instance.day);
        var page = game.Do("show Book/Directives/Content");
        Assert.Contains("New \"New\"\n      Number \"Directive No. 2\"", page);
        Assert.DoesNotContain("No. 3", page);

        game.Do("wait 18");
        Assert.Equal(3, TimeManager.instance.day);
        page = game.Do("show Book/Directives/Content");
        Assert.Contains("Number \"Directive No. 3\"\n      Date \"03.03.84\"", page);
        Assert.EndsWith("State \"Canceled\"", page);
        Assert.False(directives.IsItemForbidden(Item("jeans")));
        Assert.False(directives.IsActionForbidden(radio));
        Assert.Equal(Directive.Importance.Middle, (Directive.Importance)directives.GetForbiddenItemImportance(Item("vodka")));

        game.Do("click Book/Forbidden/Tab");
        page = game.Do("show Book/Forbidden/Content");
        Assert.Contains("Red\n    DirectiveItemView(Clone)\n      Icon\n      Name \"Bible\"", page);
        Assert.Contains("Name \"Vodka\"\n      Importance \"Medium\"", page);
        Assert.DoesNotContain("Jeans", page);
        Assert.DoesNotContain("Exception", game.Runner.Log);
    }

    [Fact]
    public void QuestCompletesAtDayStartPaysAndTheNextCountsDownToItsFine()
    {
        var game = new Game("main_screen");
        game.Do("wait 1");
        Assert.Contains("Text \"First day\"", game.Do("show QuestLog"));

        game.Do("click SpeedUp", "wait 19");
        Assert.Equal(1100, Funds.instance.Money);
        var log = game.Do("show QuestLog");
        Assert.Matches("Text \"Search\"\n      Time \"1[01] h left\"", log);
        game.Do("click BookToggle", "click Book/Quests/Tab");
        var page = game.Do("show Book/Quests/Content");
        Assert.Contains("Current\n      QuestView(Clone)\n        Header \"Search\"", page);
        Assert.Contains("Done\n      QuestView(Clone)\n        Header \"First day\"", page);
        Assert.Contains("text \"Keep order until the morning of day 2\"\n              line", page);

        game.Do("wait 10");
        Assert.Equal(1050, Funds.instance.Money);
        Assert.DoesNotContain("Search", game.Do("show QuestLog"));
        Assert.DoesNotContain("Exception", game.Runner.Log);
    }

    [Fact]
    public void LoadedGameListsQuestsInTheOrderTheyCame()
    {
        var game = new Game("main_screen");
        game.Do("wait 1", "click SpeedUp", "wait 40");
        game = new Game();
        game.Do("wait 3", "click Continue", "wait 3", "click BookToggle", "click Book/Quests/Tab");
        Assert.Matches("Done\n(.|\n)*Header \"Search\"(.|\n)*Header \"First day\"", game.Do("show Book/Quests/Content"));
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
        Assert.Contains("TotalMoney \"Total money: $1210\"", page);
        Assert.Contains("Money \"Money\"\n        Income \"250\"\n        Expenses \"40\"\n        Total \"1210\"", page);
        Assert.Contains("Income \"15\"\n        Expenses \"0\"\n        Total \"315\"", page);
    }
}
