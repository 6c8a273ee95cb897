/*
 * Plays the example scene frame by frame through Program's Frames and Touch. Each test then checks
 * lane positions, the game's statics, saved PlayerPrefs values and what components recorded, such
 * as the last sound or animator trigger. Each test builds a fresh scene with Scene.Load after the
 * constructor wipes PlayerPrefs. Frame counts assume 60 frames a second, so 60 frames is one
 * second of game time.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Program;

// The tests share static state: PlayerPrefs, Input, Time and the game's statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test for each thing the game does, played through the example's scene as a player plays it,
/// with the rules that it rests on beside it.
/// </summary>
public class GameTests
{
	private SCharacterManager cm;

	public GameTests()
	{
		// PlayerPrefs lives in a file that outlasts each test, so it is emptied before any scene
		// reads it.
		PlayerPrefs.DeleteAll();
	}

	private Vector3 Lane(int i)
	{
		return cm.rigidBodies[i].transform.position;
	}

	private static string Sound => Managers.soundManager.audioSource.lastClip?.name;

	private static int[] Flags(string key, int count)
	{
		return Enumerable.Range(0, count).Select(i => PlayerPrefs.GetInt(key + i)).ToArray();
	}

	/// <summary>
	/// Lanes 1 and 2 jump together so that both land in their gap.
	/// </summary>
	private static void LandTwoLanesInTheGap()
	{
		// After 126 frames the run is at about z 32: 2 seconds of speeding up from 10 to 20 cover
		// about 30 units, then 0.1 s at 20 adds 2. A 30-frame jump from there lands near z 42,
		// inside the gap from 40 to 44.
		Frames(126);
		// Screen x 300 and 500 map to world x 0 and 2, the pads of lanes 1 and 2, at y -4.
		Touch(300f, 100f, 500f, 100f);
		Frames(32);
	}

	[Fact]
	public void StartRunPlacesLanesPadsAndTrails()
	{
		cm = Scene.Load();

		Assert.Equal(new[] { new Vector3(-2f, 1f, 0f), new Vector3(0f, 1f, 0f), new Vector3(2f, 1f, 0f) }, Enumerable.Range(0, 3).Select(Lane));
		Assert.False(cm.rigidBodies[3].gameObject.activeSelf);
		Assert.Equal(-68f, Lane(3).z);
		for (int i = 0; i < 3; i++)
		{
			Assert.True(cm.padTransforms[i].gameObject.activeSelf);
			Assert.Equal(2f, cm.padTransforms[i].localScale.x);
			Assert.Equal(Lane(i).x, cm.padTransforms[i].position.x);
		}
		Assert.False(cm.padTransforms[3].gameObject.activeSelf);
		Assert.All(cm.trailRenderers, t => Assert.True(t.gameObject.activeSelf && t.cleared));
		Assert.Equal(cm.startSpeed, SCharacterManager.speed);
		Assert.True(SCharacterManager.isAlive);
	}

	[Fact]
	public void RunForwardMovesLanesAndSpeedsUpToEndSpeed()
	{
		cm = Scene.Load();
		cm.meshTransforms[1].eulerAngles = new Vector3(0f, 90f, 0f);

		Frames(1);
		// After one frame the speed has risen by speedStep / 60, and lane 0 has moved that speed
		// times one frame.
		Assert.Equal(cm.startSpeed + cm.speedStep * Program.frameTime, SCharacterManager.speed);
		Assert.Equal(SCharacterManager.speed * Program.frameTime, Lane(0).z, 5);
		Assert.Equal(Vector3.zero, cm.meshTransforms[1].eulerAngles);

		Frames(130);
		// 131 frames is past the 120 that going from 10 to 20 at 5 a second needs; the top of the
		// range lets the last step overshoot by one frame's increase.
		Assert.InRange(SCharacterManager.speed, cm.endSpeed, cm.endSpeed + cm.speedStep * Program.frameTime);
		Assert.All(Enumerable.Range(0, 3), i => Assert.Equal(new Vector3((i - 1) * 2f, 1f, Lane(0).z), Lane(i)));
		Assert.Equal(Lane(2).y + cm.trailFixLocalPos, cm.trailRenderers[2].transform.parent.position.y);
		// The start z is 0 and the destination 100, so the score is the floor of lane 0's z, shown
		// as a percent.
		Assert.Equal(Mathf.FloorToInt(Lane(0).z / 100f * 100f) + "%", Managers.sceneManager.scoreText.text);
	}

	[Fact]
	public void TouchJumpsThePadsLaneOrTheColumnsLane()
	{
		cm = Scene.Load();

		Touch(300f, 100f);
		Assert.Equal(new[] { false, true, false }, SCharacterManager.jumpings.Take(3));
		Assert.Equal("jump", Sound);
		Frames(15);
		// Halfway through a 30-frame jump the lane is at its peak, jumpHeight above y 1.
		Assert.Equal(1f + cm.jumpHeight, SCharacterManager.jumpYPoses[1], 2);
		Frames(16);
		Assert.False(SCharacterManager.jumpings[1]);
		Assert.Equal(1f, SCharacterManager.jumpYPoses[1]);
		Assert.True(cm.landingParticles[1].isPlaying);

		// Screen (500, 800) is world (2, 3), far above the pads at y -4, yet lane 2, the lane at
		// that x, is expected to jump.
		Touch(500f, 800f);
		Assert.Equal(new[] { false, false, true }, SCharacterManager.jumpings.Take(3));
	}

	[Fact]
	public void OnlyTwoTouchesCountAndALaneInTheAirIgnoresAnotherJump()
	{
		cm = Scene.Load();

		Touch(100f, 100f, 300f, 100f, 500f, 100f);
		Assert.Equal(new[] { true, true, false }, SCharacterManager.jumpings.Take(3));
		Frames(10);
		// This touch falls 11 frames into lane 0's jump; the lane is down by frame 32, which a
		// restarted jump would not be.
		Touch(100f, 100f);
		Frames(20);
		Assert.False(SCharacterManager.jumpings[0]);
	}

	[Fact]
	public void FallingInTheGapSlowsDownThenDiesAndSavesTheAttempt()
	{
		PlayerPrefs.SetInt("Attempt", 4);
		cm = Scene.Load();

		// 160 frames carry lanes 1 and 2 past z 40, where their floor ends.
		Frames(160);
		Assert.True(SCharacterManager.slowingDown);
		Assert.True(SCharacterManager.isAlive);
		Assert.Equal(-1, SCharacterManager.fallingBall);
		// While slowing, every lane's forward velocity is 0.86 of endSpeed, 20 * 0.86 = 17.2.
		Assert.All(cm.rigidBodies.Take(3), b => Assert.Equal(cm.endSpeed * 0.86f, b.velocity.z, 4));

		int plays = Managers.soundManager.audioSource.plays;
		// timeToDie is one second, so 60 more frames end the run with exactly one more sound.
		Frames(60);
		float z = Lane(0).z;
		Assert.False(SCharacterManager.isAlive);
		Assert.Equal(plays + 1, Managers.soundManager.audioSource.plays);
		Assert.Equal("die", Sound);
		Assert.All(cm.explodeParticles.Take(3), p => Assert.True(p.isPlaying));
		Assert.All(cm.trailRenderers, t => Assert.False(t.gameObject.activeSelf));
		Assert.Equal(new Vector3(0f, 1f, z - cm.reviveBackDistance), SCharacterManager.revivePos);
		Assert.Equal(Mathf.FloorToInt(z), SCharacterManager.completedPercentage);
		// The saved attempt count of 4 goes up by one on death.
		Assert.Equal(5, PlayerPrefs.GetInt("Attempt"));
		Assert.Equal("Fail", Managers.levelManager.finishTextAnim.lastTrigger);
		Assert.Equal(SCharacterManager.completedPercentage + "%", Managers.sceneManager.gameOverText.text);
	}

	[Fact]
	public void LanesThatLandInTheGapAreRecordedAndNotPushed()
	{
		cm = Scene.Load();

		LandTwoLanesInTheGap();
		Assert.Equal(32, SCharacterManager.fallingBall);
		Assert.Equal(cm.endSpeed * 0.86f, cm.rigidBodies[0].velocity.z, 4);
		// Lanes 1 and 2 came down in the gap, so, unlike lane 0, they are left with zero velocity.
		Assert.Equal(Vector3.zero, cm.rigidBodies[1].velocity);
		Assert.Equal(Vector3.zero, cm.rigidBodies[2].velocity);
	}

	[Fact]
	public void ReviveGoesOnBehindAndKeepsLanesSafeDuringTheCountdown()
	{
		cm = Scene.Load();
		Frames(220);
		Vector3 revivePos = SCharacterManager.revivePos;

		// The revive point is reviveBackDistance behind where the run died, and the lanes are set
		// 2 apart around it.
		cm.Revive();
		Assert.Equal(revivePos, Lane(1));
		Assert.Equal(revivePos + Vector3.right * -2f, Lane(0));
		Assert.True(SCharacterManager.isAlive);
		Assert.Equal("Appear", cm.reviveTimerTextAnim.lastTrigger);

		// Lanes 1 and 2 are over their gap now, and stay safe.
		Frames(60);
		// One second after reviving, lane 1 is over the gap from 40 to 44, yet the countdown keeps
		// the run from slowing.
		Assert.InRange(Lane(1).z, 40.5f, 43.5f);
		Assert.False(SCharacterManager.slowingDown);
		Frames(30);
		// After 90 frames of the 3-second countdown, the text shows 2.
		Assert.Equal("2", cm.reviveTimerText.text);

		Frames(95);
		// 185 frames after reviving, past 3 seconds, the countdown reads 0 and its text is told to
		// disappear.
		Assert.Equal("0", cm.reviveTimerText.text);
		Assert.Equal("Disappear", cm.reviveTimerTextAnim.lastTrigger);
		// Past the road's end at z 110, falls count again.
		Frames(90);
		Assert.True(SCharacterManager.slowingDown);
	}

	[Fact]
	public void PlayAgainStartsAFreshRun()
	{
		cm = Scene.Load();
		LandTwoLanesInTheGap();
		Frames(60);

		// Init alone, without reloading the scene, must reset the lanes, the flags and the trails.
		cm.Init();
		Assert.Equal(new Vector3(0f, 1f, 0f), Lane(1));
		Assert.True(SCharacterManager.isAlive);
		Assert.False(SCharacterManager.slowingDown);
		Assert.Equal(-1, SCharacterManager.fallingBall);
		Assert.DoesNotContain(true, SCharacterManager.jumpings);
		Assert.All(cm.trailRenderers, t => Assert.True(t.gameObject.activeSelf));
		Frames(1);
		Assert.True(Lane(1).z > 0f);
	}

	[Fact]
	public void CharacterShopBuysAndSelectsAndKeepsTheChoice()
	{
		PlayerPrefs.SetInt("VideoCount", 5);
		cm = Scene.Load();
		Assert.Equal("5", cm.videoText.text);
		// Character 5 costs 4 of the 5 credits and shows as locked: full lock scale and icon alpha
		// 0.
		Assert.Equal("4", cm.videoCostTexts[5].text);
		Assert.Equal(Vector3.one, cm.lockIconRectTransforms[5].localScale);
		Assert.Equal(0f, cm.charIcons[5].color.a);
		Assert.Equal(Vector3.zero, cm.lockIconRectTransforms[0].localScale);

		cm.charSelectBtns[5].onClick.Invoke();
		// Buying spends the cost, 5 - 4 = 1, and saves the new count at once.
		Assert.Equal("1", cm.videoText.text);
		Assert.Equal(1, PlayerPrefs.GetInt("VideoCount"));
		Assert.Equal(Vector3.zero, cm.lockIconRectTransforms[5].localScale);
		Assert.Equal(1f, cm.charIcons[5].color.a);
		Assert.All(cm.meshFilters, m => Assert.Equal("char5", m.mesh.name));
		// Character 5 is on page 5 / 3 = 1 at item place 5, since each place's x is its index.
		Assert.Equal(new Vector2(1f, 0f), cm.selectorPageRectTransform.anchoredPosition);
		Assert.Equal(new Vector2(5f, 0f), cm.selectorRectTransform.anchoredPosition);
		Assert.Equal("Select", cm.charSelectorAnim.lastTrigger);
		Assert.Equal("select", Sound);

		cm = Scene.Load();
		Assert.Equal("char5", cm.meshFilters[0].mesh.name);
		Assert.Equal(Vector3.zero, cm.lockIconRectTransforms[5].localScale);
		cm.charSelectBtns[0].onClick.Invoke();
		Assert.Equal(0, PlayerPrefs.GetInt("CurrentCharacter"));
		Assert.Equal("char0", cm.meshFilters[0].mesh.name);
	}

	[Fact]
	public void ALockedCharacterWithTooFewCreditsChangesNothing()
	{
		PlayerPrefs.SetInt("VideoCount", 8);
		cm = Scene.Load();

		// Character 2 costs 9 and only 8 credits are held, so nothing is spent, saved or selected.
		cm.charSelectBtns[2].onClick.Invoke();
		Assert.Equal("wrong", Sound);
		Assert.Equal(8, PlayerPrefs.GetInt("VideoCount"));
		Assert.Equal(0, PlayerPrefs.GetInt("CharacterUnlocked2"));
		Assert.Equal(Vector3.one, cm.lockIconRectTransforms[2].localScale);
		Assert.Equal(0, SCharacterManager.currentCharacter);
	}

	[Fact]
	public void RoadShopRefusesTooFewCreditsThenBuysAndSkinsTheRoad()
	{
		PlayerPrefs.SetInt("VideoCount", 3);
		cm = Scene.Load();

		// Road 2 costs 4 against 3 credits, while road 1 costs exactly 3 and leaves 0.
		cm.roadSelectBtns[2].onClick.Invoke();
		Assert.Equal("wrong", Sound);
		Assert.Equal("road0", Managers.roadManager.roadMaterial.mainTexture.name);
		cm.roadSelectBtns[1].onClick.Invoke();
		Assert.Equal("0", cm.videoText.text);
		Assert.Equal("road1", Managers.roadManager.roadMaterial.mainTexture.name);
		Assert.Equal(new Vector2(1f, 0f), cm.selectorRoadRectTransform.anchoredPosition);
		Assert.Equal("Select", cm.roadSelectorAnim.lastTrigger);

		cm = Scene.Load();
		Assert.Equal("road1", Managers.roadManager.roadMaterial.mainTexture.name);
	}

	[Fact]
	public void TrailShopRefusesTooFewCreditsThenBuysAndColoursTheTrail()
	{
		PlayerPrefs.SetInt("VideoCount", 2);
		cm = Scene.Load();

		cm.trailSelectBtns[2].onClick.Invoke();
		Assert.Equal("wrong", Sound);
		Assert.Equal(Color.white, cm.trailMaterial.color);
		cm.trailSelectBtns[1].onClick.Invoke();
		Assert.Equal("0", cm.videoText.text);
		Assert.Equal(cm.trailColors[1], cm.trailMaterial.color);
		Assert.Equal("trail1", cm.trailMaterial.mainTexture.name);
		Assert.Equal(new Vector2(1f, 0f), cm.selectorTrailRectTransform.anchoredPosition);
		Assert.Equal(1, PlayerPrefs.GetInt("CurrentTrail"));
	}

	[Fact]
	public void LevelUnlocksItemsUpToTheCurrentLevelButNeverMinusOneOrSocial()
	{
		PlayerPrefs.SetInt("CurrentLevel", 3);
		cm = Scene.Load();
		// Level 3 meets unlock levels 0 and 2 for roads and 0 and 3 for trails; the -1 entries
		// stay locked.
		Assert.Equal(new[] { 1, 1, 0 }, Flags("RoadUnlocked", 3));
		Assert.Equal(new[] { 1, 1, 0 }, Flags("TrailUnlocked", 3));
		Assert.Equal(Vector3.zero, cm.lockIconRoadRectTransforms[1].localScale);

		cm.CheckUnlockableCharacters();
		// Characters need levels 0, 2, 5, -1, 3, 0, 0, 0: level 5 is too high, -1 never counts,
		// and 6 and 7 are social, so they stay locked despite their 0.
		Assert.Equal(new[] { 1, 1, 0, 0, 1, 1, 0, 0 }, Flags("CharacterUnlocked", 8));
	}

	[Fact]
	public void SocialUnlockSelectsTheCharacterAfterTheDelayOnlyOnce()
	{
		cm = Scene.Load();

		cm.UnlockFacebookCharacter();
		// unlockCharDelay is one second: at 30 frames nothing is saved yet, and by 60 the unlock
		// and the selection have happened.
		Frames(30);
		Assert.Equal(0, PlayerPrefs.GetInt("CharacterUnlocked6"));
		Frames(30);
		Assert.Equal(1, SCharacterManager.facebookCharacterUnlocked);
		Assert.Equal(6, PlayerPrefs.GetInt("CurrentCharacter"));
		Assert.Equal("char6", cm.meshFilters[0].mesh.name);
		Assert.Equal(new Vector2(2f, 0f), cm.selectorPageRectTransform.anchoredPosition);
		Assert.Equal("select", Sound);

		cm.charSelectBtns[0].onClick.Invoke();
		// The sound is cleared so that a second unlock of an already-unlocked character can be
		// seen to play nothing and select nothing.
		Managers.soundManager.audioSource.lastClip = null;
		cm.UnlockFacebookCharacter();
		Frames(60);
		Assert.Equal(0, SCharacterManager.currentCharacter);
		Assert.Null(Sound);

		cm.UnlockInstagramCharacter();
		Frames(60);
		Assert.Equal(1, PlayerPrefs.GetInt("CharacterUnlocked7"));
		Assert.Equal("char7", cm.meshFilters[0].mesh.name);
		Assert.Equal(new Vector2(7f, 0f), cm.selectorRectTransform.anchoredPosition);
	}
}
