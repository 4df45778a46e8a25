/*
 * Two players; Player1 has value zero and Player2 has value one.
 */
namespace Quarrel
{
    public enum PlayerNumber{Player1,Player2}
}
