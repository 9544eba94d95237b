using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Reflection;

/// <summary>
/// Singleton console component. The command tables, macros and message log are static, so every
/// instance shares them, and only the first enabled instance stays alive.
/// </summary>
[AddComponentMenu("Miscellaneous/VConsole")]
public class VConsole : MonoBehaviour {
	[Serializable]
	public class Script {
		public string name = string.Empty;
		public string contents = string.Empty;

		public Script() {}
		public Script(string name) {
			this.name = name;
		}
	}

	public static VConsole instance = null;

	/// <summary>
	/// Upper bound on messageCache entries. Once it is exceeded, Log drops the oldest entries
	/// first.
	/// </summary>
	public static int maxCommands = 1000;
	
	/// <summary>
	/// Folder under Application.dataPath where GetScriptPath looks for script names that do not
	/// start with '/'.
	/// </summary>
	public static string runPath = "/VConsole/Scripts/";

	public GUISkin guiSkin = null;

	public static Color primaryColor = Color.white;
	public static Color secondaryColor = new Color(0.8f, 0.8f, 0.8f, 1.0f);
	public static Color warningColor = new Color(1, 1, 0, 1);
	public static Color errorColor = new Color(0.95f, 0.3f, 0.3f, 1);
	public static Color linkColor = new Color(0.7f, 0.8f, 1.0f, 1);

	public bool showHelp = true;

	public static bool displayUnityLogs = true;
	public static bool displayUnityWarnings = true;
	public static bool displayUnityErrors = true;

	// Temporary cache for sent / recieved commands
	public static List<VConsoleMessages.VConsoleMessage> messageCache = new List<VConsoleMessages.VConsoleMessage>();

	public static bool initialized = false;

	// Contains key/value pairs where the key is the console category, and the value is a list of all commands within that category
	public static Dictionary<string, List<VConsoleCommand>> consoleCategories = new Dictionary<string, List<VConsoleCommand>>();

	// Contains key/value pairs where the key is the console command name, and the value is a list of all commands with that name
	public static Dictionary<string, List<VConsoleCommand>> consoleCommands = new Dictionary<string, List<VConsoleCommand>>();
	// Cache of Enum Types
	public static Dictionary<string, Type> enumTypes = new Dictionary<string, Type>();
	// Contains key/value pairs where the key is the command name, and the val is the commands it executes when typed in the VConsole
	public static Dictionary<string, string> commandMacros = new Dictionary<string, string>();
	// Like commandMacros but for keypresses instead of command names
	public static Dictionary<KeyCode, string> keyDownMacros = new Dictionary<KeyCode, string>();
	public static Dictionary<KeyCode, string> keyUpMacros = new Dictionary<KeyCode, string>();
	// If true, all commands will be hidden as they are being parsed. Used for console macros
	public static bool hideCommands = false;

	// Scripts run on startup
	[HideInInspector] public Script startup = new Script("Startup");
	[HideInInspector] public Script startup_editor = new Script("Startup_Editor");
	[HideInInspector] public Script startup_runtime = new Script("Startup_Runtime");
	[HideInInspector] public Script startup_android = new Script("Startup_Android");
	[HideInInspector] public Script startup_flash = new Script("Startup_Flash");
	[HideInInspector] public Script startup_iOS = new Script("Startup_iOS");
	[HideInInspector] public Script startup_web = new Script("Startup_Web");
	[HideInInspector] public Script startup_linux = new Script("Startup_Linux");
	[HideInInspector] public Script startup_nacl = new Script("Startup_NaCl");
	[HideInInspector] public Script startup_windows = new Script("Startup_Windows");
	[HideInInspector] public Script startup_mac = new Script("Startup_Mac");
	[HideInInspector] public Script startup_pc = new Script("Startup_PC");

	public static List<Script> scripts = new List<Script>();  // Scripts that are actually run.
	// Scripts used by the console. All contents of this list are serialized, and all are loaded into scripts, except for the startup* scripts.
	// This was done because I need a single instance of VConsole to handle the startup commands regardless of new instances.
	[HideInInspector] public List<Script> cachedScripts = new List<Script>();  

