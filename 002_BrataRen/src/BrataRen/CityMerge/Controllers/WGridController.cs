using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Services;
using Entitas;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BrataRen.CityMerge.Controllers
{
    /// <summary>
    /// The board of one land: a square of cells from its GameConfig, gridStartPos being cell (0, 0)
    /// and cellSpacingFactor the distance between cells. The cells open ring by ring around the
    /// centre as the land's level rises. An entity sits on the cell of its grid position and is
    /// registered with the WorldManager when placed.
    /// </summary>
    public class WGridController
    {
        private readonly World _world;
        private readonly GameConfig gameConfig;
        private readonly DataProvider dataProvider;

        public List<Cell> Cells { get; private set; }

        /// <summary>
        /// The cameras, which frame the active land's open cells.
        /// </summary>
        public CameraSizeController CameraSizeController { get; set; }

        public WGridController(World world)
        {
            _world = world;
            gameConfig = world.WorldConfig;
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            Cells = new List<Cell>();
            GameObject cellPrefab = Resources.Load<GameObject>(gameConfig.cellPrefabPath);
            for (int x = 0; x < gameConfig.gridSize.x; x++)
            {
                for (int y = 0; y < gameConfig.gridSize.y; y++)
                {
                    GameObject view = Object.Instantiate(cellPrefab);
                    view.transform.position = GetCellPosition(x, y);
                    view.GetComponent<GridCellController>().SetSortOrder(0);
                    view.GetComponent<GridCellController>().SetUnlocked(false, false);
                    Cells.Add(new Cell { view = view, coordinate = new CityIntVector2(x, y), type = world.Type });
                }
            }
            UnlockCells(false);
        }

        public Vector3 GetCellPosition(int x, int y)
        {
            return new Vector3(gameConfig.gridStartPos.x + x * gameConfig.cellSpacingFactor,
                gameConfig.gridStartPos.y + y * gameConfig.cellSpacingFactor, 0);
        }

        private Cell GetCell(int x, int y)
        {
            return Cells[x * gameConfig.gridSize.y + y];
        }

        /// <summary>
        /// The cell nearest to a world point; a point off the board gives the nearest edge cell.
        /// </summary>
        public Cell GetNerbyCell(Vector3 position)
        {
            int x = Mathf.RoundToInt((position.x - gameConfig.gridStartPos.x) / gameConfig.cellSpacingFactor);
            int y = Mathf.RoundToInt((position.y - gameConfig.gridStartPos.y) / gameConfig.cellSpacingFactor);
            return GetCell(Mathf.Clamp(x, 0, gameConfig.gridSize.x - 1), Mathf.Clamp(y, 0, gameConfig.gridSize.y - 1));
        }

        /// <summary>
        /// The land's entity on the cell, or null when the cell is empty.
        /// </summary>
        public Entity GetEntity(int x, int y)
        {
            return _world.WorldManager.GetAllGridEntities(_world.Type)
                .FirstOrDefault(entity => entity.grid.gridPosition == new CityIntVector2(x, y));
        }

        public bool IsValidX(int x, int size = 1)
        {
            return x >= 0 && x + size <= gameConfig.gridSize.x;
        }

        public bool IsValidY(int y, int size = 1)
        {
            return y >= 0 && y + size <= gameConfig.gridSize.y;
        }

        /// <summary>
        /// Every cell under the footprint is on the board, open and empty.
        /// </summary>
        public bool IsValidPosition(int x, int y, CityIntVector2 dimensions)
        {
            if (!IsValidX(x, dimensions.x) || !IsValidY(y, dimensions.y))
            {
                return false;
            }
            for (int i = x; i < x + dimensions.x; i++)
            {
                for (int j = y; j < y + dimensions.y; j++)
                {
                    if (!GetCell(i, j).isUnlocked || GetEntity(i, j) != null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public bool IsCellTempLocked(CityIntVector2 position)
        {
            return GetCell(position.x, position.y).isTempLocked;
        }

        public IEnumerable<Cell> GetUnlockedCells()
        {
            return Cells.Where(cell => cell.isUnlocked);
        }

        public int GetNumEmptyCells()
        {
            return GetUnlockedCells().Count(cell => GetEntity(cell.coordinate.x, cell.coordinate.y) == null);
        }

        /// <summary>
        /// The cells at most range cells away from the centre in both directions.
        /// </summary>
        public List<Cell> GetPartyCells(int range, CityIntVector2 centre)
        {
            return Cells.Where(cell => Math.Abs(cell.coordinate.x - centre.x) <= range && Math.Abs(cell.coordinate.y - centre.y) <= range).ToList();
        }

        /// <summary>
        /// Places the entity at once on the cell of its grid position.
        /// </summary>
        public void PositionEntity(Entity entity, bool persistChange)
        {
            PositionEntity(entity, entity.grid.gridPosition.x, entity.grid.gridPosition.y, persistChange, null);
        }

        public void PositionEntity(Entity entity, int x, int y, bool persistChange, Action onComplete)
        {
            entity.grid.gridPosition = new CityIntVector2(x, y);
            entity.view.SetViewToPosition(GetCellPosition(x, y));
            entity.view.SetViewLayerOrder(gameConfig.gridSize.y - y);
            _world.WorldManager.AddEntity(entity, persistChange);
            if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// Moves the entity onto the cell over the duration; it belongs to the cell from now on.
        /// </summary>
        public void LerpEntityToPosition(Entity entity, int x, int y, bool persistChange, Action onComplete, LeanTweenType easeType, float duration)
        {
            entity.grid.gridPosition = new CityIntVector2(x, y);
            entity.view.LerpViewToPosition(GetCellPosition(x, y), duration, easeType, onComplete);
            entity.view.SetViewLayerOrder(gameConfig.gridSize.y - y);
            _world.WorldManager.AddEntity(entity, persistChange);
        }

        /// <summary>
        /// Opens the cells the land's level allows, with the unlock effect; the cameras follow an opened
        /// ring of the active land.
        /// </summary>
        public void TryUnlockCells()
        {
            if (UnlockCells(true) && _world.Type == World.ActiveWorld)
            {
                CameraSizeController.UpdateSizeAndPosition();
            }
        }

        /// <summary>
        /// True when a cell opened.
        /// </summary>
        private bool UnlockCells(bool triggerFX)
        {
            bool opened = false;
            int ring = dataProvider.GetUnlockedRing(_world.Type);
            int centreX = (gameConfig.gridSize.x - 1) / 2;
            int centreY = (gameConfig.gridSize.y - 1) / 2;
            foreach (Cell cell in Cells)
            {
                if (!cell.isUnlocked && Math.Abs(cell.coordinate.x - centreX) <= ring && Math.Abs(cell.coordinate.y - centreY) <= ring)
                {
                    cell.isUnlocked = true;
                    cell.view.GetComponent<GridCellController>().SetUnlocked(true, triggerFX);
                    opened = true;
                }
            }
            return opened;
        }

        /// <summary>
        /// Locks every cell again and drops its marks, as before the first level.
        /// </summary>
        public void ClearCells()
        {
            foreach (Cell cell in Cells)
            {
                cell.isUnlocked = false;
                cell.isTempLocked = false;
                cell.view.GetComponent<GridCellController>().SetUnlocked(false, false);
                cell.view.GetComponent<GridCellController>().SetState(GridCellController.CellState.Normal);
            }
        }

        /// <summary>
        /// Opens the cells due at the land's level at once, without the unlock effect, and sets the
        /// cameras on the active land's framing.
        /// </summary>
        public void UpdateSizeAndPositionInstant()
        {
            UnlockCells(false);
            CameraSizeController.UpdateSizeAndPositionInstant();
        }
    }
}
