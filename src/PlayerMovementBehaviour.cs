using UnityEngine;
using XboxCtrlrInput;

/// <summary>
/// Moves a player with its pad: the left stick walks and A jumps while grounded. The player is
/// grounded while it touches an object tagged "Stage".
/// </summary>
public class PlayerMovementBehaviour : MonoBehaviour
{
    public PlayerIndex playerIndex;
    public float speed = 5f;
    public float jumpSpeed = 10f;
    public float gravity = 30f;

    private Vector2 m_velocity;
    private int m_stageContacts;
    private PlayerInteractBehaviour m_interact;

    public Vector2 Velocity
    {
        get { return m_velocity; }
    }

    public bool IsGrounded
    {
        get { return m_stageContacts > 0; }
    }

    private void Awake()
    {
        m_interact = GetComponent<PlayerInteractBehaviour>();
    }

    /// <summary>
    /// Holds the player still until its PlayerInteractBehaviour's CanMove is set true again.
    /// </summary>
    public void StopPlayerMovement()
    {
        m_velocity = Vector2.zero;
        m_interact.CanMove = false;
    }

    private void FixedUpdate()
    {
        if (!m_interact.CanMove)
        {
            return;
        }

        m_velocity.x = InputSystem.LeftAnalogic(playerIndex).x * speed;
        if (IsGrounded && InputSystem.GamePadButtonDown(XboxButton.A, playerIndex))
        {
            m_velocity.y = jumpSpeed;
        }
        else if (!IsGrounded || m_velocity.y > 0)
        {
            m_velocity.y -= gravity * Time.deltaTime;
        }

        // Landing stops the fall.
        if (IsGrounded && m_velocity.y < 0)
        {
            m_velocity.y = 0;
        }

        transform.position += (Vector3)(m_velocity * Time.deltaTime);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.transform.CompareTag("Stage"))
        {
            m_stageContacts++;
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.transform.CompareTag("Stage"))
        {
            m_stageContacts--;
        }
    }
}
