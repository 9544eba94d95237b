/*
 * Message types that the console's log cache holds and draws each GUI frame: a single coloured,
 * word-wrapped label, or a composite that lays its child messages side by side in one row.
 * ToString gives plain text for the log export.
 */
using UnityEngine;
using System.Collections.Generic;


#pragma warning disable 162
namespace VConsoleMessages {
	public class VConsoleMessage {
		public virtual void DrawGUI() {}
	}
	
	public class VConsoleMessageSingle : VConsoleMessage {
		public string message;
		public Color color;
		public VConsoleMessageSingle(string message, Color color) {
			this.message = message;
			this.color = color;
		}
		
		public override void DrawGUI() {
			// Copies the skin's label style so setting colour and wrapping leaves the shared skin
			// unchanged.
			GUIStyle style = new GUIStyle(GUI.skin.label);
			style.wordWrap = true;
			style.normal.textColor = color;
			GUILayout.Label(message, style);
		}
		public override string ToString() {
			return message;
		}
		
	}
	
	public class VConsoleMessageComposite : VConsoleMessage {
		public List<VConsoleMessage> messages;
		public VConsoleMessageComposite(params VConsoleMessage[] messages) {
			this.messages = new List<VConsoleMessage>(messages);
		}
		public void Add(params VConsoleMessage[] messages) {
			this.messages.AddRange(messages);
		}
		
		public override void DrawGUI() {
			GUILayout.BeginHorizontal();

			foreach(VConsoleMessage m in messages) {
				m.DrawGUI();
			}
			
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}
		public override string ToString() {
			string s = string.Empty;
			foreach(VConsoleMessage m in messages) {
				// Each child is followed by a space, so "[Unity]" and "x" give "[Unity] x " with a
				// trailing space.
				s = s + m + " ";
			}
			return s;
		}
	}
}
#pragma warning restore 162
