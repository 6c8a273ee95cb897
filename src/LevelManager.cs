using UnityEngine;

/// <summary>
/// Holds the level's state: whether it is finished, the attempt count and the finish text.
/// </summary>
public class LevelManager : MonoBehaviour
{
	public static bool finished;
	public static int attempt;

	public Animator finishTextAnim;

	private void Awake()
	{
		attempt = PlayerPrefs.GetInt("Attempt");
	}
}
