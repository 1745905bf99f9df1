/*
 * Spawns one destroyer prefab at this object's position when the scene starts. The Grid singleton
 * chooses which prefab to use from the world type and the prefab count. The spawned copy is then
 * parented to the level root.
 */
using UnityEngine;

public class DestroyerRandomizer : MonoBehaviour
{
    public GameObject[] possibleDestroyerPrefabs;
    public WorldType worldType;

    private void Start()
    {
        InstantiateDestroyer();
    }

    private void InstantiateDestroyer()
    {
        // With no prefabs assigned, nothing is spawned. This guard also keeps the array access
        // below from failing on an empty array.
        if (possibleDestroyerPrefabs.Length == 0)
        {
            return;
        }

        // World types other than Forest and Dungeon fall through the switch and use the first
        // prefab.
        int index = 0;
        switch (worldType)
        {
            case WorldType.Forest:
                index = PrefabSingleton<Grid>.Instance.ForestDestroyerIndex(possibleDestroyerPrefabs.Length);
                break;

            case WorldType.Dungeon:
                index = PrefabSingleton<Grid>.Instance.DungeonDestroyerIndex(possibleDestroyerPrefabs.Length);
                break;
        }

        GameObject destroyerInstance = (GameObject)Instantiate(possibleDestroyerPrefabs[index], transform.position, Quaternion.identity);
        //Parent it to the level root, so we can animate it normally
        destroyerInstance.transform.parent = transform.root;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.DrawLine(new Vector3(transform.position.x - 10, transform.position.y + 13.33f), new Vector3(transform.position.x + 10, transform.position.y + 13.33f));
    }

}
