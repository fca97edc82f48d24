using UnityEngine;

/// <summary>
/// Walks its body sideways at xSpeed while CanMove.
/// </summary>
public class PathFindAI : MonoBehaviour
{
    public float xSpeed = 2f;
    public bool CanMove;

    private Rigidbody2D m_body;

    private void Awake()
    {
        m_body = GetComponent<Rigidbody2D>();
    }

    private void FixedUpdate()
    {
        if (CanMove)
        {
            m_body.velocity = new Vector2(xSpeed, m_body.velocity.y);
        }
    }
}
