/*
 * A global singleton that waits until InitializationManager is ready before starting the music,
 * and holds an edit-mode flag that other code reads or toggles.
 */
using UnityEngine;
using System.Collections;

public class MainGameController : Singleton<MainGameController>
{

    public bool editMode = false;

    private IEnumerator Start() {
        while (!Singleton<InitializationManager>.Instance.IsReady()) yield return null;
        Singleton<AudioManager>.Instance.PlayMusic("music_03", 1f);
    }
    
    public bool IsInEditMode() { return editMode; }

    public void ToggleEditMode() { editMode = !editMode; }


}
