/*
 * Exercises the music, volume, audio pool, language, settings and save services through their
 * static entry points. Each test starts from Scene.New, which clears the static state those
 * services hold. Music finds a live music source by clip name, so the music test can follow a
 * track across a level load and a crossfade. The volume test restores both global volumes in
 * finally, so tests after it start at full volume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Music, language, settings and the save store.</summary>
public class ServicesTests
{
	/// <summary>
	/// Looks for a source named "music" whose clip name matches, treating a source without a clip
	/// as "", which is how the silent source is found after StartMusicFor(string.Empty). Returns
	/// null when none matches, or the first in FindObjectsOfType order if several do.
	/// </summary>
	static AudioSource Music(string clip)
	{
		foreach (AudioSource source in Object.FindObjectsOfType(typeof(AudioSource)))
		{
			if (source.name == "music" && (source.clip == null ? "" : source.clip.name) == clip)
			{
				return source;
			}
		}
		return null;
	}

	[Fact]
	public void SceneMusicLoopsAcrossALevelLoadAndCrossFades()
	{
		Scene.New();
		MusicManager.SetClipNameSupplier(MusicSupplier.SupplyForScene);

		MusicManager.StartMusicFor("Intro");
		Scene.Run(1);
		AudioSource title = Music("title");
		Assert.True(title.isPlaying && title.loop);
		Assert.InRange(title.volume, 0f, 0.1f);
		Scene.Run(1.5f);
		// The title fades in from at most 0.1 to about 0.5 within 1.5 s, survives LoadLevel, and
		// is at 1 two seconds later.
		Assert.InRange(title.volume, 0.4f, 0.6f);
		Application.LoadLevel("newdriving");
		Scene.Run(2f);
		Assert.True(title != null && title.isPlaying);
		Assert.Equal(1f, title.volume, 3);

		MusicManager.StartMusicFor("newdriving", true, 0, 1f);
		Scene.Run(0.5f);
		AudioSource driving = Music("driving");
		Assert.True(driving.isPlaying);
		// Half a second after StartMusicFor("newdriving", ...), both tracks lie between 0.3 and
		// 0.7.
		Assert.InRange(title.volume, 0.3f, 0.7f);
		Assert.InRange(driving.volume, 0.3f, 0.7f);
		Scene.Run(0.6f);
		// Unity's overloaded == makes a destroyed source compare equal to null, so this checks
		// that the title source is gone.
		Assert.True(title == null);
		Assert.Equal(1f, driving.volume, 3);

		MusicManager.StartMusicFor(string.Empty);
		Scene.Run(1);
		Assert.False(Music("").isPlaying);
		Assert.Equal("minigame", MusicSupplier.SupplyForScene(PandaBusLoader.GetMinigameScene(MinigameType.Painting6)));
	}

	[Fact]
	public void GlobalVolumesReachEveryLiveSoundAndMusic()
	{
		Scene.New();
		List<AudioSource> sources = new List<AudioSource>();
		foreach (bool isMusic in new[] { false, false, true })
		{
			GameObject go = Scene.Make("audio");
			sources.Add(go.AddComponent<AudioSource>());
			go.AddComponent<AudioVolumeControl>().isMusic = isMusic;
		}
		Scene.Run(1);
		try
		{
			AudioVolumeControl.SetSoundVolume(0.5f);
			AudioVolumeControl.SetMusicVolume(0.25f);
			// Volumes come back in creation order: two sound sources, then one music source.
			Assert.Equal(new[] { 0.5f, 0.5f, 0.25f }, sources.ConvertAll(s => s.volume));
		}
		finally
		{
			AudioVolumeControl.SetSoundVolume(1f);
			AudioVolumeControl.SetMusicVolume(1f);
		}
	}

	[Fact]
	public void AudioPoolHandsOutFreeSourcesAndNoneWhenAllAreBusy()
	{
		Scene.New();
		AudioPool pool = Scene.Make("pool").AddComponent<AudioPool>();
		pool.maxPlaying = 2;
		AudioClip clip = EngineHost.AudioClip("beep", 0.5f);

		AudioSource first = pool.GetSource(clip);
		// An unplayed source counts as free, so the same one is handed out again until it plays.
		Assert.Same(first, pool.GetSource(clip));
		first.Play();
		AudioSource second = pool.GetSource(clip);
		second.Play();
		Assert.NotSame(first, second);
		// With maxPlaying at 2 and both sources playing, no source is handed out.
		Assert.Null(pool.GetSource(clip));

		Scene.Run(1f);
		// The 0.5 s clip has ended within the second, so first is free again.
		Assert.Same(first, pool.GetSource(clip));
	}

	[Fact]
	public void LanguagesLoadWithEnglishAsFallbackAndNotifyOncePerLoad()
	{
		Scene.New();
		int calls = 0;
		LanguageLoadCallback listener = () => calls++;
		LanguageManager.AddListener(listener);
		// The listener is added twice, yet each load counts once: two loads give 2 calls.
		LanguageManager.AddListener(listener);

		// The first language of the list loads on a device of that language.
		LanguageManager.Load(SystemLanguage.Afrikaans);
		// Afrikaans loads with English text such as "For parents", as does Dutch below.
		Assert.Equal("For parents", LanguageManager.GetSnippet("parentlock_title"));
		LanguageManager.Load(SystemLanguage.Dutch);
		Assert.Equal(2, calls);
		Assert.Equal(SystemLanguage.Dutch, LanguageManager.GetLoadedLanguage());
		Assert.Equal("For parents", LanguageManager.GetSnippet("parentlock_title"));
		Assert.StartsWith("Hello, grown-up!", LanguageManager.GetSnippet("parentlock_hold"));
		Assert.Equal("Deutsch", LanguageManager.GetSnippet("German"));
		// An unknown key gives an empty string rather than null.
		Assert.Equal("", LanguageManager.GetSnippet("no such snippet"));

		LanguageManager.Load(SystemLanguage.English);
		LanguageManager.Load(SystemLanguage.English);
		LanguageManager.RemoveListener(listener);
		// Loading English twice adds only one call, taking the count from 2 to 3.
		Assert.Equal(3, calls);
	}

	[Fact]
	public void SettingsSetThroughTheConnectorAreSavedAtOnceAndReadByTheNextRun()
	{
		Scene.New();
		BusOverlayConnector connector = new BusOverlayConnector();

		string[] keys = { "musicEnabled", "soundEnabled", "showPromotion" };
		connector.SetMusicEnabled(false);
		connector.SetSoundEnabled(false);
		connector.SetShowPromotion(false);
		// A default of 1 means a key that was never written fails the check, so each setting must
		// be written at once.
		Assert.All(keys, key => Assert.Equal(0, PlayerPrefs.GetInt(key, 1)));
		Assert.False(PersistentData.Get().musicEnabled);
		Assert.False(connector.GetMusicEnabled() || connector.GetSoundEnabled() || connector.GetShowPromotion());

		connector.SetMusicEnabled(true);
		connector.SetSoundEnabled(true);
		connector.SetShowPromotion(true);
		Assert.All(keys, key => Assert.Equal(1, PlayerPrefs.GetInt(key, 0)));
		Assert.True(connector.GetMusicEnabled() && connector.GetSoundEnabled() && connector.GetShowPromotion());

		// A new run, with what the last one saved on the device.
		Scene.New();
		PlayerPrefs.SetInt("showPromotion", 0);
		PlayerPrefs.SetInt("soundEnabled", 0);
		PlayerPrefs.SetInt("musicEnabled", 0);
		Assert.False(connector.GetMusicEnabled() || connector.GetSoundEnabled() || connector.GetShowPromotion());
	}

	[Fact]
	public void SaveGameKeepsDataById()
	{
		Scene.New();
		Hashtable first = new Hashtable { { "seats", 3 } };
		Hashtable second = new Hashtable { { "seats", 4 } };
		SaveGame.Save("seating", first);
		SaveGame.Save("seating", second);
		// A second Save under the same id replaces the first and returns the very instance that
		// was stored.
		Assert.Same(second, SaveGame.Load("seating"));
		Assert.Null(SaveGame.Load("unknown"));
	}
}
