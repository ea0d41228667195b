/*
 * Deactivating a pooled instance resets its position to the origin and returns it to the pool that
 * spawned it.
 */
using UnityEngine;

namespace EZObjectPools{

	[AddComponentMenu( "EZ Object Pools/Pooled Object" )]
	public class PooledObject : MonoBehaviour{
		[HideInInspector]
		public EZObjectPool ParentPool; // Gets set by EZObjectPool when spawned.

		public virtual void Disable(){
		
			gameObject.SetActive( false );

		}

		void OnDisable(){
		
			transform.position = Vector3.zero;

			if( ParentPool ){
				ParentPool.AddToAvailableObjects( gameObject );
			}

		}    

	}

}
