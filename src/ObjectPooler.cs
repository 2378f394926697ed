using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes every pooled object up front, inactive and under this object, and hands them out in turn:
/// the oldest object is reused even if it is still in play.
/// </summary>
public class ObjectPooler : MonoBehaviour
{
    [System.Serializable]
    public class Pool
    {
        public string tag;
        public GameObject prefab;
        public int size;
    }

    public static ObjectPooler Instance;

    public List<Pool> pools;

    Dictionary<string, Queue<GameObject>> poolDictionary;

    void Awake()
    {
        Instance = this;
        poolDictionary = new Dictionary<string, Queue<GameObject>>();
        foreach (Pool pool in pools)
        {
            Queue<GameObject> objectPool = new Queue<GameObject>();
            for (int i = 0; i < pool.size; i++)
            {
                GameObject pooledObject = Instantiate(pool.prefab);
                pooledObject.SetActive(false);
                pooledObject.transform.SetParent(transform);
                objectPool.Enqueue(pooledObject);
            }
            poolDictionary.Add(pool.tag, objectPool);
        }
    }

    public GameObject SpawnFromPool(string tag, Vector3 position)
    {
        if (!poolDictionary.ContainsKey(tag) || poolDictionary[tag].Count == 0)
        {
            Debug.Log("ObjectPooler: there is no pool " + tag);
            return null;
        }

        GameObject objectToSpawn = poolDictionary[tag].Dequeue();
        // Placed before activation, so OnEnable already sees the new position.
        objectToSpawn.transform.position = position;
        objectToSpawn.SetActive(true);
        poolDictionary[tag].Enqueue(objectToSpawn);
        return objectToSpawn;
    }
}
