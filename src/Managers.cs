using UnityEngine;

/// <summary>
/// Gives every script the scene's managers, which sit on this component's GameObject.
/// </summary>
public class Managers : MonoBehaviour
{
	public static SSceneManager sceneManager;
	public static RoadManager roadManager;
	public static LevelManager levelManager;
	public static SoundManager soundManager;

	private void Awake()
	{
		sceneManager = GetComponent<SSceneManager>();
		roadManager = GetComponent<RoadManager>();
		levelManager = GetComponent<LevelManager>();
		soundManager = GetComponent<SoundManager>();
	}
}
