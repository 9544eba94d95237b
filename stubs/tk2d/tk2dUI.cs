// Stand-in for 2D Toolkit's UI: a button (tk2dUIItem) that the host clicks sends its message with
// its argument to its target, as the scene's buttons do; a scrollable area keeps its percent.
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnReleaseMethodName = "";
	public string sendMessageArgument = "";
	bool clickable = true;

	public void Enable(bool on) { clickable = on; }

	// What a click and release on the button does: the message goes to the target, with the
	// argument when there is one.
	internal bool Click()
	{
		if (!clickable || !isActiveAndEnabled || sendMessageTarget == null) return false;
		if (!string.IsNullOrEmpty(SendMessageOnReleaseMethodName))
			sendMessageTarget.SendMessage(SendMessageOnReleaseMethodName, string.IsNullOrEmpty(sendMessageArgument) ? null : sendMessageArgument, SendMessageOptions.DontRequireReceiver);
		return true;
	}
}

public class tk2dUITweenItem : MonoBehaviour { }

public class tk2dUIScrollableArea : MonoBehaviour
{
	public float percent;
}
