/*
 * Runs a wall that blocks a sector until players break it with three hits. Appear shows the wall
 * with full life and all damage globes. Each new player collision costs one life, hides a group of
 * globes, spawns a particle at the contact point and briefly tints the sprites; at zero life the
 * wall plays its Exit animation. Touches from the same player are debounced with two timed stages,
 * so contact jitter and lingering do not count as extra hits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FatWallBehaviour : MonoBehaviour
{
    /// <summary>
    /// A light red tint (green and blue at 129/255) applied to the renderers for 0.1 seconds per
    /// hit.
    /// </summary>
    private static readonly Color DamageColor = new Color(255f / 255f, 129f / 255f, 129f / 255f);

    public Animator		animator;
    public Collider2D	collider;
    public GameObject   particlePrefab;

    public float        particleLifeTime = 2;

    public float        exitWait = 0.1f;
    public float        damageCooldown = 0.3f;

    /// <summary>
    /// Counts down from maxLife; SetActiveGlobes handles the values 3, 2 and 1.
    /// </summary>
    private int			life = 3;
    private int			maxLife = 3;
    private bool        m_active;
    
    /// <summary>
    /// Pending exit timers, one per player; a player listed here left recently, and touching again
    /// within exitWait counts as the same contact.
    /// </summary>
    private Dictionary<PlayerInteractBehaviour, Coroutine>  playersExitWait = new Dictionary<PlayerInteractBehaviour, Coroutine>();
    /// <summary>
    /// Players who have already dealt a hit and cannot deal another until their cooldown ends.
    /// </summary>
    private List<PlayerInteractBehaviour> playersOnCooldown = new List<PlayerInteractBehaviour>();

    public GameObject[] firstDamage;
    public GameObject[] secondDamage;

    public SpriteRenderer[]   renderers;
    private Coroutine   m_damageFlashCorotine;

    public void Appear ()
    {
        // The early return keeps a wall that is already up from having its life reset.
        if (m_active) return;

        gameObject.SetActive(true);
        collider.enabled = true;
        life = maxLife;
        m_active = true;
        SetActiveGlobes();

        animator.SetTrigger("Enter");
    }

    public void Disappear ()
    {
        // Clearing a pending Enter trigger keeps it from firing after Exit, for example when
        // Disappear follows Appear in the same frame.
        animator.ResetTrigger("Enter");
        this.collider.enabled = false;
        m_active = false;
        animator.SetTrigger("Exit");
    }

    public void OnExitAnimationEnd ()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Life 3 shows both globe groups, 2 hides firstDamage, and 1 also hides secondDamage; any
    /// other value changes nothing.
    /// </summary>
    void SetActiveGlobes ()
    {
        switch (life)
        {
        case 3:
            for (int i = 0; i < firstDamage.Length; i++)
            {
                firstDamage[i].SetActive(true);
            }

            for (int i = 0; i < secondDamage.Length; i++)
            {
                secondDamage[i].SetActive(true);
            }
                
            break;

        case 2:
            for (int i = 0; i < firstDamage.Length; i++)
            {
                firstDamage[i].SetActive(false);
            }

            break;

        case 1:
            for (int i = 0; i < secondDamage.Length; i++)
            {
                secondDamage[i].SetActive(false);
            }

            break;
        }
    }

    void SpawnParticle (Vector3 pos)
    {
        GameObject  obj = Instantiate(particlePrefab, pos, Quaternion.identity);
        Destroy(obj, particleLifeTime);
    }

    private void ShowDamageFlash()
    {
        // A hit during a running flash does not restart or extend it.
        if (m_damageFlashCorotine != null) return;

        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].color = DamageColor;
        }

        m_damageFlashCorotine = StartCoroutine(Wait(0.1f, () =>
        {                                   
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].color = Color.white;
            }
            
            m_damageFlashCorotine = null;
        }));
    }

    void OnCollisionEnter2D (Collision2D collision)
    {
        PlayerInteractBehaviour player = collision.gameObject.GetComponent<PlayerInteractBehaviour>();
        if (player != null)
        {
            // Touching again during exitWait cancels the pending exit and deals no damage, and the
            // player stays on cooldown.
            if (playersExitWait.ContainsKey(player))
            {
                StopCoroutine(playersExitWait[player]);
                playersExitWait.Remove(player);
            }
            else if (!playersOnCooldown.Contains(player))
            {
                playersOnCooldown.Add(player);
                --life;
                SetActiveGlobes();

                SpawnParticle(collision.contacts[0].point);
                ShowDamageFlash();

                if (life <= 0)
                {
                    Disappear();
                }
            }
        }
    }

    void OnCollisionExit2D (Collision2D collision)
    {
        PlayerInteractBehaviour player = collision.gameObject.GetComponent<PlayerInteractBehaviour>();
        if (player != null && !playersExitWait.ContainsKey(player))
        {
            // There are two stages: after exitWait the exit entry is removed, then after
            // damageCooldown the cooldown entry is removed. With the defaults, a player can damage
            // the wall again 0.4 seconds after leaving it.
            playersExitWait.Add(player, StartCoroutine(Wait(exitWait, () =>
            {
                StartCoroutine(Wait(damageCooldown, () =>
                {
                    playersOnCooldown.Remove(player);
                }));

                playersExitWait.Remove(player);
            })));
        }
    }

    private IEnumerator Wait(float time, Action onWaitEnd)
    {
        yield return new WaitForSeconds(time);
        onWaitEnd();
    }
}
