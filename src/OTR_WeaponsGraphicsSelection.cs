/*
 * Pairs the weaponsKeys and weaponsPrefabs lists by index into a dictionary in Start, ignoring
 * extra entries in the longer list. A lookup with an unknown key creates and returns a new empty
 * GameObject in the scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class OTR_WeaponsGraphicsSelection : MonoBehaviour {
    public List<string> weaponsKeys;
    public List<GameObject> weaponsPrefabs;
    protected Dictionary<string, GameObject> prefabsByKey;

    public void Start() {
        StoreListsToDictionary();
    }
    public GameObject GetGameObjectById(string key) {
        if (prefabsByKey.ContainsKey(key)) {
            return prefabsByKey[key];
        }
        return new GameObject();
    }
    private void StoreListsToDictionary() {
        int keysCount = weaponsKeys.Count;
        int prefabsCount = weaponsPrefabs.Count;
        int shortestLen = Mathf.Min(keysCount, prefabsCount);
        prefabsByKey = new Dictionary<string, GameObject>();
        for (int i = 0; i < shortestLen; i++) {
            // A key repeated in weaponsKeys makes Dictionary.Add throw, which stops the build
            // partway.
            prefabsByKey.Add(weaponsKeys[i], weaponsPrefabs[i]);
        }
    }
}
