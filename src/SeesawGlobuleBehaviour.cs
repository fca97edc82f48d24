/*
 * Switches an Animator between a normal and a fear state by trigger, and puts the object back at
 * the seesaw's middle whenever it hits the stage.
 */
using UnityEngine;

public class SeesawGlobuleBehaviour : MonoBehaviour
{
    public PuzzleSeesawBehaviour seesaw;

    private Animator m_animator;
    private readonly int NORMAL = Animator.StringToHash("Normal");
    private readonly int FEAR = Animator.StringToHash("Fear");

    private void Awake()
    {
        m_animator = GetComponent<Animator>();
    }

    public void SetNormal()
    {
        ResetTriggers();
        m_animator.SetTrigger(NORMAL);
    }

    public void SetFear()
    {
        ResetTriggers();
        m_animator.SetTrigger(FEAR);
    }

    /// <summary>
    /// Clearing both triggers first keeps an unconsumed earlier trigger from firing after the newly
    /// set one.
    /// </summary>
    private void ResetTriggers()
    {
        m_animator.ResetTrigger(NORMAL);
        m_animator.ResetTrigger(FEAR);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Requires seesaw to be assigned, since its middle supplies the position.
        if (collision.transform.CompareTag("Stage"))
        {
            transform.position = seesaw.seesawMiddle.position;
        }
    }
}
