using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

// Generate two scene for transition
public class TransitionSceneManager : Singleton<TransitionSceneManager> {

  AsyncOperation operation;

  public bool isTransitioning = false;
  
  public string transitionSceneName = "LoadingAnimationScene";

    // -----------------------------------------------------------------------
    /// <summary>
    /// Generates the parent scene and start the transition
    /// </summary>
    // -----------------------------------------------------------------------

    public void DoTransitionToScene(string sceneToLoad) {
        // This returns immediately. Callers can poll isTransitioning to see when the transition
        // has finished.
        StartCoroutine(LoadAsync(sceneToLoad));
    }

    // -----------------------------------------------------------------------
    /// <summary>
    /// Load the scene needed,and pause game to play the animation needed
    /// </summary>
    // -----------------------------------------------------------------------
    IEnumerator LoadAsync(string sceneToLoad) {

      // Stays true until the transition scene's objects have been destroyed.
      isTransitioning = true;

      //save current scene
      Scene sceneToUnload = SceneManager.GetActiveScene();

      //wait for progress
      yield return null;

      //Load transition scene
      operation = SceneManager.LoadSceneAsync(transitionSceneName, LoadSceneMode.Additive);

      //wait for the transition scene to load
      while (!operation.isDone) { yield return null; }

      //buffer
      yield return new WaitForSeconds(.29f);

      // Prepare the game to change scene (save progress)
      PreExitScene();

      //wait for progress
      while (string.IsNullOrEmpty(sceneToUnload.name)) {
        // The active scene is re-read until it has a name. That scene is the one unloaded.
        sceneToUnload = SceneManager.GetActiveScene();
        yield return null;
      }

      //unload the scene
      operation = SceneManager.UnloadSceneAsync(sceneToUnload);

      //wait unload
      while (!operation.isDone) { yield return null; }

      //Load the scene that we need to go
      operation = SceneManager.LoadSceneAsync(sceneToLoad, LoadSceneMode.Additive);

      //save loaded scene
      Scene loadedScene = SceneManager.GetSceneByName(sceneToLoad);

      // Activation is held back so the loading animation stays up. The async load halts at 0.9
      // progress until it is allowed.
      operation.allowSceneActivation = false;

      //save transition scene
      Scene transitionScene = SceneManager.GetSceneByName(transitionSceneName);



      //active the scene
      SceneManager.SetActiveScene(transitionScene);
      // The roots are captured before the merge. Only the transition scene's own objects are
      // destroyed later, and the loaded scene's objects survive.
      GameObject[] rootGameObjects = transitionScene.GetRootGameObjects();

      LoadingAnimationController loadingAnimationController = null;

      //search the animation component
      foreach (GameObject go in rootGameObjects) {
        loadingAnimationController = go.GetComponent<LoadingAnimationController>();

        if (loadingAnimationController != null) {
          break;
        }
      }

      

      //wait for progress
      while (operation.progress < 0.9f) {
        // 0.9 is where the load stops while allowSceneActivation is false.
        yield return null;
      }

      

      //active scene
      operation.allowSceneActivation = true;

      //wait for the scene to be loaded
      while (!operation.isDone) {
        yield return null;
      }


      //merge scene
      SceneManager.MergeScenes(transitionScene, loadedScene);
      //start animation exit
      if (loadingAnimationController != null) {
        loadingAnimationController.DoTransitionOutAnimation();
      }


      //buffer
      yield return new WaitForSeconds(.69f);

      //destroy root object
      foreach (GameObject go in rootGameObjects) {
        Destroy(go);
      }

      isTransitioning = false;


    }

    //save before change scene
    private void PreExitScene() {
      // Saves before the old scene unloads, while the transition scene covers the screen.
      Singleton<PlayerManager>.Instance.SavePlayer(false);
    }
}
