/*
 * Runs a multi-lane runner in which one body per lane moves forward together and each lane jumps
 * on its own when its pad or screen column is touched, while raycasts under each landed body
 * detect falls into gaps that end the run. Update drives the loop: it checks the ground through
 * IsSafe, advances the bodies by speed and by the heights the jump coroutines write into
 * jumpYPoses, and on a fall starts ToDie, which leads through Die to DieForReal and the game-over
 * screen. Awake allocates the per-body arrays, Init must run before a fresh run, and Revive before
 * a resumed one, since both reset those arrays and the run flags. It also runs the shop side:
 * characters, roads and trails are unlocked by level or by spending the stored video count, with
 * the state saved in PlayerPrefs. Most run state sits in public static fields, so it is shared
 * across instances and readable from other classes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SCharacterManager : MonoBehaviour
{
	public Service service;

	/// <summary>
	/// isAlive and isReady are set true together by Init and Revive; Update only advances the run
	/// while both hold, and Die clears isAlive.
	/// </summary>
	public static bool isAlive;
	public static bool isReady;

	/// <summary>
	/// Forward speed in units per second; Init and Revive reset it to startSpeed and Update raises
	/// it by speedStep per second until it reaches endSpeed.
	/// </summary>
	public static float speed;
	public	static Vector3[] jumpVelocities;
	/// <summary>
	/// True once IsSafe finds a landed lane with no ground under it; it stops forward movement,
	/// blocks new jumps and touch input until Init or Revive clears it.
	/// </summary>
	public static bool slowingDown;
	/// <summary>
	/// Per-body jump flags indexed like rigidBodies; a jumping lane is skipped by the ground check
	/// and cannot start another jump.
	/// </summary>
	public static bool[] jumpings;

	/// <summary>
	/// Distance covered in one jump at top speed, jumpTime times endSpeed; for example 0.5 s at 20
	/// units per second gives 10 units.
	/// </summary>
	public static float jumpDistance;

	/// <summary>
	/// Target height per body: the jump coroutines write the arc here each frame and Update moves
	/// the body to it, so while the run is going, body height comes from this array, not from
	/// gravity.
	/// </summary>
	public static float[] jumpYPoses;

	public static int completedPercentage;
	/// <summary>
	/// Guards ToDie so that only one death countdown starts while a fall is in progress.
	/// </summary>
	public static bool aboutToDie;
	/// <summary>
	/// Encodes up to two fallen lanes as decimal digits of lane plus one: ones digit for the first,
	/// tens digit for the second. Lanes 1 then 3 give 2, then 2 + 4 * 10 = 42. -1 means none
	/// recorded.
	/// </summary>
	public static int fallingBall;
	/// <summary>
	/// Set when a jump ends and consumed by the next ground check, which only then records the lane
	/// into fallingBall.
	/// </summary>
	public static bool[] justLanding;

	public static int currentCharacter;
	public static int currentRoad;
	public static int currentTrail;

	public static int videoCount;

	public static int facebookCharacterUnlocked;

	/// <summary>
	/// World position, computed by Die, from which Revive restarts the lanes.
	/// </summary>
	public static Vector3 revivePos;
	/// <summary>
	/// Grace countdown after Revive; while it is above zero IsSafe reports every lane safe, and it
	/// must reach exactly zero again for the ground check to resume.
	/// </summary>
	public static float reviveTimer;

	public Rigidbody[] rigidBodies;
	public Animator[] charAnims;

	/// <summary>
	/// Speed ramp: runs start at startSpeed and gain speedStep per second up to endSpeed.
	/// </summary>
	public float startSpeed;
	public float endSpeed;
	public float speedStep;


	/// <summary>
	/// Jump duration in seconds and apex height above the take-off height, used by the parabola in
	/// the Jump_ coroutines.
	/// </summary>
	public float jumpTime;
	public float jumpHeight;
	public float maxJumpVelocity;

	/// <summary>
	/// Seconds between detecting a fall and calling Die, during which the released bodies move
	/// under physics.
	/// </summary>
	public float timeToDie;

	/// <summary>
	/// Forward and backward offset of the front and back ground rays from the centre ray.
	/// </summary>
	public float charRadius;

	public Transform startPosTransform;

	public ParticleSystem[] explodeParticles;

	public ParticleSystem[] landingParticles;

	public TrailRenderer[] trailRenderers;
	public Transform[] padTransforms;

	public RectTransform[] btnJumpRectTransforms;
	public LayerMask rayCastLayerMask;
	public LayerMask rayCastLayerMaskPad;

	/// <summary>
	/// Mesh children whose world rotation Update resets to zero every frame.
	/// </summary>
	public Transform[] meshTransforms;
	public MeshFilter[] meshFilters;
	public Mesh[] charMeshes;

	public RectTransform selectorRectTransform;
	public RectTransform selectorRoadRectTransform;
	public RectTransform selectorTrailRectTransform;

	public RectTransform[] lockIconRectTransforms;

	public Button[] charSelectBtns;
	public Image[] charIcons;
	public Animator[] lockAnims;
	public Animator[] charIconAnims;
	public Animator warningAnim;
	public Text warningText;

	/// <summary>
	/// Level needed to unlock each item automatically; a negative value means the item is never
	/// unlocked by level.
	/// </summary>
	public int[] levelToUnlockChar;
	/// <summary>
	/// Number of stored videos spent to unlock each item from the shop; Awake also writes these
	/// onto the cost texts.
	/// </summary>
	public int[] videoToUnlockChar;

	public Text[] videoCostTexts;
	public Text videoText;

	private Ray centreRay;
	private Ray frontRay;
	private Ray backRay;

	private RaycastHit rayHit;

	public Animator[] charIdleAnims;

	public ShopManager shopManager;

	public RectTransform selectorPageRectTransform;
	public RectTransform selectorRoadPageRectTransform;
	public RectTransform selectorTrailPageRectTransform;

	public RectTransform[] lockIconRoadRectTransforms;

	public Button[] roadSelectBtns;
	public Image[] roadIcons;
	public Animator[] lockRoadAnims;

	public int[] levelToUnlockRoad;
	public int[] videoToUnlockRoad;

	public Text[] roadVideoCostTexts;

	public RectTransform[] lockIconTrailRectTransforms;

	public Button[] trailSelectBtns;
	public Image[] trailIcons;
	public Animator[] lockTrailAnims;

	/// <summary>
	/// White with zero alpha, used to hide the icons of locked items.
	/// </summary>
	private Color whiteTransparentColor;

	public int[] levelToUnlockTrail;
	public int[] videoToUnlockTrail;

	public Text[] trailVideoCostTexts;

	public Material trailMaterial;
	public Texture2D[] trailTextures;
	public Color[] trailColors;

	/// <summary>
	/// Characters at these indices are skipped by the level check and are unlocked only through the
	/// social unlock coroutines.
	/// </summary>
	public int facebookCharacterIndex;
	public int instagramCharacterIndex;

	public float unlockCharDelay;

	/// <summary>
	/// Shop page the selector moves to after a social unlock.
	/// </summary>
	public int fb_instagramCharPage;

	/// <summary>
	/// Distance behind the lane-0 body at death from which Revive restarts.
	/// </summary>
	public float reviveBackDistance;

	public Animator reviveTimerTextAnim;
	public Text reviveTimerText;
	/// <summary>
	/// Starting value of reviveTimer after Revive; reviveCountDownMult scales how fast it runs down
	/// per second.
	/// </summary>
	public float reviveCountDown;
	public float reviveCountDownMult;

	/// <summary>
	/// Height above each trail's grandparent at which Update places the trail's parent.
	/// </summary>
	public float trailFixLocalPos;

	public Animator charSelectorAnim;
	public Animator roadSelectorAnim;
	public Animator trailSelectorAnim;

	public bool isGod = false;

	/// <summary>
	/// Loads saved selections first, fills cost labels, wires shop buttons and sizes the per-body
	/// arrays; these arrays must exist before Init, Revive or Update index them.
	/// </summary>
	private void Awake()
	{
		whiteTransparentColor = new Color(1f, 1f, 1f, 0f);

		ReadCharacterStatus();
		ReadRoadStatus();
		ReadTrailStatus();

		// Labels are filled pairwise by index, so videoToUnlockChar needs at least as many entries
		// as videoCostTexts; the road and trail loops below have the same rule.
		for(int i = 0; i < videoCostTexts.Length; i++)
        {
			videoCostTexts[i].text = videoToUnlockChar[i].ToString();
        }

		for (int i = 0; i < charSelectBtns.Length; i++)
		{
			// The loop variable is copied into a fresh local so each listener captures its own
			// index; capturing i directly would give every button the value i has after the loop.
			int charSelectIndex = i;
			charSelectBtns[i].onClick.AddListener(() => SelectCharacter(charSelectIndex));
		}



		for (int i = 0; i < roadVideoCostTexts.Length; i++)
		{
			roadVideoCostTexts[i].text = videoToUnlockRoad[i].ToString();
		}

		for (int i = 0; i < roadSelectBtns.Length; i++)
		{
			int roadSelectIndex = i;
			roadSelectBtns[i].onClick.AddListener(() => SelectRoad(roadSelectIndex));
		}




		for (int i = 0; i < trailVideoCostTexts.Length; i++)
		{
			trailVideoCostTexts[i].text = videoToUnlockTrail[i].ToString();
		}

		for (int i = 0; i < trailSelectBtns.Length; i++)
		{
			int trailSelectIndex = i;
			trailSelectBtns[i].onClick.AddListener(() => SelectTrail(trailSelectIndex));
		}




		// All three ground rays point straight down; only their origins change, in PlaceRays.
		centreRay.direction = Vector3.down;
		frontRay.direction = Vector3.down;
		backRay.direction = Vector3.down;
		rayHit = new RaycastHit();

		jumpDistance = jumpTime * endSpeed;

		// Sized by rigidBodies, including bodies beyond the active lane count, so Init and Revive
		// can reset every body.
		jumpings = new bool[rigidBodies.Length];
		jumpVelocities = new Vector3[rigidBodies.Length];
		jumpYPoses = new float[rigidBodies.Length];

		justLanding = new bool[rigidBodies.Length];
	}

	// Update is called once per frame
	void Update()
    {
		// Cancels any rotation the physics gives the bodies, so the visible meshes stay upright.
		for (int i = 0; i < meshTransforms.Length; i++)
		{
			meshTransforms[i].eulerAngles = Vector3.zero;
		}

		// The run only advances in the game scene, while alive and ready and before the level is
		// finished; touch input is still checked afterwards under its own conditions.
		if (SSceneManager.gameState == "Scene" && isAlive == true && LevelManager.finished == false && isReady == true)
		{
			for (int i = 0; i < trailRenderers.Length; i++)
			{
				// Places each trail's parent at its grandparent's position raised by
				// trailFixLocalPos, dropping any other offset the parent had picked up.
				trailRenderers[i].transform.parent.position = trailRenderers[i].transform.parent.parent.position + Vector3.up * trailFixLocalPos;
			}

			if(reviveTimer > 0f)
            {
				// Counts down at reviveCountDownMult per second; the label shows the ceiling, so
				// 2.3 shows 3 and the last second shows 1.
				reviveTimer -= Time.deltaTime * reviveCountDownMult;
				if(reviveTimer <= 0f)
                {
					// Clamped to exactly zero because IsSafe tests reviveTimer == 0f; a small
					// negative value would leave the grace period on.
					reviveTimer = 0f;
					reviveTimerTextAnim.SetTrigger("Disappear");
				}

				reviveTimerText.text = Mathf.CeilToInt(reviveTimer).ToString();
			}

			if (slowingDown == false)
			{
				// Once slowingDown becomes true, IsSafe is not called here again until Init or
				// Revive resets it.
				slowingDown = !IsSafe(-1);
				if (slowingDown == false)
				{
					if (speed < endSpeed)
					{
						// Speed may overshoot endSpeed by up to one frame's step, since the check
						// comes before the increment.
						speed += speedStep * Time.deltaTime;
					}

					for (int i = 0; i < RoadManager.laneCount; i++)
					{
						// Moves forward by speed times frame time and sets the height straight to
						// jumpYPoses: with a body at y 1 and a target of 3, the second term adds 2
						// upward.
						rigidBodies[i].MovePosition(rigidBodies[i].transform.position + speed * Vector3.forward * Time.deltaTime
							+ (jumpYPoses[i] - rigidBodies[i].transform.position.y) * Vector3.up);
					}

					Managers.sceneManager.UpdateScore();
				}
				else
				{
					// aboutToDie keeps the countdown from being started again on later frames.
					if (LevelManager.finished == false && aboutToDie == false)
					{
						StartCoroutine(ToDie());
					}

					// The first frame after a fall finds the bodies still kinematic; releasing
					// them here hands them to physics once.
					if (rigidBodies[0].isKinematic == true)
					{
						for (int i = 0; i < RoadManager.laneCount; i++)
						{
							rigidBodies[i].isKinematic = false;

							// Decodes fallingBall: with 42, 42 % 10 - 1 gives lane 1 and 42 / 10 -
							// 1 gives lane 3, so those two get no push and the rest keep rolling
							// at 0.86 of endSpeed. With a single fall such as 2, the tens term
							// gives -1 and matches no lane.
							if (i != (fallingBall % 10) - 1 && i != (fallingBall / 10) - 1)
							{
								rigidBodies[i].velocity = Vector3.forward * endSpeed * 0.86f;
							}
						}
					}
				}
			}
		}

		// Called every frame, even outside a running level; CheckTouch applies its own conditions.
		CheckTouch();
    }

	/// <summary>
	/// Resets every body, trail, pad and run flag for a fresh run from startPosTransform.
	/// RoadManager.laneCount must be at least 2, since laneDistances is indexed by laneCount - 2.
	/// </summary>
	public void Init()
	{
		for (int i = 0; i < trailRenderers.Length; i++)
		{
			trailRenderers[i].gameObject.SetActive(true);
			trailRenderers[i].Clear();
		}

		for (int i = 0; i < rigidBodies.Length; i++)
		{
			rigidBodies[i].gameObject.SetActive(true);
			jumpings[i] = false;
			rigidBodies[i].isKinematic = false;
			rigidBodies[i].velocity = Vector3.zero;
			jumpYPoses[i] = startPosTransform.position.y;

			if (i < RoadManager.laneCount)
			{
				// Centres the lanes on the start point: the offset is (i - (n - 1) / 2) times the
				// lane spacing, so three lanes of spacing d sit at -d, 0 and +d, and four at
				// -1.5d, -0.5d, 0.5d and 1.5d.
				rigidBodies[i].transform.position = startPosTransform.position
					+ Vector3.right * (i - (RoadManager.laneCount - 1f) * 0.5f) * Managers.roadManager.laneDistances[RoadManager.laneCount - 2];
				// Lane bodies stay kinematic while running; Update moves them with MovePosition
				// and releases them only on a fall.
				rigidBodies[i].isKinematic = true;
				justLanding[i] = false;
				charAnims[i].SetTrigger("Appear");
			}
			else
			{
				// Bodies beyond the lane count are parked 68 units back and deactivated.
				rigidBodies[i].transform.position = Vector3.back * 68f;
				rigidBodies[i].transform.position += (jumpYPoses[i] - rigidBodies[0].transform.position.y) * Vector3.up;
				rigidBodies[i].gameObject.SetActive(false);
			}
			// Starts each idle animation at a random point so the bodies do not animate in step.
			charIdleAnims[i].Play(0, 0, Random.value);
		}

		isAlive = true;
		isReady = true;
		aboutToDie = false;
		slowingDown = false;
		fallingBall = -1;

		// A zero timer turns off the revive grace period, so ground checks start at once.
		reviveTimer = 0f;
		reviveTimerTextAnim.SetTrigger("Hide");

		speed = startSpeed;


		for (int i = 0; i < padTransforms.Length; i++)
		{
			if (i < RoadManager.laneCount)
			{
				padTransforms[i].gameObject.SetActive(true);
				// Adding the difference sets the pad's x scale to the lane spacing while keeping y
				// and z; the next line likewise sets only its x position to its body's x.
				padTransforms[i].localScale += Vector3.right * (Managers.roadManager.laneDistances[RoadManager.laneCount - 2] - padTransforms[i].localScale.x);

				padTransforms[i].position += Vector3.right * (rigidBodies[i].transform.position.x - padTransforms[i].position.x);
			}
			else
			{
				padTransforms[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Same reset as Init but placed around revivePos, and it starts reviveTimer at reviveCountDown
	/// so IsSafe reports safe ground until the timer runs out. Die must have set revivePos before
	/// this is called.
	/// </summary>
	public void Revive()
	{
		for (int i = 0; i < trailRenderers.Length; i++)
		{
			trailRenderers[i].gameObject.SetActive(true);
			trailRenderers[i].Clear();
		}

		for (int i = 0; i < rigidBodies.Length; i++)
		{
			rigidBodies[i].gameObject.SetActive(true);
			jumpings[i] = false;
			rigidBodies[i].isKinematic = false;
			rigidBodies[i].velocity = Vector3.zero;
			jumpYPoses[i] = startPosTransform.position.y;

			if (i < RoadManager.laneCount)
			{
				rigidBodies[i].transform.position = revivePos
					+ Vector3.right * (i - (RoadManager.laneCount - 1f) * 0.5f) * Managers.roadManager.laneDistances[RoadManager.laneCount - 2];
				rigidBodies[i].isKinematic = true;
				justLanding[i] = false;
				charAnims[i].SetTrigger("Appear");
			}
			else
			{
				rigidBodies[i].transform.position = Vector3.back * 68f;
				rigidBodies[i].transform.position += (jumpYPoses[i] - rigidBodies[0].transform.position.y) * Vector3.up;
				rigidBodies[i].gameObject.SetActive(false);
			}
			charIdleAnims[i].Play(0, 0, Random.value);
		}

		isAlive = true;
		isReady = true;
		aboutToDie = false;
		slowingDown = false;
		fallingBall = -1;

		reviveTimer = reviveCountDown;
		reviveTimerTextAnim.SetTrigger("Appear");

		speed = startSpeed;


		for (int i = 0; i < padTransforms.Length; i++)
		{
			if (i < RoadManager.laneCount)
			{
				padTransforms[i].gameObject.SetActive(true);
				padTransforms[i].localScale += Vector3.right * (Managers.roadManager.laneDistances[RoadManager.laneCount - 2] - padTransforms[i].localScale.x);

				padTransforms[i].position += Vector3.right * (rigidBodies[i].transform.position.x - padTransforms[i].position.x);
			}
			else
			{
				padTransforms[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Turns the first two touches that begin this frame into lane jumps, only while no fall is
	/// under way.
	/// </summary>
	private void CheckTouch()
	{
		if(!slowingDown && SSceneManager.gameState == "Scene" && isAlive == true && Input.touchCount > 0)
        {
			for(int i = 0; i < Input.touches.Length; i++)
            {
				if(i < 2 && Input.touches[i].phase == TouchPhase.Began)
                {
					// A touch that hits a pad collider within 68 units picks the lane by collider
					// name; names other than pad0 to pad3 do nothing.
					if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.touches[i].position), out rayHit, 68, rayCastLayerMaskPad))
                    {
						switch (rayHit.collider.name)
						{
							case "pad0":
								Jump00();
								break;
							case "pad1":
								Jump01();
								break;
							case "pad2":
								Jump02();
								break;
							case "pad3":
								Jump03();
								break;
						}
					}
					else
					{
						// Without a pad hit, the screen is split into laneCount equal columns: on
						// a 1080-pixel-wide screen with three lanes, x below 360 is lane 0, below
						// 720 lane 1 and below 1080 lane 2.
						if (Input.touches[i].position.x < (float)Screen.width / RoadManager.laneCount)
						{
							Jump00();
						}
						else if (Input.touches[i].position.x < (float)Screen.width / RoadManager.laneCount * 2)
						{
							Jump01();
						}
						else if (Input.touches[i].position.x < (float)Screen.width / RoadManager.laneCount * 3)
						{
							Jump02();
						}
						else
						{
							Jump03();
						}
					}
				}
            }
        }
	}

	/// <summary>
	/// Gives every mesh filter the mesh of currentCharacter, which must be a valid index into
	/// charMeshes.
	/// </summary>
	private void SetCharMeshes()
	{
		for (int i = 0; i < meshFilters.Length; i++)
		{
			meshFilters[i].mesh = charMeshes[currentCharacter];
		}
	}

	/// <summary>
	/// Spreads three ray origins along the direction of travel, charRadius ahead and behind, so a
	/// body counts as over a gap only when all three rays miss.
	/// </summary>
	private void PlaceRays(Vector3 pos)
	{
		centreRay.origin = pos;
		frontRay.origin = centreRay.origin + Vector3.forward * charRadius;
		backRay.origin = centreRay.origin + Vector3.back * charRadius;
	}

	/// <summary>
	/// Reports whether landed lanes have ground under them; an id of -1 checks every active lane,
	/// any other id checks one lane. Returns true while reviveTimer is not zero and for lanes in
	/// mid-jump. Rays start 1.68 above the body and reach 6.8 down against rayCastLayerMask.
	/// </summary>
	private bool IsSafe(int id)
	{
		if(reviveTimer == 0f)
        {
			if (id < 0)
			{
				// Every lane is checked, so two lanes that land in gaps on the same frame are both
				// recorded.
				bool safe = true;
				for (int i = 0; i < RoadManager.laneCount; i++)
				{
					if (!jumpings[i])
					{
						PlaceRays(rigidBodies[i].transform.position + Vector3.up * 1.68f);
						if (!Physics.Raycast(centreRay, out rayHit, 6.8f, rayCastLayerMask) && !Physics.Raycast(frontRay, out rayHit, 6.8f, rayCastLayerMask)
							&& !Physics.Raycast(backRay, out rayHit, 6.8f, rayCastLayerMask))
						{
							// A fall is recorded in fallingBall only on the first check after a
							// landing. A lane that goes unsafe without having just landed makes the
							// check fail without being recorded.
							if (justLanding[i] == true)
							{
								justLanding[i] = false;

								// The first recorded fall goes in the ones digit and a second adds
								// lane plus one times ten; a third would carry past the tens
								// digit.
								if (fallingBall < 0)
								{
									fallingBall = i + 1;
								}
								else
								{
									fallingBall += (i + 1) * 10;
								}
							}

							safe = false;
						}
						else
						{
							// A landing with ground under it clears the flag, so a later gap in
							// that lane fails the check without being recorded in fallingBall.
							justLanding[i] = false;
						}
					}
				}
				return safe;
			}
			else
			{
				if (!jumpings[id])
				{
					PlaceRays(rigidBodies[id].transform.position + Vector3.up * 1.68f);
					if (!Physics.Raycast(centreRay, out rayHit, 6.8f, rayCastLayerMask) && !Physics.Raycast(frontRay, out rayHit, 6.8f, rayCastLayerMask)
							&& !Physics.Raycast(backRay, out rayHit, 6.8f, rayCastLayerMask))
					{
						if (justLanding[id] == true)
						{
							justLanding[id] = false;

							if (fallingBall < 0)
							{
								fallingBall = id + 1;
							}
							else
							{
								fallingBall += (id + 1) * 10;
							}
						}

						return false;
					}
				}
			}
		}

		

		return true;
	}

	/// <summary>
	/// Starts lane 0's jump unless it is already jumping or a fall is under way; Jump01 to Jump03
	/// do the same for their lanes.
	/// </summary>
	public void Jump00()
	{
		if(jumpings[0] == false && slowingDown == false)
        {
			StartCoroutine(Jump_00());
		}
	}

	public void Jump01()
	{
		if (jumpings[1] == false && slowingDown == false)
		{
			StartCoroutine(Jump_01());
		}
	}

	public void Jump02()
	{
		if (jumpings[2] == false && slowingDown == false)
		{
			StartCoroutine(Jump_02());
		}
	}

	public void Jump03()
	{
		if (jumpings[3] == false && slowingDown == false)
		{
			StartCoroutine(Jump_03());
		}
	}

	/// <summary>
	/// Writes a parabolic height into jumpYPoses[0] each frame for jumpTime seconds, and Update
	/// turns it into motion; Jump_01 to Jump_03 are identical for their lanes.
	/// </summary>
	IEnumerator Jump_00()
    {
		float originalY = rigidBodies[0].transform.position.y;

		jumpings[0] = true;
		Managers.soundManager.PlayJumpSound();
		for (float t = 0f; t < jumpTime; t += Time.deltaTime)
		{
			// y = originalY + 4h(t/T)(1 - t/T), which is zero at start and end and h at t = T/2;
			// with T 0.5 and h 2, t 0.25 gives 4 * 2 * 0.5 * 0.5 = 2.
			jumpYPoses[0] = originalY - 4 * (jumpHeight / (jumpTime * jumpTime)) * (t * t) + 4 * (jumpHeight / jumpTime) * t;
			yield return null;
		}

		// Lands at the start height rather than the take-off height, and flags justLanding so the
		// next ground check can record a fall in this lane.
		jumpYPoses[0] = startPosTransform.position.y;
		jumpings[0] = false;
		justLanding[0] = true;

		// Landing particles are skipped once the run is already failing.
		if (slowingDown == false && isAlive == true)
		{
			landingParticles[0].transform.position = rigidBodies[0].transform.position;
			landingParticles[0].Play();
        }

		yield break;
	}

	IEnumerator Jump_01()
	{
		float originalY = rigidBodies[1].transform.position.y;

		jumpings[1] = true;
		Managers.soundManager.PlayJumpSound();
		for (float t = 0f; t < jumpTime; t += Time.deltaTime)
		{
			jumpYPoses[1] = originalY - 4 * (jumpHeight / (jumpTime * jumpTime)) * (t * t) + 4 * (jumpHeight / jumpTime) * t;
			yield return null;
		}

		jumpYPoses[1] = startPosTransform.position.y;
		jumpings[1] = false;
		justLanding[1] = true;

		if (slowingDown == false && isAlive == true)
		{
			landingParticles[1].transform.position = rigidBodies[1].transform.position;
			landingParticles[1].Play();
		}

		yield break;
	}

	IEnumerator Jump_02()
	{
		float originalY = rigidBodies[2].transform.position.y;

		jumpings[2] = true;
		Managers.soundManager.PlayJumpSound();
		for (float t = 0f; t < jumpTime; t += Time.deltaTime)
		{
			jumpYPoses[2] = originalY - 4 * (jumpHeight / (jumpTime * jumpTime)) * (t * t) + 4 * (jumpHeight / jumpTime) * t;
			yield return null;
		}

		jumpYPoses[2] = startPosTransform.position.y;
		jumpings[2] = false;
		justLanding[2] = true;

		if (slowingDown == false && isAlive == true)
		{
			landingParticles[2].transform.position = rigidBodies[2].transform.position;
			landingParticles[2].Play();
		}

		yield break;
	}

	IEnumerator Jump_03()
	{
		float originalY = rigidBodies[3].transform.position.y;

		jumpings[3] = true;
		Managers.soundManager.PlayJumpSound();
		for (float t = 0f; t < jumpTime; t += Time.deltaTime)
		{
			jumpYPoses[3] = originalY - 4 * (jumpHeight / (jumpTime * jumpTime)) * (t * t) + 4 * (jumpHeight / jumpTime) * t;
			yield return null;
		}

		jumpYPoses[3] = startPosTransform.position.y;
		jumpings[3] = false;
		justLanding[3] = true;

		if (slowingDown == false && isAlive == true)
		{
			landingParticles[3].transform.position = rigidBodies[3].transform.position;
			landingParticles[3].Play();
		}

		yield break;
	}



	/// <summary>
	/// Waits timeToDie seconds, then calls Die, whose StopAllCoroutines ends this coroutine and any
	/// jump still running.
	/// </summary>
	IEnumerator ToDie()
	{
		aboutToDie = true;
		yield return new WaitForSeconds(timeToDie);
		Die();
		yield break;
	}

	public void Die()
	{
		// Stops jump coroutines mid-arc; their jumpings flags stay set until Init or Revive clears
		// them.
		StopAllCoroutines();
		isAlive = false;
		for (int i = 0; i < RoadManager.laneCount; i++)
		{
			if (rigidBodies[i].isKinematic == true)
			{
				rigidBodies[i].isKinematic = false;
			}

			charAnims[i].SetTrigger("Disappear");
			explodeParticles[i].transform.position = rigidBodies[i].transform.position;
			explodeParticles[i].Play();
		}



		for (int i = 0; i < trailRenderers.Length; i++)
		{
			trailRenderers[i].gameObject.SetActive(false);
		}

		// Keeps the start x and y and moves z reviveBackDistance behind lane 0: start z 0, body z
		// 120 and distance 10 give a revivePos z of 110.
		revivePos = startPosTransform.position + Vector3.forward *
			(rigidBodies[0].transform.position.z - reviveBackDistance - startPosTransform.position.z);
		if (SSceneManager.revived == false)
		{
			int currentPercentage = Mathf.FloorToInt((rigidBodies[0].transform.position.z - startPosTransform.position.z)
				/ (RoadManager.destinationZPos - startPosTransform.position.z) * 100f);

			if (currentPercentage < 50)
			{
				DieForReal();
			}
			else
			{
				DieForReal();
			}
		}
		else
		{
			DieForReal();
		}
	}

	/// <summary>
	/// Ends the run: clears the revived flag, records progress, counts the attempt in PlayerPrefs
	/// and loads the game-over screen.
	/// </summary>
	public void DieForReal()
    {
		SSceneManager.revived = false;
		// Progress is lane 0's distance from the start over the whole start-to-destination
		// distance, floored: start 0, destination 200 and z 130 give 65.
		completedPercentage = Mathf.FloorToInt((rigidBodies[0].transform.position.z - startPosTransform.position.z)
			/ (RoadManager.destinationZPos - startPosTransform.position.z) * 100f);
		Managers.soundManager.PlayDieSound();
		Managers.levelManager.finishTextAnim.SetTrigger("Fail");
		LevelManager.attempt = LevelManager.attempt + 1;
		PlayerPrefs.SetInt("Attempt", LevelManager.attempt);
		Managers.sceneManager.LoadGameOver();
	}

	/// <summary>
	/// Marks as unlocked in PlayerPrefs every item whose level threshold is non-negative and at
	/// most the saved current level; it never relocks. The road and trail versions below work the
	/// same way.
	/// </summary>
	public void CheckUnlockableCharacters()
	{
		int cl = PlayerPrefs.GetInt("CurrentLevel");
		for (int i = 0; i < levelToUnlockChar.Length; i++)
		{
			if(i != facebookCharacterIndex && i != instagramCharacterIndex && levelToUnlockChar[i] >= 0 && cl >= levelToUnlockChar[i])
            {
				PlayerPrefs.SetInt("CharacterUnlocked" + i.ToString(), 1);
			}
		}
	}

	public void CheckUnlockableRoads()
	{
		int cl = PlayerPrefs.GetInt("CurrentLevel");
		for (int i = 0; i < levelToUnlockRoad.Length; i++)
		{
			if (levelToUnlockRoad[i] >= 0 && cl >= levelToUnlockRoad[i])
			{
				PlayerPrefs.SetInt("RoadUnlocked" + i.ToString(), 1);
			}
		}
	}

	public void CheckUnlockableTrails()
	{
		int cl = PlayerPrefs.GetInt("CurrentLevel");
		for (int i = 0; i < levelToUnlockTrail.Length; i++)
		{
			if (levelToUnlockTrail[i] >= 0 && cl >= levelToUnlockTrail[i])
			{
				PlayerPrefs.SetInt("TrailUnlocked" + i.ToString(), 1);
			}
		}
	}

	/// <summary>
	/// Restores the saved character, which reads as 0 if never saved, applies its mesh, places the
	/// selector on its shop page and icon, and shows each icon as locked or unlocked. Index 0
	/// always counts as unlocked.
	/// </summary>
	public void ReadCharacterStatus()
    {
		currentCharacter = PlayerPrefs.GetInt("CurrentCharacter");

		facebookCharacterUnlocked = PlayerPrefs.GetInt("CharacterUnlocked" + facebookCharacterIndex.ToString());

		SetCharMeshes();

		// The page is the item index divided by itemPerPage: item 7 with 6 per page is on page 1.
		selectorPageRectTransform.anchoredPosition = shopManager.charPageRectTransforms[currentCharacter / shopManager.itemPerPage].anchoredPosition;
		selectorRectTransform.anchoredPosition = lockIconRectTransforms[currentCharacter].anchoredPosition;

		videoCount = PlayerPrefs.GetInt("VideoCount");
		videoText.text = videoCount.ToString();

		for (int i = 0; i < lockAnims.Length; i++)
		{
			lockAnims[i].Play(0, 0, Random.value);
			charIconAnims[i].Play(0, 0, Random.value);
		}
		for (int i = 0; i < charIcons.Length; i++)
		{
			if (PlayerPrefs.GetInt("CharacterUnlocked" + i.ToString()) == 1 || i == 0)
			{
				// A zero scale hides the lock icon; locked items instead show the lock and a fully
				// transparent icon colour.
				lockIconRectTransforms[i].localScale = Vector3.zero;
				charIcons[i].color = Color.white;
			}
			else
			{
				lockIconRectTransforms[i].localScale = Vector3.one;
				charIcons[i].color = whiteTransparentColor;
			}
		}
	}

	/// <summary>
	/// Same pattern for roads, but it applies level unlocks through CheckUnlockableRoads before
	/// drawing lock state, and it applies the skin through the road manager.
	/// </summary>
	public void ReadRoadStatus()
	{
		currentRoad = PlayerPrefs.GetInt("CurrentRoad");

		Managers.roadManager.ChangeSkin(currentRoad);

		selectorRoadPageRectTransform.anchoredPosition = shopManager.roadPageRectTransforms[currentRoad / shopManager.itemPerPage].anchoredPosition;
		selectorRoadRectTransform.anchoredPosition = lockIconRoadRectTransforms[currentRoad].anchoredPosition;

		videoCount = PlayerPrefs.GetInt("VideoCount");
		videoText.text = videoCount.ToString();

		CheckUnlockableRoads();
		for (int i = 0; i < lockRoadAnims.Length; i++)
		{
			lockRoadAnims[i].Play(0, 0, Random.value);
		}
		for (int i = 0; i < roadIcons.Length; i++)
		{
			if (PlayerPrefs.GetInt("RoadUnlocked" + i.ToString()) == 1 || i == 0)
			{
				lockIconRoadRectTransforms[i].localScale = Vector3.zero;
				roadIcons[i].color = Color.white;
			}
			else
			{
				lockIconRoadRectTransforms[i].localScale = Vector3.one;
				roadIcons[i].color = whiteTransparentColor;
			}
		}
	}

	/// <summary>
	/// Same pattern for trails; ChangeTrail applies the saved trail to trailMaterial.
	/// </summary>
	public void ReadTrailStatus()
	{
		currentTrail = PlayerPrefs.GetInt("CurrentTrail");

		ChangeTrail(currentTrail);

		selectorTrailPageRectTransform.anchoredPosition = shopManager.trailPageRectTransforms[currentTrail / shopManager.itemPerPage].anchoredPosition;
		selectorTrailRectTransform.anchoredPosition = lockIconTrailRectTransforms[currentTrail].anchoredPosition;

		videoCount = PlayerPrefs.GetInt("VideoCount");
		videoText.text = videoCount.ToString();

		CheckUnlockableTrails();
		for (int i = 0; i < lockTrailAnims.Length; i++)
		{
			lockTrailAnims[i].Play(0, 0, Random.value);
		}
		for (int i = 0; i < trailIcons.Length; i++)
		{
			if (PlayerPrefs.GetInt("TrailUnlocked" + i.ToString()) == 1 || i == 0)
			{
				lockIconTrailRectTransforms[i].localScale = Vector3.zero;
				trailIcons[i].color = Color.white;
			}
			else
			{
				lockIconTrailRectTransforms[i].localScale = Vector3.one;
				trailIcons[i].color = whiteTransparentColor;
			}
		}
	}

	/// <summary>
	/// Sets colour and texture on trailMaterial from the arrays at index; both arrays must cover
	/// that index.
	/// </summary>
	private void ChangeTrail(int index)
    {
		trailMaterial.color = trailColors[index];
		trailMaterial.mainTexture = trailTextures[index];
    }

	public void UnlockFacebookCharacter()
    {
		StartCoroutine(UnlockFacebookCharacter_());
	}

	public void UnlockInstagramCharacter()
    {
		StartCoroutine(UnlockInstagramCharacter_());
	}

	/// <summary>
	/// After unlockCharDelay, unlocks and selects facebookCharacterIndex only if it is still
	/// locked, so a repeated call does nothing.
	/// </summary>
	IEnumerator UnlockFacebookCharacter_()
	{
		yield return new WaitForSeconds(unlockCharDelay);

		if (PlayerPrefs.GetInt("CharacterUnlocked" + facebookCharacterIndex.ToString()) == 0)
		{
			PlayerPrefs.SetInt("CharacterUnlocked" + facebookCharacterIndex.ToString(), 1);
			facebookCharacterUnlocked = 1;
			lockIconRectTransforms[facebookCharacterIndex].localScale = Vector3.zero;
			charIcons[facebookCharacterIndex].color = Color.white;

			currentCharacter = facebookCharacterIndex;
			PlayerPrefs.SetInt("CurrentCharacter", currentCharacter);
			SetCharMeshes();

			Managers.soundManager.PlaySelectCharSound();

			selectorPageRectTransform.anchoredPosition = shopManager.charPageRectTransforms[fb_instagramCharPage].anchoredPosition;
			selectorRectTransform.anchoredPosition = lockIconRectTransforms[currentCharacter].anchoredPosition;
		}
		yield break;
	}

	/// <summary>
	/// Same as the Facebook unlock for instagramCharacterIndex, except facebookCharacterUnlocked is
	/// left alone.
	/// </summary>
	IEnumerator UnlockInstagramCharacter_()
	{
		yield return new WaitForSeconds(unlockCharDelay);

		if (PlayerPrefs.GetInt("CharacterUnlocked" + instagramCharacterIndex.ToString()) == 0)
		{
			PlayerPrefs.SetInt("CharacterUnlocked" + instagramCharacterIndex.ToString(), 1);
			lockIconRectTransforms[instagramCharacterIndex].localScale = Vector3.zero;
			charIcons[instagramCharacterIndex].color = Color.white;

			currentCharacter = instagramCharacterIndex;
			PlayerPrefs.SetInt("CurrentCharacter", currentCharacter);
			SetCharMeshes();

			Managers.soundManager.PlaySelectCharSound();

			selectorPageRectTransform.anchoredPosition = shopManager.charPageRectTransforms[fb_instagramCharPage].anchoredPosition;
			selectorRectTransform.anchoredPosition = lockIconRectTransforms[currentCharacter].anchoredPosition;
		}
		yield break;
	}

	/// <summary>
	/// If locked, tries to buy the item with stored videos, then selects it if it is now unlocked,
	/// so buying and selecting take one click. With 5 videos and a cost of 3, 2 remain and the item
	/// is selected; with a cost of 6 the wrong-click sound plays and nothing changes.
	/// </summary>
	private void SelectCharacter(int index)
    {
		if (PlayerPrefs.GetInt("CharacterUnlocked" + index.ToString()) == 0)
		{
				if(videoCount < videoToUnlockChar[index])
                {
					Managers.soundManager.PlayWrongClickSound();
				}
                else
                {
					videoCount -= videoToUnlockChar[index];
					PlayerPrefs.SetInt("VideoCount", videoCount);
					videoText.text = videoCount.ToString();

					lockIconRectTransforms[index].localScale = Vector3.zero;
					charIcons[index].color = Color.white;
					PlayerPrefs.SetInt("CharacterUnlocked" + index.ToString(), 1);
				}
		}

		// Read again from PlayerPrefs so that an item bought just above is selected too.
		if (PlayerPrefs.GetInt("CharacterUnlocked" + index.ToString()) == 1)
		{
			currentCharacter = index;
			PlayerPrefs.SetInt("CurrentCharacter", currentCharacter);
			SetCharMeshes();

			Managers.soundManager.PlaySelectCharSound();

			selectorPageRectTransform.anchoredPosition = shopManager.charPageRectTransforms[currentCharacter / shopManager.itemPerPage].anchoredPosition;
			selectorRectTransform.anchoredPosition = lockIconRectTransforms[currentCharacter].anchoredPosition;

			charSelectorAnim.SetTrigger("Select");

		}
	}

	/// <summary>
	/// Road version of SelectCharacter; the chosen skin is applied through the road manager.
	/// </summary>
	private void SelectRoad(int index)
	{
		if (PlayerPrefs.GetInt("RoadUnlocked" + index.ToString()) == 0)
		{
			if (videoCount < videoToUnlockRoad[index])
			{
				Managers.soundManager.PlayWrongClickSound();
			}
			else
			{
				videoCount -= videoToUnlockRoad[index];
				PlayerPrefs.SetInt("VideoCount", videoCount);
				videoText.text = videoCount.ToString();

				lockIconRoadRectTransforms[index].localScale = Vector3.zero;
				roadIcons[index].color = Color.white;
				PlayerPrefs.SetInt("RoadUnlocked" + index.ToString(), 1);
			}
		}

		if (PlayerPrefs.GetInt("RoadUnlocked" + index.ToString()) == 1)
		{
			currentRoad = index;
			PlayerPrefs.SetInt("CurrentRoad", currentRoad);

			Managers.roadManager.ChangeSkin(index);

			Managers.soundManager.PlaySelectCharSound();

			selectorRoadPageRectTransform.anchoredPosition = shopManager.roadPageRectTransforms[currentRoad / shopManager.itemPerPage].anchoredPosition;
			selectorRoadRectTransform.anchoredPosition = lockIconRoadRectTransforms[currentRoad].anchoredPosition;

			roadSelectorAnim.SetTrigger("Select");
		}
	}

	/// <summary>
	/// Trail version of SelectCharacter; the chosen trail is applied to trailMaterial.
	/// </summary>
	private void SelectTrail(int index)
	{
		if (PlayerPrefs.GetInt("TrailUnlocked" + index.ToString()) == 0)
		{
			if (videoCount < videoToUnlockTrail[index])
			{
				Managers.soundManager.PlayWrongClickSound();
			}
			else
			{
				videoCount -= videoToUnlockTrail[index];
				PlayerPrefs.SetInt("VideoCount", videoCount);
				videoText.text = videoCount.ToString();

				lockIconTrailRectTransforms[index].localScale = Vector3.zero;
				trailIcons[index].color = Color.white;
				PlayerPrefs.SetInt("TrailUnlocked" + index.ToString(), 1);
			}
		}

		if (PlayerPrefs.GetInt("TrailUnlocked" + index.ToString()) == 1)
		{
			currentTrail = index;
			PlayerPrefs.SetInt("CurrentTrail", currentTrail);

			ChangeTrail(index);

			Managers.soundManager.PlaySelectCharSound();

			selectorTrailPageRectTransform.anchoredPosition = shopManager.trailPageRectTransforms[currentTrail / shopManager.itemPerPage].anchoredPosition;
			selectorTrailRectTransform.anchoredPosition = lockIconTrailRectTransforms[currentTrail].anchoredPosition;

			trailSelectorAnim.SetTrigger("Select");
		}
	}
}
