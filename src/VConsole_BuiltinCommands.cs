/*
 * Console commands for the "Builtin" category, each a static method or property that reads or
 * changes VConsole's shared static state: the message cache, the three macro tables, the script
 * list, the log colors and the Unity log display flags. The help commands read
 * VConsole.consoleCategories, VConsole.consoleCommands and VConsole.enumTypes and print composite
 * messages that pair a primary-colored name with secondary-colored text. Every help method returns
 * early unless VConsole.instance.showHelp is true. Several command names are attached to more than
 * one overload, such as help, log, log_resources and the color commands, and the overloads differ
 * in parameter count or type.
 */
using System.Collections;
using UnityEngine;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using VConsoleMessages;
using System;

[ConsoleCategory("Builtin")]
public static class VConsole_BuiltinCommands
{
    /// <summary>
    /// Selects which Unity log display flag Log(LogCategory, bool) changes; All changes all three.
    /// </summary>
    public enum LogCategory
    {
        All,
        Errors,
        Warnings,
        Logs
    }

    [ConsoleCommand("platform", "Displays the current platform.", new string[] { })]
    public static void LogPlatformInfo()
    {
        // Inside the Editor only this fixed text is printed, not the platform name.
        if (Application.isEditor)
        {
            VConsole.LogSecondary("Running in Editor");
        }
        else
        {
            // Enum.GetName turns the RuntimePlatform value into its member name for display.
            VConsole.LogSecondary("Platform: " + Enum.GetName(typeof(RuntimePlatform), Application.platform));
        }
    }

    [ConsoleCommand("open", "Opens the console", new string[] { })]
    public static void Open()
    {
        // Requires VConsole.instance to be set; Close has the same precondition.
        VConsole.instance.open = true;
    }

    [ConsoleCommand("close", "Closes the console", new string[] { })]
    public static void Close()
    {
        VConsole.instance.open = false;
    }

    [ConsoleCommand("clear", "Clears the console", new string[] { })]
    public static void Clear()
    {
        // Only the stored messages are dropped; macros, scripts and settings stay as they are.
        VConsole.messageCache.Clear();
    }

    [ConsoleCommand("quit", "Quits the game", new string[] { })]
    public static void Quit()
    {
        Application.Quit();
    }

    /// <summary>
    /// The three command names share this one method, so echo, print and log with a string all log
    /// the same way.
    /// </summary>
    [ConsoleCommand("echo", "Logs something to the console", new string[] { })]
    [ConsoleCommand("print", "Logs something to the console", new string[] { })]
    [ConsoleCommand("log", "Logs something to the console", new string[] { })]
    public static void Echo(string message)
    {
        VConsole.LogSecondary(message);
    }

    /// <summary>
    /// Gets / Sets whether commands are hidden from the console
    /// </summary>
    [ConsoleCommand("hide_commands", "Whether to hide commands run in the console", new string[] { })]
    public static bool hideCommands { get { return VConsole.hideCommands; } set { VConsole.hideCommands = value; } }

    /// <summary>
    /// Gets / Sets the max commands allowed in the console
    /// </summary>
    [ConsoleCommand("console_max_commands", "The max commands to allow in the console", new string[] { })]
    public static int maxCommands
    {
        get { return VConsole.maxCommands; }
        // Negative values are clamped to 0 and there is no upper bound; for example -5 becomes 0
        // and 20 stays 20. The clamp works in float, so the value is converted to float and cast
        // back to int.
        set { VConsole.maxCommands = (int)Mathf.Clamp(value, 0, float.PositiveInfinity); }
    }

    /// <summary>
    /// Sets a command macro
    /// </summary>
    [ConsoleCommand("macro_cmd", "Sets a macro command", new string[] { })]
    public static void CommandMacro(string macro, string command)
    {
        // Macro names are stored lower-cased, so "Foo" and "foo" name the same entry here and in
        // CommandMacroRemove.
        macro = macro.ToLower();
        // An existing macro is overwritten in place, so defining the same name twice replaces its
        // command instead of calling Add on a key that is already present.
        if (VConsole.commandMacros.ContainsKey(macro))
        {
            VConsole.commandMacros[macro] = command;
        }
        else
        {
            VConsole.commandMacros.Add(macro, command);
        }
    }

