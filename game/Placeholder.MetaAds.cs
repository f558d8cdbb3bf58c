// Placeholders (deleted at merge) for other areas' types, with only the members the meta, ads and
// tutorial files use. The real ones come from their owners.
using System;
using System.Collections.Generic;
using BrataRen.CityMerge;
using BrataRen.CityMerge.WorldArea;
using Entitas;

namespace BrataRen.Framework.UI
{
    public interface IUIController
    {
        void OnViewAppear();
        void OnViewDisappear();
    }

    public partial class UIView : UnityEngine.MonoBehaviour
    {
        public string viewId;
    }

    public partial class UINavigationController : UnityEngine.MonoBehaviour
    {
        public T GetRegisteredView<T>(string viewId) where T : UIView { throw new NotImplementedException(); }
        public void RegisterController(IUIController controller, string viewId) { throw new NotImplementedException(); }
        public void PushView(string viewId, bool animated = true) { throw new NotImplementedException(); }
        public void CloseView(string viewId, bool animated = true) { throw new NotImplementedException(); }
        public bool IsShowingPanel() { throw new NotImplementedException(); }
    }
}

namespace BrataRen.CityMerge.Controllers
{
    public delegate void BuildingMergeEvent(Entity dragged, Entity collided);
    public delegate void BuildingMoveEvent(Entity building, CityIntVector2 oldPosition);

    public partial class GameController
    {
        public static event Action OnTutorialMerge;
        public event BuildingMergeEvent BuildingMergeEvent;
        public event BuildingMoveEvent BuildingMoveEvent;
    }

    public partial class WGridController
    {
        public List<Cell> Cells { get { throw new NotImplementedException(); } }
        public List<Cell> GetUnlockedCells() { throw new NotImplementedException(); }
        public List<Cell> GetPartyCells(int range, CityIntVector2 position) { throw new NotImplementedException(); }
        public bool IsValidX(int x, int size = 1) { throw new NotImplementedException(); }
        public bool IsValidY(int y, int size = 1) { throw new NotImplementedException(); }
        public void ClearCells() { throw new NotImplementedException(); }
        public void UpdateSizeAndPositionInstant() { throw new NotImplementedException(); }
        public void TryUnlockCells() { throw new NotImplementedException(); }
        public void PositionEntity(Entity entity, int x, int y, bool persist, Action onComplete) { throw new NotImplementedException(); }
    }
}

public partial class Main
{
    public static BrataRen.CityMerge.Controllers.WGridController GetGridController(WorldType worldType) { throw new NotImplementedException(); }
}
