using UnityEngine;

/// <summary>
/// The level's key. Picking it up hides it and marks the key of the loaded level as collected,
/// which is saved with the level's progress.
/// </summary>
public class KeyBehavior : MonoBehaviour
{
    public void Consume()
    {
        // The collider goes first so the pick-up cannot fire twice.
        GetComponent<Collider2D>().enabled = false;
        gameObject.SetActive(false);

        Grid grid = Grid.Instance;
        // A level scene played on its own has no loaded level to mark.
        if (grid == null || grid.LevelLoadingManager == null || grid.LevelLoadingManager.CurrentlyLoadedLevel == null)
        {
            return;
        }
        grid.LevelLoadingManager.CurrentlyLoadedLevel.key = LevelConsumable.Collected;
    }
}
