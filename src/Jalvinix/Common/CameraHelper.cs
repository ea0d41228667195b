/*
 * Moves the main orthographic camera with DOTween. It nudges the view when a point nears a screen
 * edge, and it recenters and zooms on a point, raising OnMoveCameraOver when that finishes. Both
 * methods return at once when there is no main camera.
 */
using DG.Tweening;
using UnityEngine;

namespace Jalvinix.Common
{
    public static class CameraHelper
    {
        public delegate void MoveCameraOver();

        public static event MoveCameraOver OnMoveCameraOver;

        public static float centerCameraDelay = 0.35f;

        /// <summary>
        /// Moves the main camera when a position gets close to the screen borders
        /// </summary>
        public static void MoveCameraAlongBorders(Vector3 potentialPosition, float xVelFactor = 0.25f, float yVelFactor = 0.25f)
        {
            Camera mainCamera = Camera.main;
            if (mainCamera == null)
            {
                return;
            }

            // The visible world size comes from the orthographic size. For example, size 5 and
            // aspect 1.6 give height 10 and width 16, so the default factors step 4 units sideways
            // and 2.5 vertically.
            float screenHeight = 2f * mainCamera.orthographicSize;
            float screenWidth = screenHeight * mainCamera.aspect;
            float xStep = screenWidth * xVelFactor;
            float yStep = screenHeight * yVelFactor;

            float distanceFromLeft = Mathf.Abs(potentialPosition.x - (mainCamera.transform.position.x - screenWidth / 2f));
            // A point within one unit of the left edge tweens the camera left by xStep over one
            // second, and one within a unit of the right edge tweens it right. The vertical checks
            // below work the same way, measured from the bottom edge.
            if (distanceFromLeft <= 1f)
            {
                mainCamera.transform.DOMoveX(mainCamera.transform.position.x - xStep, 1f, false);
            }
            if (distanceFromLeft >= screenWidth - 1f)
            {
                mainCamera.transform.DOMoveX(mainCamera.transform.position.x + xStep, 1f, false);
            }

            float distanceFromBottom = Mathf.Abs(potentialPosition.y - (mainCamera.transform.position.y - screenHeight / 2f));
            if (distanceFromBottom <= 1f)
            {
                mainCamera.transform.DOMoveY(mainCamera.transform.position.y - yStep, 1f, false);
            }
            if (distanceFromBottom >= screenHeight - 1f)
            {
                mainCamera.transform.DOMoveY(mainCamera.transform.position.y + yStep, 1f, false);
            }
        }

        /// <summary>
        /// Moves and zooms the main camera to center it on a position
        /// </summary>
        public static void CenterCameraToPosition(Vector3 positionToCenter)
        {
            Camera mainCamera = Camera.main;
            if (mainCamera == null)
            {
                return;
            }

            Vector3 cameraPosition = mainCamera.transform.position;
            Sequence sequence = DOTween.Sequence();
            // The move and the zoom both start at time 0. The move lasts centerCameraDelay while
            // the zoom to size 5 lasts 0.5 s, so the completion event fires after the longer of
            // the two.
            sequence.Insert(0f, mainCamera.transform.DOMove(new Vector3(positionToCenter.x, positionToCenter.y, cameraPosition.z), centerCameraDelay, false));
            sequence.Insert(0f, DOTween.To(() => mainCamera.orthographicSize, x => mainCamera.orthographicSize = x, 5f, 0.5f));
            sequence.Play().OnComplete(() =>
            {
                if (OnMoveCameraOver != null)
                {
                    OnMoveCameraOver();
                }
            });
        }
    }
}