	/// <summary>
	/// Infinity is clamped by the scroll view to the bottom of the content, so new output stays in
	/// view.
	/// </summary>
	[HideInInspector] public Vector2 scrollPosition = new Vector2(0, Mathf.Infinity);
	[HideInInspector] public string inputText = string.Empty;

	[HideInInspector] public List<string> commandCache = new List<string>();
	/// <summary>
	/// Counts back from the newest cache entry. 1 is the newest entry and commandCache.Count is the
	/// oldest.
	/// </summary>
	[HideInInspector] public int arrowIndex = 0; // 0 is base location, newer commands are obtained with up and older with down.
	[HideInInspector] public bool open = false;

	/// <summary>
	/// Needs a live instance, because parsing runs as a coroutine on it.
	/// </summary>
	public static void Evaluate(string commands, bool logCommands = true) {
		instance.Parse(commands, logCommands);
	}
	
	// Returns a string representing the entire console log
	public static string GetConsoleLog() {
		System.Text.StringBuilder b = new System.Text.StringBuilder();
		foreach(VConsoleMessages.VConsoleMessage m in messageCache) {
			b.Append(m.ToString());
			b.Append("\n");
		}
		return b.ToString();
	}

	/// <summary>
	/// The name must be non-empty, since its first character is read. A leading '/' makes the path
	/// relative to the data folder instead of runPath. ".gcp" is appended unless the name already
	/// ends with it. For example, "foo" gives dataPath + "/VConsole/Scripts/foo.gcp".
	/// </summary>
	public static string GetScriptPath(string name) {
		string r = Application.dataPath + runPath + name;
		if(name[0] == '/') {
			r = Application.dataPath + name;
		}

		if(name.Length > 4 && name.Substring(name.Length - 4, 4) == ".gcp") {

		}
		else {
			r += ".gcp";
		}
		return r;
	}

	// Log an error message
	public static VConsoleMessages.VConsoleMessageSingle LogError(string r) {
		return Log(r, errorColor);
	}

	// Log a warning message
	public static VConsoleMessages.VConsoleMessageSingle LogWarning(string r) {
		return Log(r, warningColor);
	}

	// Log a secondary message
	public static VConsoleMessages.VConsoleMessageSingle LogSecondary(string r) {
		return Log(r, secondaryColor);
	}

	// Log a single string with the default color
	public static VConsoleMessages.VConsoleMessageSingle Log(string r) {
		return Log(r, primaryColor);
	}

	// Log a single string with a color
	public static VConsoleMessages.VConsoleMessageSingle Log(string r, Color color) {
		VConsoleMessages.VConsoleMessageSingle m = new VConsoleMessages.VConsoleMessageSingle(r, color);
		Log(m);
		return m;
	}

	// Log a VConsoleMessage member
	public static void Log(VConsoleMessages.VConsoleMessage msg) {
		messageCache.Add(msg);
		// A loop rather than a single removal, so the cap is kept even if maxCommands was lowered
		// at runtime.
		while(maxCommands < messageCache.Count) {
			messageCache.RemoveAt(0);
		}
		if(instance) {
			instance.scrollPosition.y = Mathf.Infinity;
		}
	}

	// Log a non-string object
	public static void Log(UnityEngine.Object obj) {
		Log(new VConsoleMessages.VConsoleMessageObject(obj));
	}


	/// <summary>
	/// Executes the script with the given name. This does nothing if the script does not exist.
	/// </summary>
	/// <param name="name">The name of the script to execute without the file extension.</param>
	public static void RunScript(string name) {
		// Names match exactly and case-sensitively. Only the first script with the name runs.
		for(int i=0;i<scripts.Count;i++) {
			VConsole.Script s = scripts[i];
			if(s.name == name) {
				instance.Parse(s.contents, false); // false to log commands verbatim.
				return;
			}
		}

		LogError("Script " + name + " does not exist.");
	}



