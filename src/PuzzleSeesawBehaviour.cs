/*
 * Runs the seesaw puzzle. While fewer globules than the globules array holds sit in their trigger
 * zones, the sector loses m_damagePerSecond life each second. Grounded players on the seesaw tilt
 * it by their horizontal distance from its middle, and the tilt is clamped to 33.73 degrees either
 * side of level. The globule count setter reports restarts and completion to the sector and
 * switches the platform collider. Eating food tilts the seesaw to a random start and reopens the
 * platform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PuzzleSeesawBehaviour : MonoBehaviour, IPuzzle
{
    /// <summary>
    /// MAX_LIMIT is 360 minus MIN_LIMIT, so z stays within 0..33.73 or 326.27..360.
    /// </summary>
    private const float MIN_LIMIT = 33.73f;
    private const float MAX_LIMIT = 326.27f;

    [SerializeField]
    private float m_damagePerSecond = 0;

    [SerializeField]
    private SectorBehaviour m_sector;

    private Dictionary<GameObject, PlayerMovementBehaviour> m_playersOnSeesaw = new Dictionary<GameObject, PlayerMovementBehaviour>();

    public TooltipBehaviour tooltip;
    public Animator animator;
    public Transform seesawMiddle;
    public Collider2D playerPlataform;

    public GameObject[] globules;
    [SerializeField]
    private int m_globulesInCorrectPos = 0;

    private readonly int DIE = Animator.StringToHash("Die");
    private Coroutine m_lastPlayerExitCorotine = null;
    private Coroutine m_lastPlayerExitTooltipCorotine = null;
    private float m_amoutRotate = 0;
    private AudioClip scream;

    public float DamagePerSecond
    {
        get
        {
            return m_damagePerSecond;
        }
        set
        {
            m_damagePerSecond = value;
        }
    }

    public bool IsPuzzleDone
    {
        get
        {
            // With an empty globules array, the puzzle counts as done from the start.
            return GlobulesInCorrectPos >= globules.Length;
        }
    }

    public SectorBehaviour Sector
    {
        get
        {
            return m_sector;
        }
        set
        {
            m_sector = value;
        }
    }

    public int GlobulesInCorrectPos
    {
        get
        {
            return m_globulesInCorrectPos;
        }
        set
        {
            // Any value below the total, including every decrement, reports a restart and cancels
            // a pending platform shutdown.
            if (value < globules.Length)
            {
                m_sector.OnPuzzleRestarted();

                if (m_lastPlayerExitCorotine != null)
                {
                    StopCoroutine(m_lastPlayerExitCorotine);
                    m_lastPlayerExitCorotine = null;
                }

                playerPlataform.enabled = true;
            }

            // Reaching the total reports the end to the sector. The platform is shut off here only
            // if no player is on the seesaw; otherwise OnCollisionExit2D schedules it.
            if (value >= globules.Length)
            {
                m_sector.OnPuzzleEnded();
                tooltip.SetTooltipActive(false);

                if (m_playersOnSeesaw.Count < 1 && m_lastPlayerExitCorotine == null)
                {
                    m_lastPlayerExitCorotine = StartCoroutine(WaitForPlayerExit());
                }
            }

            m_globulesInCorrectPos = value;
        }
    }

    // Use this for initialization
    void Start()
    {
        scream = Resources.Load<AudioClip>("SoundEffects/WhiteCell/Giggle");

        // The sector creates its puzzles list in Awake, so the list already exists when Start
        // registers here.
        m_sector.puzzles.Add(this);
        m_sector.callback_OnDie += (puzzles, alarm) =>
        {
            alarm.SetAlarmOn(false);
            Die();
        };

        tooltip.shouldShowTooltip = player =>
        {
            return !IsPuzzleDone && Sector.IsAlive;
        };

        // The platform is disabled .2 s after start and stays off until food is eaten or a change
        // to the globule count reopens it.
        StartCoroutine(WaitForPlayerExit());
    }

    public void Die()
    {
        for (int i = 0; i < globules.Length; i++)
        {
            globules[i].SetActive(false);
            AudioController.Instance.StopSound(scream);
        }
        playerPlataform.enabled = false;
        animator.SetTrigger(DIE);
    }

    public void OnFoodEaten()
    {
        StartCoroutine(SetupPuzzle());
    }

    public void StartPuzzle(PlayerInteractBehaviour player)
    {
    }

    private void Update()
    {
        if (!IsPuzzleDone)
        {
            m_sector.SectorLife -= m_damagePerSecond * Time.deltaTime;
        }
    }

    private IEnumerator SetupPuzzle()
    {
        // The target lies in 326.27..350, which is a tilt of 10 to 33.73 degrees toward the
        // MAX_LIMIT side.
        float target = Random.Range(MAX_LIMIT, 350);
        float start = seesawMiddle.eulerAngles.z;
        float time = 0;

        while (time < .5f)
        {
            // time * 2 runs from 0 to 1 over the .5 s loop, and LerpAngle takes the shorter way
            // around 360.
            SetSeesawRotation(Mathf.LerpAngle(start, target, time * 2));
            time += Time.deltaTime;
            yield return null;
        }
        yield return new WaitForSeconds(1);

        playerPlataform.enabled = true;
        tooltip.RefreshPlayers(true);
    }

    private void SetSeesawRotation(float rotation)
    {
        // A negative angle from LerpAngle, such as -20 when going from 5 toward 340, is wrapped to
        // 340 before clamping.
        if (rotation < 0)
        {
            rotation += 360;
        }

        // Angles beyond a limit are set to the limit on their side of 180, so 40 becomes 33.73 and
        // 200 becomes 326.27.
        if (rotation > MIN_LIMIT && rotation < 180)
        {
            rotation = MIN_LIMIT;
        }

        if (rotation < MAX_LIMIT && rotation > 180)
        {
            rotation = MAX_LIMIT;
        }

        Vector3 rotateValue = seesawMiddle.eulerAngles;
        rotateValue.z = rotation;
        seesawMiddle.rotation = Quaternion.Euler(rotateValue);
    }

    private void RotateSeesaw(float rotateAmount)
    {
        Vector3 rotateValue = seesawMiddle.eulerAngles;
        // There is no wrap here. 350 + 15 gives 365, which passes both clamps and becomes 5
        // degrees in Quaternion.Euler, while 10 - 15 gives -5, which is read as 355.
        float newRotation = rotateValue.z + rotateAmount;

        if (newRotation > MIN_LIMIT && newRotation < 180)
        {
            newRotation = MIN_LIMIT;
        }

        if (newRotation < MAX_LIMIT && newRotation > 180)
        {
            newRotation = MAX_LIMIT;
        }

        rotateValue.z = newRotation;
        seesawMiddle.rotation = Quaternion.Euler(rotateValue);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        PlayerMovementBehaviour player = collision.gameObject.GetComponent<PlayerMovementBehaviour>();
        // Keying on the game object counts each player once and caches its movement component for
        // OnCollisionStay2D.
        if (player != null && !m_playersOnSeesaw.ContainsKey(collision.gameObject))
        {
            m_playersOnSeesaw.Add(collision.gameObject, player);
            tooltip.SetTooltipActive(false);

            // A player stepping back on cancels both the pending platform shutdown and the pending
            // tooltip refresh.
            if (m_lastPlayerExitCorotine != null)
            {
                StopCoroutine(m_lastPlayerExitCorotine);
                m_lastPlayerExitCorotine = null;
            }

            if (m_lastPlayerExitTooltipCorotine != null)
            {
                StopCoroutine(m_lastPlayerExitTooltipCorotine);
                m_lastPlayerExitTooltipCorotine = null;
            }
        }
    }

    private void FixedUpdate()
    {
        if (!IsPuzzleDone)
        {
            // The accumulated amount is cleared even after the puzzle is done, so tilt from that
            // time never builds up.
            RotateSeesaw(m_amoutRotate);
        }
        m_amoutRotate = 0;
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        if (m_playersOnSeesaw.ContainsKey(collision.gameObject))
        {
            PlayerMovementBehaviour player = m_playersOnSeesaw[collision.gameObject];

            if (player.IsGrounded)
            {
                // Only a player above the platform's pivot counts. A player left of the middle
                // adds a positive amount that raises z, so standing 1.5 units left adds 1.5
                // degrees.
                if (collision.transform.position.y > playerPlataform.transform.position.y)
                {
                    m_amoutRotate += (seesawMiddle.position.x - collision.transform.position.x);
                }
            }
        }
    }


    private void OnCollisionExit2D(Collision2D collision)
    {
        PlayerMovementBehaviour player = collision.gameObject.GetComponent<PlayerMovementBehaviour>();
        if (player != null)
        {
            m_playersOnSeesaw.Remove(collision.gameObject);
            // When the last player leaves, the tooltip is refreshed after .5 s, and on a finished
            // puzzle the platform is shut off after .2 s.
            if (m_playersOnSeesaw.Count <= 0)
            {
                if (m_lastPlayerExitTooltipCorotine == null)
                {
                    m_lastPlayerExitTooltipCorotine = StartCoroutine(WaitForToolytip());
                }

                if (IsPuzzleDone)
                {
                    m_lastPlayerExitCorotine = StartCoroutine(WaitForPlayerExit());
                }
            }
        }
    }

    private IEnumerator WaitForPlayerExit()
    {
        yield return new WaitForSeconds(.2f);
        playerPlataform.enabled = false;
        m_lastPlayerExitCorotine = null;
    }

    private IEnumerator WaitForToolytip()
    {
        yield return new WaitForSeconds(.5f);
        tooltip.RefreshPlayers(true);
        m_lastPlayerExitTooltipCorotine = null;
    }
}
