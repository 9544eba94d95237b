/*
 * Drives effect components with the host's simulated clock and checks how each changes or removes
 * its object: a particle-timed self-destruction, a sequence that spawns parts in turn, a fading
 * light, a drifting cloud, render queues and frame counters. Each test builds its objects
 * directly, advances time with Host.RunSeconds, RunFrame or RunFrames, then asserts on what is
 * left.
 */
using StandIn;
using UnityEngine;
using Xunit;

public class EffectTests : World
{
	/// <summary>
	/// Looping is turned off so the system has an end at duration seconds, and Play starts that
	/// clock when the object is created.
	/// </summary>
	static GameObject Particles(string name, float duration)
	{
		GameObject g = new GameObject(name);
		ParticleSystem p = g.AddComponent<ParticleSystem>();
		p.loop = false;
		p.duration = duration;
		p.Play();
		return g;
	}

	[Fact]
	public void AutoDestroyRemovesItsObjectWhenTheParticlesEnd()
	{
		GameObject g = Particles("Explosion", 0.5f);
		g.AddComponent<AutoDestroy>();

		// 0.4 s is still inside the 0.5 s duration, and another 0.2 s makes 0.6 s, past it;
		// Unity's == treats a destroyed object as null.
		Host.RunSeconds(0.4f);
		Assert.True(g != null);
		Host.RunSeconds(0.2f);
		Assert.True(g == null);
	}

	[Fact]
	public void ParticleDestroyEndsItsPartAndTheSequencePlaysTheNextThenEnds()
	{
		GameObject part = new GameObject("Smoke");
		part.AddComponent<ParticleDestroy>().lifeTime = 0.5f;
		Host.PutAsset("Effects/Smoke", part);
		AnimatorSequence seq = new GameObject("Sequence").AddComponent<AnimatorSequence>();
		// One prefab, also registered as Effects/Smoke, fills both steps, so each step's instance
		// is named Smoke(Clone).
		seq.sequence = new[] { part, part };

		Host.RunFrame();
		Assert.NotNull(GameObject.Find("Smoke(Clone)"));
		Assert.Equal(0, seq.current);
		Host.RunSeconds(0.6f);
		Assert.Equal(1, seq.current);
		Assert.NotNull(GameObject.Find("Smoke(Clone)"));
		Host.RunSeconds(0.6f);
		Assert.Null(GameObject.Find("Smoke(Clone)"));
		Assert.True(seq == null);
	}

	[Fact]
	public void FadeOutLightTakesItsLightToZeroOverItsDuration()
	{
		Light light = new GameObject("Flash").AddComponent<Light>();
		light.intensity = 8;
		light.gameObject.AddComponent<FadeOutLight>();

		// A linear fade from 8 over 1.2 s gives 8 × (1 − 0.6/1.2) = 4 at 0.6 s; at 1.3 s at most
		// one frame's step, 8 × deltaTime / 1.2 (about 0.11 at 1/60 s), is left, and after that
		// the value holds.
		Host.RunSeconds(0.6f);
		Assert.InRange(light.intensity, 3.8f, 4.2f);
		Host.RunSeconds(0.7f);
		Assert.InRange(light.intensity, 0, 8 * Time.deltaTime / 1.2f + 0.001f);
		float last = light.intensity;
		Host.RunSeconds(0.5f);
		Assert.Equal(last, light.intensity);
	}

	[Fact]
	public void CloudDriftsByItsDirectionAndSpeed()
	{
		Cloud cloud = new GameObject("Cloud").AddComponent<Cloud>();
		cloud.speed = 2;
		cloud.transform.position = new Vector3(5, 0, 0);

		Host.RunFrames(60);

		Assert.Equal(5.02f, cloud.transform.position.x, 3);
		Assert.Equal(0.02f, cloud.transform.position.y, 3);
	}

	[Fact]
	public void SetRenderQueueSetsAsManyMaterialsAsItHasQueues()
	{
		GameObject g = new GameObject("Water");
		g.SetActive(false);
		Renderer r = g.AddComponent<MeshRenderer>();
		r.sharedMaterials = new[] { new Material(), new Material() };
		// The object stays inactive until both materials are set, so SetRenderQueue is first
		// enabled with two materials, which get 3000 and 2000.
		g.AddComponent<SetRenderQueue>();
		g.SetActive(true);

		Assert.Equal(3000, r.materials[0].renderQueue);
		Assert.Equal(2000, r.materials[1].renderQueue);
	}

	[Fact]
	public void FpsCountersDoWhatTheirStartSays()
	{
		FPS withoutText = new GameObject("NoText").AddComponent<FPS>();
		GameObject withText = new GameObject("Text", typeof(GUIText), typeof(FPS));
		GameObject hud = new GameObject("Hud");
		hud.AddComponent<HUDFPS>();
		Assert.NotNull(hud.GetComponent<GUIText>());

		Host.RunFrame();

		// Without a GUIText the FPS disables itself but is not destroyed; at 60 frames a second
		// the other two show 60.00 and 60 fps.
		Assert.False(withoutText.enabled);
		Assert.True(withoutText != null);
		Host.RunSeconds(1);
		Assert.Equal("60.00", withText.GetComponent<GUIText>().text);
		Assert.Equal("60 fps", hud.GetComponent<GUIText>().text);
	}
}
