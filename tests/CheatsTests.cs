/*
 * Drives the cheats panel, the selection readout and the debug console with text commands sent to
 * a running scene, then checks the results in the dumped UI text and in the game singletons. Each
 * test loads its own scene. Two of them end by asserting an empty runner log, so any logged
 * warning or error fails them.
 */
using UnityEngine;
using Xunit;

/// <summary>The cheats panel, the FPS readout and the debug console (J24).</summary>
public class CheatsTests
{
    [Fact]
    public void CheatButtonsGrantDeductSwitchMusicAndRestart()
    {
        var game = new Game("main_screen");
        // The three-second wait gives the HUD time to show the new values before it is read: from
        // the starting 1000 the money shows 4000, and the points show 400.
        game.Do("wait 1", "click AddMoney", "click AddStatePoints", "wait 3");
        Assert.Contains("Money \"4000\"", game.Do("show Hud"));
        Assert.Contains("StatePoints \"400\"", game.Do("show Hud"));
        game.Do("click DeductionStatePoints");
        // Deducting takes the points from 400 back to 300, read straight from Funds rather than
        // from the HUD.
        Assert.Equal(300, Funds.instance.statePoints);
        // The readout pairs frame rate with frame time: 1000 ms / 50 fps = 20.0 ms.
        Assert.Contains("gui \"50 fps 20.0 ms\"", game.Do("show Cheats"));

        game.Do("click Music");
        // The music cheat drops the music player out of the Managers dump, and a second click
        // brings it back.
        Assert.DoesNotContain("MusicPlayer", game.Do("show Managers"));
        game.Do("click Music");
        Assert.Contains("MusicPlayer", game.Do("show Managers"));

        game.Do("click RestartScene", "wait 1");
        // Restarting reloads the scene, so the money is back at its starting 1000 and the panel is
        // rebuilt with its buttons.
        Assert.Equal(1000, Funds.instance.money);
        Assert.Contains("AddMoney", game.Do("show Cheats"));
        Assert.Equal("", game.Runner.Log);
    }

    [Fact]
    public void CheatsReachThePlayerTheFogTheBasementAndTheSelectedTenant()
    {
        var game = new Game("main_screen");
        game.Do("wait 1", "click Telegram/Send", "click AddBomb");
        Assert.NotNull(Player.instance.inventory.Find("bomb"));

        game.Do("click Tenant1", "wait 0.1");
        var selection = game.Do("show Debug/Selection");
        Assert.Contains("Name \"Ivan Petrov\"", selection);
        Assert.Contains("Job \"Hospital orderly\"", selection);

        // The zones are collected before the toggles, so each assertion checks the same objects
        // after each click.
        var zones = Object.FindObjectsOfType<DarkZoneGameplay>();
        game.Do("click FogWar");
        Assert.All(zones, z => Assert.False(z.enabled));
        game.Do("click FogWar");
        Assert.All(zones, z => Assert.True(z.enabled));

        var camera = Camera.main.transform;
        game.Do("click BasementLock", "wait 6");
        Input.MoveMouse(new Vector3(960, 540));
        game.Do("scroll -100", "wait 10");
        // With the basement open and the mouse at the screen centre, the furthest zoom-out settles
        // near y -6 and z -10, within a tolerance of 0.05.
        Assert.InRange(camera.localPosition.y, -6.05f, -5.95f);
        Assert.InRange(camera.localPosition.z, -10.05f, -9.95f);
        game.Do("click BasementLock");
        Input.MoveMouse(new Vector3(960, 540));
        game.Do("scroll -100", "wait 10");
        // Locked again, the same scroll goes out to the usual z of -20.
        Assert.InRange(camera.localPosition.z, -20.05f, -19.95f);
        Assert.Equal("", game.Runner.Log);
    }

    [Fact]
    public void DebugConsoleCollectsLinesAndDToggles()
    {
        var game = new Game("main_screen");
        game.Do("wait 1");
        // A line logged while the console is hidden is kept and shown once D opens it.
        DebugConsole.Log("Police", "car in", Color.red);
        Assert.DoesNotContain("car in", game.Do("show Debug"));
        game.Do("key D");
        Assert.Contains("(Clone) \"Police: car in\"", game.Do("show Debug"));
        game.Do("key D");
        // A second D hides the console again, so its scroll view leaves the dump.
        Assert.DoesNotContain("Scroll", game.Do("show Debug"));
    }
}
