using UnityEngine.EventSystems;

namespace BrataRen.CityMerge.Controls
{
    /// <summary>
    /// Told by an ActionHandler when its action starts and ends; every bound receiver hears every
    /// event.
    /// </summary>
    public interface IActionReceiver
    {
        bool OnActionTrigger(string actionID, EventSystem current);

        bool OnActionEnd(string actionID, EventSystem current);
    }
}
