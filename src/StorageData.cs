/*
 * Links a Storage configuration to a stored amount, which starts at 0.
 */
using System;
using UnityEngine;

[Serializable]
public class StorageData
{
	public int amount;
	public Storage storageConfig;

	public StorageData(Storage storage)
	{
		this.storageConfig = storage;
		this.amount = 0;
	}
}
