/*
 * Takes a screenshot of the main camera and hands it, with a localized message and URL, to the
 * share manager. During the capture it hides the share button and shows an overlay, so the overlay
 * appears in the image. shareCoroutine lets only one capture run at a time, and disabling the
 * object cancels it.
 */
using System.Collections;
using UnityEngine;

public class ShareScreenshotController : MonoBehaviour {
    [SerializeField]
    private GameObject screenShotButton;

    [SerializeField]
    private GameObject photobombOverlay;

    private Coroutine shareCoroutine;

    private string screenShotPath;
    private string shareMessage;
    private string shareUrl;

    private IEnumerator Share() {
        ShowElement(screenShotButton, false);
        ShowElement(photobombOverlay, true);

        // Waiting for the end of the frame lets the button and overlay changes take effect before
        // the camera renders.
        yield return new WaitForEndOfFrame();

        // A screen-sized target with a 24-bit depth buffer, so the captured image matches the
        // screen resolution.
        var rt = new RenderTexture(Screen.width, Screen.height, 24);
        Camera.main.targetTexture = rt;

        var screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGBA32, false);
        Camera.main.Render();

        yield return new WaitForEndOfFrame();

        // ReadPixels copies from the active render texture, so rt must be active here. Resetting
        // the camera target and the active texture afterwards returns rendering to the screen.
        RenderTexture.active = rt;
        screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        Camera.main.targetTexture = null;
        RenderTexture.active = null;

        Destroy(rt);

        photobombOverlay.SetActive(false);
        Singleton<ShareScreenshotManager>.Instance.Share(shareMessage, shareUrl, screenShot);

        ShowElement(screenShotButton, true);
        ShowElement(photobombOverlay, false);

        shareCoroutine = null;
    }

    private void ShowElement(GameObject element, bool show) {
        if (element != null) {
            element.SetActive(show);
        }
    }

    public void ShareNewToy() {
        shareMessage = Singleton<LocalizationManager>.Instance.GetLocalizationText("share_message_new_toy");

        OnShareButtonTap();
    }

    private void OnShareButtonTap() {
        if (shareCoroutine != null) {
            return;
        }

        // Started by name, so the string must match the Share method's name.
        shareCoroutine = StartCoroutine("Share");
    }

    /// <summary>
    /// Clears the guard along with the stopped coroutine so a later tap can start a new capture.
    /// </summary>
    private void OnDisable() {
        if (shareCoroutine != null) {
            StopCoroutine(shareCoroutine);
            shareCoroutine = null;
        }
    }
}
