/*
 * Checks the main screen's clock, HUD money and debt, camera limits and music by driving the scene
 * with commands and then reading TimeManager, Funds, the main camera and the music player's
 * AudioSource directly. Clock and camera checks use ranges, because the measured values only come
 * near their targets.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The main screen's clock (J2), money (J3), camera and music (J23).</summary>
public class MainScreenTests
{
    [Fact]
    public void ClockRunsPausesSpeedsUpAndStartsNewDays()
    {
        var game = new Game("main_screen");
        game.Do("wait 1", "click Telegram/Send");
        // Day one is 1 March.
        Assert.Equal("1 March", Game.Text("Hud/Date"));
        Assert.Equal(1, TimeManager.instance.day);

        var before = TimeManager.instance.DateTime;
        game.Do("wait 1");
        double normal = (TimeManager.instance.DateTime - before).TotalSeconds;
        // One real second moves the clock by 400 to 560 game seconds, and this measured rate is
        // the base for the speed-up check below.
        Assert.InRange(normal, 400, 560);

        game.Do("key Space");
        Assert.True(TimeManager.instance.paused);
        before = TimeManager.instance.DateTime;
        game.Do("wait 2");
        // While paused the clock does not move at all, so the date is compared exactly.
        Assert.Equal(before, TimeManager.instance.DateTime);
        game.Do("key Space");

        game.Do("click SpeedUp");
        before = TimeManager.instance.DateTime;
        game.Do("wait 1");
        // SpeedUp runs the clock about ten times faster, between 9 and 11 times the measured rate.
        Assert.InRange((TimeManager.instance.DateTime - before).TotalSeconds, normal * 9, normal * 11);

        game.Do("wait 18");
        // At about 480 game seconds per real second, ten times faster for 18 seconds adds about
        // 86,400 seconds, one day, so the date reads 2 March.
        Assert.Equal(2, TimeManager.instance.day);
        Assert.Equal("2 March", Game.Text("Hud/Date"));
    }

    [Fact]
    public void MoneyShowsOnTheHudAndDebtPastTheCreditEndsInArrest()
    {
        var game = Game.MainScreen();
        Assert.Equal("1000", Game.Text("Hud/Money"));
        Assert.Equal("300", Game.Text("Hud/StatePoints"));

        // Ivan sells exit papers for 200 a time, whatever the player holds.
        var papers = new[] { "click Tenant1", "wait 3", "click RightChoice", "click RightChoice", "click RightChoice", "wait 1" };
        game.Do("click apartment_01/Door", "click Knock", "wait 10");
        // Six purchases from 1000 give 1000 - 6 × 200 = -200, which is within the credit and only
        // brings a warning.
        for (int i = 0; i < 6; i++)
            game.Do(papers);
        game.Do("wait 3");
        Assert.Equal("-200", Game.Text("Hud/Money"));
        Assert.Contains("credit of no more than $500", game.Do("show MessageBox"));
        game.Do("click MessageBox/Window/Ok");

        game.Do(papers);
        game.Do(papers);
        // Two more purchases reach -600, past the 500 credit, and closing that box leads to the
        // arrest screen.
        Assert.Contains("past the credit", game.Do("show MessageBox"));
        game.Do("click MessageBox/Window/Ok", "wait 3");
        Assert.Contains("You are under arrest", game.Do("show FinalScreen"));
    }

    [Fact]
    public void CameraPansAndZoomsWithinItsArea()
    {
        var game = new Game("main_screen");
        var camera = Camera.main.transform;
        game.Do("wait 1", "click Telegram/Send");
        float startY = camera.localPosition.y;

        // Dragging from BasementAnchor to LightZoneFocus pans the view down by more than half a
        // unit, and five more drags push it to its limit.
        game.Do("drag BasementAnchor LightZoneFocus", "wait 1");
        Assert.True(camera.localPosition.y < startY - 0.5f);
        for (int i = 0; i < 5; i++)
            game.Do("drag BasementAnchor LightZoneFocus");
        game.Do("wait 10");
        // The view's lower edge stays inside the area: 12 below the centre, less half the view.
        float halfView = -camera.localPosition.z * Mathf.Tan(30 * Mathf.Deg2Rad);
        // At z = -10, halfView = 10 × tan 30° ≈ 5.77, so y may not go below -12 + 5.77 = -6.23.
        Assert.InRange(camera.localPosition.y, -12 + halfView - 0.01f, startY);

        // The camera eases towards its goal, a little each frame.
        game.Do("scroll 100", "wait 10");
        // Full zoom in settles near z -6 and full zoom out near z -20; the ten-second waits let
        // the easing finish.
        Assert.InRange(camera.localPosition.z, -6.05f, -5.95f);
        game.Do("scroll -100", "wait 10");
        Assert.InRange(camera.localPosition.z, -20.05f, -19.95f);
    }

    [Fact]
    public void MusicMovesThroughItsTracks()
    {
        var game = new Game("main_screen");
        var source = MusicPlayer.instance.GetComponent<AudioSource>();
        game.Do("click Telegram/Send", "wait 0.1");
        var first = source.clip;
        Assert.True(source.isPlaying);
        game.Do("wait 6.5");
        // After 6.5 seconds the source holds another clip and is still playing, so the player has
        // moved on to a new track.
        Assert.NotSame(first, source.clip);
        Assert.True(source.isPlaying);
    }
}
