/*
 * Loads the game scene in the background on start, but holds it back until the first controller
 * presses Start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using XboxCtrlrInput;

public class LoadSceneBehaviour : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(Load());
    }

    IEnumerator Load()
    {
        AsyncOperation async = SceneManager.LoadSceneAsync(GameManager.instance.scenesNames[Scenes.Game]);
        // Without this, the scene would switch in as soon as loading finished.
        async.allowSceneActivation = false;

        bool pass = true;
        while (pass)
        {
            if (XCI.GetButtonDown(XboxButton.Start, XboxController.First))
            {
                pass = false;
            }

            // Waits a frame so the button is checked once per frame.
            yield return null;
        }

        async.allowSceneActivation = true;
    }
}
