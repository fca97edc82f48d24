/*
 * Runs a button-sequence puzzle on one gamepad. Eating food arms it: the danger animation plays,
 * the trigger collider turns on and sector life starts draining. A player who starts it gets a
 * random A/B/X/Y sequence, one button per gear center, shown through the gear sprites.
 * verifySequence reads at most one press per frame and marks gears correct as they are matched; a
 * wrong press flags the rest, waits a second and deals a fresh sequence from the start. Matching
 * every gear calls onPuzzleEnd, which releases the player and disables the collider, and then
 * winSequence blinks the gears.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PuzzleGearBehaviour : MonoBehaviour, IPuzzle
{
    public Animator animator;
    [SerializeField] private float m_damagePerSecond;
    private bool m_isPuzzleDone;
    [SerializeField] private SectorBehaviour m_sector;

    public TooltipBehaviour tooltip;
    public Transform playerStandPoint;

    public Sprite normalSprite, correctSprite, wrongSprite;
    public Sprite xSprite, ySprite, bSprite, aSprite;

    public SpriteRenderer[] gearsCenters;
    public BoxCollider2D boxCollider;

    private bool m_hasPlayerUsing;
    private PlayerInteractBehaviour m_currentPlayer;
    private PlayerIndex m_currentPlayerIndex;
    /// <summary>
    /// Sequence for the current attempt, one entry per element of gearsCenters; m_buttonIndex is
    /// the next entry to match.
    /// </summary>
    private List<XboxCtrlrInput.XboxButton> m_buttonsToPress;
    private int m_buttonIndex;

    enum SequenceInput { NoInput, Correct, Wrong }
    readonly int IDLE = Animator.StringToHash("Idle");
    readonly int DANGER = Animator.StringToHash("Danger");
    readonly int DIE = Animator.StringToHash("Die");

    /// <summary>
    /// Kept so onPuzzleEnd can stop the checking loop when the puzzle ends through Die.
    /// </summary>
    private Coroutine m_verifySequenceCorotine;

    private AudioClip wrongSE, rightSE;

    public float DamagePerSecond { get => m_damagePerSecond; set => m_damagePerSecond = value; }
    public bool IsPuzzleDone { get => m_isPuzzleDone; }
    public SectorBehaviour Sector { get => m_sector; set => m_sector = value; }

    private void Start()
    {
        m_sector.puzzles.Add(this);
        // Starts done so nothing drains until OnFoodEaten.
        m_isPuzzleDone = true;
        tooltip.shouldShowTooltip = shouldShowTooltip;
        m_sector.callback_OnDie += (List<IPuzzle> list, AlarmBehaviour alarm) => {
            Die(); alarm.SetAlarmOn(false);
        };

        wrongSE = Resources.Load<AudioClip>("SoundEffects/Minigame/Wrong");
        rightSE = Resources.Load<AudioClip>("SoundEffects/Minigame/Right");
    }

    public void Die()
    {
        onPuzzleEnd();
        animator.SetTrigger(DIE);
    }

    public void OnFoodEaten()
    {
        m_isPuzzleDone = false;
        animator.SetTrigger(DANGER);
        // The trigger only reports players once the puzzle is armed; onPuzzleEnd turns it off
        // again.
        boxCollider.enabled = true;
        tooltip.RefreshPlayers(true);
    }

    public void StartPuzzle(PlayerInteractBehaviour player)
    {
        // A set m_currentPlayer marks the puzzle as busy.
        if (m_currentPlayer != null || Sector.IsAlive == false 
            || player.currentCollectble != null)
        {
            if (player.currentPuzzle == this)
            {
                player.currentPuzzle = null;
            }
            return;
        }

        player.CanInteract = false;
        player.movement.StopPlayerMovement();
        player.transform.position = playerStandPoint.position;
        m_currentPlayer = player;
        m_currentPlayerIndex = player.playerIndex;
        m_isPuzzleDone = false;
        createSequence();
        tooltip.ShowSecondaryTooltip();
        m_verifySequenceCorotine = StartCoroutine(verifySequence());
    }

    private void onPuzzleEnd()
    {
        AudioController.Instance.Play(rightSE, AudioController.SoundType.SoundEffect2D, 1f, false);
        m_isPuzzleDone = true;
        m_sector.OnPuzzleEnded();
        if (m_currentPlayer != null)
        {
            m_currentPlayer.CanInteract = true;
            m_currentPlayer.CanMove = true;
            m_currentPlayer.currentPuzzle = null;
            m_currentPlayer = null;
        }
        if (m_verifySequenceCorotine != null)
            StopCoroutine(m_verifySequenceCorotine);
        animator.SetTrigger(IDLE);
        tooltip.SetTooltipActive(false);
        boxCollider.enabled = false;
    }

    private void Update()
    {
        if (IsPuzzleDone == false)
        {
            m_sector.SectorLife -= DamagePerSecond * Time.deltaTime;
        }
    }

    private IEnumerator verifySequence()
    {
        // Waits one frame so a button that went down in the frame the puzzle started isn't read as
        // the first answer.
        yield return null;
        while (true)
        {
            // Works one gear at a time: at index 2 it expects m_buttonsToPress[2] and, when that
            // is matched, turns gearsCenters[2] correct.
            SequenceInput input = getInput(m_buttonsToPress[m_buttonIndex]);
            if (input == SequenceInput.Correct)
            {
                gearsCenters[m_buttonIndex].sprite = correctSprite;
                m_buttonIndex++;
            }
            else if (input == SequenceInput.Wrong)
            {
                setWrongSprites();
                AudioController.Instance.Play(wrongSE, AudioController.SoundType.SoundEffect2D, 1f, false);
                // The wrong sprites stay up for a second; createSequence then overwrites every
                // sprite and resets the index to 0.
                yield return new WaitForSeconds(1f);
                createSequence();
            }

            // With four gears, the fourth correct press brings m_buttonIndex to 4 and ends the
            // puzzle.
            if(m_buttonIndex >= m_buttonsToPress.Count)
            {
                onPuzzleEnd();
                yield return StartCoroutine(winSequence());
                break;
            }
            yield return null;
        }
    }

    private IEnumerator winSequence()
    {
        float time = 0;
        // Each cycle waits two 0.1 s steps and adds 0.2 to time, so the blinking lasts about two
        // seconds and finishes on the normal sprite.
        while (time < 2)
        {
            time += .2f;
            for (int i = 0; i < gearsCenters.Length; i++)
            {
                gearsCenters[i].sprite = normalSprite;
            }
            yield return new WaitForSeconds(.1f);
            for (int i = 0; i < gearsCenters.Length; i++)
            {
                gearsCenters[i].sprite = correctSprite;
            }
            yield return new WaitForSeconds(.1f);
        }
        for (int i = 0; i < gearsCenters.Length; i++)
        {
            gearsCenters[i].sprite = normalSprite;
        }
    }

    private void setWrongSprites()
    {
        for (int i = 0; i < gearsCenters.Length; i++)
        {
            // Gears already matched keep the correct sprite.
            if (gearsCenters[i].sprite.Equals(correctSprite) == false)
                gearsCenters[i].sprite = wrongSprite;
        }
    }

    private SequenceInput getInput(XboxCtrlrInput.XboxButton buttonToPress)
    {
        // Checked in A, B, X, Y order, so if several go down in one frame the first found decides;
        // any of these four that isn't the expected one is wrong, and other buttons count as no
        // input.
        if (InputSystem.GamePadButtonDown(XboxCtrlrInput.XboxButton.A, m_currentPlayerIndex))
        {
            return buttonToPress == XboxCtrlrInput.XboxButton.A ? SequenceInput.Correct : SequenceInput.Wrong;
        }
        else if (InputSystem.GamePadButtonDown(XboxCtrlrInput.XboxButton.B, m_currentPlayerIndex))
        {
            return buttonToPress == XboxCtrlrInput.XboxButton.B ? SequenceInput.Correct : SequenceInput.Wrong;
        }
        else if (InputSystem.GamePadButtonDown(XboxCtrlrInput.XboxButton.X, m_currentPlayerIndex))
        {
            return buttonToPress == XboxCtrlrInput.XboxButton.X ? SequenceInput.Correct : SequenceInput.Wrong;
        }
        else if (InputSystem.GamePadButtonDown(XboxCtrlrInput.XboxButton.Y, m_currentPlayerIndex))
        {
            return buttonToPress == XboxCtrlrInput.XboxButton.Y ? SequenceInput.Correct : SequenceInput.Wrong;
        }

        return SequenceInput.NoInput;
    }

    private void createSequence()
    {
        XboxCtrlrInput.XboxButton[] list = new[]
        {
            XboxCtrlrInput.XboxButton.A,
            XboxCtrlrInput.XboxButton.B,
            XboxCtrlrInput.XboxButton.X,
            XboxCtrlrInput.XboxButton.Y
        };

        m_buttonsToPress = new List<XboxCtrlrInput.XboxButton>();
        for (int i = 0; i < gearsCenters.Length; i++)
        {
            // Range's int overload excludes its upper bound, giving an index from 0 to 3; buttons
            // may repeat.
            XboxCtrlrInput.XboxButton btn = list[UnityEngine.Random.Range(0, list.Length)];
            m_buttonsToPress.Add(btn);
            gearsCenters[i].sprite = getSprite(btn);
        }
        m_buttonIndex = 0;
    }

    private Sprite getSprite(XboxCtrlrInput.XboxButton button)
    {
        switch (button)
        {
            case XboxCtrlrInput.XboxButton.A:
                return aSprite;
            case XboxCtrlrInput.XboxButton.B:
                return bSprite;
            case XboxCtrlrInput.XboxButton.X:
                return xSprite;
            case XboxCtrlrInput.XboxButton.Y:
                return ySprite;
        }
        // Not reached for sequences from createSequence, which only uses these four buttons.
        return null;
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
        // Offered only to empty-handed players while the puzzle is armed, not taken, and its
        // sector is alive.
        return m_hasPlayerUsing == false
            && player.currentCollectble == null 
            && m_isPuzzleDone == false
            && m_sector.IsAlive == true;
    }
}
