/*
 * Tracks globes that escape when food is eaten. releaseGlobes moves a random number of globes from
 * heldGlobes to runningGlobes, half a second apart, and the puzzle counts as unsolved, draining
 * sector life, while any globe is running. A player carrying one of this puzzle's globes returns
 * it through StartPuzzle, which moves it back to heldGlobes and reports to the sector once none
 * are running. Die drops and hides every globe.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class PuzzleGlobeBehaviour : MonoBehaviour, IPuzzle
{
    [SerializeField] private float m_damagePerSecond;
    [SerializeField] private SectorBehaviour m_sector;

    public Animator animator;
    public TooltipBehaviour tooltip;

    public List<RedglobeBehaviour> heldGlobes;
    public List<RedglobeBehaviour> runningGlobes;

    readonly int NORMAL = Animator.StringToHash("Normal");
    readonly int DANGER = Animator.StringToHash("Danger");
    readonly int DIE = Animator.StringToHash("Die");

    public float DamagePerSecond { get => m_damagePerSecond; set => m_damagePerSecond = value; }
    /// <summary>
    /// Derived from the list, so there is no separate done flag; damage starts with the first
    /// released globe.
    /// </summary>
    public bool IsPuzzleDone { get => runningGlobes.Count < 1; }
    public SectorBehaviour Sector { get => m_sector; set => m_sector = value; }

    private void Start()
    {
        m_sector.puzzles.Add(this);
        m_sector.callback_OnDie += (List<IPuzzle> puzzle, AlarmBehaviour alarm) => {
            Die();
            alarm.SetAlarmOn(false);
        };
        tooltip.shouldShowTooltip = shouldShowTooltip;
    }

    private void Update()
    {
        if (IsPuzzleDone == false)
        {
            m_sector.SectorLife -= DamagePerSecond * Time.deltaTime;
        }
    }

    public void Die()
    {
        foreach (RedglobeBehaviour globe in runningGlobes)
        {
            globe.Drop();
            globe.tooltip.SetTooltipActive(false);
            globe.tooltip.RemoveAllPlayers();
            globe.gameObject.SetActive(false);
        }
        foreach (RedglobeBehaviour globe in heldGlobes)
        {
            globe.gameObject.SetActive(false);
        }
        tooltip.SetTooltipActive(false);
        tooltip.RemoveAllPlayers();
        animator.SetTrigger(DIE);
    }

    public void OnFoodEaten()
    {
        animator.SetTrigger(DANGER);
        StartCoroutine(releaseGlobes());
    }

    private IEnumerator releaseGlobes()
    {
        // The int Range excludes its top, so with 3 held globes this releases 1 to 3.
        int numOfGlobesToRelease = UnityEngine.Random.Range(0, heldGlobes.Count) + 1;

        for(int i = 0; i < numOfGlobesToRelease; i++)
        {
            // Always takes the front globe, since Remove shifts the rest forward.
            RedglobeBehaviour globe = heldGlobes[0];
            globe.Release();

            heldGlobes.Remove(globe);
            runningGlobes.Add(globe);

            yield return new WaitForSeconds(.5f);
        }
    }

    public void StartPuzzle(PlayerInteractBehaviour player)
    {
        if(Sector.IsAlive == false)
        {
            if(player != null && player.currentPuzzle == this)
            { 
                player.currentPuzzle = null;
            }
            return;
        }
        // The player's item is taken as a globe; shouldShowTooltip only targets players holding
        // one from this puzzle.
        RedglobeBehaviour globe = (RedglobeBehaviour)player.currentCollectble;
        if(globe != null)
        {
            globe.ReturnToPuzzle();
            runningGlobes.Remove(globe);
            heldGlobes.Add(globe);
        }
        tooltip.SetTooltipActive(false);
        player.currentPuzzle = null;

        // Ends only when the last running globe comes back.
        if(IsPuzzleDone == true)
        {
            Sector.OnPuzzleEnded();
            animator.SetTrigger(NORMAL);
        }
    }

    public void OnPlayerCollectedItem(PlayerInteractBehaviour player)
    {
        // A player who picks up a globe while already inside the trigger gets no new enter event,
        // so this re-checks them.
        if (tooltip.playersInTrigger.Contains(player) && shouldShowTooltip(player))
        {
            player.currentPuzzle = this;
            tooltip.SetTooltipActive(true);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        PlayerInteractBehaviour pib = collision.GetComponent<PlayerInteractBehaviour>();
        if (pib != null && shouldShowTooltip(pib))
        {
            pib.currentPuzzle = this;
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        PlayerInteractBehaviour pib = collision.GetComponent<PlayerInteractBehaviour>();
        if (pib != null && pib.currentPuzzle == this)
        {
            pib.currentPuzzle = null;
        }
    }
    private bool shouldShowTooltip(PlayerInteractBehaviour player)
    {
        // Shown only to players carrying an item that belongs to this puzzle.
        return player.currentCollectble != null
            && player.currentCollectble.ParentPuzzle == this;
    }
}
