/*
 * Runs one game scene. Start plays looping background sound and music, spawns one player per
 * configured player, each with its own gamepad and an on-screen indicator, and after three seconds
 * starts the countdown. When the countdown ends, the indicators are removed and bigG starts.
 * Later, BigGDying hides the game UI, kills every sector and zooms the camera, and GameOver stops
 * all sound, hides the players and the map, shows the game over canvas with the count and disables
 * this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    public GameObject map;
    public BigGController bigG;

    public GameObject gameCanvas;
    public CountDownBehaviour countDownCanvas;
    public GameOverCanvasBehaviour gameOverCanvas;

    public Animator cameraAnimator;
    public SpriteRenderer tutorialImage;

    public GameObject[] playersPrefabs;
    public GameObject[] playerIndicators;
    public Transform[] playersSpanws;

    SectorBehaviour[] sectors;

    void Start()
    {
        AudioController.Instance.Play("SoundEffects/Background/BG", AudioController.SoundType.SoundEffect2D, 0.1f, true);

        AudioController.Instance.ChangeVolume(AudioController.SoundType.Music, 0.1f);
        AudioController.Instance.Play("SoundEffects/Music/Unhealthy_Heart", AudioController.SoundType.Music, 0.1f, true);

        // spawn players
        var indicators = new List<GameObject>();
        // Prefabs, indicators and spawn points share index i, so each array needs at least
        // numOfPlayers entries; player i reads gamepad i + 1.
        for (int i = 0; i < GameManager.instance.numOfPlayers; i++)
        {
            var player = Instantiate(playersPrefabs[i]);
            player.transform.position = playersSpanws[i].position;
            var movement = player.GetComponent<PlayerMovementBehaviour>();
            movement.playerIndex = (PlayerIndex)i;
            InputSystem.Controls.Add(movement.playerIndex, new GamePad1((XboxCtrlrInput.XboxController)(i + 1)));

            var indicator = Instantiate(playerIndicators[i]);
            indicator.transform.SetParent(gameCanvas.transform, false);
            indicator.GetComponent<PlayerIndicatorBehaviour>().playerToFollow = player.transform;

            indicators.Add(indicator);
        }

        sectors = FindObjectsOfType<SectorBehaviour>();

        // The tutorial image fades only once numOfLanches is above 1 at the start of a wave.
        bigG.onWaveStart += () =>
        {
            if(bigG.numOfLanches > 1)
            {
                StartCoroutine(ImageFade());
            }

        };

        // Indicators stay on screen through the wait and the countdown and are removed only when
        // the game starts.
        StartCoroutine(wait(3, ()=> {
            countDownCanvas.StartCounting(() => {
                foreach (var indicator in indicators)
                {
                    Destroy(indicator);
                }
                bigG.StartGame();
            });
        }));
    }
    
    private void OnDisable()
    {
        AudioController.Instance.StopEverything();
    }

    private IEnumerator ImageFade()
    {
        var time = 0f;
        while (time < 0.5f)
        {
            time += Time.deltaTime;
            var c = tutorialImage.color;
            // Alpha goes from 1 to 0 over half a second: at 0.25 s, time * 2 is 0.5, so alpha is
            // 0.5.
            c.a = Mathf.Lerp(1, 0, time * 2);
            tutorialImage.color = c;
            yield return null;
        }
        tutorialImage.gameObject.SetActive(false);
    }

    IEnumerator wait(float time, Action onWaitEnd)
    {
        yield return new WaitForSeconds(time);
        onWaitEnd.Invoke();
    }

    public void BigGDying()
    {
        gameCanvas.SetActive(false);
        // Kill sectors
        foreach (var item in sectors)
        {
            item.KillSector(true);
        }
        cameraAnimator.SetTrigger("ZoomBigG");
    }

    public void GameOver(int numOfLanches)
    {
        AudioController.Instance.StopAllSounds();

        // Players are found here by tag, not through the instances that Start created.
        var playersGameObjects = GameObject.FindGameObjectsWithTag("Player");
        foreach (var item in playersGameObjects)
        {
            item.SetActive(false);
        }
        map.SetActive(false);

        // activate game over canvas
        gameOverCanvas.ShowGameOver(numOfLanches);

        // Desactivate this gameobject
        gameObject.SetActive(false);
    }

    public void GoToMenu()
    {
        SceneManager.LoadScene(GameManager.instance.scenesNames[Scenes.MainMenu]);
    }

}
