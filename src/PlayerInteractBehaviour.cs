using UnityEngine;
using XboxCtrlrInput;

/// <summary>
/// X on the player's pad starts the puzzle the player stands at, or else picks up the item there.
/// </summary>
public class PlayerInteractBehaviour : MonoBehaviour
{
    public PlayerMovementBehaviour movement;
    public ICollectble currentCollectble;
    public IPuzzle currentPuzzle;
    public bool CanInteract = true;
    public bool CanMove = true;

    /// <summary>
    /// The movement's index, the one GameController sets.
    /// </summary>
    public PlayerIndex playerIndex
    {
        get { return movement.playerIndex; }
    }

    public void OnDropItem()
    {
        currentCollectble = null;
    }

    private void Update()
    {
        if (!CanInteract || !InputSystem.GamePadButtonDown(XboxButton.X, playerIndex))
        {
            return;
        }

        if (currentPuzzle != null)
        {
            currentPuzzle.StartPuzzle(this);
        }
        else if (currentCollectble != null && !currentCollectble.IsBeingHeld)
        {
            currentCollectble.OnCollect(this);
        }
    }
}
