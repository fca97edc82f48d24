/*
 * Runs one pressure button of the check-in puzzle, along with the monitor sprite above it.
 * CheckInRoomBehaviour sets whether the button is shown, whether it accepts players and whether
 * its platform collider is solid. A player landing on the button asks the room to register them;
 * if the room accepts, the button shows the correct screen and the pressed sprite. Stepping off
 * unregisters the player and restarts the blinking wrong screen. m_player holds the one player on
 * the button and is cleared whenever the button is deactivated.
 */
using UnityEngine;
using System.Collections;

public class CheckInButtonBehaviour : MonoBehaviour
{
    public CheckInRoomBehaviour room;
    public SpriteRenderer       monitor;
    public SpriteRenderer       button;

    [Header("Monitor")]
    public Sprite               normalScreen;
    public Sprite               correctScreen;
    public Sprite               wrongScreen;

    [Header("Button")]
    public Sprite               normalButton;
    public Sprite               disabledButton;
    public Sprite               pressedButton;

    public Collider2D           trigger;
    public Collider2D           collider;

    public int                  index;

    /// <summary>
    /// Handle of the running blink loop; it is stopped before a new blink starts or a player is
    /// accepted, so only one loop drives the monitor at a time.
    /// </summary>
    private Coroutine           m_blinkRotine;
    private bool                m_isButtonActive;
    private bool                m_enabled;

    private PlayerInteractBehaviour   m_player;

    #region ExternCallbacks

    /// <summary>
    /// Called by the room when the puzzle resets: restarts the wrong-screen blink and turns off
    /// both the trigger and the solid platform collider.
    /// </summary>
    public void OnFoodEaten()
    {
        if(m_blinkRotine != null)
        {
            StopCoroutine(m_blinkRotine);
        }

        m_blinkRotine = StartCoroutine(blink(wrongScreen));
        SetActiveButton(false, false);
    }

    public void SetEnabled (bool active)
    {
        monitor.enabled = active;
        button.enabled = active;

        m_enabled = active;
    }

    /// <summary>
    /// active switches the sprite and the trigger, while plataformActive controls the solid
    /// collider. The collider only turns on for buttons enabled through SetEnabled, so hidden
    /// buttons for unused player slots never become solid.
    /// </summary>
    public void SetActiveButton (bool active, bool plataformActive)
    {
        m_isButtonActive = active;
        button.sprite = active ? normalButton : disabledButton;
        trigger.enabled = active;

        collider.enabled = plataformActive && m_enabled;

        if (!active)
        {
            m_player = null;
        }
    }

    #endregion
    #region InternCallbacks

    /// <summary>
    /// The rate is drawn once per loop in [0.3, 1.0], so separate buttons blink out of step; at 0.5
    /// a full on/off cycle takes one second. The loop never ends by itself and must be stopped with
    /// StopCoroutine.
    /// </summary>
    IEnumerator blink(Sprite spriteToBlink)
    {
        float rate = Random.Range(0.3f, 1.0f);

        while (true)
        {
            monitor.sprite = spriteToBlink;
            yield return new WaitForSeconds(rate);

            monitor.sprite = normalScreen;
            yield return new WaitForSeconds(rate);
        }
    }

    void OnTriggerEnter2D (Collider2D collision)
    {
        PlayerInteractBehaviour player = collision.GetComponent<PlayerInteractBehaviour>();
        if(player != null && room.IsPuzzleActive && m_isButtonActive)
        {
            // Only a player moving downward counts, and only while no other player holds this
            // button.
            if (player.movement.Velocity.y < 0 && m_player == null)
            {
                // The room has the final say and returns false if this player is already
                // registered, for example on another button.
                if (room.SetPlayerOnButton(index, true, player))
                {
                    m_player = player;

                    if (m_blinkRotine != null)
                    {
                        StopCoroutine(m_blinkRotine);
                    }

                    monitor.sprite = correctScreen;
                    button.sprite = pressedButton;
                }
            }
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        PlayerInteractBehaviour player = collision.GetComponent<PlayerInteractBehaviour>();
        // Only the player who pressed this button can release it.
        if (player != null && player == m_player && room.IsPuzzleActive && m_isButtonActive)
        {
            if (room.SetPlayerOnButton(index, false, player))
            {
                m_player = null;

                if (m_blinkRotine != null)
                {
                    StopCoroutine(m_blinkRotine);
                }

                m_blinkRotine = StartCoroutine(blink(wrongScreen));
                button.sprite = normalButton;
            }
        }
    }

    #endregion
}
