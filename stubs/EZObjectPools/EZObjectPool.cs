// Stand-in for the EZ Object Pools plug-in (EZObjectPools): the pool that pooled objects return to when disabled.
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools
{
    public class EZObjectPool : MonoBehaviour
    {
        public List<GameObject> AvailableObjects = new List<GameObject>();

        public void AddToAvailableObjects(GameObject obj)
        {
            if (!AvailableObjects.Contains(obj))
            {
                AvailableObjects.Add(obj);
            }
        }
    }
}
