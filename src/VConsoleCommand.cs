using System;
using System.Reflection;

#pragma warning disable 162

/// <summary>
/// A bound method the user can type in VConsole to execute
/// </summary>
public class VConsoleCommand {
	/// <summary>
	/// The name of this command as the user would type it in the console.
	/// </summary>
	public string name;
	/// <summary>
	/// A message describing this command. This is displayed with the 'help' command followed by this command
	/// </summary>
	public string helpMessage;
	/// <summary>
	/// Descriptions of each parameter on the parent method.
	/// </summary>
	public string[] parameterInfo;


	/// <summary>
	/// The type containing this command. This is defined to generate console error messages.
	/// </summary>
	public Type parentType;
	/// <summary>
	/// Reference to the method
	/// </summary>
	public MethodInfo method;
	/// <summary>
	/// List of parameters this method can take. The user should type in this method their values in order separated by spaces.
	/// Enum and string parameters allow characters (excluding semicolons) to represent a single value.
	/// If the parameter is a string use quotes when defining a string with spaces.
	/// </summary>
	public ParameterInfo[] signature;
	/// <summary>
	/// Each enum within the signature
	/// </summary>
	public Type[] enumTypes;

	public VConsoleCommand() {}

	/// <summary>
	/// Returns true if some other command signature matches this signature.
	/// </summary>
	public bool MatchSignature(ParameterInfo[] sig) {
		if(sig.Length != this.signature.Length) {
			return false;
		}

		for(int i=0;i<this.signature.Length;i++) {
			Type a = this.signature[i].ParameterType;
			Type b = sig[i].ParameterType;

			if(a == b) {
				continue;
			}
			if(a.IsEnum && b.IsEnum) {
				string[] terms1 = Enum.GetNames(a);
				string[] terms2 = Enum.GetNames(b);

				bool matched = false;
				for(int k=0;k<terms1.Length;k++) {
					for(int j=0;j<terms2.Length;j++) {
						if(terms1[k].ToLower() == terms2[j].ToLower()) {
							// Pushes k past the end so the outer loop also stops after the first
							// shared name.
							k = 10000;
							matched = true;
							break;
						}
					}
				}
				if(matched) {
					continue;
				}
				
			}
			if(a == typeof(float) && b == typeof(int)) {
				continue;
			}
			if(a == typeof(int) && b == typeof(float)) {
				continue;
			}
			return false;
		}

		return true;
	}

	/// <summary>
	/// Attempts to return an object signature ready to be passed to a method with the given input typed by the user.
	/// </summary>
	/// <param name="vars">The raw input sent by the user</param>
	/// <param name="result">The success result. If this function returns true this will be set to the new method signature.</param>
	/// <returns>Returns true if the vars exactly matches this method signature, false otherwise.</returns>
	public bool TryGetSignature(string[] vars, out object[] result) {
		result = new object[0];
		// Argument count must equal parameter count exactly. Overloads of other lengths are left
		// to the caller.
		if(vars.Length != this.signature.Length) {
			return false;
		}
		
		object[] v = new object [vars.Length];
		
		for(int i=0;i<this.signature.Length;i++) {
			Type t = this.signature[i].ParameterType;

			string n = vars[i].ToLower();
			// Only enum names are accepted, case-insensitively. Numeric values are refused.
			if(t.IsEnum) {
				string[] terms = Enum.GetNames(t);
				
				for(int j=0;j<terms.Length;j++) {
					string term = terms[j].ToLower();
					
					
					if(n == term) {
						break;
					}
					else if(j == terms.Length-1) {
						return false;
					}
					
				}
				v[i] = Enum.Parse (t, n, true);
			}
			else if(t == typeof(string)) {
				// Strings keep their typed case, since only n is lower-cased.
				v[i] = vars[i];
			}
			else if(t == typeof(float)) {
				float parsed;
				if(!float.TryParse(n, out parsed)) {
					return false;
				}
				v[i] = parsed;
			}
			else if(t == typeof(int)) {
				// Parsed as float and truncated, so "3.7" gives 3 and "-2.5" gives -2.
				float parsed;
				if(!float.TryParse(n, out parsed)) {
					return false;
				}
				v[i] = (int)parsed;
			}
			else if(t == typeof(bool)) {
				float parsed = 0;
				
				if(float.TryParse(n, out parsed)) {
					// Numbers above zero are true and the rest false. For example, "0.5" is true
					// and "-1" is false.
					if(parsed <= 0) {
						v[i] = false;
					}
					else {
						v[i] = true;
					}
				}
				else {
					if(n == "t" || n == "y" || n == "on" || n == "yes" || n == "true") {
						v[i] = true;
					}
					else if(n == "f" || n == "n" || n == "no" || n == "off" || n == "false") {
						v[i] = false;
					}
					else {
						return false;
					}
				}
			}
		}

		result = v;
		return true;
	}
}
