/*
 * Tests of the settings, help, clock and info panels through scripted runs of the player. The
 * settings test runs four times on one home to check kept picks, a folder renamed away and an
 * emptied picture folder; the clock test runs twice to see that a hidden clock stays hidden.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Harimaze;

public class PanelTests
{
    [Fact]
    public void SettingsPickFolderIntervalAndBackdropKeptForTheNextRunAndClear()
    {
        string theHome = Home("山/a.png:400x300", "海/b.png:300x200");
        var theShows = Run(theHome, "wait 3; .; show; pick target 1; pick interval 3; pick backdrop 1; wait 0.7; show; click clear; show; click close; show");
        string[] theFolders = Options(theShows[0], "target");
        // The folder order is not fixed, so it is compared sorted, and the later checks use
        // whatever order was shown.
        Assert.Equal(new[] { "山", "海" }, theFolders.OrderBy(theName => theName, StringComparer.Ordinal));
        Assert.Contains("target: dropdown [" + string.Join("|", theFolders) + "] value 0", theShows[0]);
        // Index 1 of the shown order is the folder picked, so its one picture is the expected
        // sprite.
        string thePicked = theFolders[1] == "山" ? "400x300@0,0" : "300x200@0,0";
        // The lowest z is the newest slide, since z starts at 0 and grows (see SlideTests), so it
        // comes from the new target.
        Assert.Equal(thePicked, Slides(theShows[1]).OrderBy(theSlide => theSlide.Z).First().Sprite);
        Assert.Empty(Slides(theShows[2]));
        Assert.DoesNotContain("SettingCanvas", theShows[3]);

        string theNext = Run(theHome, "wait 3; .; show")[0];
        Assert.Contains("target: dropdown [" + string.Join("|", theFolders) + "] value 1", theNext);
        Assert.Contains("] value 3", Regex.Match(theNext, "interval: .*").Value);
        Assert.Contains("backdrop: dropdown [backdrop0|backdrop1|backdrop2] value 1", theNext);
        Assert.Contains("Backdrop: sprite backdrop1", theNext);

        Directory.Move(Folder(theHome, theFolders[1]), Folder(theHome, "消えた"));
        var theLost = Run(theHome, "wait 3; .; show; pick target 0; show");
        // A third entry stands for the lost folder and is selected (value 2); picking a real
        // folder drops it, leaving two options.
        Assert.Equal("〈行方不明〉", Options(theLost[0], "target")[2]);
        Assert.Contains("] value 2", Regex.Match(theLost[0], "target: .*").Value);
        Assert.Equal(2, Options(theLost[1], "target").Length);

        Directory.Delete(Folder(theHome, ""), true);
        Directory.CreateDirectory(Folder(theHome, ""));
        string theNone = Run(theHome, "wait 3; .; show")[0];
        Assert.Contains("target: dropdown [フォルダが有りません。] value 0 locked", theNone);
    }

    [Fact]
    public void HelpPagesCloseAndSwitchWithSettings()
    {
        var theShows = Run(Home("山/a.png:40x40"), "wait 3; h; show; click page2; show; .; show; h; show; click closehelp; wait 1.5; show");

        // 'h' opens help on its first page, whose own page button is locked; clicking page2
        // switches the text and moves the lock.
        Assert.Contains("HelpText: text \"貼り雑ぜ\\n", theShows[0]);
        Assert.Contains("page0: button locked", theShows[0]);
        Assert.Contains("HelpText: text \"設定\\n", theShows[1]);
        Assert.Contains("page0: button\n", theShows[1]);
        Assert.Contains("page2: button locked", theShows[1]);
        Assert.DoesNotContain("HelpCanvas", theShows[2]);
        Assert.Contains("SettingCanvas", theShows[2]);
        Assert.Contains("HelpText: text \"設定\\n", theShows[3]);
        Assert.DoesNotContain("SettingCanvas", theShows[3]);
        Assert.DoesNotContain("HelpCanvas", theShows[4]);
        Assert.Contains("cursor hidden", theShows[4]);
    }

    /// <summary>
    /// Builds the expected clock digit lines: a digit d picks a 30x40 cell at column 1+32*(d%4),
    /// row 87-42*(d/4). At 9:05 the leading hour zero is left out, so Digit1..Digit3 are 9 at 33,3,
    /// 0 at 1,87 and 5 at 33,45.
    /// </summary>
    static string Digits(DateTime theTime)
    {
        int[] theDigits = { theTime.Hour / 10, theTime.Hour % 10, theTime.Minute / 10, theTime.Minute % 10 };
        return string.Concat(Enumerable.Range(theTime.Hour < 10 ? 1 : 0, theTime.Hour < 10 ? 3 : 4)
            .Select(i0 => "Digit" + i0 + ": image 30x40@" + (1 + 32 * (theDigits[i0] % 4)) + "," + (87 - 42 * (theDigits[i0] / 4)) + " rgba(1,1,1,1)\n"));
    }

    [Fact]
    public void ClockShowsTheTimeFollowsTheBackdropAndStaysOff()
    {
        string theHome = Home("山/a.png:40x40");
        DateTime theBefore = DateTime.Now;
        var theShows = Run(theHome, "wait 1; show; .; pick backdrop 2; show; c; show");
        string theClock = string.Concat(theShows[0].Split('\n').Where(theLine => theLine.StartsWith("Clock/ClockPanel/Digit")).Select(theLine => theLine.Substring(17) + "\n"));

        // Either the time before the run or the time after it may be shown, should the minute
        // change during the run.
        Assert.True(theClock == Digits(theBefore) || theClock == Digits(DateTime.Now), theClock);
        Assert.Contains("ClockBackdrop: image none rgba(0,0,0,0.5)", theShows[0]);
        Assert.Contains("Digit3: image 30x40", theShows[1]);
        Assert.Contains("rgba(1,0.9,0.6,1)", Regex.Match(theShows[1], "Digit3: .*").Value);
        Assert.Contains("ClockBackdrop: image none rgba(0.2,0.1,0,0.5)", theShows[1]);
        Assert.DoesNotContain("ClockPanel", theShows[2]);

        // 'c' hid the clock in the first run, and this run on the same home starts with it hidden
        // until 'c' is pressed again.
        var theNext = Run(theHome, "wait 1; show; c; show");
        Assert.DoesNotContain("ClockPanel", theNext[0]);
        Assert.Contains("ClockPanel/Digit3", theNext[1]);
    }

    [Fact]
    public void InfoNamesTheShownPictureAndCountsTheSlides()
    {
        string theShow = Run(Home("山/p.png:400x300", "山/q.png:300x200"), "i; wait 6; show")[0];
        // The info line names the shown picture and gives a count that must equal the slides other
        // than index 0.
        Match theInfo = Regex.Match(theShow, @"InfoPanel: text ""2 files / \d+ms > ([pq]) \((\d+)\)""");

        Assert.True(theInfo.Success, theShow);
        var theSlides = Slides(theShow).Where(theSlide => theSlide.Index != 0).ToList();
        Assert.Equal(theSlides.Count, int.Parse(theInfo.Groups[2].Value));
        Assert.Equal(theInfo.Groups[1].Value == "p" ? "400x300@0,0" : "300x200@0,0", theSlides.OrderBy(theSlide => theSlide.Z).First().Sprite);
    }
}
