// The stand-in engine's host-facing side, which Unity itself doesn't have: the one place where the
// start program and the tests place a scene, start it, run frames and feed input.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIn
{
	public static class Host
	{
		// Clears the world and points the player's folders at these paths (tests keep apart this way).
		public static void Reset(string persistentDataPath, string dataPath = null, string resourcesPath = null)
		{
			Engine.Clear();
			Time.Reset();
			AudioListener.volume = 1;
			AudioSettings.outputSampleRate = 48000;
			AudioSettings.speakerMode = AudioSpeakerMode.Stereo;
			Input.Reset();
			GUI.Reset();
			Application.ClearLogCallbacks();
			SceneManager.ClearEvents();
			SceneManager.builders.Clear();
			SceneManager.scenes.Clear();
			SceneManager.loading = null;
			SceneManager.active = new Scene { name = "", buildIndex = -1 };
			Resources.assets.Clear();
			tk2dSpriteCollectionData.placeholder = null;
			Resources.folder = resourcesPath ?? Path.Combine(AppContext.BaseDirectory, "Resources");
			Application.persistentPath = persistentDataPath;
			Application.dataFolder = dataPath ?? persistentDataPath;
			Application.quitRequested = false;
			Screen.SetResolution(960, 640, false);
			Directory.CreateDirectory(persistentDataPath);
		}

		// The scenes in build order; a scene holds what its builder places, and nothing else.
		public static void AddScene(string name, Action build)
		{
			SceneManager.IndexOf(name);
			SceneManager.builders[name] = build;
		}
		public static void StartScene(string name) { SceneManager.Load(name); }

		public static void RunFrame() { Engine.RunFrame(); }
		public static void RunFrames(int count) { for (int i = 0; i < count; i++) Engine.RunFrame(); }
		// Player time, which runs on while the game's time scale is 0.
		public static void RunSeconds(float seconds)
		{
			float end = Time.unscaledTime + seconds;
			while (Time.unscaledTime < end && !QuitRequested) Engine.RunFrame();
		}
		public static bool QuitRequested { get { return Application.quitRequested; } }

		// A prefab: an object kept out of the scene, so what is added to it doesn't wake up until it
		// is instantiated. Children join it when parented to it.
		public static GameObject NewPrefab(string name) { return new GameObject(name, false); }

		public static void PutAsset(string path, UnityEngine.Object asset)
		{
			if (asset is GameObject) Engine.MakeAsset((GameObject)asset);
			Resources.assets[path] = asset;
		}

		// A click on a scene button: its message goes to its target now, as tk2d's UI does.
		public static bool Click(tk2dUIItem button) { return button.Click(); }

		// A sound asset (the audio itself is missing): a clip of that name and length.
		public static AudioClip MakeClip(string name, float seconds) { return new AudioClip { name = name, seconds = seconds }; }

		// Input for the next frame.
		public static void KeyDown(KeyCode key) { Input.held.Add(key); Input.fedDown.Add(key); }
		public static void KeyUp(KeyCode key) { Input.held.Remove(key); Input.fedUp.Add(key); }
		public static void PressKey(KeyCode key) { KeyDown(key); RunFrame(); KeyUp(key); }
		public static void Type(string text) { Input.fedText += text; }
		public static void MoveMouse(Vector2 screenPosition) { Input.pointer = screenPosition; }
		public static void Touch(Touch touch) { Input.fedTouches.Add(touch); }
		// A click on the IMGUI of the next frame: at a point (GUI coordinates, y down) or on the
		// button with that label.
		public static void ClickGUI(Vector2 guiPoint) { GUI.fedClick = guiPoint; }
		public static void ClickGUI(string label) { GUI.fedLabelClick = label; }
		// The texts the last frame's OnGUI showed.
		public static string[] GuiTexts { get { return GUI.shown.ToArray(); } }
	}
}
