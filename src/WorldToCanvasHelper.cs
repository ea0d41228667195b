/*
 * Maps world points to canvas coordinates measured from the canvas pivot, via the camera's
 * viewport. World sizes become canvas units by dividing by the canvas scale. The short overloads
 * find "Canvas" and the main camera on every call.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class WorldToCanvasHelper {
	static GameObject objectFollowersContainer;
	public static GameObject GetUIFollowersContainer(){
		if(objectFollowersContainer == null)
			objectFollowersContainer = GameObject.Find ("Canvas/ObjectFollowers");
		return objectFollowersContainer;
	}

	public static Vector3 WorldToCanvasPosition(Vector3 position){
		RectTransform canvas = GameObject.Find("Canvas").GetComponent<RectTransform>();
		Camera camera = Camera.main;

		return WorldToCanvasPosition (canvas, camera, position);
	}

	public static Vector3 WorldToCanvasPosition(RectTransform canvas, Camera camera, Vector3 position) {
		// Example: a 1080 by 1920 canvas with pivot 0.5 maps viewport (1, 1) to (540, 960) and the
		// screen centre to (0, 0); z keeps the viewport depth.
		Vector3 temp = camera.WorldToViewportPoint(position);
		temp.x *= canvas.sizeDelta.x;
		temp.y *= canvas.sizeDelta.y;

		temp.x -= canvas.sizeDelta.x * canvas.pivot.x;
		temp.y -= canvas.sizeDelta.y * canvas.pivot.y;

		return temp;
	}

	public static Vector2 WorldToCanvasSize(Vector2 worldSize){
		RectTransform canvas = GameObject.Find("Canvas").GetComponent<RectTransform>();
		Camera camera = Camera.main;

		return WorldToCanvasSize (canvas, camera, worldSize);
	}

	public static Vector2 WorldToCanvasSize(RectTransform canvas, Camera camera, Vector2 worldSize){
		// Retrieve ratio from canvas
		float scaleRatioWidth = canvas.localScale.x;
		float scaleRatioHeight = canvas.localScale.y;

		return new Vector2 (worldSize.x / scaleRatioWidth, worldSize.y / scaleRatioHeight);
	}

}
