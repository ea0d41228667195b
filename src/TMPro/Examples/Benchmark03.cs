/*
 * Spawns NumberOfNPC text objects in Start, each showing a yellow "@" at size 96. SpawnType 0
 * creates TextMeshPro components; any other value creates TextMesh components whose font and
 * renderer material come from TheFont.
 */
using UnityEngine;

namespace TMPro.Examples
{
    public class Benchmark03 : MonoBehaviour
    {
        public int SpawnType = 0;
        public int NumberOfNPC = 12;
        public Font TheFont;



        void Awake ()
        {

        }


        // Use this for initialization
        void Start ()
        {
            for (int i = 0; i < NumberOfNPC; i++)
            {
                // Create pool of text objects using TextMesh
                if (SpawnType == 0)
                {
                    GameObject go = new GameObject();
                    // Every object is placed at the world origin, so they all overlap.
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMeshPro textMeshPro = go.AddComponent<TextMeshPro>();
                    textMeshPro.alignment = TextAlignmentOptions.Center;
                    textMeshPro.fontSize = 96;
                    textMeshPro.text = "@";
                    textMeshPro.color = new Color32(255, 255, 0, 255);
                }
                else
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMesh textMesh = go.AddComponent<TextMesh>();
                    // TheFont is read here, so it has to be assigned whenever SpawnType is not 0.
                    textMesh.GetComponent<Renderer>().sharedMaterial = TheFont.material;
                    textMesh.font = TheFont;
                    textMesh.anchor = TextAnchor.MiddleCenter;
                    textMesh.fontSize = 96;
                    textMesh.color = new Color32(255, 255, 0, 255);
                    textMesh.text = "@";
                }
            }
        }
	}
} 
