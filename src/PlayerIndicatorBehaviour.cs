using UnityEngine;

/// <summary>
/// Keeps the indicator over the player it follows.
/// </summary>
public class PlayerIndicatorBehaviour : MonoBehaviour
{
    public Transform playerToFollow;
    public Vector3 offset;

    private void LateUpdate()
    {
        if (playerToFollow != null)
        {
            transform.position = playerToFollow.position + offset;
        }
    }
}
