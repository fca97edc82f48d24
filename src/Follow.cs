using UnityEngine;

// Simple script for the Camera to follow the player.

[ExecuteInEditMode]
public class Follow : MonoBehaviour
{
    public Transform target;
    public Vector3 offset;

    void LateUpdate ()
    {
        if (target)
        {
            // Also runs in the editor, so the camera snaps to the target while editing.
            transform.position = target.position + offset;
        }
    }
}
