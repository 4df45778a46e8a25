/*
 * Keeps menus of positioned text items, grouped by scene number, and moves one highlight among
 * them before drawing them with GDI+. Array order is menu order: the helpers find the Selected
 * item of a scene and pass the selection to the nearest NotSelected item of the same scene,
 * returning whether it moved. GetSelected reports where the highlight sits among the scene's
 * items. Draw renders each item with the brush for its current state, optionally only when the
 * scene matches.
 */
namespace Quarrel 
{
    using System.Drawing;

    public static class QuarrelTextHelper
    {
        /// <summary>
        /// Only the first Selected item of the scene in array order is used; the result is false
        /// when the scene has none or when no NotSelected item follows it.
        /// </summary>
        public static bool MoveDown(QuarrelText[] qts, ushort scene)
        {
            for (uint i = 0; i < qts.Length; i++)
            {
                QuarrelText qt = qts[i];
                if (qt.state == QuarrelText.QuarrelTextState.Selected && qt.Scene == scene)
                {
                    // Decoration items are skipped, so the highlight jumps over them to the next
                    // NotSelected item of the same scene; there is no wrap-around at the end.
                    for (uint j = i + 1; j < qts.Length; j++)
                    {
                        QuarrelText qt2 = qts[j];
                        if (qt2.Scene == scene && qt2.state == QuarrelText.QuarrelTextState.NotSelected)
                        {
                            // qt and qt2 refer to the objects held in the array, so this swap is
                            // seen by every later Draw and GetSelected call.
                            qt.state = QuarrelText.QuarrelTextState.NotSelected;
                            qt2.state = QuarrelText.QuarrelTextState.Selected;
                            return true;
                        }
                    }
                    return false;
                }
            }
            return false;
        }

        public static bool MoveUp(QuarrelText[] qts, ushort scene)
        {
            // A signed index lets both loops stop below zero. The scan runs from the end, so if a
            // scene has several Selected items, the last one moves, unlike in MoveDown.
            for (int i = qts.Length - 1; i >= 0; i--)
            {
                QuarrelText qt = qts[i];
                if (qt.state == QuarrelText.QuarrelTextState.Selected && qt.Scene == scene)
                {
                    for (int j = i - 1; j >= 0; j--)
                    {
                        QuarrelText qt2 = qts[j];
                        if (qt2.Scene == scene && qt2.state == QuarrelText.QuarrelTextState.NotSelected)
                        {
                            qt.state = QuarrelText.QuarrelTextState.NotSelected;
                            qt2.state = QuarrelText.QuarrelTextState.Selected;
                            return true;
                        }
                    }
                    return false;
                }
            }
            return false;
        }

        public static ushort? GetSelected(QuarrelText[] qts, ushort scene)
        {
            // Counts every item of the scene, Decoration ones included, so for scene items
            // [NotSelected, Decoration, Selected] the result is 2.
            ushort index = 0;
            for (uint i = 0; i < qts.Length; i++)
            {
                QuarrelText qt = qts[i];
                if (qt.Scene == scene)
                {
                    if (qt.state == QuarrelText.QuarrelTextState.Selected)
                    {
                        return index;
                    }
                    index++;
                }
            }
            // Reached when the array is empty or the scene has no Selected item.
            return null;
        }
    }

    public class QuarrelText
    {
        // Selected
        static Font SelectedFont = new Font(new FontFamily("Arial"), 24, FontStyle.Bold);
        static Brush SelectedBrush = Brushes.HotPink;
        // NotSelected
        static Font NotSelectedFont = new Font(new FontFamily("Arial"), 24, FontStyle.Bold);
        static Brush NotSelectedBrush = Brushes.Gray;
        // Decoration
        static Font DecorationFont = new Font(new FontFamily("Arial"), 24, FontStyle.Bold);
        static Brush DecorationBrush = Brushes.DarkGray;

        public enum QuarrelTextState
        {
            Selected,
            NotSelected,
            Decoration
        }
        /// <summary>
        /// Public and changed in place by the helper methods; it picks the style in Draw, and
        /// Decoration items are never selectable.
        /// </summary>
        public QuarrelTextState state;

        public string t;
        readonly int x;
        readonly int y;
        readonly ushort scene;

        public ushort Scene
        {
            get
            {
                return scene;
            }
        }

        public QuarrelText(string t, int x, int y, ushort scene, QuarrelTextState state)
        {
            this.t = t;
            this.x = x;
            this.y = y;
            this.scene = scene;
            this.state = state;
        }

        /// <summary>
        /// Lets a caller draw the whole array every frame and show only the current scene; Draw(g)
        /// below ignores the scene.
        /// </summary>
        public void Draw(Graphics g, ushort scene)
        {
            if (scene == this.scene)
            {
                this.Draw(g);
            }
        }
        public void Draw(Graphics g)
        {
            // A state value outside the three named members matches no case and draws nothing.
            switch (state)
            {
                case QuarrelText.QuarrelTextState.Selected:
                    g.DrawString(t, SelectedFont, SelectedBrush, x, y, StringFormat.GenericDefault);
                    break;
                case QuarrelText.QuarrelTextState.NotSelected:
                    g.DrawString(t, NotSelectedFont, NotSelectedBrush, x, y, StringFormat.GenericDefault);
                    break;
                case QuarrelText.QuarrelTextState.Decoration:
                    g.DrawString(t, DecorationFont, DecorationBrush, x, y, StringFormat.GenericDefault);
                    break;
            }
        }
    }
}
