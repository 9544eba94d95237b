using System;
using System.IO;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(CollectionBehavior.CollectionPerAssembly)]

// Each test starts on an empty stand-in world with its own data folder.
public abstract class World : IDisposable
{
	protected readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	protected World() { Host.Reset(Folder); UnityEngine.Random.InitState(1); Battle.Rows = 4; Battle.Columns = 6; }

	public void Dispose() { try { Directory.Delete(Folder, true); } catch (IOException) { } }
}
