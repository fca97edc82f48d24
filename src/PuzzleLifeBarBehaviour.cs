/*
 * Draws a 0..1 life value as a bar scaled along x, with a percentage number placed at the bar's
 * right edge. The bar is redrawn only when the value changes. The number's Beat animation is
 * switched on while the value keeps changing.
 */
using UnityEngine;
using UnityEngine.UI;

public class PuzzleLifeBarBehaviour : MonoBehaviour
{
    private readonly int BEAT = Animator.StringToHash("Beat");

    [SerializeField]
    private float m_life = 1;
    public Animator numberAnimator;
    public SpriteRenderer lifeBar;
    public GameObject number;
    private float m_lastLife = -1;
    public Text txt_number;

    private float m_timer = 0;

    public float Life
    {
        get
        {
            return m_life;
        }
        set
        {
            // Out-of-range values are clamped, so 1.4 is stored as 1 and -0.2 as 0.
            m_life = value;
            if (m_life < 0)
            {
                m_life = 0;
            }

            if (m_life > 1)
            {
                m_life = 1;
            }
        }
    }

    private void Update()
    {
        m_timer += Time.deltaTime;
        if (m_timer >= .3f)
        {
            // Every .3 s, Beat is set true only if life has moved since the redraw of the previous
            // frame.
            numberAnimator.SetBool(BEAT, !(m_lastLife == m_life));
            m_timer = 0;
        }

        if (m_lastLife == m_life)
        {
            return;
        }

        lifeBar.transform.localScale = new Vector3(m_life, lifeBar.transform.localScale.y, lifeBar.transform.localScale.z);
        number.transform.position = new Vector3(lifeBar.bounds.size.x + lifeBar.transform.position.x, lifeBar.transform.position.y, number.transform.position.z);
        // The value is truncated, not rounded, so .456 shows 45.
        txt_number.text = ((int) (m_life * 100)).ToString();
        m_lastLife = m_life;
    }

    public void SetActive(bool active)
    {
        txt_number.gameObject.SetActive(active);
        this.enabled = active;
    }
}
