/*
 * After initialization, fills an attached progress bar with how full the configured storage type
 * is.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ToastNotifyStorageController : MonoBehaviour {
	[SerializeField] private StorageType storageType;
	
	private IEnumerator Start () 
	{
		while (!Singleton<InitializationManager>.Instance.IsReady())
		{
			yield return null;
		}
		
			var storageProgressBar = GetComponent<ProgressBarController>();
			
			if(storageProgressBar != null)
			{
				// The enum's name is passed as the storage id to both queries.
				var storageCount = Singleton<PlayerManager>.Instance.GetStorageCount(storageType.ToString());
				var storageTotalCapacity = Singleton<PlayerManager>.Instance.GetStorageCapacity(storageType.ToString());
				// set the progressBar with the amount of the tipe and the.
				storageProgressBar.SetSliderFilling( (float)storageCount/(float)storageTotalCapacity);
				// The fill is count over capacity as floats, so 30 of 120 gives 0.25 and the text
				// "30/120".
				storageProgressBar.SetBarText( storageCount + "/" + storageTotalCapacity);
			}
	}
}
