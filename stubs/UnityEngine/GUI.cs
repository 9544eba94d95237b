// Stand-in for Unity's immediate-mode GUI: OnGUI runs each frame; nothing is drawn.
namespace UnityEngine
{
	public static class GUI
	{
		internal static void RunOnGUI(MonoBehaviour[] behaviours)
		{
			foreach (MonoBehaviour m in behaviours)
				if (!m.destroyed && m.enabled && m.go.activeInHierarchy) Engine.Call(m, "OnGUI");
		}
	}
}
