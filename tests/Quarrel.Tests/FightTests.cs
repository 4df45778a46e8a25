/*
 * Drives whole fights through TestForm: keys are held or pressed on the form, and each Tick runs
 * one timer step before the tests read positions, life and the frame shown. The expected numbers
 * rest on the start and pace these tests show: player 1 starts at x 10, player 2 at 500, and a
 * held direction moves a fighter 10 px per tick. Landed fighters have their bottom on City's
 * ground line at y 400.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Quarrel.Tests
{
    public class FightTests
    {
        /// <summary>
        /// Each value is the row of a fight type in its menu, which is also the number of Down
        /// presses StartFight makes.
        /// </summary>
        const int PlayerVsPlayer = 0, PlayerVsCpu = 1, CpuVsCpu = 2;

        [Fact]
        public void KeyboardFightersWalkJumpAndLand()
        {
            using (TestForm f = new TestForm())
            {
                f.StartFight(PlayerVsPlayer);
                f.Hold(Keys.D);
                f.Tick(5);
                f.Release(Keys.D);
                // 10 + 5 * 10 = 60.
                Assert.Equal(60, f.Player1.Body.X);
                f.Hold(Keys.Left);
                f.Tick(3);
                f.Release(Keys.Left);
                // 500 - 3 * 10 = 470.
                Assert.Equal(470, f.Player2.Body.X);

                f.Hold(Keys.W);
                // One tick with W starts the jump, and the loop keeps the smallest Y, which is the
                // top of the arc.
                f.Tick();
                f.Release(Keys.W);
                int top = f.Player1.Body.Y;
                for (int i = 0; i < 30; i++)
                {
                    f.Tick();
                    top = Math.Min(top, f.Player1.Body.Y);
                }
                // The top of the body starts at 300, so this asks for a rise of more than 80 px,
                // then a landing on 400 with V.Y zeroed.
                Assert.True(top < 220);
                Assert.Equal(400, f.Player1.Body.Bottom);
                Assert.Equal(0, f.Player1.V.Y);
            }
        }

        /// <summary>
        /// Player 1 walks up to player 2, who turns to face him; both strike at once.
        /// </summary>
        static TestForm FaceToFace()
        {
            TestForm f = new TestForm();
            f.StartFight(PlayerVsPlayer);
            f.Hold(Keys.D);
            // 43 ticks take player 1 from 10 to 440.
            f.Tick(43);
            f.Release(Keys.D);
            f.Hold(Keys.Left);
            // One tick of Left moves player 2 from 500 to 490 and turns him toward player 1.
            f.Tick();
            f.Release(Keys.Left);
            return f;
        }

        [Fact]
        public void StrikesThatReachLowerLifeAndPushBack()
        {
            using (TestForm f = FaceToFace())
            {
                // A tick with no strike keys held costs no life.
                f.Tick();
                Assert.Equal(100, f.Player1.Life);
                f.Hold(Keys.H);
                // H is an action key of player 1 and NumPad2 is one of player 2, so both strike in
                // the same tick.
                f.Hold(Keys.NumPad2);
                f.Tick();
                f.Release(Keys.H);
                f.Release(Keys.NumPad2);
                f.Tick(3);
                // Player 1's H strike costs 2, and player 2's NumPad2 strike costs 3.
                Assert.Equal(98, f.Player2.Life);
                Assert.Equal(97, f.Player1.Life);
                // Each fighter is pushed away from the other, past where the walk left him at 490
                // and 440.
                Assert.True(f.Player2.Body.X > 490);
                Assert.True(f.Player1.Body.X < 440);
            }
        }

        [Fact]
        public void HitAreaModeShowsTheStrikeInGreen()
        {
            using (TestForm f = new TestForm())
            {
                // Down and Enter open OPTIONS, Enter turns hit area mode on, Down and Enter go
                // back, and Up moves the highlight to FIGHT! for StartFight.
                f.Press(Keys.Down, Keys.Enter, Keys.Enter, Keys.Down, Keys.Enter, Keys.Up);
                f.StartFight(PlayerVsPlayer);
                f.Hold(Keys.H);
                f.Tick();
                f.Release(Keys.H);
                // Each RowOf runs one more tick, so green is expected to be absent from the first
                // frame it checks and present in the next.
                Assert.Equal(-1, f.RowOf(Color.Green));
                Assert.NotEqual(-1, f.RowOf(Color.Green));
            }
        }

        [Fact]
        public void TheComputerWalksUpAndStrikes()
        {
            using (TestForm f = new TestForm())
            {
                f.StartFight(PlayerVsCpu);
                // Stops at the first lost life point or after 200 ticks.
                for (int i = 0; i < 200 && f.Player1.Life == 100; i++) f.Tick();
                Assert.True(f.Player1.Life < 100);
                // The computer has walked from 500 to below 200 to reach player 1.
                Assert.True(f.Player2.Body.X < 200);
            }
        }

        [Fact]
        public void TwoComputersFightUntilOneIsDead()
        {
            using (TestForm f = new TestForm())
            {
                f.StartFight(CpuVsCpu);
                // Steps until a fighter dies, capped at 5000 ticks.
                for (int i = 0; i < 5000 && !f.Player1.IsDead && !f.Player2.IsDead; i++) f.Tick();
                IQuarrelCharacter dead = f.Player1.IsDead ? f.Player1 : f.Player2;
                Assert.True(dead.IsDead);
                Assert.Equal(0, dead.Life);
                // After twenty more ticks, the dead fighter stays dead and has fallen onto the
                // ground at 400.
                f.Tick(20);
                Assert.True(dead.IsDead);
                Assert.Equal(400, dead.Body.Bottom);
            }
        }

        [Fact]
        public void PauseFreezesResumesAndSuspends()
        {
            using (TestForm f = new TestForm())
            {
                f.StartFight(PlayerVsPlayer);
                f.Hold(Keys.D);
                // One tick with D held moves player 1 from 10 to 20.
                f.Tick();
                f.Press(Keys.Escape);
                // D is still held, yet the paused ticks leave x at 20.
                f.Tick(3);
                Assert.Equal(20, f.Player1.Body.X);
                Assert.Equal(new[] { "GAME PAUSED.", "RESUME", "SUSPEND" }, f.Texts());
                // Enter picks RESUME, and the next tick moves him on to 30.
                f.Press(Keys.Enter);
                f.Tick();
                Assert.Equal(30, f.Player1.Body.X);
                // Two presses of Escape pause and then resume, so the tick moves him to 40.
                f.Press(Keys.Escape, Keys.Escape);
                f.Tick();
                Assert.Equal(40, f.Player1.Body.X);
                // Escape, Down and Enter pick SUSPEND, which leaves the fight for the fight type
                // menu and clears the fighters.
                f.Press(Keys.Escape, Keys.Down, Keys.Enter);
                f.Tick();
                Assert.Contains("PLAYER VS CPU", f.Texts());
                Assert.Null(f.Player1);
            }
        }

        [Fact]
        public void ScreenshotSavesTheFrameAsPng()
        {
            using (TestForm f = new TestForm())
            {
                f.StartFight(PlayerVsPlayer);
                Bitmap frame = f.Tick();
                // Files that were present before the press are excluded, so exactly one new file
                // is expected.
                string[] before = Directory.Exists("screenshots") ? Directory.GetFiles("screenshots") : new string[0];
                f.Press(Keys.P);
                // P saves the frame at once, with no tick between.
                string shot = Directory.GetFiles("screenshots").Except(before).Single();
                Assert.EndsWith(".png", shot);
                using (Bitmap saved = new Bitmap(shot))
                {
                    Assert.Equal(frame.Size, saved.Size);
                    // The saved image matches the last frame in size and in one sampled pixel.
                    Assert.Equal(frame.GetPixel(20, 15), saved.GetPixel(20, 15));
                }
            }
        }

        [Fact]
        public void GoBackReturnsWhereEachFightTypeCameFrom()
        {
            // For each fight type, the titles met while going back, the most recent screen first.
            string[][] titles =
            {
                new[] { "Player #2! Select your character!", "Player #1! Select your character!" },
                new[] { "Select computer player character!", "Select your character!" },
                new[] { "Select cpu character #2!", "Select cpu character #1!" },
            };
            for (int type = 0; type < 3; type++)
            {
                using (TestForm f = new TestForm())
                {
                    f.Press(Keys.Enter);
                    for (int i = 0; i < type; i++) f.Press(Keys.Down);
                    // Enter chooses the type, then one Enter per side picks a character.
                    f.Press(Keys.Enter, Keys.Enter, Keys.Enter);
                    Assert.Equal("Select stage!", f.Texts()[0]);
                    foreach (string title in titles[type])
                    {
                        // Two Downs and Enter pick the row that goes back one screen.
                        f.Press(Keys.Down, Keys.Down, Keys.Enter);
                        Assert.Equal(title, f.Texts()[0]);
                    }
                    // Going back from the first character screen lands on the fight type menu.
                    f.Press(Keys.Down, Keys.Down, Keys.Enter);
                    Assert.Equal("PLAYER VS PLAYER", f.Texts()[0]);
                }
            }
        }

        [Fact]
        public void TheFightStepsOncePerTickNotPerPaint()
        {
            using (TestForm f = new TestForm())
            {
                f.StartFight(PlayerVsPlayer);
                f.Hold(Keys.D);
                // Repainting five times with D held leaves player 1 at his start.
                for (int i = 0; i < 5; i++) f.Controls[0].Refresh();
                Assert.Equal(10, f.Player1.Body.X);
                Bitmap shown = f.Tick();
                // Only the tick moves him 10.
                Assert.Equal(20, f.Player1.Body.X);
                // The frame a tick replaces is freed, not left for the collector.
                f.Tick();
                Assert.Throws<ArgumentException>(() => shown.GetPixel(0, 0));
            }
        }
    }
}