	void OnEnable() {
		// Destroys only this component, not its GameObject. The existing instance keeps the static
		// state it already filled.
		if(instance) {
			Destroy(this);
			return;
		}

		DontDestroyOnLoad(this.gameObject);
		instance = this;

		// Parse all ConsoleCommands

		foreach(Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
			Type[] types = a.GetTypes();
			foreach(Type t in types) {
				List<ConsoleCategoryAttribute> typeCategoryAttributes = new List<ConsoleCategoryAttribute>();

				object[] objs = t.GetCustomAttributes(false);
				foreach(object o in objs) {
					ConsoleCategoryAttribute a3 = o as ConsoleCategoryAttribute;
					if(a3 == null) {
						continue;
					}

					typeCategoryAttributes.Add(a3);
				}


				// Get member methods/props
				MethodInfo[] methods = t.GetMethods(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
				foreach(MethodInfo m in methods) {
					object[] memberCategoryAttributes = m.GetCustomAttributes(false);
					foreach(object f in memberCategoryAttributes) {
						ConsoleCommandAttribute a2 = f as ConsoleCommandAttribute; 
						if(a2 == null) {
							continue;
						}

						if(!ValidCommandName(a2.name)) {
							LogWarning("Method " + m.Name + " on Type " + t.Name + " is marked as a Console Command but has a name that contains invalid characters or is empty.");
							continue;
						}

						// AddMethod returns null for rejected signatures or duplicates, which
						// AddCommandToCategory leaves out.
						VConsoleCommand command = AddMethod(m, a2, t);

						foreach(ConsoleCategoryAttribute attr in typeCategoryAttributes) {
							AddCommandToCategory(attr, command);
						}
						// Type-level categories count too. Only a command with no category
						// anywhere is filed under "Uncategorized".
						bool containsCat = CategorizeConsoleMethod(memberCategoryAttributes, command) || typeCategoryAttributes.Count > 0;

						if(!containsCat) {
							AddCommandToCategory("Uncategorized", command);
						}
					}
				}	

				// Get properties
				PropertyInfo[] props = t.GetProperties(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
				foreach(PropertyInfo p in props) {
					object[] memberCategoryAttributes = p.GetCustomAttributes(false);
					foreach(object f in memberCategoryAttributes) {
						ConsoleCommandAttribute a2 = f as ConsoleCommandAttribute; 
						if(a2 == null) {
							continue;
						}

						if(!ValidCommandName(a2.name)) {
							LogWarning("Property " + p.Name + " on Type " + t.Name + " is marked as a Console Command but has a name that contains invalid characters or is empty.");
							break;
						}

						MethodInfo getMethod = p.GetGetMethod();
						if(getMethod != null) {
							VConsoleCommand command = AddMethod(getMethod, a2, t);

							foreach(ConsoleCategoryAttribute attr in typeCategoryAttributes) {
								AddCommandToCategory(attr, command);
							}
							bool containsCat = CategorizeConsoleMethod(memberCategoryAttributes, command) || typeCategoryAttributes.Count > 0;

							if(!containsCat) {
								AddCommandToCategory("Uncategorized", command);
							}
						}

						// A property registers its getter (no parameters) and setter (one
						// parameter) under the same name. They differ in length, so MatchSignature
						// does not treat them as duplicates.
						MethodInfo setMethod = p.GetSetMethod();
						if(setMethod != null) {
							VConsoleCommand command = AddMethod(setMethod, a2, t);
							if(command == null) {
								break;
							}
							if(getMethod != null) {
								// The getter already took the attribute's help text, so the setter
								// gets its own message to tell the two apart in help.
								command.helpMessage = "Set the value of " + command.name + ".";
							} 
							if(command.parameterInfo.Length < 1) {
								command.parameterInfo = new string[] {"The value to set " + command.name + " to."};
							}

							foreach(ConsoleCategoryAttribute attr in typeCategoryAttributes) {
								AddCommandToCategory(attr, command);
							}
							bool containsCat = CategorizeConsoleMethod(memberCategoryAttributes, command) || typeCategoryAttributes.Count > 0;

							if(!containsCat) {
								AddCommandToCategory("Uncategorized", command);
							}
						}
						break;
					}
				}	
			}
		}
		
		// Sort all commands by how many parameters it has.
		foreach(KeyValuePair<string, List<VConsoleCommand>> k in consoleCommands) {
			// Overloads of one name are ordered by parameter count. TryGetSignature requires an
			// exact count, and for equal counts the first overload whose arguments parse wins.
			k.Value.Sort( new Comparison<VConsoleCommand>((x, y) => { return x.signature.Length - y.signature.Length; }));
		}

		Application.RegisterLogCallback(new Application.LogCallback(UnityLogCallback));

		// Set before the startup scripts run, so commands they call already see the console as
		// ready.
		initialized = true;

		VConsole_BuiltinCommands.LoadScripts();

		// Order is the general script, then editor or runtime, then per-platform scripts. The
		// Windows editor runs Startup, Startup_Editor, Startup_Windows and Startup_PC.
		RunScript(startup.name);
		if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
		{
			RunScript(startup_editor.name);
		}
		else
		{
			RunScript(startup_runtime.name);
		}

		if(Application.platform == RuntimePlatform.Android) {
			RunScript(startup_android.name);
		}
		if(Application.platform == RuntimePlatform.FlashPlayer) {
			RunScript(startup_flash.name);
		}
		if(Application.platform == RuntimePlatform.IPhonePlayer) {
			RunScript(startup_iOS.name);
		}
		if(Application.platform == RuntimePlatform.LinuxPlayer) {
			RunScript(startup_linux.name);
		}
		if(Application.platform == RuntimePlatform.NaCl) {
			RunScript(startup_nacl.name);
		}
		if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) {
			RunScript(startup_windows.name);
		}
		if(Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor) {
			RunScript(startup_mac.name);
		}
		if(Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer) {
			RunScript(startup_pc.name);
		}
	}

	/// <summary>
	/// Startup_Editor is kept apart from the platform list, but both feed GetCachedScripts.
	/// </summary>
	public IEnumerable<Script> GetBuiltinScripts() {
		yield return startup;
		yield return startup_editor;
		foreach(Script s in GetPlatformScripts()) {
			yield return s;
		}
	}

	public IEnumerable<Script> GetPlatformScripts() {
		yield return startup_runtime;
		yield return startup_android;
		yield return startup_flash;
		yield return startup_iOS;
		yield return startup_web;
		yield return startup_linux;
		yield return startup_nacl;
		yield return startup_windows;
		yield return startup_mac;
		yield return startup_pc;
	}

	/// <summary>
	/// All scripts in VConsole.cachedScripts and all other built-in startup scripts.
	/// </summary>
	public IEnumerable<Script> GetCachedScripts() {
		foreach(Script s in GetBuiltinScripts()) 
		{
			yield return s;
		}

		foreach(Script s in cachedScripts) 
		{
			yield return s;
		}
	}

	/// <summary>
	/// Returns true if a category exists for this method, false otherwise.
	/// </summary>
	bool CategorizeConsoleMethod(object[] attributes, VConsoleCommand c) {
		bool containsCategory = false;
		foreach(object a in attributes) {
			ConsoleCategoryAttribute category = a as ConsoleCategoryAttribute;
			if(category == null) {
				continue;
			}
			containsCategory = true;
			AddCommandToCategory(category, c);
		}
		return containsCategory;
	}

	void AddCommandToCategory(ConsoleCategoryAttribute category, VConsoleCommand c) {
		AddCommandToCategory(category.name, c);
	}

	/// <summary>
	/// Creates the category on first use. A command listed by both its type and its member under
	/// the same category appears only once.
	/// </summary>
	void AddCommandToCategory(string category, VConsoleCommand c) {
		if(c == null) {
			return;
		}
		List<VConsoleCommand> commands = null;
		if(!consoleCategories.ContainsKey(category)) {
			commands = new List<VConsoleCommand>();
			consoleCategories.Add(category, commands);
		}
		else {
			commands = consoleCategories[category];
		}

		if(commands.Contains(c)) {
			return;
		}

		commands.Add(c);
	}

	/// <summary>
	/// Rejects empty names and any name containing a space. For example, "a b" splits into two
	/// parts.
	/// </summary>
	bool ValidCommandName(string s) {
		if(s == string.Empty || s == " " || s.Split(new char[] {' '}).Length != 1) {
			return false;
		}
		return true;
	}

	VConsoleCommand AddMethod(MethodInfo m, ConsoleCommandAttribute consoleCommand, Type t) {
		VConsoleCommand result = new VConsoleCommand();
		result.method = m;
		result.parentType = t;
		result.name = consoleCommand.name;
		result.helpMessage = consoleCommand.helpMessage;
		result.parameterInfo = consoleCommand.parameterInfo;

		ParameterInfo[] p = m.GetParameters();
		result.signature = new ParameterInfo[p.Length];
		List<Type> enumTypes = new List<Type>();
		for(int i=0;i<p.Length;i++) {
			ParameterInfo x = p[i];
			Type type = x.ParameterType;
			// Only these parameter types can be parsed from typed text by TryGetSignature.
			if(!type.IsEnum && type != typeof(float) && type != typeof(int) && type != typeof(string) && type != typeof(bool)) {

				LogWarning("Method " + m.Name + " on Type " + t.Name + " is marked as a Console Command but accepts parameters other than Enum, float, int, or string");
				result.signature = null;
				break;
			}
			if(type.IsEnum) {
				// Enum types are cached by lower-case short name. The first one registered keeps a
				// name shared by enums in different namespaces.
				string name = type.Name.ToLower();
				if(!VConsole.enumTypes.ContainsKey(name)) {
					VConsole.enumTypes.Add(name, type);
				}
				enumTypes.Add(type);
			}
			result.signature[i] = x;
		}
		result.enumTypes = enumTypes.ToArray();

		if(result.signature == null) {
			return null;
		}

		// Lookup keys are lower-case, and ParseRoutine lowers the typed name, so command names are
		// case-insensitive.
		string commandName = consoleCommand.name.ToLower();
		if(!consoleCommands.ContainsKey(commandName)) {
			List<VConsoleCommand> resList = new List<VConsoleCommand>();
			resList.Add(result);
			consoleCommands.Add(commandName, resList);
			return result;
		}

		List<VConsoleCommand> cmdList = consoleCommands[commandName];
		bool sigMatched = false;
		foreach(VConsoleCommand cmd in cmdList) {
			// An overload is refused when typed input could not tell it apart from an existing one
			// (see MatchSignature).
			if(cmd.MatchSignature(result.signature)) {
				LogWarning("Method " + m.Name + " on Type " + t.Name + " is marked as a Console Command but has the same name and method signature as Method " + cmd.method.Name + " on Type " + cmd.parentType.Name);
				sigMatched = true;
				break;
			}
		}

		if(sigMatched) {
			return null;
		}
		cmdList.Add(result);



		return result;
	}

	void OnGUI() {
		// The caller's skin is restored at the end, so the custom skin affects only the console.
		GUISkin c = GUI.skin;
		if(guiSkin) {
			GUI.skin = guiSkin;
		}
		if(open) {
			bool enter = Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Return;
			bool tilde = Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.BackQuote;
			bool up = Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.UpArrow;
			bool down = Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.DownArrow;

			// The key that toggles the console in Update can also reach the text field. The check at
			// the "`" branch below clears that stray character.
			if(tilde) {
				inputText = string.Empty;
			}

			Rect consoleArea = new Rect(0, 0, Screen.width, Screen.height / 2);
			Rect inputArea = new Rect(0, Screen.height / 2 + 1, Screen.width, Screen.height / 4);

			GUI.Box(consoleArea, GUIContent.none); // rect, contents
			GUILayout.BeginArea(consoleArea);
			scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(Screen.width), GUILayout.Height(Screen.height / 2));
			
			for(int i=0;i<messageCache.Count;i++) {
				VConsoleMessages.VConsoleMessage j = messageCache[i];
				j.DrawGUI();
			}
			GUILayout.EndScrollView();

			GUILayout.EndArea();
			GUILayout.BeginArea(inputArea);
			GUILayout.BeginHorizontal();
			
			GUI.SetNextControlName("input");
			inputText = GUILayout.TextField(inputText);
			GUI.FocusControl("input");
			

			if(up && commandCache.Count > 0) {
				if(arrowIndex < commandCache.Count) {
					arrowIndex++;
				}
			}
			if(down) {
				if(arrowIndex > 0) {
					arrowIndex--;
				}
			}
			if(up || down) {
				if(arrowIndex != 0) {
					// Maps arrowIndex to a cache position, i = Count - arrowIndex. With 5 entries,
					// arrowIndex 1 gives index 4 (newest) and 5 gives index 0 (oldest).
					int i = (commandCache.Count-1) - (arrowIndex-1);
					inputText = commandCache[i];
				}
			}


			if(GUILayout.Button("Send", GUILayout.Width(100)) || enter) {
				// Sending always resets history browsing, even with empty input.
				arrowIndex = 0;
				if(inputText != string.Empty) {
					commandCache.Add(inputText);
					
					Parse(inputText);
					inputText = string.Empty;
					scrollPosition = new Vector2(0, Mathf.Infinity);
				}
			}
			else if (inputText == "`") {
				inputText = string.Empty;
			}
			if(GUILayout.Button("Close", GUILayout.Width(64))) {
				open = false;
			}
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
		}
		GUI.skin = c;
	}

