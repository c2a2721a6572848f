/*
 * Drives the built example player in a child process: Home lays out a temporary HOME with picture
 * folders, Run feeds it one script on standard input and cuts the printed output into one text per
 * 'show', and Slides, Number and Options read values out of those texts. Several runs on one home
 * let a test see what a later run keeps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using StbImageWriteSharp;
using Xunit;

// Runs the example player as a user would: its own HOME, commands on standard input, the printed screen read back.
static class Harimaze
{
    public record Slide(int Index, string Sprite, float Z, float Alpha);

    // A HOME with a Pictures folder; each file "folder/name.png:WxH" is a picture of that size, any other is text.
    public static string Home(params string[] theFiles)
    {
        string theHome = Directory.CreateTempSubdirectory("harimaze").FullName;
        Directory.CreateDirectory(Path.Combine(theHome, "Pictures"));
        foreach (string theFile in theFiles) {
            string[] theParts = theFile.Split(':');
            string thePath = Folder(theHome, theParts[0]);
            Directory.CreateDirectory(Path.GetDirectoryName(thePath));
            // A name without ':' gets text content, as for "x/broken.png".
            if (theParts.Length == 1) {
                File.WriteAllText(thePath, "not a picture");
                continue;
            }
            int[] theSize = theParts[1].Split('x').Select(int.Parse).ToArray();
            // "a.png:400x300" gives 400 by 300 pixels of four bytes each, every byte set to 160,
            // so 480000 bytes.
            byte[] thePixels = Enumerable.Repeat((byte)160, theSize[0] * theSize[1] * 4).ToArray();
            using FileStream theStream = File.Create(thePath);
            // EndsWith here is case-sensitive, so a ".PNG" name goes to the PNG branch.
            if (thePath.EndsWith(".jpg")) {
                new ImageWriter().WriteJpg(thePixels, theSize[0], theSize[1], ColorComponents.RedGreenBlueAlpha, theStream, 90);
            }
            else {
                new ImageWriter().WritePng(thePixels, theSize[0], theSize[1], ColorComponents.RedGreenBlueAlpha, theStream);
            }
        }
        return theHome;
    }

    public static string Folder(string theHome, string theName) => Path.Combine(theHome, "Pictures", "貼り雑ぜ用", theName);

    // Commands separated by ';'; returns what each 'show' printed.
    public static List<string> Run(string theHome, string theCommands)
    {
        ProcessStartInfo theStart = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
        theStart.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Harimaze.Example.dll"));
        theStart.Environment["HOME"] = theHome;
        theStart.Environment.Remove("XDG_CONFIG_HOME");
        using Process theProcess = Process.Start(theStart);
        // "wait 1; show" becomes "wait 1\nshow\n"; closing the input afterwards gives the player
        // the end of its script.
        theProcess.StandardInput.Write(string.Join('\n', theCommands.Split(';').Select(theCommand => theCommand.Trim())) + "\n");
        theProcess.StandardInput.Close();
        // Reading all output before WaitForExit keeps the player from blocking on a full output
        // pipe.
        string theOutput = theProcess.StandardOutput.ReadToEnd();
        theProcess.WaitForExit();
        Assert.Equal(0, theProcess.ExitCode);
        // Each chunk begins at a line starting with "show " and runs to the next such line; text
        // before the first one is dropped.
        return Regex.Split(theOutput, "^(?=show )", RegexOptions.Multiline).Where(theShow => theShow.StartsWith("show ")).ToList();
    }

    public static List<Slide> Slides(string theShow)
    {
        // "SlideObject_3: sprite 400x300@0,0 at 1,2,0.02 angle 5 scale 1 alpha 1" yields Slide(3,
        // "400x300@0,0", 0.02, 1); the third coordinate is the Z.
        return Regex.Matches(theShow, @"SlideObject_(\d+): sprite (\S+) at [^,]+,[^,]+,(\S+) angle \S+ scale \S+ alpha (\S+)")
            .Select(theMatch => new Slide(int.Parse(theMatch.Groups[1].Value), theMatch.Groups[2].Value, Number(theMatch.Groups[3].Value), Number(theMatch.Groups[4].Value))).ToList();
    }

    /// <summary>
    /// Invariant culture keeps "0.02" parsing the same on machines whose locale uses a decimal
    /// comma.
    /// </summary>
    public static float Number(string theText) => float.Parse(theText, CultureInfo.InvariantCulture);

    // The options of a dropdown of the settings, as shown.
    public static string[] Options(string theShow, string theName) => Regex.Match(theShow, theName + @": dropdown \[([^\]]*)\]").Groups[1].Value.Split('|');
}
