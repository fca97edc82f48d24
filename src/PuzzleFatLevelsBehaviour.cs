/*
 * Runs a two-stick balancing puzzle. Eating food animates both cups to random levels outside the
 * correct band and starts draining sector life. A player who starts the puzzle then turns each
 * analog stick to raise or lower one cup until both sit in the band at the same time. randomCups
 * clears m_isPuzzleDone only after both fill animations finish, cupControls polls the sticks every
 * frame, and onPuzzleEnd releases the player and reports to the sector. Life drains in Update
 * whenever m_isPuzzleDone is false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class PuzzleFatLevelsBehaviour : MonoBehaviour, IPuzzle
{
    private const float PI2 = Mathf.PI * 2f;
    /// <summary>
    /// A cup counts as correct when its content's local y scale lies from LOWER_CORRECT_LIMIT to
    /// UPPER_CORRECT_LIMIT inclusive.
    /// </summary>
    private const float UPPER_CORRECT_LIMIT = 0.633f;
    private const float LOWER_CORRECT_LIMIT = 0.376f;
    /// <summary>
    /// Every scale write, random or from the sticks, is clamped to the range from LOWER_LIMIT to
    /// UPPER_LIMIT.
    /// </summary>
    private const float UPPER_LIMIT = 1.3f;
    private const float LOWER_LIMIT = 0.088f;

    [SerializeField] private float m_damagePerSecond;
    private bool m_isPuzzleDone;

    [SerializeField] private SectorBehaviour m_sector;

    public Animator animator;
    public TooltipBehaviour tooltip;
    public Transform playerStayTransform;
    public Sprite normalLine;
    public Sprite correctLine;

    [Header("Left Cup")]
    public Transform leftTopTransform;
    public SpriteRenderer leftCup;
    public Transform leftCupTransform;
    public SpriteRenderer leftLine;
    /// <summary>
    /// Stick angle from the previous frame; only the sign of the change against it picks the
    /// direction.
    /// </summary>
    private float m_oldLeftAngle;

    [Header("Right Cup")]
    public Transform rightTopTransform;
    public SpriteRenderer rightCup;
    public Transform rightCupTransform;
    public SpriteRenderer rightLine;
    private float m_oldRightAngle;

    readonly int DIE_ANIMATION = Animator.StringToHash("Die");

    private bool m_hasPlayerUsing;
    private PlayerInteractBehaviour m_currentPlayer;
    private PlayerIndex m_playerIndex;

    public float DamagePerSecond { get => m_damagePerSecond; set => m_damagePerSecond = value; }
    public bool IsPuzzleDone { get => m_isPuzzleDone; }
    public SectorBehaviour Sector { get => m_sector; set => m_sector = value; }

    private void Start()
    {
        m_sector.puzzles.Add(this);
        m_sector.callback_OnDie += (List<IPuzzle> puzzles, AlarmBehaviour alarm) => {
            alarm.SetAlarmOn(false);
            Die();
        };
        // Starts done so no life drains until food is eaten and randomCups finishes.
        m_isPuzzleDone = true;
        tooltip.onPlayerEnter = onPlayerEnter;
        tooltip.onPlayerExit = onPlayerExit;
        tooltip.shouldShowTooltip = shouldShowTooltip;
    }

    public void Die()
    {
        // The cups stop with the sector, so their controls can't end the puzzle a second time.
        StopAllCoroutines();
        onPuzzleEnd();
        animator.SetTrigger(DIE_ANIMATION);
    }

    public void OnFoodEaten()
    {
        StartCoroutine(randomCups());
    }

    public void StartPuzzle(PlayerInteractBehaviour player)
    {
        // Refuses a second player, a dead sector or a player carrying an item, and drops this
        // puzzle as that player's target.
        if (m_hasPlayerUsing == true || Sector.IsAlive == false || player.currentCollectble != null)
        {
            onPlayerExit(tooltip, player);
            return;
        }
        // The index selects which gamepad's sticks the controls read; movement and interaction
        // stay off until onPuzzleEnd restores them.
        m_playerIndex = player.playerIndex;
        m_currentPlayer = player;
        player.movement.StopPlayerMovement();
        player.CanInteract = false;
        player.transform.position = playerStayTransform.position;
        m_hasPlayerUsing = true;
        tooltip.ShowSecondaryTooltip();
        StartCoroutine(cupControls());
    }

    private void Update()
    {
        if(IsPuzzleDone == false)
        {
            // Drain is scaled by frame time: at 4 per second, a 0.25 s frame removes 1 life.
            m_sector.SectorLife -= DamagePerSecond * Time.deltaTime;
        }
    }

    private IEnumerator randomCups()
    {
        // Both cups animate at once, and yielding each Coroutine in turn waits until both are
        // done, about half a second, before the puzzle goes live.
        Coroutine left = StartCoroutine(randomizeCup(leftCup, leftCupTransform, leftTopTransform));
        Coroutine right = StartCoroutine(randomizeCup(rightCup, rightCupTransform, rightTopTransform));

        leftLine.sprite = normalLine;
        rightLine.sprite = normalLine;

        yield return left;
        yield return right;

        // Only now does damage start and the players in range get the tooltip re-checked.
        m_isPuzzleDone = false;
        tooltip.RefreshPlayers();
    }

    private IEnumerator randomizeCup(SpriteRenderer render, Transform content, Transform top)
    {
        float time = 0;
        float startValue = content.localScale.y;
        float targetValue;
        // Coin flip between a low range from 0.088 to 0.326 and a high range from 0.683 to 1.3,
        // each kept 0.05 clear of the correct band so a cup never starts already correct.
        if(UnityEngine.Random.Range(0, 2) == 0)
        {
            targetValue = UnityEngine.Random.Range(LOWER_LIMIT, LOWER_CORRECT_LIMIT - 0.05f);
        }
        else
        {
            targetValue = UnityEngine.Random.Range(UPPER_CORRECT_LIMIT + 0.05f, UPPER_LIMIT);
        }
        while (time < .5f)
        {
            time += Time.deltaTime;
            // time * 2 maps the half second to a Lerp factor from 0 to 1; Mathf.Lerp clamps the
            // factor, so the frame that pushes time past 0.5 lands exactly on the target.
            setCupContentScale(render, content, top, Mathf.Lerp(startValue, targetValue, time * 2));
            yield return null;
        }
    }

    private void onPuzzleEnd()
    {
        // Null when Die runs with nobody at the puzzle.
        if (m_currentPlayer != null)
        {
            m_currentPlayer.CanInteract = true;
            m_currentPlayer.CanMove = true;
            m_currentPlayer.currentPuzzle = null;
            m_currentPlayer = null;
        }
        m_isPuzzleDone = true;
        m_sector.OnPuzzleEnded();
        m_hasPlayerUsing = false;
        tooltip.SetTooltipActive(false);
    }
    private IEnumerator cupControls()
    {
        while (true)
        {
            // Both are called before the && so each cup reacts to its stick every frame, not only
            // while the left one is correct.
            bool left = leftCupControls();
            bool right = rightCupControls();

            leftLine.sprite = left ? correctLine : normalLine;
            rightLine.sprite = right ? correctLine : normalLine;

            // Both cups must be in the band in the same frame to win.
            if (left && right)
            {
                onPuzzleEnd();
                break;
            }
            yield return null;
        }
    }

    private bool leftCupControls()
    {
        float angle = getAngle(InputSystem.LeftAnalogic(m_playerIndex));
        float deltaAngle = angle - m_oldLeftAngle;
        // A rising angle lowers the content and a falling one raises it, at 0.3 scale units per
        // second whatever the turning speed; an unchanged angle leaves it alone.
        if (deltaAngle > 0)
        {
            addCupContentScale(leftCup, leftCupTransform, 
                leftTopTransform, -0.3f * Time.deltaTime);
        }
        else if(deltaAngle < 0)
        {
            addCupContentScale(leftCup, leftCupTransform, 
                leftTopTransform, 0.3f * Time.deltaTime);
        }
        m_oldLeftAngle = angle;
        // Checked after the move, so the result matches this frame's scale.
        return (leftCupTransform.localScale.y >= LOWER_CORRECT_LIMIT 
            && leftCupTransform.localScale.y <= UPPER_CORRECT_LIMIT);
    }
    private bool rightCupControls()
    {
        float angle = getAngle(InputSystem.RightAnalogic(m_playerIndex));
        float deltaAngle = angle - m_oldRightAngle;
        if (deltaAngle > 0)
        {
            addCupContentScale(rightCup, rightCupTransform, 
                rightTopTransform, -0.3f * Time.deltaTime);
        }
        else if (deltaAngle < 0)
        {
            addCupContentScale(rightCup, rightCupTransform, 
                rightTopTransform, 0.3f * Time.deltaTime);
        }
        m_oldRightAngle = angle;
        return (rightCupTransform.localScale.y >= LOWER_CORRECT_LIMIT 
            && rightCupTransform.localScale.y <= UPPER_CORRECT_LIMIT);
    }

    private float getAngle(Vector2 input)
    {
        float angle = Mathf.Atan2(input.y, input.x);
        // Atan2 gives a value in (-π, π]; adding 2π to lower-half angles maps them into [0, 2π),
        // so (0, -1) gives -π/2 + 2π = 3π/2.
        if (input.y < 0)
        {
            angle += PI2;
        }
        return angle;
    }

    private void setCupContentScale(SpriteRenderer render, Transform content, Transform top, float amount)
    {
        if (amount < LOWER_LIMIT)
        {
            amount = LOWER_LIMIT;
        }
        if (amount > UPPER_LIMIT)
        {
            amount = UPPER_LIMIT;
        }

        content.localScale =
            new Vector3(content.localScale.x, amount, content.localScale.z);
        // Moves the top marker to the content's world y plus the sprite's rendered height, so it
        // follows the content as it scales.
        top.position = new Vector3(top.position.x, content.position.y + render.bounds.size.y, top.position.z);
    }

    private void addCupContentScale(SpriteRenderer render, Transform content, Transform top, float amount)
    {
        // Same clamping as setCupContentScale but relative to the current scale: 0.35 plus 0.3 ×
        // 0.016 gives about 0.3548.
        float value = content.localScale.y + amount;
        if (value < LOWER_LIMIT)
        {
            value = LOWER_LIMIT;
        }
        if (value > UPPER_LIMIT)
        {
            value = UPPER_LIMIT;
        }

        content.localScale = new Vector3(content.localScale.x, value, content.localScale.z);
        top.position = new Vector3(top.position.x, content.position.y + render.bounds.size.y, top.position.z);
    }

    private void onPlayerEnter(TooltipBehaviour tool, PlayerInteractBehaviour player)
    {
        if (shouldShowTooltip(player) == true)
        {
            // Marks this puzzle as the player's target only when the tooltip would show for them.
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
        // Offered only while nobody is using it, the player is empty-handed and the puzzle is
        // live.
        return m_hasPlayerUsing == false && player.currentCollectble == null && m_isPuzzleDone == false;
    }
}
