/*
 * Each Play method passes one of four clips to the same AudioSource's PlayOneShot, so a caller
 * needs only this manager and never holds the clips or the source itself.
 */
using UnityEngine;

/// <summary>
/// Plays the game's sounds through one AudioSource.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public AudioSource audioSource;

	public AudioClip jumpClip;
	public AudioClip dieClip;
	public AudioClip wrongClickClip;
	public AudioClip selectCharClip;

	public void PlayJumpSound()
	{
		audioSource.PlayOneShot(jumpClip);
	}

	public void PlayDieSound()
	{
		audioSource.PlayOneShot(dieClip);
	}

	public void PlayWrongClickSound()
	{
		audioSource.PlayOneShot(wrongClickClip);
	}

	public void PlaySelectCharSound()
	{
		audioSource.PlayOneShot(selectCharClip);
	}
}
