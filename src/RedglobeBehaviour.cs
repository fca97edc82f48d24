/*
 * A red globe that walks under PathFindAI and can be picked up by a player. Collecting it makes
 * its Rigidbody2D kinematic, hides it and tells the puzzle. Release brings it back as a dynamic
 * body with a random walking direction, and it starts walking again only after landing on a
 * Stage-tagged object. The tooltip's enter and exit callbacks put this globe into, or take it out
 * of, a nearby player's currentCollectble slot.
 */
using UnityEngine;

public class RedglobeBehaviour : MonoBehaviour, ICollectble
{
    public PuzzleGlobeBehaviour puzzleBehaviour;
    public PathFindAI pathAI;
	public new Rigidbody2D rigidbody;
    public TooltipBehaviour tooltip;
    public Animator animator;
    public CollectbleInfo collectbleInfo;

    private bool m_isBeingHeld = false;
    private PlayerInteractBehaviour m_player;
    private bool m_isDropingFromPuzzle = false;

    private readonly int ANIM_XSPEED = Animator.StringToHash("xSpeed");

    public AudioClip walkSE;

    public bool IsBeingHeld
    {
        get
        {
            return m_isBeingHeld;
        }
    }

    public IPuzzle ParentPuzzle
    {
        get
        {
            return puzzleBehaviour;
        }
    }

    private void Awake()
    {
        tooltip.onPlayerEnter = onPlayerEnter;
        tooltip.onPlayerExit = onPlayerExit;
    }

    private void Update()
    {
        // xSpeed receives the speed's magnitude, so walking in either direction drives the
        // animation the same way.
        animator.SetFloat(ANIM_XSPEED, Mathf.Abs(rigidbody.velocity.x));
    }

    public void Release()
    {
        m_isBeingHeld = false;
        rigidbody.bodyType = RigidbodyType2D.Dynamic;
        // The integer form of Random.Range excludes 2, so it returns 0 or 1, and the walk
        // direction flips half the time.
        pathAI.xSpeed = (Random.Range(0, 2) == 0) ? pathAI.xSpeed : -pathAI.xSpeed;
        m_isDropingFromPuzzle = true;

        gameObject.SetActive(true);
    }

    public void Drop()
    {
        OnDrop(m_player);
    }

    public CollectbleInfo OnCollect(PlayerInteractBehaviour player)
    {
        m_isBeingHeld = true;
        pathAI.CanMove = false;
        rigidbody.bodyType = RigidbodyType2D.Kinematic;
        rigidbody.velocity = Vector2.zero;
        rigidbody.angularVelocity = 0;

        tooltip.SetTooltipActive(false);
        // Removing the players runs onPlayerExit, which can clear the player's slot, so the slot
        // is assigned only after this.
        tooltip.RemoveAllPlayers();

        m_player = player;
        player.currentCollectble = this;
        puzzleBehaviour.OnPlayerCollectedItem(player);

        gameObject.SetActive(false);

        return collectbleInfo;
    }

    public void OnDrop(PlayerInteractBehaviour player)
    {
        m_isBeingHeld = false;

        if (player != null)
        {
            player.OnDropItem();
            m_player = null;
        }

        gameObject.SetActive(true);
    }

    public void ReturnToPuzzle()
    {
        Drop();
        transform.position = puzzleBehaviour.transform.position;
        // Movement stays off and the object stays hidden until Release brings it back.
        pathAI.CanMove = false;

        gameObject.SetActive(false);
    }

    private void onPlayerEnter(TooltipBehaviour tool, PlayerInteractBehaviour player)
    {
        // A player who is already holding an item keeps it; otherwise this globe becomes their
        // current one.
        if (player.currentCollectble == null || !player.currentCollectble.IsBeingHeld)
        {
            player.currentCollectble = this;
        }
    }

    private void onPlayerExit(TooltipBehaviour tool, PlayerInteractBehaviour player)
    {
        if (player.currentCollectble == this)
        {
            player.currentCollectble = null;
        }
    }

    private bool shouldShowTooltip(PlayerInteractBehaviour player)
    {
        return
            !m_isBeingHeld &&
            (player.currentCollectble == null || !player.currentCollectble.IsBeingHeld) &&
            player.currentPuzzle != null;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Only the first Stage landing after Release restarts movement; later landings leave
        // pathAI as it is.
        if (m_isDropingFromPuzzle && collision.transform.CompareTag("Stage"))
        {
            m_isDropingFromPuzzle = false;
            pathAI.CanMove = true;
        }
    }

    public void PlayWalkSound()
    {
        AudioController.Instance.Play(walkSE, AudioController.SoundType.SoundEffect2D, .2f);
    }
}
