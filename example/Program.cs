/*
 * Reads one command a line from standard input (frames, touch, click or call) and drives the
 * loaded scene through Host.Frame or straight on the SCharacterManager. After each command that
 * succeeds it prints the scene's state. Scene.Load must run first, because it builds the scene and
 * fills the Managers statics that Show reads. A failing command prints its reason, and the loop
 * goes on to the next line.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The program's start: loads the scene as Unity would, then plays it from one command a line of
/// standard input, and after each shows what a player would see.
/// </summary>
public static class Program
{
	/// <summary>
	/// One frame at 60 frames a second; each Frames or Touch step sets Time.deltaTime to this.
	/// </summary>
	public const float frameTime = 1f / 60f;

	public static void Main()
	{
		SCharacterManager cm = Scene.Load();
		Show(cm);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// A blank line gives an empty array, so words[0] throws and the catch below reports
			// it.
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			try
			{
				switch (words[0])
				{
					case "frames":
						Frames(int.Parse(words[1]));
						break;
					case "touch":
						Touch(words.Skip(1).Select(float.Parse).ToArray());
						break;
					case "click":
						// Any second word other than char or road picks the trail buttons.
						Button[] buttons = words[1] == "char" ? cm.charSelectBtns : words[1] == "road" ? cm.roadSelectBtns : cm.trailSelectBtns;
						buttons[int.Parse(words[2])].onClick.Invoke();
						break;
					case "call":
						// Only public methods with no parameters are found; an unknown name
						// returns null, the Invoke throws, and the catch reports it.
						typeof(SCharacterManager).GetMethod(words[1], Type.EmptyTypes).Invoke(cm, null);
						break;
					default:
						throw new ArgumentException("unknown command");
				}
				Show(cm);
			}
			catch (Exception e)
			{
				// Reflection wraps what a called method throws in an outer exception, so the base
				// exception carries the game's own message.
				Console.WriteLine("cannot do '" + line + "': " + e.GetBaseException().Message);
			}
		}
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Host.Frame(frameTime);
		}
	}

	/// <summary>
	/// Runs one frame with touches that begin at the given screen points, two numbers a point.
	/// </summary>
	public static void Touch(params float[] points)
	{
		// The numbers are read in pairs as x, y screen pixels; an odd last number is dropped by
		// the integer division.
		Host.Frame(frameTime, Enumerable.Range(0, points.Length / 2)
			.Select(i => new Touch { phase = TouchPhase.Began, position = new Vector2(points[2 * i], points[2 * i + 1]) }).ToArray());
	}

	private static void Show(SCharacterManager cm)
	{
		Console.WriteLine(string.Join("  ", cm.rigidBodies.Where(b => b.gameObject.activeSelf).Select(b =>
			$"{b.name} ({b.transform.position.x:0.00}, {b.transform.position.y:0.00}, {b.transform.position.z:0.00})")));
		Console.WriteLine($"speed {SCharacterManager.speed:0.00}, {(SCharacterManager.isAlive ? "alive" : "dead")}"
			+ $"{(SCharacterManager.slowingDown ? ", slowing down" : "")}, fallingBall {SCharacterManager.fallingBall}, score {Managers.sceneManager.scoreText.text}"
			+ $", game over '{Managers.sceneManager.gameOverText.text}', revive countdown '{cm.reviveTimerText.text}' ({cm.reviveTimerTextAnim.lastTrigger})"
			+ $", sound {Managers.soundManager.audioSource.lastClip?.name ?? "none"}");
		Console.WriteLine($"shop: credits {cm.videoText.text}, character {SCharacterManager.currentCharacter} ({cm.meshFilters[0].mesh.name})"
			+ $", road {SCharacterManager.currentRoad} ({Managers.roadManager.roadMaterial.mainTexture.name})"
			+ $", trail {SCharacterManager.currentTrail} ({cm.trailMaterial.mainTexture.name})");
		Console.WriteLine($"locked: characters [{Locked(cm.lockIconRectTransforms)}], roads [{Locked(cm.lockIconRoadRectTransforms)}]"
			+ $", trails [{Locked(cm.lockIconTrailRectTransforms)}]; selectors: character page {cm.selectorPageRectTransform.anchoredPosition.x}"
			+ $" item {cm.selectorRectTransform.anchoredPosition.x}, road page {cm.selectorRoadPageRectTransform.anchoredPosition.x}"
			+ $" item {cm.selectorRoadRectTransform.anchoredPosition.x}, trail page {cm.selectorTrailPageRectTransform.anchoredPosition.x}"
			+ $" item {cm.selectorTrailRectTransform.anchoredPosition.x}");
	}

	private static string Locked(RectTransform[] lockIcons)
	{
		// A lock icon counts as shown, and its item as locked, while its x scale is above zero.
		return string.Join(" ", Enumerable.Range(0, lockIcons.Length).Where(i => lockIcons[i].localScale.x > 0f));
	}
}
