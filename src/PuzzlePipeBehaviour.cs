/*
 * Bursts pipes when food is eaten. OnFoodEaten moves some pipes from pipesHeld to
 * pipesOnTheGround, starts a looping flow sound and updates the blood objects, and sector life
 * drains while any pipe is on the ground. Players carry a fallen pipe back through StartPuzzle,
 * which seats it in the next free place and stops the flow sound once all pipes are back. Die
 * drops and hides every pipe and deactivates the puzzle itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PuzzlePipeBehaviour : MonoBehaviour, IPuzzle
{
    public TooltipBehaviour tooltip;
    [SerializeField] private SectorBehaviour m_sector;
    [SerializeField] private float m_damagePerSecond;
    public List<PipeBehaviour> pipesHeld;
    public List<PipeBehaviour> pipesOnTheGround;
    public int startingLayer;
    [SerializeField] private Transform[] pipePlaces;
    [SerializeField] private GameObject[] blood;

    private AudioClip flowSE, burstSE;

    public SectorBehaviour Sector { get => m_sector; set => m_sector = value; }
    public float DamagePerSecond { get => m_damagePerSecond; set => m_damagePerSecond = value; }
    public bool IsPuzzleDone { get => pipesOnTheGround.Count <= 0; }

    private void Start()
    {
        Sector.puzzles.Add(this);
        tooltip.onPlayerEnter = onPlayerEnter;
        tooltip.onPlayerExit = onPlayerExit;
        tooltip.shouldShowTooltip = shouldShowTooltip;

        flowSE = Resources.Load<AudioClip>("SoundEffects/BloodFlow/Flow");
        burstSE = Resources.Load<AudioClip>("SoundEffects/PipeBurst/Burst");
    }

    private void Update()
    {
        if (IsPuzzleDone == false)
        {
            m_sector.SectorLife -= DamagePerSecond * Time.deltaTime;
        }
    }

    public void OnFoodEaten()
    {
        AudioController.Instance.Play(burstSE, AudioController.SoundType.SoundEffect2D, 1f, false);
        // Flow loops at 0.2 volume until StartPuzzle or Die stops it.
        AudioController.Instance.Play(flowSE, AudioController.SoundType.SoundEffect2D, .2f, true);

        // The int Range excludes its top: with 4 held pipes, 1 to 3 burst, so at least one stays.
        int num = UnityEngine.Random.Range(1, pipesHeld.Count);
        for (int i = 0; i < num; i++)
        {
            PipeBehaviour pipe = pipesHeld[0];
            pipe.Release();
            
            pipesHeld.Remove(pipe);
            pipesOnTheGround.Add(pipe);
        }

        updateBloodFlows();

        if (IsPuzzleDone == true)
        {
            Sector.OnPuzzleEnded();
        }
    }

    public void StartPuzzle(PlayerInteractBehaviour player)
    {
        // Die deactivates this object, so a dead puzzle refuses further returns.
        if(Sector.IsAlive == false || gameObject.activeInHierarchy == false)
        {
            onPlayerExit(tooltip, player);
            return;
        }

        PipeBehaviour pipe = player.currentCollectble as PipeBehaviour;
        if (pipe != null)
        {
            // Uses the count before insertion: with 2 pipes held, the pipe goes to pipePlaces[2]
            // with sorting value startingLayer + 2.
            pipe.ReturnToPuzzle(player, pipePlaces[pipesHeld.Count].position, startingLayer + pipesHeld.Count);
            pipesOnTheGround.Remove(pipe);
            // Inserted at the front, so the next burst releases the most recently returned pipes
            // first.
            pipesHeld.Insert(0, pipe);
        }

        updateBloodFlows();
        tooltip.SetTooltipActive(false);
        player.currentPuzzle = null;

        if (IsPuzzleDone == true)
        {
            Sector.OnPuzzleEnded();
            AudioController.Instance.StopSound(flowSE);
        }
    }

    public void Die()
    {
        foreach (PipeBehaviour pipe in pipesHeld)
        {
            pipe.Drop();
            pipe.tooltip.SetTooltipActive(false);
            pipe.tooltip.RemoveAllPlayers();
            pipe.gameObject.SetActive(false);
        }
        foreach (PipeBehaviour pipe in pipesOnTheGround)
        {
            pipe.Drop();
            pipe.tooltip.SetTooltipActive(false);
            pipe.tooltip.RemoveAllPlayers();
            pipe.gameObject.SetActive(false);
        }
        tooltip.SetTooltipActive(false);
        tooltip.RemoveAllPlayers();
        gameObject.SetActive(false);
        AudioController.Instance.StopSound(flowSE);
    }

    private void updateBloodFlows()
    {
        int numOfPipes = pipesHeld.Count;

        foreach (GameObject g in blood)
        {
            g.SetActive(false);
        }
        // Shows the blood object matching the held count plus blood[3]; with four blood objects, 1
        // held pipe lights blood[1] and blood[3], and 3 held leaves all of them off.
        if (numOfPipes < blood.Length - 1)
        {
            blood[numOfPipes].SetActive(true);
            blood[3].SetActive(true);
        }
    }

    public void OnPlayerCollectedItem(PlayerInteractBehaviour player)
    {
        // Re-checks a player who picks up a pipe while already inside the trigger, since no new
        // enter event arrives.
        if (tooltip.playersInTrigger.Contains(player) && shouldShowTooltip(player))
        {
            player.currentPuzzle = this;
            tooltip.SetTooltipActive(true);
        }
    }

    private void onPlayerEnter(TooltipBehaviour tool, PlayerInteractBehaviour player)
    {
        if (shouldShowTooltip(player) == true)
        {
            player.currentPuzzle = this;
        }
    }
    private void onPlayerExit(TooltipBehaviour tool, PlayerInteractBehaviour player)
    {
        if (player.currentPuzzle == this)
        {
            player.currentPuzzle = null;
        }
    }
    private bool shouldShowTooltip(PlayerInteractBehaviour player)
    {
        return player.currentCollectble != null && player.currentCollectble.ParentPuzzle == this;
    }
}
