using BrataRen.CityMerge.WorldArea;
using Entitas;

namespace BrataRen.CityMerge.Controllers
{
    /// <summary>
    /// Marks the cells of one land whose building the dragged one can merge with.
    /// </summary>
    public class MergeHighlighterController
    {
        private readonly World _world;

        public MergeHighlighterController(World world)
        {
            _world = world;
        }

        /// <summary>
        /// Only adds marks, so the cell under the finger keeps its own highlight.
        /// </summary>
        public void HighlightMerges(Entity selected)
        {
            foreach (Cell cell in _world.GridController.Cells)
            {
                Entity entity = _world.GridController.GetEntity(cell.coordinate.x, cell.coordinate.y);
                if (entity != null && GameController.CanMerge(selected, entity))
                {
                    cell.view.GetComponent<GridCellController>().SetState(GridCellController.CellState.MergeHighlighted);
                }
            }
        }

        public void Clear()
        {
            foreach (Cell cell in _world.GridController.Cells)
            {
                cell.view.GetComponent<GridCellController>().SetState(GridCellController.CellState.Normal);
            }
        }
    }
}
