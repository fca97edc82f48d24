/*
 * Tracks one sector's life, which is stored in its PuzzleLifeBarBehaviour, and the puzzles
 * registered with the sector. Eating food restarts every puzzle, sounds the alarm and starts a
 * watcher that waits until all puzzles end or life runs out. Puzzles report their end and restart;
 * these reports switch the alarm and pass the running state to subscribers. When life falls to .01
 * or below, the sector is killed once, optionally after a damage animation, and death subscribers
 * receive the puzzle list and the alarm.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SectorBehaviour : MonoBehaviour
{
    public Action<List<IPuzzle>, AlarmBehaviour> callback_OnDie;
    public Action<bool> callback_OnRunningStateChanged;

    public int sectorIndex;
    [SerializeField]
    private PuzzleLifeBarBehaviour m_lifeBar;
    private bool m_isDead = false;

    public List<IPuzzle> puzzles;
    public AlarmBehaviour alarm;
    [SerializeField]
    private DamageFeedbackBehaviour m_damageFeedback;
    [SerializeField]
    private int m_numOfPuzzlesEnded;
    private Coroutine m_deathWatchRoutine;

    private AudioClip goreSE;

    public float SectorLife
    {
        get
        {
            return m_lifeBar.Life;
        }
        set
        {
            m_lifeBar.Life = value;
        }
    }

    public bool IsAlive
    {
        get
        {
            // The threshold is .01 rather than 0, so a life of .005 already counts as dead.
            return SectorLife > 0.01f;
        }
    }

    public bool ArePuzzlesRunning
    {
        get
        {
            if (!IsAlive)
            {
                return false;
            }

            // With no puzzles registered, 0 < 0 is false, so the puzzles never count as running.
            return m_numOfPuzzlesEnded < puzzles.Count;
        }
    }

    private void Awake()
    {
        puzzles = new List<IPuzzle>();
        goreSE = Resources.Load<AudioClip>("SoundEffects/Explosion/Gore");
        m_isDead = false;
    }

    public void OnFoodEaten()
    {
        m_numOfPuzzlesEnded = 0;
        foreach (IPuzzle puzzle in puzzles)
        {
            puzzle.OnFoodEaten();
        }

        alarm.SetAlarmOn(true);
        // Any watcher left from an earlier meal is stopped, so only one runs at a time.
        if (m_deathWatchRoutine != null)
        {
            StopCoroutine(m_deathWatchRoutine);
        }
        m_deathWatchRoutine = StartCoroutine(deathWatch());

        if (callback_OnRunningStateChanged != null)
        {
            foreach (var d in callback_OnRunningStateChanged.GetInvocationList())
            {
                d.DynamicInvoke(true);
            }
        }
    }

    public void OnPuzzleEnded()
    {
        m_numOfPuzzlesEnded++;
        if (m_numOfPuzzlesEnded >= puzzles.Count)
        {
            alarm.SetAlarmOn(false);

            if (callback_OnRunningStateChanged != null)
            {
                foreach (var d in callback_OnRunningStateChanged.GetInvocationList())
                {
                    d.DynamicInvoke(false);
                }
            }
        }
    }

    public void OnPuzzleRestarted()
    {
        // The count is clamped at 0, so restarts reported before any end cannot push it negative.
        m_numOfPuzzlesEnded--;
        if (m_numOfPuzzlesEnded < 0)
        {
            m_numOfPuzzlesEnded = 0;
        }

        if (m_numOfPuzzlesEnded < puzzles.Count)
        {
            alarm.SetAlarmOn(true);
            if (callback_OnRunningStateChanged != null)
            {
                foreach (var d in callback_OnRunningStateChanged.GetInvocationList())
                {
                    d.DynamicInvoke(true);
                }
            }
        }
    }

    public void KillSector(bool silentKill = false)
    {
        m_lifeBar.SetActive(false);
        SectorLife = 0;
        m_isDead = true;

        if (m_damageFeedback != null)
        {
            // When feedback is present, death subscribers run from the animation's callback rather
            // than immediately; silentKill skips them in both paths.
            m_damageFeedback.ShowAnimation(() =>
            {
                if (callback_OnDie != null && !silentKill)
                {
                    foreach (var d in callback_OnDie.GetInvocationList())
                    {
                        d.DynamicInvoke(puzzles, alarm);
                    }
                }
            }, null);
        }
        else if (callback_OnDie != null && !silentKill)
        {
            foreach (var d in callback_OnDie.GetInvocationList())
            {
                d.DynamicInvoke(puzzles, alarm);
            }
        }
        

        if (m_deathWatchRoutine != null)
        {
            StopCoroutine(m_deathWatchRoutine);
        }
    }

    private IEnumerator deathWatch()
    {
        // Loops until every puzzle has ended or life reaches the threshold, and only the second
        // case kills the sector.
        while (ArePuzzlesRunning)
        {
            yield return null;
        }
        // Cleared before KillSector, so its StopCoroutine check finds nothing to stop and Update
        // can act if life drops later.
        m_deathWatchRoutine = null;

        if (!IsAlive)
        {
            KillSector();
            AudioController.Instance.Play(goreSE, AudioController.SoundType.SoundEffect2D);
            yield break;
        }
    }

    private void Update()
    {
        // Update kills the sector only while no watcher is running, leaving that case to
        // deathWatch, and m_isDead limits it to a single kill.
        if (!IsAlive && !m_isDead && m_deathWatchRoutine == null)
        {
            KillSector();
        }
    }
}
