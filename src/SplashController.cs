/*
 * Waits until initialization is ready and then 0.3 seconds more. It then loads the grid scene if
 * the tutorial is done, or the comic scene if not.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashController : MonoBehaviour {

	private IEnumerator Start() {

		while (!Singleton<InitializationManager>.Instance.IsReady())
		{
			yield return null;
		}

		yield return new WaitForSeconds(0.3f);

        if (Singleton<TutorialManager>.Instance.IsDone()) {
            Singleton<TransitionSceneManager>.Instance.DoTransitionToScene("GridScene");
        }
        else
        {
            Singleton<TransitionSceneManager>.Instance.DoTransitionToScene("ComicScene");
        }
    }
}
