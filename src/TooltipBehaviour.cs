/*
 * Shows a tooltip above an anchor while players stand inside this trigger. Owners supply
 * shouldShowTooltip to decide whether a player sees it, and onPlayerEnter and onPlayerExit to
 * react to players. At most one tooltip object, primary or secondary, exists at a time, and it is
 * instantiated under tooltipCanvas. The player list drives hiding, so the tooltip goes away once
 * the last player leaves.
 */
using System.Collections.Generic;
using UnityEngine;

public class TooltipBehaviour : MonoBehaviour {
    public System.Action<TooltipBehaviour, PlayerInteractBehaviour> onPlayerEnter;
    public System.Action<TooltipBehaviour, PlayerInteractBehaviour> onPlayerExit;
    public System.Func<PlayerInteractBehaviour, bool> shouldShowTooltip;

    public GameObject tooltipCanvas;
    public float distance;
    public Transform tooltipAnchor;
    public GameObject tooltipToCreate;
    public GameObject secondaryTooltip;
    public List<PlayerInteractBehaviour> playersInTrigger;

    private GameObject m_tooltipBeingShown;

    
	// Use this for initialization
	void Start () {
        // Start replaces any list assigned in the Inspector with a new, empty one.
        playersInTrigger = new List<PlayerInteractBehaviour>();
    }

    public void SetTooltipActive(bool active)
    {
        if (active)
        {
            if (m_tooltipBeingShown == null)
            {
                m_tooltipBeingShown = CreateTooltip(tooltipToCreate);
            }
            
            SetTooltipPos(m_tooltipBeingShown.transform);
        }
        else if (m_tooltipBeingShown != null)
        {
            Destroy(m_tooltipBeingShown);
            m_tooltipBeingShown = null;
        }
    }

    public void ShowPrimaryTooltip()
    {
        // Clears a secondary tooltip first, which SetTooltipActive would only reposition.
        SetTooltipActive(false);
        SetTooltipActive(true);
    }

    public void ShowSecondaryTooltip()
    {
        if (m_tooltipBeingShown != null)
        {
            // The current tooltip is destroyed first, so only one instance exists at a time.
            Destroy(m_tooltipBeingShown);
        }

        m_tooltipBeingShown = CreateTooltip(secondaryTooltip);
        SetTooltipPos(m_tooltipBeingShown.transform);
    }

    public void RemoveAllPlayers()
    {
        // Each OnPlayerExit call removes the player at index 0, so the list shrinks until it is
        // empty and onPlayerExit fires for every player.
        while (playersInTrigger.Count > 0)
        {
            OnPlayerExit(playersInTrigger[0]);
        }
    }

    public void RefreshPlayers(bool hardReset = false)
    {
        if (hardReset)
        {
            RemoveAllPlayers();
            // Turning the object off and on lets players still overlapping the trigger enter again
            // through OnTriggerEnter2D, which runs shouldShowTooltip again.
            gameObject.SetActive(false);
            gameObject.SetActive(true);
        }
        else
        {
            foreach (PlayerInteractBehaviour player in playersInTrigger)
            {
                // As in OnTriggerEnter2D, a missing shouldShowTooltip doesn't veto.
                if (shouldShowTooltip == null || shouldShowTooltip(player))
                {
                    SetTooltipActive(true);
                    if (onPlayerEnter != null)
                    {
                        onPlayerEnter(this, player);
                    }
                }
            }
        }
    }

    private void SetTooltipPos(Transform tooltip)
    {
        Vector2 tooltipPos = tooltipAnchor.position;
        // distance is measured in world units above the anchor, and z becomes 0 because a Vector2
        // is assigned.
        tooltipPos.y += distance;

        tooltip.position = tooltipPos;
    }

    private GameObject CreateTooltip(GameObject toCreate)
    {
        GameObject tooltip = Instantiate(toCreate);
        // Passing false keeps the prefab's local values instead of its world position.
        tooltip.transform.SetParent(tooltipCanvas.transform, false);
        return tooltip;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        PlayerInteractBehaviour player = collision.GetComponent<PlayerInteractBehaviour>();
        if (player != null)
        {
            playersInTrigger.Add(player);

            if (shouldShowTooltip != null)
            {
                if (shouldShowTooltip(player))
                {
                    SetTooltipActive(true);
                }
            }
            else
            {
                SetTooltipActive(true);
            }

            // onPlayerEnter runs for every entering player, even when shouldShowTooltip returned
            // false.
            if (onPlayerEnter != null)
            {
                onPlayerEnter(this, player);
            }
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        // Keeps the tooltip on the moving anchor while a Player-tagged collider stays inside.
        if (collision.CompareTag("Player") && m_tooltipBeingShown != null)
        {
            SetTooltipPos(m_tooltipBeingShown.transform);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        PlayerInteractBehaviour player = collision.GetComponent<PlayerInteractBehaviour>();
        if (player != null)
        {
            OnPlayerExit(player);
        }
    }

    private void OnPlayerExit(PlayerInteractBehaviour player)
    {
        playersInTrigger.Remove(player);

        // The tooltip is hidden only when no players remain, even if it was shown for the player
        // who is leaving.
        if (playersInTrigger.Count <= 0)
        {
            SetTooltipActive(false);
        }

        if (onPlayerExit != null)
        {
            onPlayerExit(this, player);
        }
    }
}
