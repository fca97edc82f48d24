// Small working replacement of the XboxCtrlrInput gamepad library; not the real library.
// It reads the engine's Input:
// - a button is the key "Joystick<N>Button<M>" for pad N (1 to 4), or "JoystickButton<M>" for any pad,
//   where M is the button's number in XboxButton;
// - a stick axis is the axis "Joystick<N><XboxAxis>", e.g. "Joystick1LeftStickX", from -1 to 1.
using UnityEngine;

namespace XboxCtrlrInput
{
    public enum XboxButton { A = 0, B = 1, X = 2, Y = 3, Back = 6, Start = 7 }

    public enum XboxController { Any = 0, First = 1, Second = 2, Third = 3, Fourth = 4 }

    public enum XboxAxis { LeftStickX, LeftStickY, RightStickX, RightStickY }

    public static class XCI
    {
        public static bool GetButtonDown(XboxButton button, XboxController controller = XboxController.Any) =>
            Input.GetKeyDown(controller == XboxController.Any
                ? "JoystickButton" + (int)button
                : "Joystick" + (int)controller + "Button" + (int)button);

        public static float GetAxis(XboxAxis axis, XboxController controller) =>
            Input.GetAxis("Joystick" + (int)controller + axis);
    }
}