	public void Parse(string inputText, bool logCommands = true) {
		// Runs as a coroutine so that a command returning IEnumerator can spread its work over
		// frames.
		StartCoroutine(ParseRoutine(inputText, logCommands));
	}

	IEnumerator ParseRoutine(string inputText, bool logCommands) {
		// Commands run in sequence. A command that returns an IEnumerator delays the commands
		// after it until its routine ends.
		foreach(string s in SplitCommands(inputText)) {

			if(s.Trim().Length == 0) {
				continue;
			}
			
			string[] inputs = SplitInputs(s.Trim()).ToArray();
			if(inputs.Length == 0) {
				continue;
			}
			

			if(logCommands && !hideCommands) {
				Log("> " + s);
			}
			// inputs[0] is the command name, and the remaining tokens are its arguments.
			string command = inputs[0].ToLower().Trim();

			string[] vars = new string[inputs.Length-1];
			for(int i=1;i<inputs.Length;i++) {
				vars[i-1] = inputs[i];
			}

			List<VConsoleCommand> cmds = null;
			bool cmdsExist = consoleCommands.TryGetValue(command, out cmds);

			if(!cmdsExist) {
				// Macros apply only when no real command has the name and no arguments were given.
				// The macro starts as a separate coroutine, so later commands here do not wait for
				// it.
				if(vars.Length == 0 && commandMacros.ContainsKey(command)) {
					Parse(commandMacros[command], logCommands);
					continue;
				}

				LogError("Command '" + command + "' is not valid.");
				continue;
			}

			bool found = false;
			foreach(VConsoleCommand cmd in cmds) {
				object[] result;
				if(!cmd.TryGetSignature(vars, out result)) {
					continue;
				}

				found = true;
				object r = cmd.method.Invoke(null, result);
				if(r != null) {
					IEnumerator routine = r as IEnumerator;
					if(routine != null) {
						// Each MoveNext is followed by one frame. Values the routine yields are
						// not passed on to Unity, so they do not change the wait.
						while(routine.MoveNext()) {
							yield return null;
						}
					}
					else {
						// Any other non-null return value is echoed to the log.
						LogSecondary(r.ToString ());
					}
				}
				break;
			}
			if(found) {
				continue;
			}

			LogError("Command '" + command + "' contained invalid parameters. Try 'help "+command+"' for more information.");
		}
	}




