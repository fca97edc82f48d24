/*
 * Wraps one Xbox controller and forwards button-down and stick queries to XCI for that pad. Each
 * stick is returned as a Vector2 of its X and Y axes.
 */
using UnityEngine;
using XboxCtrlrInput;

/// <summary>
/// One Xbox pad, read through XCI.
/// </summary>
public class GamePad1
{
    private XboxController m_controller;

    public GamePad1(XboxController controller)
    {
        m_controller = controller;
    }

    public bool GetButtonDown(XboxButton button)
    {
        return XCI.GetButtonDown(button, m_controller);
    }

    public Vector2 LeftAnalogic()
    {
        return new Vector2(XCI.GetAxis(XboxAxis.LeftStickX, m_controller), XCI.GetAxis(XboxAxis.LeftStickY, m_controller));
    }

    public Vector2 RightAnalogic()
    {
        return new Vector2(XCI.GetAxis(XboxAxis.RightStickX, m_controller), XCI.GetAxis(XboxAxis.RightStickY, m_controller));
    }
}
