/*
 * Lets the player drag buildings around a world's grid with mouse or touch. A left mouse down
 * picks the highest-priority Buildings or DragLayer object under the pointer. It keeps the object
 * only if it belongs to this world and its cell is not temp-locked, then raises its sort layer.
 * While a selection exists, Execute tells each registered drag handler once that dragging started,
 * moves the view under the pointer and refreshes the cell and merge highlights. A left mouse up
 * restores the layer, tells the handlers the drag ended and clears the drag state.
 */
using Game.Scripts.Controllers;
using Entitas;
using BrataRen.CityMerge.Audio;
using BrataRen.CityMerge.Controllers;
using BrataRen.CityMerge.Controls;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.Tutorial;
using BrataRen.CityMerge.WorldArea;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using BrataRen.CityMerge.UI;
using Object = UnityEngine.Object;
using IDragHandler = BrataRen.CityMerge.Controls.IDragHandler;

namespace BrataRen.CityMerge.Controllers
{
    public class DraggingController : IActionReceiver, IInitializeSystem, IExecuteSystem
    {
        private World _world;
        /// <summary>
        /// Layer names in priority order, read from the world config in Initialize; only Buildings
        /// and DragLayer lead to a selection.
        /// </summary>
        public string[] layerPriority;
        /// <summary>
        /// Set by a press and cleared on release; Execute drags whatever is held here.
        /// </summary>
        private Entity selectedObject;
        private bool isDragging;
        private MergeHighlighterController mergeHighlightController;
        /// <summary>
        /// Cell under the pointer on the previous frame, so enter and leave fire only when the cell
        /// changes.
        /// </summary>
        private Cell lastCellDrag;
        private List<IDragHandler> dragHandlers = new List<IDragHandler>();

        public DraggingController(World world)
        {
            _world = world;
            mergeHighlightController = _world.MergeHighlightController;
        }

        public void Initialize()
        {
            layerPriority = _world.WorldConfig.layerPriority;
            Singleton<InputManager>.Inst.BindReceiver("LeftMouseDown", this);
            Singleton<InputManager>.Inst.BindReceiver("LeftMouseUp", this);
        }

        public bool OnActionTrigger(string actionID, EventSystem current)
        {
            if(actionID == "LeftMouseDown")
            {
                return HandleLeftMouseDown(current);
            }
            else if(actionID == "LeftMouseUp")
            {
                return HandleLeftMouseUp(current);
            }

            return false;
        }

        public bool OnActionEnd(string actionID, EventSystem current)
        {
            return true;
        }

        /// <summary>
        /// Duplicates are dropped, and handlers are never removed here.
        /// </summary>
        public void AddDragHandler(IDragHandler handler)
        {
            if (!dragHandlers.Contains(handler))
            {
                dragHandlers.Add(handler);
            }
        }

        public void Execute()
        {
            if (selectedObject != null)
            {
                // isDragging makes OnDragStart fire once per selection, on the first Execute after
                // the press.
                if (!isDragging)
                {
                    isDragging = true;
                    InformStartDrag(selectedObject);
                }
                
                PositionOnGrid(selectedObject);
                UpdateGridHighlightPosition();
            }
          
        }

        private void InformStartDrag(Entity entity)
        {
            foreach (var handler in dragHandlers)
            {
                handler.OnDragStart(entity);
            }
        }

        /// <summary>
        /// Desktop uses the mouse. On Android and iPhone it uses the first touch, or the zero
        /// vector when there is no touch.
        /// </summary>
        private Vector2 GetFingerTouchHack()
        {
            if (Application.platform != RuntimePlatform.Android &&
                Application.platform != RuntimePlatform.IPhonePlayer)
            {
                return Input.mousePosition;
            }

            if (Input.touchCount > 0)
            {
                return Input.touches[0].position;
            }

            return new Vector2();
        }

        public void PositionOnGrid(Entity entity)
        {
            Vector3 targetPos = Camera.main.ScreenToWorldPoint(GetFingerTouchHack());
            // Sets z one unit beyond the camera's own z instead of keeping the converted depth.
            targetPos.z = Camera.main.transform.position.z + 1;
            entity.view.view.transform.position = targetPos;
        }