    /// <summary>
    /// Removes a command macro
    /// </summary>
    [ConsoleCommand("macro_cmd_remove", "Removes a macro command", new string[] { })]
    public static void CommandMacroRemove(string macro)
    {
        macro = macro.ToLower();
        // Removing a macro that was never set does nothing.
        if (VConsole.commandMacros.ContainsKey(macro))
        {
            VConsole.commandMacros.Remove(macro);
        }
    }

    /// <summary>
    /// Adds a command macro to a key
    /// </summary>
    [ConsoleCommand("macro_keydown", "Adds a macro to a keydown event", new string[] { "The keycode of the macro", "The command to run from this macro" })]
    public static void MacroKeyDown(KeyCode key, string command)
    {
        // Key macros are keyed by KeyCode with no case folding; setting the same key again
        // replaces its command.
        if (VConsole.keyDownMacros.ContainsKey(key))
        {
            VConsole.keyDownMacros[key] = command;
        }
        else
        {
            VConsole.keyDownMacros.Add(key, command);
        }
    }

    /// <summary>
    /// Removes a command macro to a key
    /// </summary>
    [ConsoleCommand("macro_keydown_remove", "Removes a macro from a keydown event", new string[] { "The keycode of the macro to remove" })]
    public static void MacroKeyDownRemove(KeyCode key)
    {
        // Removing an unbound key does nothing.
        if (VConsole.keyDownMacros.ContainsKey(key))
        {
            VConsole.keyDownMacros.Remove(key);
        }
    }

    /// <summary>
    /// Adds a command macro to a key
    /// </summary>
    [ConsoleCommand("macro_keyup", "Adds a macro to a keyup event", new string[] { "The keycode of the macro", "The command to run from this macro" })]
    public static void MacroKeyUp(KeyCode key, string command)
    {
        // Same replace-or-add rule as the keydown table, but kept in a separate dictionary, so one
        // key can have both a keydown and a keyup command.
        if (VConsole.keyUpMacros.ContainsKey(key))
        {
            VConsole.keyUpMacros[key] = command;
        }
        else
        {
            VConsole.keyUpMacros.Add(key, command);
        }
    }

    /// <summary>
    /// Removes a command macro to a key
    /// </summary>
    [ConsoleCommand("macro_keyup_remove", "Removes a macro from a keyup event", new string[] { "The keycode of the macro to remove" })]
    public static void MacroKeyUpRemove(KeyCode key)
    {
        // Removing an unbound key does nothing.
        if (VConsole.keyUpMacros.ContainsKey(key))
        {
            VConsole.keyUpMacros.Remove(key);
        }
    }

    /// <summary>
    /// Runs a console script
    /// </summary>
    [ConsoleCommand("run", "Runs a script.", new string[] { "The name of the script. If only a filename is specified, the path will default to the run_path value." })]
    public static void RunScript(string name)
    {
        VConsole.RunScript(name);
    }

