/*
 * The base class for the game's managers, which also serves as a persistent locator: the first
 * instance survives scene loads and publishes the manager components on its own GameObject through
 * static properties, while later duplicates destroy themselves. Subclasses react to scene loads
 * and unloads by overriding the virtual handlers that OnEnable subscribes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Manager : MonoBehaviour
{
	private static Manager instance;

	public static UIManager UI { get; private set; }
	public static InputManager InputInfo { get; private set; }
	public static GameManager Game { get; private set; }
	public static FileManager Files { get; private set; }
	public static AudioManager Audio { get; private set; }
	public static DialogueManager Dialogue { get; private set; }
	
	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else if (instance != this)
		{
			Destroy(gameObject);
			return;
		}

		UI = GetComponent<UIManager>();
		InputInfo = GetComponent<InputManager>();
		Game = GetComponent<GameManager>();
		Files = GetComponent<FileManager>();
		Audio = GetComponent<AudioManager>();
		Dialogue = GetComponent<DialogueManager>();
	}

	protected virtual void OnEnable()
	{
		SceneManager.sceneLoaded += OnLevelFinishedLoading;
		SceneManager.sceneUnloaded += OnLevelFinishedUnloading;
	}

	protected virtual void OnDisable()
	{
		SceneManager.sceneLoaded -= OnLevelFinishedLoading;
		SceneManager.sceneUnloaded -= OnLevelFinishedUnloading;
	}

	protected virtual void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
	{
	}

	protected virtual void OnLevelFinishedUnloading(Scene scene)
	{
	}

	// Utility functions
	
	public static int RandomIntFromRange(Vector2 range)
	{
		// Both bounds are truncated to int and the upper one is exclusive, so a range of (2, 5)
		// yields 2, 3 or 4.
		return Random.Range((int)range.x, (int)range.y);
	}

	public static float RandomFloatFromRange(Vector2 range)
	{
		// The float overload can return either bound.
		return Random.Range(range.x, range.y);
	}
}
