/*
 * Plays a damage animation and reports two points in it. OnShakeTime shakes the camera and runs
 * the first callback, and OnAnimationEnd destroys the object and runs the second. ShowAnimation
 * must come first to store them, and either may be null.
 */
using System;
using UnityEngine;

public class DamageFeedbackBehaviour : MonoBehaviour {

    Action m_onShakeTime;
    Action m_onAnimationEnd;

    public void ShowAnimation(Action onShakeTime, Action onAnimationEnd)
    {
        m_onShakeTime = onShakeTime;
        m_onAnimationEnd = onAnimationEnd;
        gameObject.SetActive(true);
    }

    public void OnShakeTime()
    {
        FindObjectOfType<CameraShakeBehaviour>().StartShake();
        if (m_onShakeTime != null)
        {
            m_onShakeTime();
        }
    }

    public void OnAnimationEnd()
    {
        Destroy(gameObject);
        if (m_onAnimationEnd != null)
        {
            m_onAnimationEnd();
        }
    }
}
