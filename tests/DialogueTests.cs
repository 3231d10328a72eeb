using Xunit;

/// <summary>Talking to tenants and the dealer (J18), telegrams, game over and endings (J19).</summary>
public class DialogueTests
{
    [Fact]
    public void SuccessEndingIsKeptInTheSettingsAndLeadsToTheMenu()
    {
        var game = new Game("main_screen");
        game.Do("wait 1", "click Telegram/Send");
        FinalScreen.instance.FinalSuccess();
        game.Do("wait 3");
        Assert.Contains("The house prospers", game.Do("show FinalScreen"));
        SaveLoadManager.GameSettings.Load();
        Assert.True(SaveLoadManager.GameSettings.GetValue<bool>("success_final"));
        game.Do("wait 2", "key Return", "wait 2.5", "key Return", "wait 2");
        Assert.Equal("main_menu", game.Scene);
    }
}
