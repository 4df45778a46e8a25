using System.Drawing;

namespace Quarrel.Stages
{
    /// <summary>
    /// A street with a flat ground line. Its art is missing, so it paints a plain sky and ground.
    /// </summary>
    public class City : IQuarrelStage
    {
        // A fighter created at Y = 300 with the 100 px tall sprites stands here.
        private const int Ground = 400;
        private const int Gravity = 2;
        private const int Friction = 1;

        public void Draw(Graphics g, int width, int height)
        {
            g.FillRectangle(Brushes.LightSteelBlue, 0, 0, width, Ground);
            g.FillRectangle(Brushes.DimGray, 0, Ground, width, height - Ground);
        }

        public void Act(params IQuarrelCharacter[] characters)
        {
            foreach (IQuarrelCharacter c in characters)
            {
                Point v = c.V;
                // Knockback only ever adds to V.X, so the stage brings it back to 0.
                if (v.X > 0)
                {
                    v.X -= Friction;
                }
                else if (v.X < 0)
                {
                    v.X += Friction;
                }
                // Above the ground the fall speeds up; on or below it the fighter is put on the
                // ground, which also zeroes V.Y and ends a jump.
                if (c.Body.Bottom < Ground)
                {
                    v.Y += Gravity;
                    c.V = v;
                }
                else
                {
                    c.V = v;
                    c.ForceStand(Ground - c.Body.Bottom);
                }
            }
        }
    }
}
