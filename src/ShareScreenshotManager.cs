/*
 * Opens the native share sheet with the given text and screenshot attached and anchors it at the
 * last touch position. The sheet's URL is set to null, and the completion callback does nothing.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;

public class ShareScreenshotManager : Singleton<ShareScreenshotManager>
{
    public void Share(string text, string url, Texture2D screenShot)
    {
        var shareSheet = new ShareSheet()
        {
            Text = text
        };

        shareSheet.AttachImage(screenShot);

        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        shareSheet.URL = null;

        NPBinding.Sharing.ShowView(shareSheet, FinishedSharing);
    }

    void FinishedSharing(eShareResult _result)
    {}
}
