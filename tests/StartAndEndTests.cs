/*
 * Tests of the first and last moments of a run: creating the picture folder, the opening message
 * and guides, the cursor hiding and the Escape key quitting.
 */
using System.IO;
using System.Linq;
using Xunit;
using static Harimaze;

public class StartAndEndTests
{
    [Fact]
    public void MakesTheFolderThenSaysItIsEmpty()
    {
        string theHome = Home();

        // The first run on an empty home creates the folder; the second finds it empty.
        Assert.Contains("AlertText: text \"「貼り雑ぜ用」フォルダを作りました。\"", Run(theHome, "wait 1; show")[0]);
        Assert.True(Directory.Exists(Folder(theHome, "")));
        Assert.Contains("AlertText: text \"「貼り雑ぜ用」フォルダが空です。\"", Run(theHome, "wait 1; show")[0]);
    }

    [Fact]
    public void MessageShowsTheVersionThenTheGuidesAndComesBackForAnotherKey()
    {
        var theShows = Run(Home("山/a.png:40x40"), "wait 1; show; wait 11.5; show; wait 31; show; c; i; .; .; h; h; wait 0.5; show; x; wait 0.5; show; wait 10; show");

        Assert.Contains("MessagePanel: text \"貼り雑ぜ ver.1.0\"", theShows[0]);
        Assert.DoesNotContain("Guide", theShows[0]);
        Assert.DoesNotContain("MessagePanel: text", theShows[1]);
        // Four guide lines replace the version text; by 43.5 seconds the message is gone, and c,
        // i, . and h don't bring it back, while x does.
        Assert.Equal(4, theShows[1].Split('\n').Count(theLine => theLine.StartsWith("MessageCanvas/MessagePanel/Guide/Guide")));
        Assert.DoesNotContain("MessageCanvas", theShows[2]);
        Assert.DoesNotContain("MessageCanvas", theShows[3]);
        Assert.Contains("Guide/Guide0", theShows[4]);
        Assert.DoesNotContain("MessageCanvas", theShows[5]);
    }

    [Fact]
    public void CursorHidesWhenTheMouseStopsAndShowsWhenItMovesOrAPanelIsOpen()
    {
        var theShows = Run(Home("山/a.png:40x40"), "wait 1; show; mouse 100 100; wait 0.3; show; mouse 103 100; wait 0.9; show; mouse 203 100; wait 0.3; show; wait 1.5; show; .; wait 3; show");

        // A 3-pixel move does not bring the cursor back but a 100-pixel one does; it hides again
        // within 1.8 seconds, and stays shown while settings are open.
        Assert.Equal(new[] { "hidden", "visible", "hidden", "visible", "hidden", "visible" }, theShows.Select(theShow => theShow.Contains("cursor visible") ? "visible" : "hidden"));
    }

    [Fact]
    public void EscapeClearsTheSlidesClosesThePanelsShowsTheCursorAndQuits()
    {
        string theHome = Home("山/a.png:40x40");
        var theShows = Run(theHome, "wait 3; i; show; escape" + string.Concat(Enumerable.Repeat("; wait 0.1; show", 8)));

        Assert.Contains("cursor hidden", theShows[0]);
        Assert.Contains("InfoPanel", theShows[0]);
        // The player quits during the eight waits, so only the shows printed before it exits come
        // back, three to six of them.
        Assert.InRange(theShows.Count, 3, 6);
        string theLast = theShows.Last();
        Assert.Empty(Slides(theLast));
        Assert.DoesNotContain("InfoPanel", theLast);
        Assert.DoesNotContain("ClockPanel", theLast);
        Assert.DoesNotContain("MessageCanvas", theLast);
        Assert.Contains("cursor visible", theLast);

        // Escape with settings open closes them too.
        var theSetting = Run(theHome, "wait 3; .; show; escape; wait 0.1; show; wait 0.1; show; wait 0.1; show");
        Assert.Contains("SettingCanvas", theSetting[0]);
        Assert.DoesNotContain("SettingCanvas", theSetting.Last());
    }
}
