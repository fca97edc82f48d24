/*
 * Makes the sector's sprites pulse while its puzzles run by driving the _FlashAmount shader value
 * on each sprite's material. The sector's running-state callback starts or stops two coroutines.
 * One fades the flash value up and back down every blinkRate seconds. The other rewrites blinkRate
 * as sector life drops, so blinking speeds up as the sector weakens. blinkRate is the state they
 * share, and the fader reads it every frame.
 */
using System.Collections;
using UnityEngine;

public class PuzzleDamageBlinkBehaviour : MonoBehaviour
{
    private const string SHADER_FLASH_AMOUNT = "_FlashAmount";

    public float normalAmount = 0;
    public float flashAmount = .5f;
    public float blinkLerpTime = .1f;
    public float blinkRate = 1;
    public SpriteRenderer[] spritesToFlash;

    [SerializeField]
    public SectorBehaviour m_sector;

    private Coroutine m_blinkRotine;
    private Coroutine m_lifeCheckRotine;

    private void Awake()
    {
        // m_sector must be assigned in the Inspector before Awake runs, or this subscription
        // throws a NullReferenceException.
        m_sector.callback_OnRunningStateChanged += OnRunningStateChanged;
    }

    public void StartBlink()
    {
        // Stopping both coroutines first keeps a repeated start from running two faders at once.
        StopAllCoroutines();
        m_blinkRotine = StartCoroutine(blink());
        m_lifeCheckRotine = StartCoroutine(lifeCheck());
    }

    public void StopBlink()
    {
        // Resetting every material to normalAmount means no sprite is left partway through a
        // flash.
        StopAllCoroutines();
        for (int i = 0; i < spritesToFlash.Length; i++)
        {
            spritesToFlash[i].material.SetFloat(SHADER_FLASH_AMOUNT, normalAmount);
        }
    }

    private void OnRunningStateChanged(bool running)
    {
        if (running)
        {
            StartBlink();
        }
        else
        {
            StopBlink();
        }
    }

    private IEnumerator blink()
    {
        float time = 0;
        // This is computed once per StartBlink, and Mathf.Lerp clamps its factor to 0..1. With
        // blinkLerpTime .1, the factor is .5 after .05 s, which gives .25 for the default amounts
        // 0 and .5.
        float timeCorrection = 1 / blinkLerpTime;

        while (true)
        {
            time += Time.deltaTime;
            // blinkRate is read every frame, so a change made by lifeCheck applies to the wait
            // already under way.
            if (time >= blinkRate)
            {
                time = 0;

                while (time <= blinkLerpTime)
                {
                    time += Time.deltaTime;
                    for (int i = 0; i < spritesToFlash.Length; i++)
                    {
                        spritesToFlash[i].material.SetFloat(SHADER_FLASH_AMOUNT, Mathf.Lerp(normalAmount, flashAmount, time * timeCorrection));
                    }
                    yield return null;
                }

                time = 0;
                while (time <= blinkLerpTime)
                {
                    time += Time.deltaTime;
                    for (int i = 0; i < spritesToFlash.Length; i++)
                    {
                        spritesToFlash[i].material.SetFloat(SHADER_FLASH_AMOUNT, Mathf.Lerp(flashAmount, normalAmount, time * timeCorrection));
                    }
                    yield return null;
                }

                time = 0;
            }
            yield return null;
        }
    }

    private IEnumerator lifeCheck()
    {
        float lastLife = -1;

        while (true)
        {
            float life = m_sector.SectorLife;
            // lastLife starts at -1, below any life the bar can hold, so the first frame always
            // sets blinkRate.
            if (lastLife != m_sector.SectorLife)
            {
                // Life above .5 blinks every 1 s, above .2 every .5 s, and otherwise every .02 s;
                // for example, life .3 gives .5.
                if (life > .5f)
                {
                    blinkRate = 1;
                }
                else if (life > .2f)
                {
                    blinkRate = .5f;
                }
                else
                {
                    blinkRate = .02f;
                }

                lastLife = life;
            }

            yield return null;
        }
    }
}
