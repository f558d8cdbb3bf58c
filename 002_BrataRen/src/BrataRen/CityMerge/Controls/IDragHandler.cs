using Entitas;

namespace BrataRen.CityMerge.Controls
{
    /// <summary>
    /// Told by the DraggingController when an entity is picked up and when it is dropped.
    /// </summary>
    public interface IDragHandler
    {
        bool OnDragStart(Entity entity);

        bool OnDragEnd(Entity entity);
    }
}
