/*
 * Runs a countdown in which each end of the animation lowers the number on every label by one. At
 * zero it runs the caller's callback and destroys the object. StartCounting must come first to
 * store the callback and show the object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CountDownBehaviour : MonoBehaviour {

    public AnimationDelegateBehaviour animator;
    public Text[] lbl_numbers;
    public int countFrom;

    Action m_callbackOnCountEnd;

    private void Awake()
    {
        // This takes over the animation's first callback slot, so OnAnimationEnd runs each time
        // that animation ends.
        animator.callbacks[0] = OnAnimationEnd;
    }

    public void StartCounting(Action callbackOnCountEnd)
    {
        m_callbackOnCountEnd = callbackOnCountEnd;
        SetLabelText(countFrom.ToString());
        gameObject.SetActive(true);
    }

    private void OnAnimationEnd()
    {
        countFrom--;
        // With countFrom 3 the labels read 3, 2 and 1, and the third animation end fires the
        // callback; a start of 1 or less ends on the first.
        if (countFrom <= 0)
        {
            m_callbackOnCountEnd.Invoke();
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
        else
        {
            SetLabelText(countFrom.ToString());
        }
    }

    private void SetLabelText(string text)
    {
        for (int i = 0; i < lbl_numbers.Length; i++)
        {
            lbl_numbers[i].text = text;
        }
    }

}
