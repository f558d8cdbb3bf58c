/*
 * Reacts to the static world-change event, subscribed once per constructed instance, by switching
 * music and panning the camera. Every call stops all three world tracks, slides the camera's x
 * over one second to the active world's fixed position, starts that world's track, refreshes
 * camera size and position, and records the world in the data context.
 */
using BrataRen.CityMerge;
using BrataRen.CityMerge.Audio;
using BrataRen.CityMerge.Controllers;
using BrataRen.CityMerge.WorldArea;
using UnityEngine;
using World = BrataRen.CityMerge.WorldArea.World;

namespace Game.Scripts.Controllers {
  public class WorldChangeController {
    private readonly GameDataContext _gameDataContext;
    private readonly Camera _mainCamera;
    private readonly CameraSizeController _cameraSizeController;

    public WorldChangeController(GameDataContext gameDataContext, Camera mainCamera, CameraSizeController cameraSizeController) {
      _gameDataContext = gameDataContext;
      _mainCamera = mainCamera;
      _cameraSizeController = cameraSizeController;
      World.WorldChangeEventHandler += OnWorldChanged;
    }

    private void OnWorldChanged(WorldType oldtype) {
      AudioController.Inst.StopBackgroundMusic("backgroundMusic");
      AudioController.Inst.StopBackgroundMusic("MusicSunsetLand");
      AudioController.Inst.StopBackgroundMusic("MusicWinterland");
      // A world type other than these three leaves the camera where it is and no music playing.
      if (World.ActiveWorld == WorldType.First) {
        LeanTween.moveX(_mainCamera.gameObject, 9.48f, 1f);
        AudioController.Inst.PlayBackgroundMusic("backgroundMusic");
      }
      else if (World.ActiveWorld == WorldType.Second) {
        LeanTween.moveX(_mainCamera.gameObject, 37, 1f);
        AudioController.Inst.PlayBackgroundMusic("MusicSunsetLand");
      }
      else if (World.ActiveWorld == WorldType.Third) {
        LeanTween.moveX(_mainCamera.gameObject, 64.5f, 1f);
        AudioController.Inst.PlayBackgroundMusic("MusicWinterland");
      }

      _cameraSizeController.UpdateSizeAndPosition();

      _gameDataContext.SetWorld(World.ActiveWorld);
    }
  }
}
