/*
 * When food is eaten, rolls independently for each candidate wall to appear, either the listed
 * sector indices (out-of-range ones are skipped) or every wall. Random.Range(0, 100) with ints
 * yields 0 to 99, so a chance of 30 succeeds 30 times in 100, 0 never succeeds and 100 always
 * does.
 */
using UnityEngine;

public class FatWallsController : MonoBehaviour
{
    public FatWallBehaviour[] fatWalls;

    public void OnFoodEaten (int chanceToBlock, int[] sectorsToBlock = null)
    {
        if (sectorsToBlock != null && sectorsToBlock.Length > 0)
        {
            for (int i = 0; i < sectorsToBlock.Length; i++)
            {
                if (sectorsToBlock[i] > -1 && sectorsToBlock[i] < fatWalls.Length && rollChance(chanceToBlock))
                {
                    fatWalls[sectorsToBlock[i]].Appear();
                }
            }
        }
        else
        {
            for (int i = 0; i < fatWalls.Length; i++)
            {
                if (rollChance(chanceToBlock))
                {
                    fatWalls[i].Appear();
                }
            }
        }
    }

    private bool rollChance (int chanceToBlock)
    {
        return Random.Range(0, 100) < chanceToBlock;
    }

	void Update ()
    {
	    
	}
}
