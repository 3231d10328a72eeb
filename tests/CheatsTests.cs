using UnityEngine;
using Xunit;

/// <summary>The cheats panel, the FPS readout and the debug console (J24).</summary>
public class CheatsTests
{
    [Fact]
    public void CheatButtonsGrantDeductSwitchMusicAndRestart()
    {
        var game = new Game("main_screen");
        game.Do("wait 1", "click AddMoney", "click AddStatePoints", "wait 3");
        Assert.Contains("Money \"4000\"", game.Do("show Hud"));
        Assert.Contains("StatePoints \"400\"", game.Do("show Hud"));
        game.Do("click DeductionStatePoints");
        Assert.Equal(300, Funds.instance.statePoints);
        Assert.Contains("gui \"50 fps 20.0 ms\"", game.Do("show Cheats"));

        game.Do("click Music");
        Assert.DoesNotContain("MusicPlayer", game.Do("show Managers"));
        game.Do("click Music");
        Assert.Contains("MusicPlayer", game.Do("show Managers"));

        game.Do("click RestartScene", "wait 1");
        Assert.Equal(1000, Funds.instance.money);
        Assert.Contains("AddMoney", game.Do("show Cheats"));
        Assert.Equal("", game.Runner.Log);
    }

    [Fact]
    public void DebugConsoleCollectsLinesAndDToggles()
    {
        var game = new Game("main_screen");
        game.Do("wait 1");
        DebugConsole.Log("Police", "car in", Color.red);
        Assert.DoesNotContain("car in", game.Do("show Debug"));
        game.Do("key D");
        Assert.Contains("(Clone) \"Police: car in\"", game.Do("show Debug"));
        game.Do("key D");
        Assert.DoesNotContain("Scroll", game.Do("show Debug"));
    }
}
