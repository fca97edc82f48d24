/*
 * Runs a puzzle that all players solve by standing on check-in buttons at the same time. Start
 * registers the puzzle with its sector and marks it done, so nothing happens until OnFoodEaten
 * clears that flag. While the puzzle is not done, Update drains sector life every frame. It also
 * enables the buttons only while bigGController reports at most one running puzzle. Buttons report
 * through SetPlayerOnButton, and once the registered count reaches GameManager's numOfPlayers,
 * OnPuzzleEnd marks the puzzle done, notifies the sector and shows the info text.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheckInRoomBehaviour : MonoBehaviour, IPuzzle
{
    #region Variables
        
    /// <summary>
    /// Sector life lost per second while the puzzle is not done; Update scales it by
    /// Time.deltaTime.
    /// </summary>
    [SerializeField]
    private float                           m_damagePerSecond;
    private bool                            m_isPuzzleDone;
    [SerializeField]
    private SectorBehaviour                 m_sector;
        
    public InformativeTextBehaviour         infoTextBehaviour;
    public Animator                         animator;
    public BigGController                   bigGController;

    private bool                            m_isPuzzleActive;

    [SerializeField]
    private CheckInButtonBehaviour[]        m_buttons;
    /// <summary>
    /// Players currently on buttons; SetPlayerOnButton refuses to add a player twice, so the count
    /// matches the number of distinct players.
    /// </summary>
    private List<PlayerInteractBehaviour>   m_players = new List<PlayerInteractBehaviour>();
    #endregion

    public float DamagePerSecond
    {
        get { return m_damagePerSecond; }
        set { m_damagePerSecond = value; }
    }

    public bool IsPuzzleDone
    {
        get { return m_isPuzzleDone; }
    }

    public SectorBehaviour Sector
    {
        get { return m_sector; }
        set { m_sector = value; }
    }

    public bool IsPuzzleActive { get { return m_isPuzzleActive; } }
       

    void Start()
    {
        m_sector.puzzles.Add(this);
        // When the sector dies, the buttons are hidden, the Die animation is triggered and the
        // alarm passed in is switched off.
        m_sector.callback_OnDie += delegate(System.Collections.Generic.List<IPuzzle> puzzles, AlarmBehaviour alarm)
        {
            Die();
            alarm.SetAlarmOn(false);
        };

        // Starting as done keeps Update from draining life or activating buttons until
        // OnFoodEaten.
        m_isPuzzleDone = true;

        for(int i = 0; i < m_buttons.Length; ++i)
        {
            // Only the first numOfPlayers buttons are shown; with 2 players and 4 buttons, indices
            // 0 and 1 are enabled.
            m_buttons[i].SetEnabled(i < GameManager.instance.numOfPlayers);
            m_buttons[i].SetActiveButton(false, false);
        }
    }

    #region ExternCallbacks
    
    public void Die ()
    {
        for (int i = 0; i < m_buttons.Length; ++i)
        {
            m_buttons[i].SetEnabled(false);
        }

        animator.SetTrigger("Die");
    }

    public void OnFoodEaten()
    {
        m_isPuzzleDone = false;
        // Clearing the active flag lets Update reactivate the buttons on a following frame once
        // few enough puzzles are running.
        m_isPuzzleActive = false;

        m_players.Clear();
        for(int i = 0; i < GameManager.instance.numOfPlayers && i < m_buttons.Length; ++i)
        {
            m_buttons[i].OnFoodEaten();
        }

        infoTextBehaviour.Exit();
    }

    public void StartPuzzle (PlayerInteractBehaviour player)
    {
    }

    #endregion


    /// <summary>
    /// Returns true only when the list changes: a new player is added, or a listed player is
    /// removed. The completion check runs on every call; with 2 players, the second landing raises
    /// Count to 2 and ends the puzzle.
    /// </summary>
    public bool SetPlayerOnButton (int buttonIndex, bool onButton, PlayerInteractBehaviour player)
    {
        bool result = false;
        if(onButton && !m_players.Contains(player))
        {
            m_players.Add(player);
            result = true;
        }
        else if(!onButton && m_players.Contains(player))
        {
            m_players.Remove(player);
            result = true;
        }

        if(m_players.Count >= GameManager.instance.numOfPlayers)
        {
            OnPuzzleEnd();
        }

        return result;
    }

    private void OnPuzzleEnd ()
    {
        m_isPuzzleDone = true;
        // Passing true for platforms keeps the enabled buttons solid after completion, and
        // deactivating also empties m_players.
        SetPuzzleActive(false, true);

        m_sector.OnPuzzleEnded();
        infoTextBehaviour.Enter();
    }

    /// <summary>
    /// Activation reaches only the buttons of actual players. Deactivation covers every button and
    /// clears the player list, so stale entries cannot count toward a later completion.
    /// </summary>
    void SetPuzzleActive (bool active, bool plataformActive)
    {
        if (active)
        {
            for (int i = 0; i < m_buttons.Length && i < GameManager.instance.numOfPlayers; i++)
            {
                m_buttons[i].SetActiveButton(true, plataformActive);
            }
        }
        else
        {
            for (int i = 0; i < m_buttons.Length; i++)
            {
                m_buttons[i].SetActiveButton(false, plataformActive);
            }
            m_players.Clear();
        }

        m_isPuzzleActive = active;
    }

    void Update()
    {
        if (!IsPuzzleDone)
        {
            m_sector.SectorLife -= m_damagePerSecond * Time.deltaTime;

            if (!m_isPuzzleActive && bigGController.NumOfPuzzlesRunning <= 1)
            {
                SetPuzzleActive(true, true);
            }
            else if (m_isPuzzleActive && bigGController.NumOfPuzzlesRunning > 1)
            {
                // Deactivating this way also turns platform colliders off while other puzzles are
                // running.
                SetPuzzleActive(false, false);
            }
        }
    }
}
