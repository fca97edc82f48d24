using System.Collections.Generic;
using UnityEngine;
using XboxCtrlrInput;

/// <summary>
/// Maps each player to the pad that GameController gave it. A player without a pad reads nothing.
/// </summary>
public static class InputSystem
{
    public static Dictionary<PlayerIndex, GamePad1> Controls = new Dictionary<PlayerIndex, GamePad1>();

    public static bool GamePadButtonDown(XboxButton button, PlayerIndex player)
    {
        return Controls.ContainsKey(player) && Controls[player].GetButtonDown(button);
    }

    public static bool AnyGamePadButtonDown(XboxButton button)
    {
        return XCI.GetButtonDown(button, XboxController.Any);
    }

    public static Vector2 LeftAnalogic(PlayerIndex player)
    {
        return Controls.ContainsKey(player) ? Controls[player].LeftAnalogic() : Vector2.zero;
    }

    public static Vector2 RightAnalogic(PlayerIndex player)
    {
        return Controls.ContainsKey(player) ? Controls[player].RightAnalogic() : Vector2.zero;
    }
}
