namespace Quarrel
{
    /// <summary>
    /// Identifies which of the two players a character belongs to.
    /// </summary>
    public enum PlayerNumber{First,Second,Player1=First,Player2=Second,One=First,Two=Second}
}
