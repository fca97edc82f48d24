/*
 * Keeps one GameManager across scene loads, holding the player count, the difficulty and the scene
 * names keyed by Scenes. The instance property finds one in the scene or creates it, and Escape
 * loads the main menu from any scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public class GameManager : MonoBehaviour
{
	private static GameManager m_instance;

	public Dictionary<Scenes, string> scenesNames;

    public int numOfPlayers;
    public Difficulty difficulty;

	public GameManager()
	{
		scenesNames = new Dictionary<Scenes, string>();
		scenesNames.Add(Scenes.MainMenu, "Scene_Menu");
        scenesNames.Add(Scenes.Game, "Scene_Game");
        scenesNames.Add(Scenes.Load, "Load");
	}

	public static GameManager instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = FindObjectOfType<GameManager>();
				// if not found object, create one
				if (m_instance == null)
				{
					m_instance = new GameObject("_GameManager").AddComponent<GameManager>();
				}
			}
			return m_instance;
		}
	}

	private void Awake()
	{
		// When more than one GameManager exists, this copy destroys its object; otherwise the
		// object is kept across scene loads.
		if (FindObjectsOfType<GameManager>().Length > 1)
		{
			Destroy(gameObject);
		}
		else
		{
			DontDestroyOnLoad(gameObject);
		}
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			SceneManager.LoadScene(scenesNames[Scenes.MainMenu]);
		}
	}
}
