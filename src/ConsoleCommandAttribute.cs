using System;

/// <summary>
/// Marks a static method or property as a console command. VConsole reads these on start; one
/// member can carry several, one per name it answers to.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = true)]
public class ConsoleCommandAttribute : Attribute {
	public string name;
	public string helpMessage;
	/// <summary>
	/// One description per parameter. Never null, so help can read its length.
	/// </summary>
	public string[] parameterInfo;

	public ConsoleCommandAttribute(string name, string helpMessage, string[] parameterInfo) {
		this.name = name;
		this.helpMessage = helpMessage;
		this.parameterInfo = parameterInfo ?? new string[0];
	}
}
