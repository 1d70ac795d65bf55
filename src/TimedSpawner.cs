/*
 * Keeps a prefab instance as a child of this object. Whenever it has no children it spawns one,
 * then waits spawnInterval seconds before checking again.
 */
using System.Collections;
using UnityEngine;
using uLink;

public class TimedSpawner : uLink.MonoBehaviour {
    public GameObject prefab;
    public float spawnInterval = 2f;
    
    private void Start() {
        StartCoroutine(SpawnLoop());
    }
    
    private IEnumerator SpawnLoop() {
        while (true) {
            while(transform.childCount > 0)
                yield return 0;
            
            GameObject obj = Instantiate(prefab, transform.position, transform.rotation) as GameObject;
            obj.transform.parent = transform;
            
            yield return new WaitForSeconds(spawnInterval);
        }
    }
}
