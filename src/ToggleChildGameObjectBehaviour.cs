/*
 * Shows and hides one target object, which is the assigned override or else the first child. Its
 * state is tracked in a flag seeded once in Awake, and Toggle flips that flag and applies it.
 */
using UnityEngine;

public class ToggleChildGameObjectBehaviour : MonoBehaviour
{

    [SerializeField]
    private GameObject overrideGameObjectToToggle;

    private GameObject _gameObjectToToggle;

    /// <summary>
    /// Hand targeted game object
    /// </summary>
    protected GameObject gameObjectToToggle
    {
        get
        {
            // The override is checked on every access, so assigning it later takes effect; the
            // first child is cached only as a fallback.
            if(overrideGameObjectToToggle!=null)
            {
                _gameObjectToToggle = overrideGameObjectToToggle;
            }
            else if (_gameObjectToToggle == null && gameObject.transform.childCount > 0)
            {
                _gameObjectToToggle = gameObject.transform.GetChild(0).gameObject;
            }

            return _gameObjectToToggle;
        }
    }

    private bool isActive;

    private void Awake()
    {
        if(gameObjectToToggle == null)
        {
            isActive = false;
            return;
        }

        isActive = gameObjectToToggle.activeSelf;
    }

    public bool Toggle()
    {
        if(gameObjectToToggle==null)
        {
            // This false also covers a missing target, so callers cannot tell it from a toggle to
            // hidden.
            return false;
        }

        isActive = !isActive;

        gameObjectToToggle.SetActive(isActive);

        return isActive;
    }

    public bool IsActive()
    {
        return isActive;
    }
}
