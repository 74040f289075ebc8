/*
 * Tests MainScript through the stub host: each test rewrites or deletes scripts/RealTimeClock.ini,
 * sets the clock to hh:59:58, raises ticks and keys, then checks Function.Clock, the saved file or
 * ticker text.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using GTA.Native;
using RealTimeClock;
using Xunit;

public class MainScriptTests
{
    private static MainScript Start(string settings, int hours)
    {
        Directory.CreateDirectory("scripts");
        File.Delete("scripts/RealTimeClock.ini");
        if (settings != null) File.WriteAllText("scripts/RealTimeClock.ini", "[SETTINGS]\n" + settings);
        Function.Call(Hash.SET_CLOCK_TIME, hours, 59, 58);
        return new MainScript();
    }

    [Fact]
    public void NoSettingsFileCopiesTheSystemTimeAndWritesIt()
    {
        Start(null, 0).RaiseTick();
        Assert.InRange((DateTime.Now.TimeOfDay - Function.Clock).TotalSeconds, 0, 1);
        Assert.Contains("Enabled=True\nSecondsPerGameMinute=60", File.ReadAllText("scripts/RealTimeClock.ini"));
    }

    [Fact]
    public void CustomPaceAddsAllSecondsDueAndWraps()
    {
        var script = Start("SecondsPerGameMinute=1.2", 23);
        Thread.Sleep(100);
        script.RaiseTick();
        // At 1.2 s per game minute, 100 ms is about 5 game seconds, so 23:59:58 should wrap past
        // midnight to at least 00:00:03.
        Assert.InRange(Function.Clock, TimeSpan.FromSeconds(3), TimeSpan.FromSeconds(59));
        // Clock is read before RunClock adds its second, so equality holds only if the script
        // paused the clock.
        Assert.Equal(Function.Clock, Function.RunClock());
    }

    [Fact]
    public void DisabledLeavesTheClockAlone()
    {
        Start("Enabled=false", 1).RaiseTick();
        Assert.Equal(new TimeSpan(1, 59, 58), Function.Clock);
    }

    [Fact]
    public void F7TogglesWithATickerAndNoStep()
    {
        var script = Start("SecondsPerGameMinute=6", 12);
        var ticker = new StringWriter { NewLine = "\n" };
        Console.SetOut(ticker);
        script.RaiseKeyDown(Keys.F7);
        Thread.Sleep(150);
        script.RaiseTick();
        script.RaiseKeyDown(Keys.F7);
        script.RaiseTick();
        // The 150 ms while disabled, about 1.5 game seconds at this pace, must not be added on
        // re-enabling.
        Assert.Equal(new TimeSpan(12, 59, 58), Function.Clock);
        Assert.Equal("Real Time Clock: Disabled\nReal Time Clock: Enabled\n", ticker.ToString());
    }
}
