/*
 * On Start, gives the serialized material to the SpriteRenderer of each direct child;
 * grandchildren and children without one are skipped, as is everything when no material is set.
 */
using UnityEngine;

public class SetMaterialForChildren : MonoBehaviour {

	[SerializeField]
	private Material material;

	void Start () {
		if(material != null)
		{
			foreach(Transform child in transform)
			{
				SpriteRenderer spriteRenderer = child.GetComponent( "SpriteRenderer") as SpriteRenderer;
				if(spriteRenderer != null)
				{
					spriteRenderer.material = material;
				}
			}
		}
	}

  private void OnEnable()
  {
	  
  }

  void Update () {
		
	}
}
