// Stand-in for Unity's SystemInfo, AudioSettings and AudioListener: the machine's own figures where
// .NET has them; there is no graphics or audio device, so those read as none.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum DeviceType { Unknown, Handheld, Console, Desktop }
	public enum AudioSpeakerMode { Raw, Mono, Stereo, Quad, Surround, Mode5point1, Mode7point1, Prologic }

	public static class SystemInfo
	{
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		/// <summary>
		/// This gives the architecture name, such as X64, where Unity gives the processor's model
		/// name.
		/// </summary>
		public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		/// <summary>
		/// This counts the memory the .NET collector may use, in megabytes, which can be below the
		/// installed RAM that Unity reports.
		/// </summary>
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
		public static int graphicsMemorySize { get { return 0; } }
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static string graphicsDeviceVendor { get { return ""; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static int graphicsDeviceVendorID { get { return 0; } }
		public static string graphicsDeviceVersion { get { return "NULL 1.0 [1.0]"; } }
		public static int graphicsShaderLevel { get { return 0; } }
		public static int graphicsPixelFillrate { get { return -1; } }
		public static bool supportsShadows { get { return false; } }
		public static bool supportsRenderTextures { get { return false; } }
		public static bool supportsImageEffects { get { return false; } }
		public static int supportedRenderTargetCount { get { return 0; } }
		public static string deviceUniqueIdentifier
		{
			get { return File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName; }
		}
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceModel { get { return "PC"; } }
		public static bool supportsAccelerometer { get { return false; } }
		public static bool supportsGyroscope { get { return false; } }
		public static bool supportsLocationService { get { return false; } }
		public static bool supportsVibration { get { return false; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
	}

	public static class AudioSettings
	{
		public static int outputSampleRate = 48000;
		public static AudioSpeakerMode speakerMode = AudioSpeakerMode.Stereo;
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}
}
