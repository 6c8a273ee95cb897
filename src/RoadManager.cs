using UnityEngine;

/// <summary>
/// Holds the road's lanes and destination, and puts the chosen skin on the road.
/// </summary>
public class RoadManager : MonoBehaviour
{
	public static int laneCount;
	public static float destinationZPos;

	/// <summary>
	/// The spacing between lanes, indexed by laneCount - 2.
	/// </summary>
	public float[] laneDistances;

	public Material roadMaterial;
	public Texture2D[] roadTextures;

	public void ChangeSkin(int index)
	{
		// This changes the shared road material, so every road piece updates at once.
		roadMaterial.mainTexture = roadTextures[index];
	}
}
