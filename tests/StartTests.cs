/*
 * Follows a fresh game from the logo through the main menu and the intro cutscene to the main
 * screen, checking the scene name at each step.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void LogoMenuNewGameIntroMainScreen()
    {
        var game = new Game();
        Assert.Equal("logo", game.Scene);
        game.Do("wait 3");
        Assert.Equal("main_menu", game.Scene);
        game.Do("click NewGame", "wait 0.5");
        Assert.Equal("cutscene", game.Scene);
        Assert.Contains("Press any key", game.Do("show"));
        game.Do("key Space", "wait 5");
        Assert.Equal("main_screen", game.Scene);
        Assert.NotNull(Game.Find<Level>());
    }
}
