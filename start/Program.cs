// The start: plays the Unity player's part and no more. It places the boot scene (an object with
// Init), runs frames, prints each scene load, and ends on Application.Quit or after the frame count
// given on the command line.
//   usage: Start [frames] [--data DIR]   (DIR holds persistentDataPath and dataPath; default ./PlayerData)
using System;
using System.IO;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class GamePlayer
{
	// The boot scene holds the object with Init, as the first scene of the build does.
	public static void Boot(string dataFolder)
	{
		Host.Reset(dataFolder);
		Host.AddScene("boot", () => new GameObject("Init").AddComponent<Init>());
		SceneManager.sceneLoaded += (scene, mode) => System.Console.WriteLine("Scene loaded: " + scene.name + " (" + scene.buildIndex + ")");
		Host.StartScene("boot");
	}

	static int Main(string[] args)
	{
		int frames = -1;
		string data = Path.GetFullPath("PlayerData");
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length) data = Path.GetFullPath(args[++i]);
			else if (!int.TryParse(args[i], out frames)) { System.Console.Error.WriteLine("usage: Start [frames] [--data DIR]"); return 2; }
		}

		Boot(data);
		int run = 0;
		while (!Host.QuitRequested && (frames < 0 || run < frames))
		{
			Host.RunFrame();
			run++;
		}
		System.Console.WriteLine(Host.QuitRequested ? "Application.Quit after " + run + " frames" : "Stopped after " + run + " frames");
		return 0;
	}
}
