/*
 * Calls the overridable EventBehaviour, which is empty here, whenever Space is pressed.
 */
using UnityEngine;

public class PuzzleEvents : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            EventBehaviour();
        }
    }

    public virtual void EventBehaviour()
    {
    }
}
