/*
 * On sector death, calls Die on each puzzle passed in, hides the static sprites and shows the
 * dead-puzzle animation.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuzzlePipeDieBehaviour : MonoBehaviour
{
    public SectorBehaviour sector;
    public AnimationDelegateBehaviour deadPuzzle;
    public GameObject staticSprites;

    private void Awake()
    {
        sector.callback_OnDie += killSector;
    }

    private void killSector(List<IPuzzle> puzzles, AlarmBehaviour alarm)
    {
        foreach (IPuzzle puzzle in puzzles)
        {
            puzzle.Die();
        }
        staticSprites.SetActive(false);

        // The alarm stays on until that animation's first callback runs.
        deadPuzzle.callbacks[0] = () => {
            alarm.SetAlarmOn(false);
        };
        deadPuzzle.gameObject.SetActive(true);
    }
}
