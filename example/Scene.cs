/*
 * Builds the game's scene in code: a camera, a managers object, four sets of lane parts with pads
 * and trails, the road pieces and three shop lists, each with the values the managers and
 * SCharacterManager read. Every Make call adds a component to Host's list, so the order of
 * creation is the order in which Host.StartScene runs Awake and then Start. Load returns the
 * character manager, so callers can drive and inspect the run.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lays out in code the game's scene, with every field set as the inspector would, and starts it
/// through the host as Unity loads a scene.
/// </summary>
public static class Scene
{
	/// <summary>
	/// Pads and roads sit on separate layers so that each ray-cast mask picks out one kind: 1
	/// &lt;&lt; 8 is 256 and 1 &lt;&lt; 9 is 512.
	/// </summary>
	public const int padLayer = 8;
	public const int roadLayer = 9;

	public static SCharacterManager Load()
	{
		// Clears the previous scene's components and coroutines, so a repeated load in one process
		// starts from nothing.
		Host.NewScene();
		Screen.width = 600;
		Screen.height = 1000;
		Camera camera = Make<Camera>("camera");
		camera.transform.position = new Vector3(0f, 0f, -10f);
		// With a 1000-pixel screen and a size of 5, one pixel is 2 * 5 / 1000 = 0.01 world units,
		// so screen (300, 500) maps to world (0, 0).
		camera.orthographicSize = 5f;

		// The managers come first, so that Managers' Awake runs before SCharacterManager's.
		GameObject managers = new GameObject("managers");
		managers.AddComponent<Managers>();
		SSceneManager sceneManager = managers.AddComponent<SSceneManager>();
		LevelManager levelManager = managers.AddComponent<LevelManager>();
		RoadManager roadManager = managers.AddComponent<RoadManager>();
		SoundManager soundManager = managers.AddComponent<SoundManager>();
		ShopManager shopManager = managers.AddComponent<ShopManager>();
		SCharacterManager cm = Make<SCharacterManager>("characters");

		sceneManager.characterManager = cm;
		sceneManager.scoreText = Make<Text>("score");
		sceneManager.gameOverText = Make<Text>("gameOver");
		levelManager.finishTextAnim = Make<Animator>("finishText");
		soundManager.audioSource = Make<AudioSource>("audio");
		soundManager.jumpClip = new AudioClip { name = "jump" };
		soundManager.dieClip = new AudioClip { name = "die" };
		soundManager.wrongClickClip = new AudioClip { name = "wrong" };
		soundManager.selectCharClip = new AudioClip { name = "select" };

		// Three lanes 2 apart on a road from z -20 to 110: lane 0 has its own strip, and lanes 1
		// and 2 share one with a gap from z 40 to 44. The destination is z 100.
		RoadManager.laneCount = 3;
		RoadManager.destinationZPos = 100f;
		roadManager.laneDistances = new float[] { 2.5f, 2f, 1.5f };
		// Road(-3, -1, -20, 110) makes a box centred at (-2, 0, 45), 2 by 1 by 130, so lane 0 at x
		// -2 has floor along the whole road.
		Road(-3f, -1f, -20f, 110f);
		// Lane 1 at x 0 and lane 2 at x 2 both fall inside x -1 to 3, so they share these two
		// pieces and the gap between them.
		Road(-1f, 3f, -20f, 40f);
		Road(-1f, 3f, 44f, 110f);
		roadManager.roadMaterial = new Material();
		roadManager.roadTextures = Named<Texture2D>("road", 3);

		cm.startPosTransform = new GameObject("start").transform;
		cm.startPosTransform.position = new Vector3(0f, 1f, 0f);
		cm.rigidBodies = Many<Rigidbody>("body", 4);
		cm.charAnims = Many<Animator>("char", 4);
		cm.charIdleAnims = Many<Animator>("idle", 4);
		cm.meshFilters = Many<MeshFilter>("mesh", 4);
		cm.meshTransforms = cm.meshFilters.Select(m => m.transform).ToArray();
		cm.trailRenderers = Many<TrailRenderer>("trail", 4);
		cm.landingParticles = Many<ParticleSystem>("landing", 4);
		cm.explodeParticles = Many<ParticleSystem>("explode", 4);
		BoxCollider[] pads = Many<BoxCollider>("pad", 4);
		cm.padTransforms = pads.Select(p => p.transform).ToArray();
		for (int i = 0; i < 4; i++)
		{
			// Each trail hangs from its own holder object, and that holder is parented to its
			// lane's body.
			cm.trailRenderers[i].transform.parent = new GameObject("trailHolder" + i).transform;
			cm.trailRenderers[i].transform.parent.parent = cm.rigidBodies[i].transform;
			// The pads lie in a row near the bottom of the camera's view.
			pads[i].gameObject.layer = padLayer;
			// All pads start at one spot; y -4 is where a touch at screen y 100 lands, since (100
			// - 500) * 0.01 = -4.
			pads[i].transform.position = new Vector3(0f, -4f, 0f);
		}
		// A ray cast sees only colliders whose layer bit is set, so road casts and pad casts never
		// hit each other's boxes.
		cm.rayCastLayerMask = new LayerMask { value = 1 << roadLayer };
		cm.rayCastLayerMaskPad = new LayerMask { value = 1 << padLayer };

		cm.startSpeed = 10f;
		cm.endSpeed = 20f;
		cm.speedStep = 5f;
		cm.jumpTime = 0.5f;
		cm.jumpHeight = 2f;
		cm.timeToDie = 1f;
		cm.charRadius = 0.5f;
		cm.reviveBackDistance = 10f;
		cm.reviveCountDown = 3f;
		cm.reviveCountDownMult = 1f;
		cm.trailFixLocalPos = 0.5f;
		cm.reviveTimerText = Make<Text>("reviveTimer");
		cm.reviveTimerTextAnim = Make<Animator>("reviveTimerAnim");

		// The shop: 3 items a page, 8 characters of which 6 and 7 are the social ones on page 2.
		cm.shopManager = shopManager;
		// With 3 items a page, item i is on page i / 3: character 5 on page 1, characters 6 and 7
		// on page 2.
		shopManager.itemPerPage = 3;
		shopManager.charPageRectTransforms = Places("charPage", 3);
		shopManager.roadPageRectTransforms = Places("roadPage", 1);
		shopManager.trailPageRectTransforms = Places("trailPage", 1);
		cm.videoText = Make<Text>("credits");

		cm.charMeshes = Named<Mesh>("char", 8);
		cm.charSelectBtns = Many<Button>("charButton", 8);
		cm.charIcons = Many<Image>("charIcon", 8);
		cm.lockIconRectTransforms = Places("charLock", 8);
		cm.lockAnims = Many<Animator>("charLockAnim", 8);
		cm.charIconAnims = Many<Animator>("charIconAnim", 8);
		cm.videoCostTexts = Many<Text>("charCost", 8);
		// An entry of -1 is never unlocked by level; at level 3, characters 0, 1, 4 and 5 unlock,
		// while 6 and 7, the social ones, stay locked despite their 0.
		cm.levelToUnlockChar = new int[] { 0, 2, 5, -1, 3, 0, 0, 0 };
		cm.videoToUnlockChar = new int[] { 0, 3, 9, 2, 0, 4, 0, 0 };
		cm.facebookCharacterIndex = 6;
		cm.instagramCharacterIndex = 7;
		cm.fb_instagramCharPage = 2;
		cm.unlockCharDelay = 1f;

		cm.roadSelectBtns = Many<Button>("roadButton", 3);
		cm.roadIcons = Many<Image>("roadIcon", 3);
		cm.lockIconRoadRectTransforms = Places("roadLock", 3);
		cm.lockRoadAnims = Many<Animator>("roadLockAnim", 3);
		cm.roadVideoCostTexts = Many<Text>("roadCost", 3);
		// At level 3, roads 0 and 1 unlock, and road 2, marked -1, stays locked.
		cm.levelToUnlockRoad = new int[] { 0, 2, -1 };
		cm.videoToUnlockRoad = new int[] { 0, 3, 4 };

		cm.trailSelectBtns = Many<Button>("trailButton", 3);
		cm.trailIcons = Many<Image>("trailIcon", 3);
		cm.lockIconTrailRectTransforms = Places("trailLock", 3);
		cm.lockTrailAnims = Many<Animator>("trailLockAnim", 3);
		cm.trailVideoCostTexts = Many<Text>("trailCost", 3);
		cm.levelToUnlockTrail = new int[] { 0, 3, -1 };
		cm.videoToUnlockTrail = new int[] { 0, 2, 5 };
		cm.trailMaterial = new Material();
		cm.trailTextures = Named<Texture2D>("trail", 3);
		cm.trailColors = new Color[] { Color.white, new Color(1f, 0f, 0f, 1f), new Color(0f, 0f, 1f, 1f) };

		cm.selectorRectTransform = Make<RectTransform>("charSelector");
		cm.selectorPageRectTransform = Make<RectTransform>("charPageSelector");
		cm.selectorRoadRectTransform = Make<RectTransform>("roadSelector");
		cm.selectorRoadPageRectTransform = Make<RectTransform>("roadPageSelector");
		cm.selectorTrailRectTransform = Make<RectTransform>("trailSelector");
		cm.selectorTrailPageRectTransform = Make<RectTransform>("trailPageSelector");
		cm.charSelectorAnim = Make<Animator>("charSelectorAnim");
		cm.roadSelectorAnim = Make<Animator>("roadSelectorAnim");
		cm.trailSelectorAnim = Make<Animator>("trailSelectorAnim");

		// Runs every behaviour's Awake and then every Start; SSceneManager's Start sets the game
		// state and calls Init.
		Host.StartScene();
		return cm;
	}

	private static T Make<T>(string name) where T : Component, new()
	{
		return new GameObject(name).AddComponent<T>();
	}

	/// <summary>
	/// Makes count components named name0, name1 and so on.
	/// </summary>
	private static T[] Many<T>(string name, int count) where T : Component, new()
	{
		return Enumerable.Range(0, count).Select(i => Make<T>(name + i)).ToArray();
	}

	/// <summary>
	/// Non-component assets, such as meshes and textures, are plain objects named name0, name1 and
	/// so on.
	/// </summary>
	private static T[] Named<T>(string name, int count) where T : Object, new()
	{
		return Enumerable.Range(0, count).Select(i => new T { name = name + i }).ToArray();
	}

	/// <summary>
	/// Makes count UI places whose x is their index, so that a selector's x tells its item or page.
	/// </summary>
	private static RectTransform[] Places(string name, int count)
	{
		RectTransform[] places = Many<RectTransform>(name, count);
		for (int i = 0; i < count; i++)
		{
			places[i].anchoredPosition = new Vector2(i, 0f);
		}
		return places;
	}

	/// <summary>
	/// Adds one road box on the road layer, spanning left to right in x and back to front in z, one
	/// unit tall around y 0.
	/// </summary>
	private static void Road(float left, float right, float back, float front)
	{
		BoxCollider piece = Make<BoxCollider>("road");
		piece.gameObject.layer = roadLayer;
		piece.transform.position = new Vector3((left + right) * 0.5f, 0f, (back + front) * 0.5f);
		piece.size = new Vector3(right - left, 1f, front - back);
	}
}
