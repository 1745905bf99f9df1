/*
 * Spawns pooled rocks through TrashMan just above the main camera's top edge at random intervals
 * between minSpawnDelta and maxSpawnDelta seconds. Each rock gets a random spin and is despawned
 * after 10 seconds.
 */
using UnityEngine;

public class RockRainController : MonoBehaviour {

    public GameObject rock;

    public float minSpawnDelta;
    public float maxSpawnDelta;

    Camera mainCamera;
    float spawnNext;

    float distanceFromCamera;

    // Use this for initialization
    void Start() {
        mainCamera = Camera.main;
        distanceFromCamera = -mainCamera.transform.position.z;
        spawnNext = Random.Range(minSpawnDelta, maxSpawnDelta) + Time.time;
    }

    Vector3 generateRandomSpawnPosition() {
        // Viewport x from -0.5 to 1.5 spreads spawns half a screen width beyond each side; with
        // the camera at z = -10 looking along +z, the depth of 10 puts rocks on the z = 0 plane.
        return mainCamera.ViewportToWorldPoint(
            new Vector3(Random.Range(-0.5f, 1.5f), 1f, distanceFromCamera));
    }

    // Update is called once per frame
    void Update() {

        if (Time.time > spawnNext) {
            spawnNext = Random.Range(minSpawnDelta, maxSpawnDelta) + Time.time;
            spawnRock();
        }
    }

    void spawnRock() {
        var instantiatedRock = TrashMan.spawn(rock, 
            generateRandomSpawnPosition(), Quaternion.Euler(0, 0, Random.Range(0, 360)));
        TrashMan.despawnAfterDelay(instantiatedRock, 10f);
    }
}
