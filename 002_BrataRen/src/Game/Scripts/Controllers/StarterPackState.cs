namespace Game.Scripts.Controllers
{
    /// <summary>
    /// The starter pack offer cycle: None, then StarterPack, CoolDown, LastChance and
    /// LastChanceCooldown, which goes back to LastChance. The values from StarterPack on index the
    /// durations of the states; the first offer (FirstTime, No) is the StarterPack state.
    /// </summary>
    public enum StarterPackState
    {
        None = -1,
        StarterPack = 0,
        FirstTime = StarterPack,
        No = StarterPack,
        CoolDown = 1,
        LastChance = 2,
        LastChanceCooldown = 3
    }
}
