// Stand-in for the EZ Object Pools plug-in: a pool holds a fixed list of objects set by the scene and
// hands out the first inactive one, placed and activated; a pooled object knows its pool, to go back
// under it when it is done.
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools
{
    public class EZObjectPool : MonoBehaviour
    {
        /// <summary>The pooled objects, set by the scene; an inactive one is free.</summary>
        public List<GameObject> ObjectList = new List<GameObject>();

        private void Awake()
        {
            foreach (GameObject pooled in ObjectList)
            {
                PooledObject p = pooled == null ? null : pooled.GetComponent<PooledObject>();
                if (p != null) p.ParentPool = this;
            }
        }

        /// <summary>Takes the first free object, places it and activates it; false and null when all are in use.</summary>
        public bool TryGetNextObject(Vector3 pos, Quaternion rot, out GameObject obj)
        {
            foreach (GameObject pooled in ObjectList)
            {
                if (pooled == null || pooled.activeSelf) continue;
                pooled.transform.position = pos;
                pooled.transform.rotation = rot;
                pooled.SetActive(true);
                obj = pooled;
                return true;
            }
            obj = null;
            return false;
        }
    }

    public class PooledObject : MonoBehaviour
    {
        public EZObjectPool ParentPool;
    }
}
