namespace Game.Scripts.Controllers.UI.Panels
{
    /// <summary>
    /// The winter event popup's look, shown by its lower-case name.
    /// </summary>
    public enum WinterEventPopupState
    {
        Soon,
        Go,
        SilverGold,
        MaxLevel,
        EventEnd
    }
}
