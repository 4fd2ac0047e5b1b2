/*
 * Plays the clips in music through an AudioSource child of the main camera, either in order or at
 * random, as coroutines that restart themselves when a clip ends. Awake keeps a single instance
 * and destroys duplicates. Start must run before either coroutine, because it finds the
 * AudioSource.
 */
using UnityEngine;
using System;
using System.Collections;

public class MusicPlayer : MonoBehaviour
{
	
	public static MusicPlayer instance;
	
	public AudioClip[] music;
	private AudioSource cameraAudio;
	
	private int currentAudioClip;
	
	private int lastAudioClip;
	
	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else if (instance != this)
		{
			Destroy(gameObject);
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		cameraAudio = Camera.main.transform.FindChild("AudioSource").GetComponent<AudioSource>();
	}
	
	public IEnumerator play()
	{
		if (music.Length <= 0)
			yield break;

		cameraAudio.clip = music[currentAudioClip];
		cameraAudio.Play();
		currentAudioClip++;
		
		// Waits the length of the clip just started; currentAudioClip already points past it,
		// hence the minus one.
		yield return new WaitForSeconds(music[currentAudioClip - 1].length);
		
		if (music.Length <= currentAudioClip)
		{
			currentAudioClip = 0;
		}
		StartCoroutine(play());
	}
	
	public IEnumerator playRandom()
	{
		if (music.Length <= 0)
			yield break;

		int currentAudioClip = UnityEngine.Random.Range(0, music.Length);
		
		// With two or more clips, a pick equal to the last clip is rerolled; lastAudioClip starts
		// at 0, so the first random pick is never clip 0.
		if (music.Length > 1 && lastAudioClip == currentAudioClip)
		{
			StartCoroutine(playRandom());
			yield break;
		}
		
		AudioClip randomClip = music[currentAudioClip];
		
		cameraAudio.clip = randomClip;
		cameraAudio.Play();
		lastAudioClip = currentAudioClip;
		
		yield return new WaitForSeconds(randomClip.length);
		
		StartCoroutine(playRandom());
	}
}
