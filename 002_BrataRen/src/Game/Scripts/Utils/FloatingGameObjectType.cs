namespace Game.Scripts.Utils
{
    /// <summary>
    /// The image a floating label shows, by index; Coin and Bucks follow the WorldType order.
    /// </summary>
    public enum FloatingGameObjectType
    {
        Coin = 0,
        Bucks = 1,
        PartyNote = 2
    }
}
