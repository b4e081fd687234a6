/*
 * Shows each logo alone in turn while the next scene loads in the background, then lets that scene
 * activate and survives the switch. Start runs as a coroutine, and OnLevelWasLoaded sets
 * madeItToGame once nextScene arrives. That ends the final wait, plays one last sound, and the
 * object destroys itself after the sound stops.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class LogoScene : MonoBehaviour
{
	public string nextScene;
	public float durationPerLogo = 3f;
	public int titleAt = -1;
	public AudioClip logoChangeSound;
	public GameObject[] logos;
	AudioSource audioSource;
	public bool madeItToGame;

	void OnLevelWasLoaded()
	{
		if (Application.loadedLevelName == nextScene) madeItToGame = true;
	}

	// Use this for initialization
	IEnumerator Start()
	{
		// Kept alive across the load so this coroutine can go on waiting for madeItToGame after
		// nextScene replaces the current scene.
		DontDestroyOnLoad(gameObject);

		AsyncOperation async = SceneManager.LoadSceneAsync(nextScene);
		async.allowSceneActivation = false;

		audioSource = GetComponent<AudioSource>();

		for (int i = 0; i < logos.Length; i++)
		{
			logos[i].gameObject.SetActive(false);
		}

		for (float timer = 0f; timer < 1f; timer += Time.deltaTime)
		{
			if (Input.anyKeyDown) break;
			yield return null;
		}

		for (int i = 0; i < logos.Length; i++)
		{
			for (int j = 0; j < logos.Length; j++)
			{
				logos[j].gameObject.SetActive(j == i);
			}
			PlayBetweenLogoSound();
			if (i == 0)
			{
				yield return new WaitForSeconds(0.1f);
			}
			else
			{
				yield return new WaitForSeconds(0.05f);
			}
			// The logo at index titleAt stays 1.5 times longer, e.g. 4.5 s instead of the default
			// 3 s; any key press skips ahead.
			for (float timer = 0f; timer < (titleAt == i ? 1.5f : 1f) * durationPerLogo; timer += Time.deltaTime)
			{
				if (Input.anyKeyDown) break;
				yield return null;
			}
		}

		async.allowSceneActivation = true;

		for (float timer = 0f; timer < 10000f; timer += Time.deltaTime)
		{
			if (madeItToGame)
			{
				PlayBetweenLogoSound();
				break;
			}
			yield return null;
		}

		while (audioSource.isPlaying)
		{
			yield return null;
		}

		Destroy(gameObject);
	}

	void PlayBetweenLogoSound()
	{
		audioSource.Stop();
		audioSource.PlayOneShot(logoChangeSound);
	}
}
