/*
 * Zooms the main camera each frame from a two-finger pinch or the mouse scroll wheel. A pinch is
 * ignored while any popup is open or something is moving on the grid. It changes the orthographic
 * size within minZoom to maxZoom, or else the field of view. The wheel affects only an
 * orthographic camera.
 */
using UnityEngine;

/// <summary>
/// This script forcibly controls the zoom.
/// </summary>
public class PinchZoom : MonoBehaviour {

	//this script only for mobile devices, but with use of editor, this will give another version to affect the main camera with zoom mechanic.
	public float perspectiveZoomSpeed = 0.5f;
	/// <summary>
	/// Scales pinch distance into orthographic size and also scales the wheel step.
	/// </summary>
	public float orthoZoomSpeed = 0.5f;
	public float maxZoom = 10;
	public float minZoom = 2;
	/// <summary>
	/// Size change per scroll event before orthoZoomSpeed; with the defaults that is 2 * 0.5 = 1
	/// unit.
	/// </summary>
	public float wheelMovement = 2;

	void Update() {

		if (Input.touchCount == 2 && Singleton<PopupManager>.Instance.GetOpenPopupsAmount() == 0 && !SnapToGridController.moving) {
			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);

			// Subtracting this frame's delta gives each finger's previous position.
			Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
			Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

			float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
			float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

			// Positive when the fingers move closer, which grows the view. For example, fingers
			// 300 px apart last frame and 280 now give 20, so the orthographic size grows by 20 *
			// 0.5 = 10 before clamping.
			float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

			if (Camera.main.orthographic) {
				Camera.main.orthographicSize += deltaMagnitudeDiff * orthoZoomSpeed;

				// Max then Min clamps the size to minZoom to maxZoom.
				Camera.main.orthographicSize = Mathf.Max(Camera.main.orthographicSize, minZoom);
				Camera.main.orthographicSize = Mathf.Min(Camera.main.orthographicSize, maxZoom);
			} else {
				Camera.main.fieldOfView += deltaMagnitudeDiff * perspectiveZoomSpeed;

				// Keeps the field of view just inside 0 to 180 degrees.
				Camera.main.fieldOfView = Mathf.Clamp(Camera.main.fieldOfView, 0.1f, 179.9f);
			}
		} else if (Input.GetAxis("Mouse ScrollWheel") > 0) // forward
		{
			// Forward scroll increases the orthographic size, zooming out.
			if (Camera.main.orthographic) {
				Camera.main.orthographicSize += wheelMovement * orthoZoomSpeed;

				Camera.main.orthographicSize = Mathf.Max(Camera.main.orthographicSize, minZoom);
				Camera.main.orthographicSize = Mathf.Min(Camera.main.orthographicSize, maxZoom);
			}
		} else if (Input.GetAxis("Mouse ScrollWheel") < 0) // backwards
		{
			// Backward scroll shrinks it, zooming in; a perspective camera ignores the wheel.
			if (Camera.main.orthographic) {
				Camera.main.orthographicSize += -wheelMovement * orthoZoomSpeed;

				Camera.main.orthographicSize = Mathf.Max(Camera.main.orthographicSize, minZoom);
				Camera.main.orthographicSize = Mathf.Min(Camera.main.orthographicSize, maxZoom);
			}
		}
	}
}
