using UnityEngine;

public class PlatformGameObjectHide : MonoBehaviour
{
    public enum Platform { IOS, ANDROID }

    //Set plataform from the Unity's editor inspector
    public Platform platform;

    // Use this for initialization
    void Start()
    {
        //Detect wrong platform DESTROY on this platform
        if ((platform == Platform.IOS) != (Application.platform == RuntimePlatform.IPhonePlayer))
        {
            // IOS objects survive only in iPhone players. ANDROID objects survive everywhere else,
            // including the editor.
            Destroy(this.gameObject);
        }
    }
}
