/*
 * Tests of the slide show itself: the order and timing of new slides, how they recede in z and
 * fade, the removal of covered slides, and which files become pictures. Each test builds a home
 * with small generated pictures and reads the slides out of the printed texts.
 */
using System.IO;
using System.Linq;
using Xunit;
using static Harimaze;

public class SlideTests
{
    [Fact]
    public void ShowsTheTitleThenEachPictureInTurnAtTheInterval()
    {
        string theHome = Home("旅行/a.png:400x300", "旅行/sub/b.jpg:300x200", "旅行/note.txt", "旅行/tiny.png:20x20");
        var theShows = Run(theHome, "wait 1; show; wait 4.9; show; wait 4.3; show; wait 1; show");

        Assert.Equal(new[] { "title" }, Slides(theShows[0]).Select(theSlide => theSlide.Sprite));
        var theSlides = Slides(theShows[1]).Where(theSlide => theSlide.Index != 0).OrderBy(theSlide => theSlide.Index).ToList();
        Assert.Equal(7, theSlides.Count);
        // Slide i repeating slide i-3 shows the three shown files cycling; tiny.png (20x20) is not
        // among them, and note.txt shows as "absent".
        for (int i0 = 3; i0 < theSlides.Count; ++i0) {
            Assert.Equal(theSlides[i0 - 3].Sprite, theSlides[i0].Sprite);
        }
        Assert.Equal(new[] { "300x200@0,0", "400x300@0,0", "absent" }, theSlides.Take(3).Select(theSlide => theSlide.Sprite).OrderBy(theName => theName));
        Assert.Equal(8, Slides(theShows[2]).Count);
        Assert.Equal(9, Slides(theShows[3]).Count);
    }

    [Fact]
    public void SlidesRecedeAndLeaveAfter98Steps()
    {
        string theHome = Home("小/a.png:40x40", "小/b.png:48x48");
        var theShows = Run(theHome, "wait 2.5; show; wait 0.6; show" + string.Concat(Enumerable.Repeat("; wait 5; show", 104)));

        Assert.Equal(0f, Slides(theShows[0]).Single(theSlide => theSlide.Index == 1).Z);
        // A new slide sits at z 0 and moves 0.01 a step; 98 steps give 0.98, inside the
        // 0.975..0.985 window checked below.
        Assert.Equal(0.01f, Slides(theShows[1]).Single(theSlide => theSlide.Index == 1).Z, 3);
        var theAll = theShows.SelectMany(Slides).ToList();
        Assert.All(theAll, theSlide => Assert.True(theSlide.Z < 0.985f));
        // A slide past 0.975 with alpha below 1 is one fading on its way out.
        Assert.Contains(theAll, theSlide => theSlide.Index != 0 && theSlide.Z > 0.975f && theSlide.Alpha < 1f);
        Assert.InRange(Slides(theShows.Last()).Count, 90, 99);   // the presence test may send away a slide that newer ones cover
    }

    [Fact]
    public void ThePresenceTestSendsAwayHiddenSlides()
    {
        string theHome = Home("大/a.png:1200x900", "大/b.png:1000x1000");
        var theSlides = Slides(Run(theHome, "wait 200; show")[0]).Where(theSlide => theSlide.Index != 0).ToList();

        // Large pictures cover older slides, so fewer slides remain below 0.975 than the highest
        // index handed out.
        Assert.True(theSlides.Count(theSlide => theSlide.Z < 0.975f) < theSlides.Max(theSlide => theSlide.Index));
    }

    [Fact]
    public void FastStartThenTheIntervalAndClearStartsFastAgain()
    {
        string theHome = Home("小/a.png:40x40");
        var theShows = Run(theHome, "wait 5.9; show; wait 4.3; show; wait 1; show; .; pick interval 1; click clear; click close; wait 4.2; show; wait 8.7; show; wait 1.1; show");

        // After clear the same fast start begins again, counted from the clear.
        Assert.Equal(new[] { 8, 8, 9 }, theShows.Take(3).Select(theShow => Slides(theShow).Count));
        Assert.Equal(new[] { 7, 7, 8 }, theShows.Skip(3).Select(theShow => Slides(theShow).Count));
    }

    [Fact]
    public void FilesThatAreNoPicturesShowAsAbsentAndDeepFoldersAreNotRead()
    {
        string theHome = Home("x/a.png:40x40", "x/broken.png", "x/1/2/3/4/5/6/7/8/9/ok.png:50x60", "x/1/2/3/4/5/6/7/8/9/10/deep.png:70x70");
        string theShow = Run(theHome, "i; wait 4.1; show")[0];

        // Three files: a.png, broken.png and ok.png nine folders down; deep.png, one level deeper,
        // is not read.
        Assert.Contains("InfoPanel: text \"3 files / ", theShow);
        Assert.Equal(new[] { "40x40@0,0", "50x60@0,0", "absent" }, Slides(theShow).Where(theSlide => theSlide.Index != 0).Select(theSlide => theSlide.Sprite).Distinct().OrderBy(theName => theName));

        // The extension check ignores case, so DSC0001.PNG is shown.
        string theUpperCase = Run(Home("カメラ/DSC0001.PNG:40x40"), "wait 3; show")[0];
        Assert.Contains("40x40@0,0", Slides(theUpperCase).Select(theSlide => theSlide.Sprite));
    }
}
