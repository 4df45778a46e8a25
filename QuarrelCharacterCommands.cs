/*
 * Seven directional and action flags passed to IQuarrelCharacter.Act.
 */
namespace Quarrel
{
    public struct QuarrelCharacterCommands
    {
        public bool Left;
        public bool Right;
        public bool Down;
        public bool Up;
        public bool Action1;
        public bool Action2;
        public bool Action3;
        /// <summary>
        /// Each flag is set to false, which matches the struct's default value.
        /// </summary>
        public static QuarrelCharacterCommands Default()

            => new QuarrelCharacterCommands { Left=false, Right=false, Up=false, Down=false, Action1=false, Action2=false, Action3=false };
    }
}
