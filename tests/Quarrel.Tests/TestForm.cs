using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quarrel.Tests
{
    /// <summary>
    /// Form1 as the program shows it, with keys raised through OnKeyDown/OnKeyUp.
    /// </summary>
    public class TestForm : Form1
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        public TestForm()
        {
            // The game reads images/ and writes screenshots/ beside the program.
            System.IO.Directory.SetCurrentDirectory(System.AppDomain.CurrentDomain.BaseDirectory);
            Show();
        }

        public IQuarrelCharacter Player1 => Field<IQuarrelCharacter>("Player1");
        public IQuarrelCharacter Player2 => Field<IQuarrelCharacter>("Player2");

        public void Tick(int n)
        {
            for (int i = 0; i < n; i++) Tick();
        }

        /// <summary>
        /// From the main menu through FIGHT!, the fight type (0 to 2) and The Dude for both
        /// players to City.
        /// </summary>
        public void StartFight(int type)
        {
            Press(Keys.Enter);
            for (int i = 0; i < type; i++) Press(Keys.Down);
            Press(Keys.Enter, Keys.Down, Keys.Enter, Keys.Down, Keys.Enter, Keys.Down, Keys.Enter);
        }

        public void Press(params Keys[] keys)
        {
            foreach (Keys k in keys)
            {
                OnKeyDown(new KeyEventArgs(k));
                OnKeyUp(new KeyEventArgs(k));
            }
        }

        public void Hold(Keys k) => OnKeyDown(new KeyEventArgs(k));

        public void Release(Keys k) => OnKeyUp(new KeyEventArgs(k));

        /// <summary>
        /// One timer tick, then the frame the picture box shows.
        /// </summary>
        public Bitmap Tick()
        {
            typeof(Form1).GetMethod("timer1_Tick", Private).Invoke(this, new object[] { this, System.EventArgs.Empty });
            Controls[0].Refresh();
            return (Bitmap)((PictureBox)Controls[0]).Image;
        }

        /// <summary>
        /// The menu lines of the scene on screen.
        /// </summary>
        public List<string> Texts()
        {
            ushort scene = System.Convert.ToUInt16(Field<object>("CurrentScene"));
            return Field<QuarrelText[]>("qts").Where(q => q.Scene == scene).Select(q => q.t).ToList();
        }

        public T Field<T>(string name) => (T)typeof(Form1).GetField(name, Private).GetValue(this);

        /// <summary>
        /// The first row of the next frame that holds the colour, or -1.
        /// </summary>
        public int RowOf(Color c)
        {
            Bitmap b = Tick();
            for (int y = 0; y < b.Height; y++)
                for (int x = 0; x < b.Width; x++)
                    if (b.GetPixel(x, y).ToArgb() == c.ToArgb())
                        return y;
            return -1;
        }
    }
}
