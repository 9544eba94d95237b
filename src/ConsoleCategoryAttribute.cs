using System;

/// <summary>
/// Puts console commands in a category: on a class, every command it declares; on a member, that
/// command.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = true)]
public class ConsoleCategoryAttribute : Attribute {
	public string name;

	public ConsoleCategoryAttribute(string name) {
		this.name = name;
	}
}