    /// <summary>
    /// Reloads runnable scripts from console directory
    /// </summary>
    [ConsoleCommand("reload_scripts", "Reloads the script library", new string[] { })]
    public static void LoadScripts()
    {
        // The list is emptied first, so a reload replaces the scripts instead of appending
        // duplicates.
        VConsole.scripts.Clear();
        // runPath is appended straight to dataPath with no separator added, so it needs its own
        // leading slash, for example "/Scripts".
        var info = new DirectoryInfo(Application.dataPath + VConsole.runPath);
        if (info.Exists)
        {
            // GetFiles with no pattern lists only the files directly in this directory, not those
            // in subdirectories.
            var fileInfo = info.GetFiles();
            foreach (var file in fileInfo)
            {
                // The extension check is case-insensitive, so "A.TXT" is loaded, and every other
                // file is skipped.
                if (file.Extension.ToLower() != ".txt")
                    continue;
                // The script name drops the last four characters, which is the ".txt" extension;
                // for example "startup.txt" becomes "startup". Each file's whole text is read at
                // once.
                VConsole.scripts.Add(new VConsole.Script() { name = file.Name.Substring(0, file.Name.Length - 4), contents = File.ReadAllText(file.FullName) });
            }
        }
        else
        {
            // A missing directory only logs a warning; the cached scripts are still added below.
            VConsole.LogWarning("Run path was not found: " + VConsole.runPath);
        }
        // Cached scripts from the console instance are appended on both paths, after any files
        // from disk.
        VConsole.scripts.AddRange(VConsole.instance.GetCachedScripts());
    }

