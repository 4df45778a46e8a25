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
            Show();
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
            ushort scene = System.Convert.ToUInt16(typeof(Form1).GetField("CurrentScene", Private).GetValue(this));
            QuarrelText[] qts = (QuarrelText[])typeof(Form1).GetField("qts", Private).GetValue(this);
            return qts.Where(q => q.Scene == scene).Select(q => q.t).ToList();
        }

        public T Field<T>(string name) => (T)typeof(Form1).GetField(name, Private).GetValue(this);

        /// <summary>
        /// The first row of the frame that holds the pink highlight, or -1.
        /// </summary>
        public int HighlightRow()
        {
            Bitmap b = Tick();
            for (int y = 0; y < b.Height; y++)
                for (int x = 0; x < b.Width; x++)
                    if (b.GetPixel(x, y).ToArgb() == Color.HotPink.ToArgb())
                        return y;
            return -1;
        }
    }
}
