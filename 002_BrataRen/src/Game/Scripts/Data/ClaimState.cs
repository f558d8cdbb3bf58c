namespace Game.Scripts.Data
{
    /// <summary>
    /// A winter chest's reward in one world: locked, ready to claim, or claimed.
    /// </summary>
    public enum ClaimState
    {
        None = 0,
        Ready = 1,
        Claimed = 2
    }
}
