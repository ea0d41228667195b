/*
 * Reports a spawn position and a box size taken from the BoxCollider2D on spawnPoint, which is
 * fetched in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldToUISpawnerController : MonoBehaviour {
  
  public Transform spawnPoint;
  private BoxCollider2D box;
  private void Awake()
  {
    box = spawnPoint.gameObject.GetComponent<BoxCollider2D>();
  }

  public Vector3 GetSpawnPosition()
  {
    // Adds spawnPoint's local position and the collider offset to this object's position without
    // rotation or scale; position (2,1), local (1,0) and offset (0.5,0) give (3.5,1).
    return new Vector3(transform.position.x + spawnPoint.localPosition.x + box.offset.x, transform.position.y + spawnPoint.localPosition.y + box.offset.y, transform.position.z);      
  }

  public Vector2 GetBoxSize()
  {
    return box.size;
  }
}