	bool IsEscaped(string inputText, int c) {
		if(c == 0) {
			return false;
		}

		if(inputText[c-1] == '\\') {
			return true;
		} 
		return false;
	}

	/// <summary>
	/// Splits on ';' outside double quotes; an escaped quote is no quote. "//" outside quotes
	/// comments out the rest of the line. Newlines are dropped, so a line break alone does not end
	/// a command. Quotes are kept for SplitInputs. The last segment is always returned, even when
	/// empty, and ParseRoutine skips empty ones.
	/// </summary>
	IEnumerable<string> SplitCommands(string inputText) {
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		bool insideQuotes = false;
		bool commented = false;

		for(int i=0;i<inputText.Length;i++) {
			char c = inputText[i];
			if(!commented) {
				if( c == '\"' && !IsEscaped(inputText, i)) {
					insideQuotes = !insideQuotes;
				}

				if(c == ';' && !insideQuotes) {
					yield return builder.ToString();
					builder = new System.Text.StringBuilder();
				}
				else if (!insideQuotes && i != (inputText.Length-1) && c == '/' && inputText[i+1] == '/') {
					commented = true;
				}
				else if(c != '\n') {
					builder.Append(c);
				}
			}
			else {
				if(c == '\n') {
					commented = false;
				}
			}
		}
		
		yield return builder.ToString();
	}

