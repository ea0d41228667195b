/*
 * Runs the splash screen and switches to the game scene. LoadGame picks one of two routines,
 * depending on whether GameSplashImage is set. Both load build scene 1 additively with activation
 * held back, shrink the logo and fade colorScreen, and finally unload scene 0. The full routine
 * also fills progressBar and waits for InitializationManager to report ready before it activates
 * the scene and makes it the active scene. RunGameButton releases activation; it needs a routine
 * to have started, because it uses op.
 */
using System.Collections;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;

public class SplashSceneLoader : MonoBehaviour
{
    public Image colorScreen;

    Image logoImageRenderer;
    public Image GameSplashImage;
    public Image progressBar;

    public GameObject betaScreen;

    AsyncOperation op;

    void Awake()
    {
        logoImageRenderer = GetComponent<Image>();
    }

    public void LoadGame()
    {
        Singleton<InitializationManager>.Instance.IsReady();

        if (GameSplashImage == null)
        {
            StartCoroutine(EmpthyLoadRoutine());
        }
        else
        {
            StartCoroutine(GameLoadRoutine());
        }
    }

    IEnumerator GameLoadRoutine()
    {
        float GameTitleDuration = 0f;

        float FixedLerpValue = 0.0f;

        op = SceneManager.LoadSceneAsync(1, LoadSceneMode.Additive);
        // While activation is held back, Unity stops progress at 0.9.
        op.allowSceneActivation = false;

        yield return new WaitForSeconds(0.6f);

        logoImageRenderer.transform.localScale = new Vector3(1.08f, 1.08f, 1.08f);
        yield return null;

        // FixedLerpValue rises 0.1 per frame, so the loop runs about 90 frames; Lerp clamps its
        // factor at 1, so the scale reaches zero by the tenth frame.
        while (FixedLerpValue < 9)
        {
            FixedLerpValue += 0.1f;
            logoImageRenderer.transform.localScale = Vector3.Lerp(logoImageRenderer.transform.localScale, Vector3.zero, FixedLerpValue);
            colorScreen.color = new Color(colorScreen.color.r, colorScreen.color.g, colorScreen.color.b, colorScreen.color.a - 0.1f);
            yield return null;
        }
        GameTitleDuration = Time.timeSinceLevelLoad * 0.35f;

        // The loop ends once loading reaches the 0.9 hold.
        while (op.progress < 0.9f)
        {
            progressBar.fillAmount = op.progress;
            yield return null;
        }

        if(GameTitleDuration - Time.timeSinceLevelLoad < 1)
            yield return null;
        
        // Activation waits until InitializationManager reports ready.
        while(!Singleton<InitializationManager>.Instance.IsReady())
        {
            yield return null;
        }
        
        op.allowSceneActivation = true;

        while(!op.isDone)
        {
            progressBar.fillAmount = op.progress;
            yield return null;
        }

        progressBar.fillAmount = 1;
        yield return null;

        while (!Singleton<InitializationManager>.Instance.IsReady())
        {
            yield return null;
        }

        // With the splash scene at index 0, index 1 is the additive game scene, which becomes
        // active before the splash is unloaded.
        SceneManager.SetActiveScene(SceneManager.GetSceneAt(1));
        yield return null;

        SceneManager.UnloadSceneAsync(0);

    }

    IEnumerator EmpthyLoadRoutine()
    {
        float FixedLerpValue = 0.0f;

        op = SceneManager.LoadSceneAsync(1, LoadSceneMode.Additive);
        op.allowSceneActivation = false;

        // Progress holds at 0.9 while activation is off, so with <= this loop exits only after
        // RunGameButton allows activation.
        while (op.progress <= 0.9f)
        {

            Debug.Log(op.progress);
            yield return null;
        }

        // The factor goes 0.1 to 1.1 in 11 fixed steps.
        while (FixedLerpValue <= 1)
        {
            FixedLerpValue += 0.1f;
            logoImageRenderer.transform.localScale = Vector3.Lerp(logoImageRenderer.transform.localScale, Vector3.zero, FixedLerpValue);
            yield return new WaitForFixedUpdate();
        }

        // From full alpha, 0.06 per fixed step takes 17 steps to reach zero or below.
        while (colorScreen.color.a > 0)
        {
            colorScreen.color = new Color(colorScreen.color.r, colorScreen.color.g, colorScreen.color.b, colorScreen.color.a - 0.06f);
            yield return new WaitForFixedUpdate();
        }

        yield return new WaitForFixedUpdate();

        SceneManager.UnloadSceneAsync(0);

    }

    public void RunGameButton()
    {   
        op.allowSceneActivation = true;

        betaScreen.gameObject.SetActive(false);
    }
}
