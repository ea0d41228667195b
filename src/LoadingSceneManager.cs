/*
 * Routes scene changes through an intermediate loading scene. A static call records the target
 * name and loads the loading scene, and the instance created there hands the target to the
 * transition manager in Start. A coroutine path can also load the target asynchronously with
 * activation held back, fade the canvas group over fadeTime, and then activate the new scene and
 * unload the one recorded as loaded. The static fields outlive the scene switch, so the name set
 * before the load is the name the new instance reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;

public class LoadingSceneManager : MonoBehaviour
{
    [SerializeField] private float fadeTime = 0.25f;
    /* Reference Fill image */
    [SerializeField] private Image _fill;
    [SerializeField] private CanvasGroup _canvasGroup;

    private static string loadingSceneName = "LoadingScene";
	
    /// <summary>
    /// Scene to unload once the next async load finishes. LoadScene sets it to the loading scene,
    /// and a completed async load sets it to the target.
    /// </summary>
    private static string loadedScene;
    /// <summary>
    /// Stays null until LoadScene runs, so a loading scene opened directly does nothing in Start.
    /// </summary>
    public static string sceneToLoad = null;
    private AsyncOperation operation = null;

    public Text loadingText;
    public float ellipsisAnimationWaitTime = 0.15f;
    string originalText;
    float timePassed = 0f;
    int ellipsisCounter = 0;

    /// <summary>
    /// Loops forever and adds one dot each time more than the wait time has passed. After three
    /// dots it resets to originalText, so the label shows text, text., text.., text... in turn; at
    /// 0.15 s per step a full cycle takes about 0.6 s. The timer and counter are instance fields,
    /// so they carry over if the coroutine is started again.
    /// </summary>
    IEnumerator DrawTextEllipsis(Text text, string originalText)	
    {
        while (true)
        {
            timePassed += Time.deltaTime;
            if (timePassed > ellipsisAnimationWaitTime)
            {
                if(ellipsisCounter >= 3)
                {
                    text.text = originalText;
                    ellipsisCounter = 0;
                }
                else
                { 
                    text.text += ".";
                    ellipsisCounter += 1;
                }
                timePassed = 0f;

            }
            yield return null;
        }
    }
    
    /// <summary>
    /// Stops coroutines on the registered popups and empties the popup registry before loading. If
    /// no PopupManager exists, only the load runs.
    /// </summary>
    public static void LoadSceneAndClean(string levelName)
    {
        if (PopupManager.Instance != null)
            PopupManager.Instance.Clear();

        LoadScene(levelName);
    }
    
    public static void LoadScene(string levelName)
    {
        // Raises the background loading priority before the switch, so the asynchronous load that
        // follows gets more time per frame.
        Application.backgroundLoadingPriority = ThreadPriority.High;
        sceneToLoad = levelName;

        // A synchronous single-mode load that replaces the current scene with the loading scene.
        // sceneToLoad must already be set so the new instance can read it in Start.
        SceneManager.LoadScene(loadingSceneName);
        loadedScene = loadingSceneName;
    }

    void Start()
    {
        if ( sceneToLoad == null)
            return;

        TransitionSceneManager.Instance.DoTransitionToScene(sceneToLoad);
    }

    

    IEnumerator LoadAsync(string sceneToLoad, LoadSceneMode loadMode = LoadSceneMode.Single)
    {
        yield return null;
        operation = SceneManager.LoadSceneAsync(sceneToLoad, loadMode);
        // While activation is held back, progress stops at 0.9, which is why the loop below waits
        // for 0.9 rather than 1.
        operation.allowSceneActivation = false;
        yield return new WaitForSeconds(fadeTime);

        while (operation.progress < 0.9f)
        {
            yield return null;
        }
        
        // Waits the full tween duration so the fade finishes before the new scene is activated.
        FadeOut();
        yield return new WaitForSeconds(fadeTime);

        operation.allowSceneActivation = true;
        while (!operation.isDone)
        {
            yield return null;
        }
        // Unloads the scene recorded as loaded and records the target in its place for the next
        // transition.
        SceneManager.UnloadSceneAsync(loadedScene);
        loadedScene = sceneToLoad;
    }

    private void FadeIn()
    {
        _canvasGroup.DOFade(1f, fadeTime);
    }

    private void FadeOut()
    {
        // Tweens the canvas group's alpha from its current value to 1 over fadeTime, through a
        // getter and setter pair.
        DOTween.To(
            () => _canvasGroup.alpha,
            x => { _canvasGroup.alpha = x; },
            1f,
            fadeTime
        );
    }
}
