/*
 * Checks SoundManager, which a test reaches through SoundManager.Instance after SoundManagerPrefab
 * has placed a prefab with an AudioSource, a smoke clip and two named clips as the SoundManager
 * asset. Effects and named clips are checked by which AudioSources play which clip over time. The
 * SoundFx and Music prefs at -1 are checked to silence effects and remove the background music,
 * and IncreasingVolume is checked to fade up to a cap. A separate class checks that the credits
 * scroll, speed up on a touch, and load the main menu while clearing EndGame.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class SoundTests : World
{
	// The SoundManager prefab of the Resources folder, with its clips.
	static void SoundManagerPrefab()
	{
		GameObject prefab = Host.NewPrefab("SoundManager");
		prefab.AddComponent<AudioSource>();
		SoundManager sm = prefab.AddComponent<SoundManager>();
		sm.smoke = Host.MakeClip("smoke", 1);
		// Clip lengths matter below: die_explosion lasts 0.5 s and ends by the 0.6 s check, while
		// smoke lasts 1 s and is still playing then.
		sm.audioCLips = new[] { Host.MakeClip("die_explosion", 0.5f), Host.MakeClip("engine", 2) };
		Host.PutAsset("SoundManager", prefab);
	}

	static GameObject[] Playing(string clip)
	{
		return Object.FindObjectsOfType<AudioSource>().Where(s => s.clip != null && s.clip.name == clip && s.isPlaying).Select(s => s.gameObject).ToArray();
	}

	[Fact]
	public void EffectsNamedClipsAndLoopsEachPlayOnTheirOwnObject()
	{
		SoundManagerPrefab();
		Scenes.Music();

		SoundManager.Instance.PlayEffect(SoundManager.SoundType.Smoke);
		SoundManager.Instance.PlaySound("die_explosion");
		SoundManager.Instance.PlaySound("no_such_clip");
		SoundManager.Instance.PlayEffect(SoundManager.SoundType.Die);
		GameObject unit = new GameObject("Tank");
		SoundManager.Instance.PlaySoundContinously("engine", unit);
		Assert.Single(Playing("smoke"));
		Assert.Single(Playing("die_explosion"));
		Assert.Equal("sounds_engine", Playing("engine")[0].name);

		Host.RunSeconds(0.6f);
		Assert.Empty(Playing("die_explosion"));
		Assert.Single(Playing("smoke"));
		Host.RunSeconds(0.5f);
		// By 1.1 s the smoke clip has ended and no unnamed one-shot object is left.
		Assert.Null(GameObject.Find("New Game Object"));
		Assert.Single(Playing("engine"));

		// Passing false stops the loop, and its object is gone one frame later.
		SoundManager.Instance.PlaySoundContinously("engine", unit, false);
		Host.RunFrame();
		Assert.Null(GameObject.Find("sounds_engine"));
	}

	[Fact]
	public void NoEffectPlaysWhileSoundFxIsOff()
	{
		SoundManagerPrefab();
		Scenes.Music();
		PlayerPrefs.SetInt("SoundFx", -1);

		SoundManager.Instance.PlayEffect(SoundManager.SoundType.Smoke);
		SoundManager.Instance.PlaySound("die_explosion");
		SoundManager.Instance.PlaySoundContinously("engine", new GameObject("Tank"));

		Assert.Equal(new[] { "theme" }, Object.FindObjectsOfType<AudioSource>().Where(s => s.clip != null).Select(s => s.clip.name));
	}

	[Fact]
	public void TheMusicPrefDecidesWhetherTheBackgroundMusicPlaysOrGoes()
	{
		SoundManagerPrefab();
		AudioSource music = Scenes.Music();
		music.Stop();
		Assert.NotNull(SoundManager.Instance);
		// The stopped music is playing again once Instance has been read.
		Assert.True(music.isPlaying);

		Object.Destroy(SoundManager.Instance.gameObject);
		Host.RunFrame();
		// Set after the old manager is destroyed, so the instance returned by the next read is the
		// one that sees it.
		PlayerPrefs.SetInt("Music", -1);
		Assert.NotNull(SoundManager.Instance);
		Host.RunFrame();
		Assert.Null(GameObject.Find("background_music"));
	}

	[Fact]
	public void IncreasingVolumeRaisesTheMusicUpToItsCap()
	{
		GameObject g = new GameObject("music");
		g.SetActive(false);
		IncreasingVolume fade = g.AddComponent<IncreasingVolume>();
		// Set while inactive, so the component already has its cap when it wakes.
		fade.maxVolume = 0.001f;
		g.SetActive(true);
		AudioSource source = g.GetComponent<AudioSource>();
		source.clip = Host.MakeClip("theme", 100);
		Assert.Equal(0, source.volume);

		// Three fixed steps of 0.02 s in four frames of 1/60 s.
		Host.RunFrames(4);
		Assert.True(source.isPlaying);
		// 0.0006 after three steps is 0.0002 a step, so the 0.001 cap is reached after five steps;
		// the range allows one step beyond it.
		Assert.Equal(0.0006f, source.volume, 5);
		Host.RunFrames(20);
		Assert.InRange(source.volume, 0.001f, 0.0012f);
	}

	[Fact]
	public void IncreasingVolumeStaysSilentWithTheMusicOff()
	{
		PlayerPrefs.SetInt("Music", -1);
		AudioSource source = new GameObject("music").AddComponent<IncreasingVolume>().GetComponent<AudioSource>();
		source.clip = Host.MakeClip("theme", 100);
		Host.RunFrames(10);
		Assert.False(source.isPlaying);
		Assert.Equal(0, source.volume);
	}
}

public class CreditsTests : World
{
	[Fact]
	public void CreditsScrollAndReturnToTheMainMenuAtTheirEnd()
	{
		PlayerPrefs.SetInt("EndGame", 1);
		GameObject movie = new GameObject("movie0");
		movie.SetActive(false);
		CreditsScroll credits = new GameObject("Credits").AddComponent<CreditsScroll>();
		credits.movie0 = movie;
		credits.speed = 100;

		// Ten fixed steps of 0.02 s.
		Host.RunSeconds(0.21f);
		Assert.True(movie.activeSelf);
		Assert.Equal(1.0f, credits.transform.position.y, 3);
		Host.Touch(new Touch { phase = TouchPhase.Moved });
		Host.RunFrames(2);
		Assert.Equal(2.2f, credits.transform.position.y, 3);

		Host.RunSeconds(1.75f);
		Assert.Equal("", Application.loadedLevelName);
		Host.RunSeconds(0.3f);
		Assert.Equal("main_menu", Application.loadedLevelName);
		Assert.Equal(0, PlayerPrefs.GetInt("EndGame"));
	}
}
