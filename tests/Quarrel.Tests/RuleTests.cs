using System;
using System.Drawing;
using System.Windows.Forms;
using Quarrel.Stages;
using Xunit;
using S = Quarrel.QuarrelText.QuarrelTextState;

namespace Quarrel.Tests
{
    public class QuarrelTextHelperTests
    {
        /// <summary>
        /// Scene 1 holds a title, a (selected), a middle title and b; the scene 2 item sits between
        /// them in the array.
        /// </summary>
        static QuarrelText[] Menu() => new[]
        {
            new QuarrelText("title", 0, 0, 1, S.Decoration),
            new QuarrelText("other scene", 0, 0, 2, S.NotSelected),
            new QuarrelText("a", 0, 0, 1, S.Selected),
            new QuarrelText("middle title", 0, 0, 1, S.Decoration),
            new QuarrelText("b", 0, 0, 1, S.NotSelected),
        };

        [Fact]
        public void MovingSkipsTitlesAndOtherScenesAndStopsAtTheEnds()
        {
            QuarrelText[] m = Menu();
            // In scene 1, only the title lies above a, so nothing moves and the call returns
            // false.
            Assert.False(QuarrelTextHelper.MoveUp(m, 1));
            Assert.Equal(S.Selected, m[2].state);
            // Down skips the middle title and lands on b.
            Assert.True(QuarrelTextHelper.MoveDown(m, 1));
            Assert.Equal(S.Selected, m[4].state);
            Assert.Equal(S.Decoration, m[3].state);
            // b is the last item, so the call returns false.
            Assert.False(QuarrelTextHelper.MoveDown(m, 1));
            Assert.Equal(S.Selected, m[4].state);
            Assert.True(QuarrelTextHelper.MoveUp(m, 1));
            Assert.Equal(S.Selected, m[2].state);
            // Going up skips the middle title and leaves the scene 2 item unselected.
            Assert.Equal(S.NotSelected, m[1].state);
        }

        [Fact]
        public void GetSelectedCountsTheTitlesOfItsSceneOnly()
        {
            QuarrelText[] m = Menu();
            // The index counts only scene 1 entries, titles included: the title is 0 and a is 1,
            // though a is third in the array.
            Assert.Equal((ushort)1, QuarrelTextHelper.GetSelected(m, 1));
            QuarrelTextHelper.MoveDown(m, 1);
            // For b the count runs title, a, middle title, b, giving 3 instead of its array index
            // 4.
            Assert.Equal((ushort)3, QuarrelTextHelper.GetSelected(m, 1));
            // Scene 2 has no selected item.
            Assert.Null(QuarrelTextHelper.GetSelected(m, 2));
        }
    }

    public class CityTests
    {
        /// <summary>
        /// A body of 50 x 100 whose V moves it, as a fighter's Act does.
        /// </summary>
        class Fighter : IQuarrelCharacter
        {
            public Point Position;
            public int Stands;
            public Rectangle Body => new Rectangle(Position, new Size(50, 100));
            public Point V { get; set; }
            public void Move() => Position = new Point(Position.X + V.X, Position.Y + V.Y);
            /// <summary>
            /// Shifts the body by the amount City passes, zeroes V.Y and counts each call, so a
            /// test can see the landing.
            /// </summary>
            public void ForceStand(int hs)
            {
                Position.Y += hs;
                V = new Point(V.X, 0);
                Stands++;
            }
            /// <summary>
            /// City.Act uses only Body, V and ForceStand, so the other members throw.
            /// </summary>
            public ushort TotalLife => throw new NotImplementedException();
            public ushort Life => throw new NotImplementedException();
            public bool IsDead => throw new NotImplementedException();
            public string Name => throw new NotImplementedException();
            public string ImpactsFile => throw new NotImplementedException();
            public void Draw(Graphics g) => throw new NotImplementedException();
            public void Act(QuarrelCharacterCommands qcc) => throw new NotImplementedException();
            public void Hit(ushort power, float HitAngle) => throw new NotImplementedException();
            public void Die() => throw new NotImplementedException();
            public BasicImpact[] CreateImpact() => throw new NotImplementedException();
            public bool FeelImpact(BasicImpact[] bis) => throw new NotImplementedException();
        }

