using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts the run when the scene starts, and shows the score and the game-over percentage.
/// </summary>
public class SSceneManager : MonoBehaviour
{
	public static string gameState;
	public static bool revived;

	public SCharacterManager characterManager;

	public Text scoreText;
	public Text gameOverText;

	private void Start()
	{
		gameState = "Scene";
		characterManager.Init();
	}

	public void UpdateScore()
	{
		// Lane 0's share of the start-to-destination distance, measured as completedPercentage is.
		float startZ = characterManager.startPosTransform.position.z;
		scoreText.text = Mathf.FloorToInt((characterManager.rigidBodies[0].transform.position.z - startZ)
			/ (RoadManager.destinationZPos - startZ) * 100f).ToString() + "%";
	}

	public void LoadGameOver()
	{
		gameOverText.text = SCharacterManager.completedPercentage.ToString() + "%";
	}
}
