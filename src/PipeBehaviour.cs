/*
 * Runs a pipe item that players pick up and return to its PuzzlePipeBehaviour. Start wires the
 * tooltip callbacks, which mark the pipe as the nearby player's current collectible. OnCollect
 * freezes and hides the pipe and notifies the puzzle. OnDrop shows it again as a still kinematic
 * body, and ReturnToPuzzle drops it and then places it at a given spot and sorting layer. Release
 * is the only path that turns physics and the pickup trigger back on, pushing the pipe in a random
 * direction.
 */
using UnityEngine;

public class PipeBehaviour : MonoBehaviour, ICollectble
{
    [SerializeField]
    private bool m_beingHeld;

    public bool IsBeingHeld
    {
        get { return m_beingHeld; }
    }

    public PuzzlePipeBehaviour puzzleBehaviour;
    public SpriteRenderer renderer;
    public CollectbleInfo collectbleInfo;
    public TooltipBehaviour tooltip;
    public Collider2D trigger;
    public Rigidbody2D rigidbody;

    public bool IsOnGround;

    private PlayerInteractBehaviour m_player;

    // Use this for initialization
    void Start()
    {
        m_beingHeld = false;
        IsOnGround = false;

        tooltip.onPlayerEnter = onPlayerEnter;
        tooltip.onPlayerExit = onPlayerExit;
        tooltip.shouldShowTooltip = shouldShowTooltip;
    }


    public CollectbleInfo OnCollect(PlayerInteractBehaviour player)
    {
        m_beingHeld = true;
        trigger.enabled = false;
        IsOnGround = false;
        // Velocities are zeroed before switching to kinematic, so the body does not keep drifting.
        rigidbody.velocity = Vector2.zero;
        rigidbody.angularVelocity = 0;
        rigidbody.bodyType = RigidbodyType2D.Kinematic;
        tooltip.SetTooltipActive(false);
        tooltip.RemoveAllPlayers();

        m_player = player;
        m_player.currentCollectble = this;
        puzzleBehaviour.OnPlayerCollectedItem(player);

        // The pipe is hidden while held; OnDrop activates it again.
        this.gameObject.SetActive(false);
        return collectbleInfo;
    }

    public void OnDrop(PlayerInteractBehaviour player)
    {
        m_beingHeld = false;

        if (player != null)
        {
            player.OnDropItem();
            m_player = null;
        }

        // The trigger stays off after a drop, so the pipe cannot be picked up again until Release
        // re-enables it.
        trigger.enabled = false;
        IsOnGround = true;
        rigidbody.bodyType = RigidbodyType2D.Kinematic;
        rigidbody.angularVelocity = 0;
        rigidbody.velocity = Vector2.zero;
        tooltip.SetTooltipActive(false);

        this.gameObject.SetActive(true);
    }
    /// <summary>
    /// Does nothing unless the pipe is held, and drops it from the stored holder.
    /// </summary>
    public void Drop()
    {
        if (IsBeingHeld)
        {
            OnDrop(m_player);
        }
    }

    public void ReturnToPuzzle(PlayerInteractBehaviour player, Vector2 placeToBe, int layer)
    {
        OnDrop(player);

        this.transform.position = placeToBe;
        this.transform.rotation = Quaternion.identity;
        renderer.sortingOrder = layer;
        // Overrides the IsOnGround set by OnDrop, so a pipe placed in the puzzle shows no tooltip.
        IsOnGround = false;
    }

    public void Release()
    {
        m_beingHeld = false;

        trigger.enabled = true;
        IsOnGround = true;
        rigidbody.bodyType = RigidbodyType2D.Dynamic;
        // insideUnitCircle has a length of at most 1, so the push has a magnitude of up to 1000 in
        // a random direction.
        rigidbody.AddForce(Random.insideUnitCircle * 1000);
    }

    private void onPlayerEnter(TooltipBehaviour tool, PlayerInteractBehaviour player)
    {
        // A player who is holding an item keeps it as the current collectible.
        if(player.currentCollectble == null || !player.currentCollectble.IsBeingHeld)
        {
            player.currentCollectble = this;
        }
    }

    private void onPlayerExit(TooltipBehaviour tool, PlayerInteractBehaviour player)
    {
        // Clears the reference only when it points at this pipe, so leaving does not erase another
        // item.
        if(player.currentCollectble == this)
        {
            player.currentCollectble = null;
        }
    }

    private bool shouldShowTooltip(PlayerInteractBehaviour player)
    {
        // The tooltip appears only for a free pipe on the ground, and only to a player who is not
        // holding an item.
        return !IsBeingHeld && IsOnGround && (player.currentCollectble == null || !player.currentCollectble.IsBeingHeld);
    }

    public IPuzzle ParentPuzzle
    {
        get
        {
            return this.puzzleBehaviour;
        }
    }
}
