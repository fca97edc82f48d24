using UnityEngine;

// Basically it's to maintain the pixel's aspect ratio in any display.
// This way we can keep a 2D game response and clear

public class ResizeCamera : MonoBehaviour
{
    public float TARGET_WIDTH = 1280.0f;
    public float TARGET_HEIGHT = 720.0f;
    public int PIXELS_TO_UNITS = 19;

    void Start()
    {
        float targetAspect = TARGET_WIDTH / TARGET_HEIGHT;
        float windowaspect = (float)Screen.width / Screen.height;

        // A wider or equal window keeps the target height. A narrower one raises the size so the
        // target width still fits: 1280/19/4 = 9.47 units at 720 px, times
        // targetAspect/windowaspect.
        if (windowaspect >= targetAspect)
        {
            Camera.main.orthographicSize = TARGET_HEIGHT / 4 / PIXELS_TO_UNITS;
        }
        else
        {
            float constantWidthSize = targetAspect / windowaspect;
            Camera.main.orthographicSize = TARGET_HEIGHT / 4 / PIXELS_TO_UNITS * constantWidthSize;
        }
    }
}
