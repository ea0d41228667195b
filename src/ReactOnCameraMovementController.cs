/*
 * Reapplies the configured reaction on each camera move, passing
 * DragCameraController.draggingCamera as the flag; the handler is added in Start and removed in
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReactOnCameraMovementController : ReactAbstractController
{  
  private void Start () {
    DragCameraController.OnChangeCameraPosition += OnCameraMoved;
  }

  private void OnCameraMoved(float posX, float posY)
  {
    DoReact(reactionType, DragCameraController.draggingCamera);
  }

  private void OnDestroy()
  {
    DragCameraController.OnChangeCameraPosition -= OnCameraMoved;
  }
}