        [Fact]
        public void AJumpFallsBackAndLandsOnTheGround()
        {
            City city = new City();
            Fighter b = new Fighter { Position = new Point(10, 300) };
            // Y 300 puts the bottom at 400, so the first Act stands the fighter at once with a
            // shift of 0.
            city.Act(b);
            Assert.Equal(0, b.V.Y);
            Assert.Equal(400, b.Body.Bottom);

            b.V = new Point(0, -20);
            // The first Act already counted one stand.
            b.Stands = 0;
            int top = 300;
            int steps = 0;
            do
            {
                // Trace: V.Y -20 climbs by 20, 18, ... 2 to a top of 190 after 10 steps, falls by
                // 2, 4, ... 20, and reaches bottom 400 on step 21, where ForceStand ends the loop.
                b.Move();
                city.Act(b);
                top = Math.Min(top, b.Position.Y);
                steps++;
            } while (b.Stands == 0 && steps < 100);
            Assert.True(top < 250);
            Assert.Equal(400, b.Body.Bottom);
            Assert.True(steps > 10 && steps < 40);
        }

        [Fact]
        public void ABodyBelowTheGroundIsPutOnIt()
        {
            // The bottom is at 430, 30 below the ground, so Act calls ForceStand(-30), which lifts
            // it to 400 and drops the downward speed of 12.
            Fighter b = new Fighter { Position = new Point(10, 330), V = new Point(0, 12) };
            new City().Act(b);
            Assert.Equal(400, b.Body.Bottom);
            Assert.Equal(0, b.V.Y);
        }

        [Fact]
        public void KnockbackEasesToZeroBothWays()
        {
            City city = new City();
            Fighter right = new Fighter { Position = new Point(10, 300), V = new Point(8, 0) };
            Fighter left = new Fighter { Position = new Point(300, 300), V = new Point(-8, 0) };
            // Starts above 8 so that the first check, 7 < 9, passes.
            int last = 9;
            for (int i = 0; i < 8; i++)
            {
                // Both fighters stand at bottom 400, so each Act only takes 1 off the size of V.X
                // and stands them again.
                city.Act(right, left);
                Assert.True(right.V.X < last && right.V.X >= 0);
                Assert.Equal(-right.V.X, left.V.X);
                last = right.V.X;
            }
            // Eight steps of 1 bring 8 down to 0.
            Assert.Equal(0, right.V.X);
            city.Act(right, left);
            // At 0 neither branch of the friction step runs, so V.X does not overshoot.
            Assert.Equal(0, right.V.X);
            Assert.Equal(0, left.V.X);
        }
    }

    public class KeyboardControllerTests
    {
        /// <summary>
        /// OnKeyDown and OnKeyUp are protected, and calling them raises KeyDown and KeyUp, the
        /// events the DirectInput device follows.
        /// </summary>
        class Keyboard : Control
        {
            public void Down(Keys k) => OnKeyDown(new KeyEventArgs(k));
            public void Up(Keys k) => OnKeyUp(new KeyEventArgs(k));
        }

        [Fact]
        public void EachLayoutReadsItsOwnKeysWhileTheyAreHeld()
        {
            Keyboard kb = new Keyboard();
            HumanQuarrelCharacterController.InitInputDevice(kb);
            var p1 = HumanQuarrelCharacterController.GetHumanQuarrelCharacterController(HumanQuarrelCharacterController.KeyBoardSettings.Player1);
            var p2 = HumanQuarrelCharacterController.GetHumanQuarrelCharacterController(HumanQuarrelCharacterController.KeyBoardSettings.Player2);

            // Keys from both layouts are held at the same time.
            foreach (Keys k in new[] { Keys.W, Keys.A, Keys.H, Keys.K, Keys.Down, Keys.Right, Keys.NumPad2 })
                kb.Down(k);
            QuarrelCharacterCommands c1 = p1.Commands;
            QuarrelCharacterCommands c2 = p2.Commands;
            Assert.True(c1.Up && c1.Left && c1.Action1 && c1.Action3);
            // Player 1 ignores the arrow keys, though Down and Right are held.
            Assert.False(c1.Down || c1.Right || c1.Action2);
            Assert.True(c2.Down && c2.Right && c2.Action2);
            // Player 2 ignores W, A, H and K.
            Assert.False(c2.Up || c2.Left || c2.Action1 || c2.Action3);

            kb.Up(Keys.W);
            kb.Up(Keys.NumPad2);
            // Commands is read again after the releases and is expected to show them, while the
            // keys still held stay true.
            Assert.False(p1.Commands.Up);
            Assert.True(p1.Commands.Left);
            Assert.False(p2.Commands.Action2);
        }
    }
}
