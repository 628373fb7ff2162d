/*
 * Tests a program by calling the entry point of the MelraNex assembly with a source path, a target
 * path and an angle. For each angle it checks that the written image is a BMP with the turned
 * size, and that each source pixel lands where the rotation puts it. Each test instance builds a
 * fresh temp directory holding a 4x2 PNG with distinct pixels, so any misplaced pixel fails a
 * comparison. Exit codes are checked for a missing source file and for absent or unusable angles.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using Xunit;

namespace MelraNex.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// A GUID-named directory keeps each test instance's files apart from every other
        /// instance's files.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        private readonly string source;

        public ProgramTests()
        {
            // A 4x2 image whose every pixel has its own colour.
            source = Path.Combine(dir, "in.png");
            using (var img = new Bitmap(4, 2))
            {
                for (var x = 0; x < 4; x++)
                {
                    for (var y = 0; y < 2; y++)
                    {
                        img.SetPixel(x, y, Mark(x, y));
                    }
                }
                img.Save(source, ImageFormat.Png);
            }
        }

        private static Color Mark(int x, int y)
        {
            // Red is 60*x (0 to 180) and green is 120*y (0 to 120), so all eight colours differ;
            // for example, (3,1) gives (180,120,200).
            return Color.FromArgb(255, 60 * x, 120 * y, 200);
        }

        private static int Run(params string[] args)
        {
            // The result is read from Environment.ExitCode, which is then reset to 0 so a later
            // run that never sets it doesn't report this run's code.
            Assembly.Load("MelraNex").EntryPoint.Invoke(null, new object[] { args });
            var code = Environment.ExitCode;
            Environment.ExitCode = 0;
            return code;
        }

        private void AssertTurned(string angle, int width, int height, Func<int, int, Point> to)
        {
            var target = Path.Combine(dir, angle + ".bmp");
            Assert.Equal(0, Run(source, target, angle));
            using (var img = new Bitmap(target))
            {
                Assert.Equal(ImageFormat.Bmp, img.RawFormat);
                Assert.Equal(new Size(width, height), img.Size);
                for (var x = 0; x < 4; x++)
                {
                    for (var y = 0; y < 2; y++)
                    {
                        // The delegate maps a source coordinate to the spot where that pixel must
                        // appear in the output.
                        var p = to(x, y);
                        Assert.Equal(Mark(x, y).ToArgb(), img.GetPixel(p.X, p.Y).ToArgb());
                    }
                }
            }
        }

        [Fact]
        public void TurnsClockwiseBy90()
        {
            // A clockwise turn of the 4x2 image sends (x,y) to (1-y, x); for example, the top-left
            // pixel (0,0) becomes the top-right pixel (1,0).
            AssertTurned("90", 2, 4, (x, y) => new Point(1 - y, x));
        }

        [Fact]
        public void TurnsBy180And270AndTakesAngleModulo360()
        {
            AssertTurned("180", 4, 2, (x, y) => new Point(3 - x, 1 - y));
            AssertTurned("270", 2, 4, (x, y) => new Point(y, 3 - x));
            // 450 mod 360 is 90, so the expected mapping matches the 90-degree case.
            AssertTurned("450", 2, 4, (x, y) => new Point(1 - y, x));
        }

        [Fact]
        public void FailsOnMissingSourceAndSkipsOtherwise()
        {
            var target = Path.Combine(dir, "out.bmp");
            Assert.Equal(1, Run(Path.Combine(dir, "missing.png"), target, "90"));
            Assert.Equal(0, Run(source, target));
            Assert.Equal(0, Run(source, target, "abc"));
            Assert.Equal(0, Run(source, target, "45"));
            // The target file must not exist, which shows that none of the three runs exiting with
            // 0 wrote any output.
            Assert.False(File.Exists(target));
        }
    }
}
