/*
 * Keeps the main, drag and UI cameras in step with the camera size and position stored for the
 * active world. The constructor applies the stored values at once. UpdateSizeAndPosition then
 * tweens from the last settled values to the newly stored ones, while UpdateSizeAndPositionInstant
 * cancels any tween and jumps straight to them. All three cameras share one orthographic size, but
 * only the main camera is moved.
 */
using Entitas;
using Entitas.Unity;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Services;
using UnityEngine;

namespace BrataRen.CityMerge.Controllers
{
    public class CameraSizeController : IInitializeSystem
    {
        private DataProvider dataProvider;

        public Camera MainCamera
        {
            get { return mainCamera; }
            private set { mainCamera = value; }
        }

        private Camera mainCamera;
        private Camera dragCamera;
        private Camera uiCamera;

        /// <summary>
        /// Last settled values, used as the start points of the next tween; currXPos is written
        /// only in the constructor.
        /// </summary>
        private float currCameraSize;
        private float currXPos;
        private float currYPos;

        public CameraSizeController()
        {
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            currCameraSize = dataProvider.GetCameraSize(World.ActiveWorld);
            currXPos = dataProvider.GetCameraXPosition(World.ActiveWorld);
            currYPos = dataProvider.GetCameraYPosition(World.ActiveWorld);

            // The scene must hold an object with a Camera under each of these three tags, or these
            // lookups fail before any size is set.
            mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
            dragCamera = GameObject.FindGameObjectWithTag("DragCamera").GetComponent<Camera>();
            uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
            mainCamera.orthographicSize = currCameraSize;
            dragCamera.orthographicSize = currCameraSize;
            uiCamera.orthographicSize = currCameraSize;

            // Only the main camera moves, and it keeps its own z.
            mainCamera.transform.position = new Vector3(currXPos, currYPos, mainCamera.transform.position.z);
        }

        public void Initialize()
        {
        }

        public void UpdateSizeAndPosition()
        {

            float cameraSize = dataProvider.GetCameraSize(World.ActiveWorld);

            // With true, LeanTween runs the onComplete of the cancelled tweens, so currCameraSize
            // and currYPos take the earlier targets before the new tweens read them as start
            // values.
            LeanTween.cancel(mainCamera.gameObject, true);

            // Every step of the size tween, for example from 5 to 8 over cameraZoomOutTime, is
            // written to all three cameras.
            LeanTween.value(mainCamera.gameObject, currCameraSize, cameraSize, dataProvider.GetSingleData<GameConfig>("Data/gameConfig").cameraZoomOutTime)
            .setOnUpdate(
                (float value) =>
                {
                    mainCamera.orthographicSize = value;
                    dragCamera.orthographicSize = value;
                    uiCamera.orthographicSize = value;
                }
            )
            .setOnComplete(
                () =>
                {
                    // Recorded only at the end; an interrupted tween still records its target
                    // through the cancel above.
                    currCameraSize = cameraSize;
                }
            );

            float cameraXPos = dataProvider.GetCameraXPosition(World.ActiveWorld);
            float cameraYPos = dataProvider.GetCameraYPosition(World.ActiveWorld);

            // Only y is tweened; x jumps straight to the target value on the first update. The
            // tween is tied to the camera, so the cancel above also ends an earlier one.
            LeanTween.value(mainCamera.gameObject, currYPos, cameraYPos, dataProvider.GetSingleData<GameConfig>("Data/gameConfig").cameraZoomOutTime)
            .setOnUpdate(
                (float value) =>
                {
                    mainCamera.transform.position = new Vector3(cameraXPos, value, mainCamera.transform.position.z);
                }
            )
            .setOnComplete(
                () =>
                {
                    currYPos = cameraYPos;
                }
            );
        }

        /// <summary>
        /// Applies the stored size and position in one frame, with no tween.
        /// </summary>
        public void UpdateSizeAndPositionInstant()
        {
            // Running tweens would go on overwriting what is set here.
            LeanTween.cancel(mainCamera.gameObject);
            // Updating the settled values makes the next tween start from where the cameras now
            // are; currXPos is left unchanged.
            currCameraSize = dataProvider.GetCameraSize(World.ActiveWorld);
            float cameraSize = currCameraSize;
            mainCamera.orthographicSize = cameraSize;
            dragCamera.orthographicSize = cameraSize;
            uiCamera.orthographicSize = cameraSize;


            float cameraXPos = dataProvider.GetCameraXPosition(World.ActiveWorld);
            currYPos = dataProvider.GetCameraYPosition(World.ActiveWorld);
            float cameraYPos = currYPos;

            mainCamera.transform.position = new Vector3(cameraXPos, cameraYPos, mainCamera.transform.position.z);
        }
    }
}
