/*
 * Checks how a fighter takes strikes, how the impact server loads hit areas from XML and places
 * them, and how the image server mirrors sprites and applies offsets. Fighters are built directly
 * and struck with hand-made BasicImpact arrays. The servers read images/ beside the test build, or
 * temporary files and folders that each test writes. Each class first sets the working directory
 * so these relative paths resolve.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Quarrel.Characters;
using Xunit;

namespace Quarrel.Tests
{
    public class CharacterTests
    {
        public CharacterTests()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>
        /// Wraps one hit area in the array form that FeelImpact takes; right is the direction the
        /// push goes.
        /// </summary>
        static BasicImpact[] Strike(Rectangle r, ushort damage, bool right) =>
            new[] { new BasicImpact { r = r, damage = damage, HitRight = right } };

        [Fact]
        public void FeelImpactTakesDamageAndPushesTheWayOfTheStrike()
        {
            The_Dude d = new The_Dude(PlayerNumber.Player1);
            // A strike that misses returns false and costs no life; the next strike, at x 40 to 70
            // and y 320 to 340, is expected to land.
            Assert.False(d.FeelImpact(Strike(new Rectangle(200, 300, 10, 10), 5, true)));
            Assert.Equal(100, d.Life);

            Assert.True(d.FeelImpact(Strike(new Rectangle(40, 320, 30, 20), 2, true)));
            // The push is 4 per damage point in the strike's direction, so 2 damage gives V.X 8.
            Assert.Equal(98, d.Life);
            Assert.Equal(8, d.V.X);
            Assert.True(d.FeelImpact(Strike(new Rectangle(0, 320, 30, 20), 5, false)));
            Assert.Equal(93, d.Life);
            // A leftward strike subtracts: 8 - 5 * 4 = -12, and life goes 98 - 5 = 93.
            Assert.Equal(-12, d.V.X);
        }

        [Fact]
        public void DamageBeyondTheLifeLeftKillsOnce()
        {
            The_Dude d = new The_Dude(PlayerNumber.Player2);
            // Takes 99 of the 100 life at angle 0, with a push of 99 * 4 = 396 by the sum expected
            // below.
            d.Hit(99, 0);
            Assert.False(d.IsDead);
            // Both areas are the fighter's own body, so each one overlaps it for sure.
            BasicImpact[] twice = { Strike(d.Body, 3, true)[0], Strike(d.Body, 3, true)[0] };
            Assert.True(d.FeelImpact(twice));
            Assert.True(d.IsDead);
            Assert.Equal(0, d.Life);
            // Only one 12 px push for the 3-point pair is expected on top of the 396, and life
            // stays at 0 although 6 damage met 1 life.
            Assert.Equal(99 * 4 + 3 * 4, d.V.X);
            // A dead fighter reports no hit for the same strikes.
            Assert.False(d.FeelImpact(twice));
        }
    }

    public class ImpactsServerTests
    {
        public ImpactsServerTests()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        }

        [Fact]
        public void PositionedImpactsAreShiftedCopiesFacingEitherWay()
        {
            // Hit_0_1 in images/impacts.xml has one area at 40, 20, sized 30 x 20, with damage 2,
            // as the unshifted read below shows.
            var s = QuarrelCharacterAction_sBasicImpactsServer.Get("shift test", "images/impacts.xml");
            BasicImpact right = s.GetPositionedImpact("Hit_0_1", true, new Point(100, 50))[0];
            // Facing right, the area is moved by the point: 40 + 100 = 140 and 20 + 50 = 70.
            Assert.Equal(new Rectangle(140, 70, 30, 20), right.r);
            Assert.True(right.HitRight);
            Assert.Equal(2, right.damage);
            BasicImpact left = s.GetPositionedImpact("Hit_0_1", false, new Point(100, 50))[0];
            // Facing left, 80 = 100 + 50 - (40 + 30), which matches the 30 px area mirrored within
            // a 50 px width and then moved; y is shifted as before.
            Assert.Equal(new Rectangle(80, 70, 30, 20), left.r);
            Assert.False(left.HitRight);
            // Read after both positioned calls, the stored area still sits at 40, 20, so the
            // shifted results are copies.
            Assert.Equal(new Rectangle(40, 20, 30, 20), s.GetImpact("Hit_0_1", true)[0].r);
            // A state with no areas gives an empty array, not null.
            Assert.Empty(s.GetPositionedImpact("Stand", true, new Point(100, 50)));
        }

        [Fact]
        public void AnEntryWithoutHitAreasHasNone()
        {
            string file = Path.GetTempFileName();
            // The entry has only LookRight and State, and no list of areas.
            File.WriteAllText(file, "<ArrayOfAction_s_Impacts><Action_s_Impacts><LookRight>true</LookRight><State>Stand</State></Action_s_Impacts></ArrayOfAction_s_Impacts>");
            var s = QuarrelCharacterAction_sBasicImpactsServer.Get("no areas test", file);
            Assert.Empty(s.GetPositionedImpact("Stand", true, new Point(100, 50)));
        }

        [Fact]
        public void AMissingFileThrowsArgumentException()
        {
            Assert.Throws<ArgumentException>(() => QuarrelCharacterAction_sBasicImpactsServer.Get("missing test", "images/none.xml"));
        }
    }

    public class ImageServerTests
    {
        /// <summary>
        /// A folder whose R holds one 4 x 2 sprite, red in its left column, drawn 5 right and 3
        /// down by R/info.xml.
        /// </summary>
        static string SpriteFolder()
        {
            // The trailing slash lets the paths below be joined by plain concatenation.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
            Directory.CreateDirectory(dir + "R");
            using (Bitmap b = new Bitmap(4, 2))
            {
                for (int x = 0; x < 4; x++)
                    for (int y = 0; y < 2; y++)
                        b.SetPixel(x, y, x == 0 ? Color.Red : Color.Blue);
                b.Save(dir + "R/a.gif", ImageFormat.Gif);
            }
            // Offset 5, 3 for the sprite named a; Draw is expected to add it to the point it is
            // given.
            File.WriteAllText(dir + "R/info.xml", "<ArrayOfInfoEntry><InfoEntry><offset><X>5</X><Y>3</Y></offset><name>a</name></InfoEntry></ArrayOfInfoEntry>");
            return dir;
        }

        // The GIF palette keeps the two colours apart, not their exact values.
        static bool IsRed(Color c) => c.A == 255 && c.R > c.B;

        static Bitmap Drawn(QuarrelCharacterImageServer s, bool right)
        {
            Bitmap b = new Bitmap(20, 20);
            using (Graphics g = Graphics.FromImage(b))
                s.Draw("a", new Point(0, 0), g, right);
            return b;
        }

        [Fact]
        public void GenerateMissingMirrorsRightIntoLeft()
        {
            string dir = SpriteFolder();
            QuarrelCharacterImageServer s = QuarrelCharacterImageServer.Get(dir);
            // Get alone is expected to write the mirrored left copy into L.
            Assert.True(File.Exists(dir + "L/a.gif"));
            Bitmap left = (Bitmap)s.GetImage("a", false);
            // Once mirrored, the red column moves from x 0 to x 3.
            Assert.True(IsRed(left.GetPixel(3, 1)));
            Assert.False(IsRed(left.GetPixel(0, 1)));
            // With L/a.gif already present, nothing is left to generate.
            Assert.Equal(0u, s.GenerateMissing());
        }

        [Fact]
        public void OffsetsMoveTheDrawingAndSaveKeepsThem()
        {
            string dir = SpriteFolder();
            QuarrelCharacterImageServer s = QuarrelCharacterImageServer.Get(dir);
            // Two images are expected: the right sprite and its mirrored left copy.
            Assert.Equal(2u, s.LoadAvailible());
            Bitmap right = Drawn(s, true);
            // Drawn at 0, 0, the offset puts the top of the red column at 5, 3, while the
            // untouched corner keeps the new bitmap's alpha of 0.
            Assert.True(IsRed(right.GetPixel(5, 3)));
            Assert.Equal(0, right.GetPixel(0, 0).A);
            Assert.False(IsRed(Drawn(s, false).GetPixel(0, 0)));

            // With info.xml deleted, the reload depends on what Save writes.
            File.Delete(dir + "R/info.xml");
            s.Save(true);
            // The extra ./ makes this path a different string from the one passed to the first
            // Get.
            Bitmap again = Drawn(QuarrelCharacterImageServer.Get(dir + "./"), true);
            Assert.True(IsRed(again.GetPixel(5, 3)));
        }
    }
}
