using UnityEngine;

/// <summary>
/// Holds the shop's pages for characters, roads and trails, and how many items fit on a page.
/// </summary>
public class ShopManager : MonoBehaviour
{
	public RectTransform[] charPageRectTransforms;
	public RectTransform[] roadPageRectTransforms;
	public RectTransform[] trailPageRectTransforms;

	public int itemPerPage;
}
