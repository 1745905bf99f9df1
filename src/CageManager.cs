/*
 * Gathers the CageHelper objects under its parent, or else under its grandparent, and the Rope
 * beside each. It gives every non-player cage a randomly chosen variant and remembers the player
 * cage's start position. As a start element it either explodes every rope or, after a checkpoint
 * move, only the player's rope. It also resets the ropes and the player cage's position on
 * request.
 */
using UnityEngine;

public class CageManager : StartElementController
{
    CageHelper[] cages;
    Rope[] ropes;
    Rope playerRope;
    CageHelper playerCage;
    SoundController soundController;
    Vector2 initialPlayerCagePos;
    bool isUsingCheckpoint = false;
    
    // Use this for initialization
    void Awake ()
    {
        cages = transform.parent.gameObject.GetComponentsInChildren<CageHelper>();
        if(cages.Length == 0)
        {
            // Falls back to the grandparent when no cages sit under the parent.
            cages = transform.parent.parent.gameObject.GetComponentsInChildren<CageHelper>();
        }
        
        if(cages != null)
        {
            ropes = new Rope[cages.Length];
        }
        else
        {
            ropes = new Rope[0];
        }
        
        if(cages.Length == 0)
        {
            return;
        }
        
        // Indices of the first cage's variants, shuffled so that each non-player cage i gets a
        // different one. This needs at least as many variants as there are cages.
        int[] randomChoiceArray = new int[cages[0].gameObject.transform.childCount];
        for (int i = 0; i < randomChoiceArray.Length; i++)
        {
          randomChoiceArray[i] = i;
        }
        randomiseArray(randomChoiceArray);
        
        for(var i = 0; i < cages.Length; i++)
        {
            cages[i].Init();
            // Integer Random.Range gives a whole-degree tilt from -5 to 4.
            cages[i].gameObject.transform.parent.rotation = Quaternion.Euler(0,0, Random.Range(-5, 5));
            if(!cages[i].PlayerCage)
            {
                cages[i].ChooseCage(randomChoiceArray[i]);
            }
            else
            {
                playerCage = cages[i];
                // avatarTransform comes from StartElementController and is set to the player
                // cage's New/Mid child.
                avatarTransform = playerCage.gameObject.transform.Find("New/Mid");
                playerRope = cages[i].gameObject.transform.parent.FindChild("Rope").GetComponent<Rope>();
                initialPlayerCagePos = new Vector2(playerCage.transform.parent.position.x, playerCage.transform.parent.position.y);
            }       
            // ropes[i] belongs to cages[i], so explodeCages and resetCages cover every cage,
            // including the player's.
            ropes[i] = cages[i].gameObject.transform.parent.FindChild("Rope").GetComponent<Rope>();
        }
    }
    
    void Start()
    {
        soundController = Grid.Instance.SoundController;
    }
    
     public override void MoveToCheckpointPosition(Vector2 position)
     {
        // Remembered so that StartElementBegin explodes only the player's cage after a checkpoint
        // move.
        isUsingCheckpoint = true;
        movePlayerCageToPos(position);
        resetPlayerCage();
     }
     
    public override void MoveToStartPosition()
    {
        isUsingCheckpoint = false;
        resetPlayerCagePos();
        resetCages();
    }
    
    public override void StartElementBegin()
    {
        if(!isUsingCheckpoint)
        {
            explodeCages();
        }
        else
        {
            explodePlayerCage();
        }
    }
    
    void explodeCages()
    {
        soundController.ExplodeChains();
        foreach(var rope in ropes)
        {
            rope.Unlink();
        }
    }
    
    void explodePlayerCage()
    {
        soundController.ExplodeChains();
        playerRope.Unlink();
    }
    
    public void resetCages()
    {
        foreach(var rope in ropes)
        {
            rope.ResetRope();
        }
    }
    
    void resetPlayerCage()
    {
        playerRope.ResetRope();
    }
    
    void movePlayerCageToPos(Vector2 position)
    {
        playerRope.moveToPosition(position);
        playerRope.gameObject.transform.parent.rotation = Quaternion.Euler(0,0, Random.Range(-5, 5));
    }
    
    void resetPlayerCagePos()
    {
        playerRope.moveToPosition(initialPlayerCagePos);
        playerRope.gameObject.transform.parent.rotation = Quaternion.Euler(0,0, Random.Range(-5, 5));
    }
    
    private static void randomiseArray(int[] arr)
    {
      // Because rnd is drawn from 0 to i-1 and never equals i, every element ends up away from its
      // starting index. For [0, 1, 2], i = 2 swaps with index 0 or 1, then i = 1 swaps with index
      // 0.
      for (int i = arr.Length - 1; i > 0; i--)
      {
        int rnd = Random.Range(0,i);
        int tmp = arr[i];
        arr[i] = arr[rnd];
        arr[rnd] = tmp;
      }
    }

}
