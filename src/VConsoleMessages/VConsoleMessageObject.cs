namespace VConsoleMessages {
	/// <summary>
	/// A console line that names a Unity object, drawn in the link colour.
	/// </summary>
	public class VConsoleMessageObject : VConsoleMessageSingle {
		public UnityEngine.Object obj;
		public VConsoleMessageObject(UnityEngine.Object obj) : base(obj == null ? "null" : obj.ToString(), VConsole.linkColor) {
			this.obj = obj;
		}
	}
}