	/// <summary>
	/// Splits one command into tokens on spaces outside quotes; a run of spaces makes no empty
	/// token. An unescaped backslash is removed and makes the next character literal. Unescaped
	/// quotes toggle quoting and are removed. For example, say "hi there" \"x gives say, hi there
	/// and "x.
	/// </summary>
	IEnumerable<string> SplitInputs(string command) {

		
		
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		bool insideQuotes = false;
		bool commented = false;

		for(int i=0;i<command.Length;i++) {
			char c = command[i];


			if(!commented) {
				if(!IsEscaped(command, i)) {
					if(c == '\\') {
						continue;
					}

					if(c == '\"') {
						insideQuotes = !insideQuotes;
						continue;
					}

					if(c == ' ' && !insideQuotes) {
						if(builder.Length > 0) {
							yield return builder.ToString();
						}
						builder = new System.Text.StringBuilder();
						continue;
					}
				}
				if (!insideQuotes && i != (command.Length-1) && c == '/' && command[i+1] == '/') {
					commented = true;
				}
				else if(c != '\n') {
					builder.Append(c);
				}
			}
			else {
				if(c == '\n') {
					commented = false;
				}
			}
		}

		yield return builder.ToString();
	}

	void Update() {
		// Returning here means no key macro fires on the frame the console is toggled.
		if(Input.GetKeyDown(KeyCode.BackQuote)) {
			open = !open;
			return;
		}

		// The dictionaries are copied first because Parse runs commands at once up to their first
		// yield, and those commands may add or remove macros.
		foreach(KeyValuePair<KeyCode, string> k in keyDownMacros.ToArray()) {
			if(Input.GetKeyDown(k.Key)) {
				Parse(k.Value);
			}
		}

		foreach(KeyValuePair<KeyCode, string> k in keyUpMacros.ToArray()) {
			if(Input.GetKeyUp(k.Key)) {
				Parse(k.Value);
			}
		}
	}

	/// <summary>
	/// Only the message text is shown, without the stack trace. Assert and Exception count as
	/// errors for both colour and filtering.
	/// </summary>
	void UnityLogCallback(string condition, string stacktrace, LogType logtype) {
		Color c = primaryColor;
		bool logType = false;
		switch(logtype) {
			case LogType.Assert:
			case LogType.Error:
			case LogType.Exception:
				c = errorColor;
				logType = displayUnityErrors;
				break;
			case LogType.Warning:
				c = warningColor;
				logType = displayUnityWarnings;
				break;
			case LogType.Log:
			default:
				c = primaryColor;
				logType = displayUnityLogs;
				break;
		}

		if(!logType) {
			return;
		}
		VConsoleMessages.VConsoleMessageComposite com = new VConsoleMessages.VConsoleMessageComposite(
		                             new VConsoleMessages.VConsoleMessageSingle("[Unity]", secondaryColor),
		                             new VConsoleMessages.VConsoleMessageSingle(condition, c));
		Log(com);
	}
}
