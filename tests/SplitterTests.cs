/*
 * Tests a bitmap-splitting program by running it under mono as a child process in a fresh
 * temporary folder, then inspecting the files it leaves there. Most tests save a source image
 * named img.bmp, run the program on it, and compare the sorted folder listing. Output tiles are
 * named img{column}_{row}.bmp, are 256 pixels square, and shrink at the right and bottom edges.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

public class SplitterTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance per test, so each test gets its own random folder, which Dispose
    /// deletes along with every tile.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public SplitterTests() {
        Directory.CreateDirectory(dir);
    }

    public void Dispose() {
        Directory.Delete(dir, true);
    }

    // Runs the built program with mono in the test's own folder, as a user does.
    string Run(string args) {
        var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "splitbmp.exe") + "\" " + args) {
            WorkingDirectory = dir, RedirectStandardOutput = true, UseShellExecute = false };
        using(var p = Process.Start(start)) {
            // Reading all output before waiting keeps a full output pipe from blocking the child
            // process.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }
    }

    Bitmap Draw(int width, int height) {
        var img = new Bitmap(width, height, PixelFormat.Format24bppRgb);
        for(int x=0; x<width; x++)
            for(int y=0; y<height; y++)
                img.SetPixel(x, y, Color.FromArgb(x%256, y%256, x/256*60+y/256*100));
        img.Save(Path.Combine(dir, "img.bmp"), ImageFormat.Bmp);
        return img;
    }

    string[] Files() {
        // Sorting makes the comparison independent of directory enumeration order.
        return Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(f => f).ToArray();
    }

    [Fact]
    public void SplitsIntoTilesWithShrunkEdges() {
        using(Bitmap img = Draw(600, 300)) {
            Run("img.bmp");
            Assert.Equal(new[] { "img.bmp", "img0_0.bmp", "img0_1.bmp", "img1_0.bmp", "img1_1.bmp", "img2_0.bmp", "img2_1.bmp" }, Files());
            using(var tile = new Bitmap(Path.Combine(dir, "img2_1.bmp"))) {
                // The edge tile holds what is left: 600-2*256=88 wide and 300-256=44 high.
                Assert.Equal(new Size(88, 44), tile.Size);
                Assert.Equal(img.GetPixel(512, 256).ToArgb(), tile.GetPixel(0, 0).ToArgb());
            }
        }
    }

    [Fact]
    public void ExactMultiplesGiveNoPartialTiles() {
        Draw(512, 256).Dispose();
        Run("img.bmp");
        Assert.Equal(new[] { "img.bmp", "img0_0.bmp", "img1_0.bmp" }, Files());
    }

    [Fact]
    public void SplitsPaletteImages() {
        new Bitmap(300, 10, PixelFormat.Format8bppIndexed).Save(Path.Combine(dir, "img.bmp"), ImageFormat.Bmp);
        Run("img.bmp");
        Assert.Equal(new[] { "img.bmp", "img0_0.bmp", "img1_0.bmp" }, Files());
    }

    [Fact]
    public void ReportsBadArguments() {
        Assert.Contains("Invalid number of arguments.", Run(""));
        Assert.Empty(Files());
        Assert.Contains("missing.bmp image file could not be found.", Run("missing.bmp"));
    }
}
