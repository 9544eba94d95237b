/*
 * Console commands for the "Globals" category. Two get/set properties pass values straight through
 * to Unity's Time.timeScale and Time.fixedDeltaTime with no range checks. One command prints many
 * SystemInfo fields, one labeled line each, through VConsole.LogSecondary.
 */
using UnityEngine;
using System;

[ConsoleCategory("Globals")]
public static class VConsole_GlobalCommands
{
    /// <summary>
    /// Gets / Sets the time scale of the game
    /// </summary>
    [ConsoleCommand("time_timeScale", "Overrides the time scale of the game, speeding up or slowing down gameplay", new string [] { "The scale to use" })]
    public static float TimeScale
    {
        // A scale of 1 is normal speed and 0.5 is half speed. A scale of 0 stops scaled time,
        // which also stops the frame-counted wait command from advancing.
        get { return Time.timeScale; }
        set { Time.timeScale = value; }
    }

    /// <summary>
    /// Gets / Sets the interval of the physics updates
    /// </summary>
    [ConsoleCommand("time_fixedDeltaTime", "The interval in seconds at which physics and other fixed frame rate updates are performed.", new string[] { })]
    public static float FixedDeltaTime
    {
        // The value is in seconds between fixed updates; for example, 0.02 gives 50 physics steps
        // per second.
        get { return Time.fixedDeltaTime; }
        set { Time.fixedDeltaTime = value; }
    }

    /// <summary>
    /// Prints out information about the current operating system
    /// </summary>
    [ConsoleCommand("sysinfo", "Logs information about the current system", new string[] { })]
    public static void OS()
    {
        // Each value is turned into text by string concatenation. SystemInfo reports memory sizes
        // in megabytes.
        VConsole.LogSecondary("Operating System: " + SystemInfo.operatingSystem);
        VConsole.LogSecondary("Processor: " + SystemInfo.processorType);
        VConsole.LogSecondary("Processor Count: " + SystemInfo.processorCount);
        VConsole.LogSecondary("System Memory: " + SystemInfo.systemMemorySize);
        VConsole.LogSecondary("Graphics Memory: " + SystemInfo.graphicsMemorySize);
        VConsole.LogSecondary("Graphics Device Name: " + SystemInfo.graphicsDeviceName);
        VConsole.LogSecondary("Graphics Device Vendor: " + SystemInfo.graphicsDeviceVendor);
        VConsole.LogSecondary("Graphics Device ID: " + SystemInfo.graphicsDeviceID);
        VConsole.LogSecondary("Graphics Device Vendor ID: " + SystemInfo.graphicsDeviceVendorID);
        VConsole.LogSecondary("Graphics Device Version: " + SystemInfo.graphicsDeviceVersion);
        VConsole.LogSecondary("Graphics Shader Level: " + SystemInfo.graphicsShaderLevel);
        VConsole.LogSecondary("Graphics Pixel Fill Rate: " + SystemInfo.graphicsPixelFillrate);
        VConsole.LogSecondary("Supports Shadows: " + SystemInfo.supportsShadows);
        VConsole.LogSecondary("Supports Render Texture: " + SystemInfo.supportsRenderTextures);
        VConsole.LogSecondary("Supports Image Effects: " + SystemInfo.supportsImageEffects);
        VConsole.LogSecondary("Max Render Targets: " + SystemInfo.supportedRenderTargetCount);
        VConsole.LogSecondary("Unique ID: " + SystemInfo.deviceUniqueIdentifier);
        VConsole.LogSecondary("System Name: " + SystemInfo.deviceName);
        VConsole.LogSecondary("System Model: " + SystemInfo.deviceModel);
        VConsole.LogSecondary("Supports Accelerometer: " + SystemInfo.supportsAccelerometer);
        VConsole.LogSecondary("Supports Gyroscope: " + SystemInfo.supportsGyroscope);
        VConsole.LogSecondary("Supports Location Services: " + SystemInfo.supportsLocationService);
        VConsole.LogSecondary("Supports Vibration: " + SystemInfo.supportsVibration);
        // Enum.GetName prints the DeviceType member name instead of its number.
        VConsole.LogSecondary("Device Type: " + Enum.GetName(typeof(DeviceType), SystemInfo.deviceType));
    }
}