        /// <summary>
        /// When the pointer crosses into a new cell, the new cell gets OnDragEnter and the previous
        /// one OnDragLeave, with merge highlights redone after each. While the pointer stays on one
        /// cell, nothing happens.
        /// </summary>
        private void UpdateGridHighlightPosition()
        {
            Vector3 targetPos = GetMouseTerrainPos();
            
            Cell cell = _world.GridController.GetNerbyCell(targetPos);
            if (cell != lastCellDrag)
            {
                cell.view.GetComponent<GridCellController>().OnDragEnter();
                mergeHighlightController.HighlightMerges(selectedObject);
            }

            if (lastCellDrag != cell && lastCellDrag != null)
            {
                lastCellDrag.view.GetComponent<GridCellController>().OnDragLeave();
                mergeHighlightController.HighlightMerges(selectedObject);
            }
            lastCellDrag = cell;
        }

        /// <summary>
        /// Returns the hit point on the Terrain layer, or the origin when the ray misses.
        /// </summary>
        public static Vector3 GetMouseTerrainPos()
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit = new RaycastHit();
            if (Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer("Terrain")))
            {
                return hit.point;
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Returns true only when a valid entity of this world was selected; presses over UI, or
        /// ones the tutorial does not allow, are ignored.
        /// </summary>
        public bool HandleLeftMouseDown(EventSystem current)
        {
            if (!Utils.IsUIObject(current) && TutorialScriptLibrary.CanGameDrag())
            {
                
                selectedObject = GetInputTarget();
                if (!DoesEntityBelongThisWorld(selectedObject))
                {
                    selectedObject = null;
                    return false;
                }

                // A temp-locked cell drops the selection and reports the press as unhandled.
                if (selectedObject != null && _world.GridController.IsCellTempLocked(selectedObject.grid.gridPosition))
                {
                    selectedObject = null;
                    return false;
                }


                if (selectedObject != null)
                {
                    // Sort layer 80 applies while dragging; release puts it back to 10.
                    selectedObject.view.SetSpriteRendererSortLayer(80);
                    
                }
                
                return true;
            }
            return false;
        }

        /// <summary>
        /// Walks layerPriority in order and returns the entity of the first hit on the earliest
        /// listed layer. Within one layer it takes the first array entry, and RaycastAll does not
        /// sort its results by distance.
        /// </summary>
        private Entity GetInputTarget()
        {
            int buildingLayerMask = 1 << LayerMask.NameToLayer("Buildings");
            int draggingLayerMask = 1 << LayerMask.NameToLayer("DragLayer");

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit[] hits = Physics.RaycastAll(ray, float.PositiveInfinity, buildingLayerMask | draggingLayerMask);
          
            foreach (string layer in layerPriority)
            {
                
                for (int i=0;i<hits.Length;i++)
                {
                    var hitLayer = hits[i].collider.gameObject.layer;
                    
                    
                    if (hitLayer == LayerMask.NameToLayer(layer))
                    {
                        if (layer == "Buildings")
                        {
                            return _world.WorldManager.GetEntityWithView(hits[i].transform.gameObject);
                        }
                        else if (layer == "DragLayer")
                        {
                            return _world.WorldManager.GetEntityWithView(hits[i].transform.gameObject);
                        }
                    }
                }
            }
            return null;
        }

        private bool HandleLeftMouseUp(EventSystem current)
        {
            // Runs when a drag is in progress or the release is off UI, so a drag that ends over a
            // panel still drops.
            if (isDragging || !Utils.IsUIObject(current))
            {

                // With no selection, or one from another world, the release is left unhandled and
                // nothing is reset.
                if (!DoesEntityBelongThisWorld(selectedObject))
                {
                    return false;
                }

                if (selectedObject != null)
                {
                    selectedObject.view.SetSpriteRendererSortLayer(10);
                    InformEndDrag(selectedObject);
                }

                if (lastCellDrag != null)
                {
                    // The last cell goes back to Normal whether or not the drop landed there.
                    lastCellDrag.view.GetComponent<GridCellController>().SetState(GridCellController.CellState.Normal);
                }
                
                mergeHighlightController.Clear();
                isDragging = false;
                selectedObject = null;
                lastCellDrag = null;
               
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false for null, for entities with no world component and for entities of another
        /// world.
        /// </summary>
        private bool DoesEntityBelongThisWorld(Entity entity)
        {
            return entity != null && entity.hasWorld && entity.world.WorldType == _world.Type;
        }

        private void InformEndDrag(Entity entity)
        {
            
            foreach (var handler in dragHandlers)
            {
                handler.OnDragEnd(entity);
            }
        }
    }
}
