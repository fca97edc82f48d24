/*
 * Sets the damage rate of the level's puzzles once in Awake, based on GameManager's difficulty. At
 * every level, each pipe puzzle gets half the rate of the gear, fat-levels, globe and seesaw
 * puzzles: Easy 0.01 and 0.02, Normal 0.015 and 0.03, Hard 0.02 and 0.04. A difficulty outside
 * these three cases leaves the rates as configured in the scene. Each rate is a DamagePerSecond
 * value, and the doubling from one tier to the next comes only from these constants.
 */
using UnityEngine;

public class DifficultyBehaviour : MonoBehaviour
{
    public PuzzlePipeBehaviour[]    pipeBehaviour;
    public PuzzleGearBehaviour      gearBeahaviour;
    public PuzzleFatLevelsBehaviour fatLevelBehavior;
    public PuzzleGlobeBehaviour     globeBehaviour;
    public PuzzleSeesawBehaviour    seesawBehaviour;
    
    void Awake ()
    {
        switch (GameManager.instance.difficulty)
        {
        case Difficulty.Easy:
            SetEasy();
            break;

        case Difficulty.Normal:
            SetMedium();
            break;

        case Difficulty.Hard:
            SetHard();
            break;
        }
    }

    void SetEasy()
    {
        for (int i = 0; i < pipeBehaviour.Length; i++)
        {
            pipeBehaviour[i].DamagePerSecond = 0.01f;
        }

        gearBeahaviour.DamagePerSecond = 0.02f;
        fatLevelBehavior.DamagePerSecond = 0.02f;
        globeBehaviour.DamagePerSecond = 0.02f;
        seesawBehaviour.DamagePerSecond = 0.02f;
    }

    void SetMedium()
    {
        for (int i = 0; i < pipeBehaviour.Length; i++)
        {
            pipeBehaviour[i].DamagePerSecond = 0.015f;
        }

        gearBeahaviour.DamagePerSecond = 0.03f;
        fatLevelBehavior.DamagePerSecond = 0.03f;
        globeBehaviour.DamagePerSecond = 0.03f;
        seesawBehaviour.DamagePerSecond = 0.03f;
    }

    void SetHard()
    {
        for (int i = 0; i < pipeBehaviour.Length; i++)
        {
            pipeBehaviour[i].DamagePerSecond = 0.02f;
        }

        gearBeahaviour.DamagePerSecond = 0.04f;
        fatLevelBehavior.DamagePerSecond = 0.04f;
        globeBehaviour.DamagePerSecond = 0.04f;
        seesawBehaviour.DamagePerSecond = 0.04f;
    }
}
