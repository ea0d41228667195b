using UnityEngine;

[AddComponentMenu( "EZ Object Pools/Pooled Objects/Timed Disable" )]
public class TimedDisable : EZObjectPools.PooledObject {
	
	private float timer = 0; // time passed since the object was enabled
	public float DisableTime; // time until the script disables the object

	void OnEnable(){
		// Reset on every enable, because pooled objects are reused rather than recreated.
		timer = 0;
	}

	void Update () {
		timer += Time.deltaTime; // add the time that passed since the last frame

		// if time since creation is larger then the DisableTime, set the object to inactive
		if(timer > DisableTime){
			// The object is reparented to the pool before disabling. The inherited OnDisable then
			// returns it to the available list.
			transform.parent = ParentPool.transform;
			gameObject.SetActive(false);
		}
	}
}