    /// <summary>
    /// Wait for a given amount of time before continuing
    /// </summary>
    [ConsoleCommand("wait", "Waits for a given amount of time before continuing to the next command.", new string[] { "The amount of time in seconds to wait." })]
    public static IEnumerator Wait(float time)
    {
        // Each yield waits one frame, and the frame's deltaTime is added after it. A time of zero
        // or less finishes without yielding. At 60 frames per second a time of 0.05 takes about
        // three frames. Time.deltaTime is scaled by Time.timeScale, so while timeScale is 0 the
        // wait never ends.
        float elapsedTime = 0;
        while (elapsedTime < time)
        {
            yield return null;
            elapsedTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// The parameterless help only explains how to use help itself; the string overload below
    /// handles the topics it lists.
    /// </summary>
    [ConsoleCommand("help", "Prints out help command for a given command", new string[] { })]
    public static void HelpCommand()
    {
        // The same showHelp guard opens every help method, so turning help off silences all of
        // them.
        if (!VConsole.instance.showHelp)
        {
            return;
        }

        VConsole.Log(new VConsoleMessageComposite(new VConsoleMessage[] {
            new VConsoleMessageSingle("help commands", VConsole.primaryColor),
            new VConsoleMessageSingle("Lists all commands available.", VConsole.secondaryColor)}));

        VConsole.Log(new VConsoleMessageComposite(new VConsoleMessage[] {
            new VConsoleMessageSingle("help [command name]", VConsole.primaryColor),
            new VConsoleMessageSingle("Displays help for a specific command", VConsole.secondaryColor)}));

        // Empty lines separate the command, enumeration and category groups.
        VConsole.Log(string.Empty);

        VConsole.Log(new VConsoleMessageComposite(new VConsoleMessage[] {
            new VConsoleMessageSingle("help enums", VConsole.primaryColor),
            new VConsoleMessageSingle("Lists all enumerations available.", VConsole.secondaryColor)}));

        VConsole.Log(new VConsoleMessageComposite(new VConsoleMessage[] {
            new VConsoleMessageSingle("help [enumeration name]", VConsole.primaryColor),
            new VConsoleMessageSingle("Lists the options of a given enumeration", VConsole.secondaryColor)}));

        VConsole.Log(string.Empty);

        VConsole.Log(new VConsoleMessageComposite(new VConsoleMessage[] { new VConsoleMessageSingle("help categories", VConsole.primaryColor), new VConsoleMessageSingle("Lists all categories available available.", VConsole.secondaryColor) }));

        VConsole.Log(new VConsoleMessageComposite(new VConsoleMessage[] { new VConsoleMessageSingle("help [category name]", VConsole.primaryColor), new VConsoleMessageSingle("Lists the options of a given category", VConsole.secondaryColor) }));
    }

    [ConsoleCommand("help_all", "Prints out help for all commands", new string[] { })]
    public static void HelpAll()
    {
        if (!VConsole.instance.showHelp)
        {
            return;
        }

        // Each key goes through the same dispatch as typed input. A key that equals a category
        // name or a reserved word such as "commands" or "enums" prints that listing instead of the
        // command's own help.
        foreach(var command in VConsole.consoleCommands)
        {
            VConsole_BuiltinCommands.HelpCommand(command.Key);
        }
    }

    /// <summary>
    /// Topics are checked in order: the reserved words, then category names, then command and
    /// enumeration names.
    /// </summary>
    [ConsoleCommand("help", "Prints out help command for a given command", new string[] { })]
    public static void HelpCommand(string command)
    {
        if (!VConsole.instance.showHelp)
        {
            return;
        }

        // Lower-cased once, so the reserved words and the category names match case-insensitively.
        string commandString = command.ToLower();

        if (commandString == "commands" || commandString == "command")
        {
            VConsole.Log("All Commands:");
            foreach (var cat in VConsole.consoleCategories)
            {
                VConsole.Log("\n" + cat.Key + ":");
                // Sorts a copy, so the category's own list keeps its order.
                var commandList = cat.Value.ToList<VConsoleCommand>();
                // Orders by name and then by parameter count, so shorter overloads of the same
                // name come first.
                commandList.Sort(delegate(VConsoleCommand x, VConsoleCommand y)
                {
                    int i = string.Compare(x.name, y.name);
                    if (i == 0)
                    {
                        i = x.signature.Length - y.signature.Length;
                    }
                    return i;
                });
                // The set collapses overloads, so each command name is printed only once per
                // category.
                HashSet<string> displayedConsoleCommands = new HashSet<string>();
                foreach (VConsoleCommand helpContainer in commandList)
                {
                    displayedConsoleCommands.Add(helpContainer.name);
                }
                foreach(var displayedConsoleCommand in displayedConsoleCommands)
                {
                    VConsole.Log("\t" + displayedConsoleCommand);
                }
            }
            VConsole.Log(new VConsoleMessageSingle("Type help [command name] for help on a specific command.", VConsole.secondaryColor));
        }
        else if (commandString == "enums" || commandString == "enumerations" || commandString == "enum")
        {
            VConsole.Log("All Enumerations:");
            // Copies the registered enum types and sorts them by their short type Name.
            List<Type> displayingEnumTypes = new List<Type>(VConsole.enumTypes.Values);
            displayingEnumTypes.Sort(delegate(Type x, Type y)
            {
                return string.Compare(x.Name, y.Name);
            });

            foreach (Type enumDisplay in displayingEnumTypes)
            {
                VConsole.Log("\t" + enumDisplay.Name);
            }
        }
        else if (commandString == "categories" || commandString == "category")
        {
            VConsole.Log("All Categories:");
            // Categories print in the dictionary's enumeration order, unsorted.
            foreach (var category in VConsole.consoleCategories)
            {
                VConsole.Log("\t" + category.Key);
            }
        }
        else
        {
            // Check for a command category
            List<VConsoleCommand> categoryMatch = null;
            // Category names are lower-cased for comparison, and the first match wins.
            foreach (var category in VConsole.consoleCategories)
            {
                if (category.Key.ToLower() == commandString)
                {
                    categoryMatch = category.Value;
                    break;
                }
            }
            if (categoryMatch != null)
            {
                // Sorted by name only; unlike the full listing, each overload gets its own line
                // from DisplayHelpList.
                var commandList = categoryMatch.ToList<VConsoleCommand>();
                commandList.Sort(delegate(VConsoleCommand x, VConsoleCommand y)
                {
                    return string.Compare(x.name, y.name);
                });
                foreach (VConsoleCommand helpContainer in commandList)
                {
                    VConsole_BuiltinCommands.DisplayHelpList(helpContainer);
                }
                VConsole.Log(new VConsoleMessageSingle("Type help [command name] for help on a specific command.", VConsole.secondaryColor));
            }
            else
            {
                // Check for a console command
                bool validCommand = false;
                // The lookup uses the lower-cased text, so it only finds command keys stored in
                // lower case.
                if (VConsole.consoleCommands.ContainsKey(commandString))
                {
                    List<VConsoleCommand> helpList = VConsole.consoleCommands[commandString];
                    // Enum parameter types from all overloads are gathered into a set, so each
                    // enum's options print once, after all the signatures.
                    HashSet<Type> enumTypes = new HashSet<Type>();
                    foreach (VConsoleCommand helpContainer in helpList)
                    {
                        VConsole_BuiltinCommands.DisplayHelp(helpContainer);

                        foreach (Type t in helpContainer.enumTypes)
                        {
                            enumTypes.Add(t);
                        }
                    }
                    foreach (Type t in enumTypes)
                    {
                        VConsole_BuiltinCommands.DisplayHelpEnum(t);
                    }
                    validCommand = true;
                }
                // This is not an else branch, so a name that matches both a command and an enum
                // prints both.
                if (VConsole.enumTypes.ContainsKey(commandString))
                {
                    Type enumValue = VConsole.enumTypes[commandString];
                    VConsole_BuiltinCommands.DisplayHelpEnum(enumValue);
                    validCommand = true;
                }

                if (!validCommand)
                {
                    // The error repeats the text as typed, before lower-casing.
                    VConsole.LogError(command + " is not a valid command.");
                }
            }
        }
    }

    private static void DisplayHelpEnum(Type t)
    {
        if (!VConsole.instance.showHelp)
        {
            return;
        }

        VConsole.Log("\t" + t.Name + " Options");
        // Enum.GetNames returns member names ordered by their underlying values, and each name is
        // printed on its own indented line.
        string[] enumOptions = Enum.GetNames(t);
        foreach (string option in enumOptions)
        {
            VConsole.LogSecondary("\t\t" + option);
        }
    }

    private static void DisplayHelpList(VConsoleCommand cmd)
    {
        if (!VConsole.instance.showHelp)
        {
            return;
        }

        // Builds one line of a command name and its bracketed parameter names; for example,
        // Log(LogCategory, bool) gives "\tlog" followed by " [logCategory] [status]".
        VConsoleMessageSingle header = new VConsoleMessageSingle("\t" + cmd.name, VConsole.primaryColor);

        string helpText = string.Empty;
        foreach (var info in cmd.signature)
        {
            helpText += " [" + info.Name + "]";
        }
        VConsoleMessageSingle body = new VConsoleMessageSingle(helpText, VConsole.secondaryColor);
        VConsole.Log(new VConsoleMessageComposite(new VConsoleMessage[] { header, body }));
    }

    private static void DisplayHelp(VConsoleCommand cmd)
    {
        if (!VConsole.instance.showHelp)
        {
            return;
        }

        string cmdSig = "\t" + cmd.name;
        VConsole.Log(new VConsoleMessageComposite(new VConsoleMessage[] {
            new VConsoleMessageSingle( cmdSig, VConsole.primaryColor),
            new VConsoleMessageSingle( cmd.helpMessage, VConsole.secondaryColor)}));

        // One line per parameter. The description comes from parameterInfo only when it has an
        // entry at that index; otherwise it starts empty and gets only the type suffix.
        for (int i = 0; i < cmd.signature.Length; i++)
        {
            var info = cmd.signature[i];
            string paramText = "\t\t[" + info.Name + "]";
            string paramError = string.Empty;
            if (i < cmd.parameterInfo.Length)
            {
                paramError = cmd.parameterInfo[i];
            }
            // Type suffixes are added for float, int, enum and bool parameters. For example,
            // parameter r of SetPrimaryLogColor gets " (number)". Strings and other types get no
            // suffix.
            if (info.ParameterType == typeof(float))
            {
                paramError += " (number)";
            }
            if (info.ParameterType == typeof(int))
            {
                paramError += " (integer)";
            }
            if (info.ParameterType.IsEnum)
            {
                paramError += " (" + info.ParameterType.Name + ")";
            }
            if (info.ParameterType == typeof(bool))
            {
                paramError += " (boolean)";
            }

            VConsole.Log(new VConsoleMessageComposite(new VConsoleMessage[] { new VConsoleMessageSingle(paramText, VConsole.primaryColor), new VConsoleMessageSingle(paramError, VConsole.secondaryColor) }));
        }
    }

    /// <summary>
    /// Sets the color input text is written in
    /// </summary>
    [ConsoleCommand("log_primaryColor", "Sets the primary log color.", new string[] { })]
    public static void SetPrimaryLogColor(float r, float g, float b, float a)
    {
        // The components go into Color unchecked; Unity colors normally use 0 to 1 for each
        // channel.
        VConsole.primaryColor = new Color(r, g, b, a);
    }

    /// <summary>
    /// Logs the color input text is written in
    /// </summary>
    [ConsoleCommand("log_primaryColor", "Logs the primary log color.", new string[] { })]
    public static void LogPrimaryLogColor()
    {
        // Color.ToString prints the RGBA values. This overload takes no arguments, while the
        // setter under the same name takes four floats.
        VConsole.LogSecondary(VConsole.primaryColor.ToString());
    }

    ///<summary>
    /// Sets the color suggestion text is written in
    /// </summary>
    [ConsoleCommand("log_secondarycolor", "Sets the secondary log color.", new string[] { })]
    public static void SetSecondaryLogColor(float r, float g, float b, float a)
    {
        VConsole.secondaryColor = new Color(r, g, b, a);
    }

    ///<summary>
    /// Logs the color suggestion text is written in
    /// </summary>
    [ConsoleCommand("log_secondarycolor", "Logs the secondary log color.", new string[] { })]
    public static void LogSecondaryLogColor()
    {
        VConsole.LogSecondary(VConsole.secondaryColor.ToString());
    }

    /// <summary>
    /// Sets the color of warning output
    /// </summary>
    [ConsoleCommand("log_warningcolor", "Sets the warning log color.", new string[] { })]
    public static void SetWarningLogColor(float r, float g, float b, float a)
    {
        VConsole.warningColor = new Color(r, g, b, a);
    }

    /// <summary>
    /// Logs the color of warning output
    /// </summary>
    [ConsoleCommand("log_warningcolor", "Logs the warning log color.", new string[] { })]
    public static void LogWarningLogColor()
    {
        VConsole.LogSecondary(VConsole.warningColor.ToString());
    }

    /// <summary>
    /// Sets the color of error output
    /// </summary>
    [ConsoleCommand("log_errorcolor", "Sets the error log color.", new string[] { })]
    public static void SetErrorLogColor(float r, float g, float b, float a)
    {
        VConsole.errorColor = new Color(r, g, b, a);
    }

    /// <summary>
    /// Logs the color of error output
    /// </summary>
    [ConsoleCommand("log_errorcolor", "Logs the error log color.", new string[] { })]
    public static void LogErrorLogColor()
    {
        VConsole.LogSecondary(VConsole.errorColor.ToString());
    }

    /// <summary>
    /// Sets the color of link output
    /// </summary>
    [ConsoleCommand("log_linkcolor", "Sets the link log color.", new string[] { })]
    public static void SetLinkLogColor(float r, float g, float b, float a)
    {
        VConsole.linkColor = new Color(r, g, b, a);
    }

    /// <summary>
    /// Logs the color of link output
    /// </summary>
    [ConsoleCommand("log_linkcolor", "Logs the link log color.", new string[] { })]
    public static void LogLinkLogColor()
    {
        VConsole.LogSecondary(VConsole.linkColor.ToString());
    }

    /// <summary>
    /// Allows a particular type of log to display in the console
    /// </summary>
    [ConsoleCommand("log", "Enables a log type to display in the console", new string[] { "The type of log to enable" })]
    public static void Log(LogCategory logCategory)
    {
        // The one-argument form always turns the category on.
        Log(logCategory, true);
    }

    /// <summary>
    /// Turns a log type on or off
    /// </summary>
    [ConsoleCommand("log", "Toggle whether a log type displays in the console", new string[] { "The type of log to toggle", "Whether the log is hidden or displayed" })]
    public static void Log(LogCategory logCategory, bool status)
    {
        // The word is used only in the confirmation messages below.
        string statusString = status ? "displayed" : "hidden";
        switch (logCategory)
        {
            // All calls this method again for each of the three categories, so it prints three
            // status lines.
            case LogCategory.All:
                {
                    Log(LogCategory.Logs, status);
                    Log(LogCategory.Warnings, status);
                    Log(LogCategory.Errors, status);
                    break;
                }
            case LogCategory.Errors:
                {
                    VConsole.displayUnityErrors = status;
                    VConsole.LogSecondary("Errors are now " + statusString);
                    break;
                }
            case LogCategory.Warnings:
                {
                    VConsole.displayUnityWarnings = status;
                    VConsole.LogSecondary("Warnings are now " + statusString);
                    break;
                }
            case LogCategory.Logs:
                {
                    VConsole.displayUnityLogs = status;
                    VConsole.LogSecondary("Logs are now " + statusString);
                    break;
                }
            // Reached only by a LogCategory value that is not one of the named members; nothing
            // changes.
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Display all resources currently in the games memory.
    /// Pass in a string for a particular resource type name to only search for that type in memory.
    /// </summary>
    [ConsoleCommand("log_resources", "Logs all resources currently loaded in memory.", new string[] { "The type of resource to log" })]
    public static void LogResources(string typeName)
    {
        // FindObjectsOfTypeAll returns every loaded UnityEngine.Object, including assets and
        // objects that are not in a scene.
        UnityEngine.Object[] resources = Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object));
        // Null means no filter; only this unfiltered listing is sorted by type name.
        if (typeName == null)
        {
            var sortedResources = resources.ToList<UnityEngine.Object>();
            sortedResources.Sort(delegate(UnityEngine.Object x, UnityEngine.Object y)
                                {
                                    return string.Compare(x.GetType().Name, y.GetType().Name);
                                });
            resources = sortedResources.ToArray();
            VConsole.Log("DISPLAYING ALL LOADED RESOURCES:");
        }
        else
        {
            VConsole.Log("DISPLAYING (" + typeName + ") RESOURCES:");
        }
        if(typeName != null)
        {
            // Lower-cased to match the lower-cased short type name below. The match is exact, so
            // "texture2d" matches Texture2D but not Texture.
            typeName = typeName.ToLower();
        }
        foreach (UnityEngine.Object resource in resources)
        {
            if (typeName != null && resource.GetType().Name.ToLower() != typeName)
                continue;

            // Each line shows the object's name and its short type name.
            VConsole.Log(resource.name + "\t\t\t\t(" + resource.GetType().Name + ")");
        }
    }

    /// <summary>
    /// Display all resources currently in the games memory.
    /// </summary>
    [ConsoleCommand("log_resources", "Logs all resources currently loaded in memory.", new string[] { })]
    public static void LogResources()
    {
        // Passes null to request the full, sorted listing.
        LogResources(null);
    }

    [ConsoleCommand("log_resources_types", "Logs all resource types loaded in memory.", new string[] { })]
    public static void LogResourceTypes()
    {
        UnityEngine.Object[] resources = Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object));

        // The set keeps each type name once; the names are printed in set order, unsorted.
        HashSet<string> resourceTypes = new HashSet<string>();
        foreach (UnityEngine.Object resource in resources)
        {
            resourceTypes.Add(resource.GetType().Name);
        }
        foreach(string resource in resourceTypes)
        {
            VConsole.Log(resource);
        }
    }

    /// <summary>
    /// Outputs the log to a file.
    /// </summary>
    [ConsoleCommand("log_to_file", "Prints out the current log to a file", new string[] { "The file name to print to" })]
    public static void LogToFile(string filename)
    {
        // The file is written under dataPath with a "/" added, and File.WriteAllText replaces any
        // existing file of that name.
        string path = Application.dataPath + "/" + filename;
        File.WriteAllText(path, VConsole.GetConsoleLog());
    }   
}
