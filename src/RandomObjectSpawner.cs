/*
 * Rolls each configured object on its own against its chance and returns the ones that pass. When
 * a forbidden list is given, names already in it are skipped and each picked name is added to it.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomObjectSpawner : MonoBehaviour {

    [System.Serializable]
    public class RandomObject
    {
        public string name;
        public GameObject gameObject;
        public float chance;
    }

	public RandomObject[] randomObjects;

    public List<RandomObject> GetRandomObjects(List<string> forbiddenObjects = null)
    {
        List<RandomObject> objectsToSpawn = new List<RandomObject>();

        foreach(RandomObject objToRand in randomObjects)
        {
            if (forbiddenObjects != null && forbiddenObjects.Contains(objToRand.name))
                continue;

            // The clamped value is written back to the object, so the stored chance stays within 0
            // to 1.
            objToRand.chance = Mathf.Clamp(objToRand.chance, 0.0f, 1.0f);
            float rand = UnityEngine.Random.value;

            // Random.value can return exactly 1, so a chance of 1 is checked directly to make the
            // pick certain.
            if(objToRand.chance == 1.0f || rand < objToRand.chance)
            {
                objectsToSpawn.Add(objToRand);

                // This adds to the caller's own list, so any later object with the same name is
                // skipped in this call too.
                if (forbiddenObjects != null)
                    forbiddenObjects.Add(objToRand.name);
            }
        }

        return objectsToSpawn;
    }

    public List<RandomObject> GetAllObjects()
    {
        List<RandomObject> objectsToSpawn = new List<RandomObject>();

        foreach (RandomObject objToRand in randomObjects)
        {
            objectsToSpawn.Add(objToRand);
        }

        return objectsToSpawn;
    }
}
