using System.Drawing;
namespace Quarrel
{
    /// <summary>
    /// The place of a fight: it paints the background and keeps the fighters on its ground.
    /// </summary>
    public interface IQuarrelStage
    {
        void Draw(Graphics g, int width, int height);
        /// <summary>
        /// Runs once per fight step, after every fighter's Act.
        /// </summary>
        void Act(params IQuarrelCharacter[] characters);
    }
}
