/*
 * Drives a siren made of one looping sound and two Animator triggers, switched through SetAlarmOn,
 * which ignores requests that match the current state.
 */
using UnityEngine;

public class AlarmBehaviour : MonoBehaviour
{
    private readonly int ON = Animator.StringToHash("On");
    private readonly int OFF = Animator.StringToHash("Off");
    private Animator m_animator;


    private AudioClip woop;
    private bool m_active;

    void Awake()
    {
        m_animator = GetComponent<Animator>();
        woop = Resources.Load<AudioClip>("SoundEffects/Siren/Woop");
        m_active = false;
    }

    public void SetAlarmOn(bool active)
    {
        // Repeated calls with the same value return here, so the looping clip is never started
        // twice.
        if (active == m_active)
        {
            return;
        }

        // Both triggers are cleared first, so a trigger still pending from an earlier switch
        // cannot fire after the new one.
        m_animator.ResetTrigger(ON);
        m_animator.ResetTrigger(OFF);

        if (active)
        {
            AudioController.Instance.Play(woop, AudioController.SoundType.SoundEffect2D, 0.03f, true);
            m_animator.SetTrigger(ON);
        }
        else
        {
            AudioController.Instance.StopSound(woop);
            m_animator.SetTrigger(OFF);
        }

        m_active = active;
    }
}
