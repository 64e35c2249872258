// Stand-in for UnityEngine.SystemInfo: what this machine tells about itself.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class SystemInfo
	{
		/// <summary>
		/// Gives the operating system's description here, not the device model Unity reports.
		/// </summary>
		public static string deviceModel
		{
			get { return RuntimeInformation.OSDescription; }
		}

		public static string processorType
		{
			get { return RuntimeInformation.ProcessArchitecture.ToString(); }
		}

		public static string graphicsDeviceName
		{
			get { return "none"; }
		}

		public static string graphicsDeviceVendor
		{
			get { return "none"; }
		}

		public static bool supportsGyroscope
		{
			get { return false; }
		}
	}
}
