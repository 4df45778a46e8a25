/*
 * Walks the menus through TestForm's key presses and checks both the lines of the scene on screen
 * and the row of the HotPink highlight. Rows sit 100 px apart, and the highlight stops at the
 * first and the last item.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace Quarrel.Tests
{
    public class MenuTests
    {
        [Fact]
        public void MainMenuHighlightMovesWithoutWrapping()
        {
            using (TestForm f = new TestForm())
            {
                Assert.Equal("Quarrel", f.Text);
                Assert.Equal(new[] { "FIGHT!", "OPTIONS", "THE AUTHOR", "QUIT" }, f.Texts());
                int fight = f.RowOf(Color.HotPink);
                f.Press(Keys.Up);
                // Up on the first item stays there.
                Assert.Equal(fight, f.RowOf(Color.HotPink));
                f.Press(Keys.Down);
                Assert.Equal(fight + 100, f.RowOf(Color.HotPink));
                f.Press(Keys.Down, Keys.Down, Keys.Down);
                // From OPTIONS, three Downs reach QUIT after two and then stop: 300 px below
                // FIGHT! is the fourth item.
                Assert.Equal(fight + 300, f.RowOf(Color.HotPink));
            }
        }

        [Fact]
        public void OptionsToggleHitAreaModeAndGoBack()
        {
            using (TestForm f = new TestForm())
            {
                f.Press(Keys.Down, Keys.Enter);
                Assert.Contains("Hit area mode: OFF", f.Texts());
                // Each Enter on this line flips the mode.
                f.Press(Keys.Enter);
                Assert.Contains("Hit area mode: ON", f.Texts());
                f.Press(Keys.Enter);
                Assert.Contains("Hit area mode: OFF", f.Texts());
                // Down and Enter pick GO BACK to the main menu.
                f.Press(Keys.Down, Keys.Enter);
                Assert.Contains("FIGHT!", f.Texts());
            }
        }

        [Fact]
        public void TheAuthorAndGoBack()
        {
            using (TestForm f = new TestForm())
            {
                f.Press(Keys.Down, Keys.Down, Keys.Enter);
                Assert.Equal(new[] { "The author is Fenvelix.", "GO BACK" }, f.Texts());
                f.Press(Keys.Enter);
                Assert.Contains("THE AUTHOR", f.Texts());
            }
        }

        [Fact]
        public void QuitClosesTheWindow()
        {
            // The form is not in a using block, because QUIT is expected to dispose it.
            TestForm f = new TestForm();
            f.Press(Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
            Assert.True(f.IsDisposed);
        }

        [Fact]
        public void FightOpensTheFightTypes()
        {
            using (TestForm f = new TestForm())
            {
                f.Press(Keys.Enter);
                Assert.Equal(new[] { "PLAYER VS PLAYER", "PLAYER VS CPU", "CPU VS CPU", "GO BACK" }, f.Texts());
                // The extra Ups stay on the first item, three Downs reach GO BACK, and Enter
                // returns to the main menu, which holds QUIT.
                f.Press(Keys.Up, Keys.Up, Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
                Assert.Contains("QUIT", f.Texts());
            }
        }
    }
}
