using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Rewired.Platforms;
using Rewired.UI;
using Rewired.Utils;
using Rewired.Utils.Interfaces;
using Rewired.Utils.Platforms.Windows;
using UnityEngine;

namespace Rewired
{
	/// <summary>
	/// Input manager that detects the platform and supplies the external tools.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)] // do not show this class in editor IntelliSense
	public sealed class InputManager : InputManager_Base
	{
		#region Platform Management

		/// <summary>
		/// Detects the platform.
		/// </summary>
		protected override void DetectPlatform()
		{
			// Every platform field is reset first, so nothing from an earlier detection survives.
			editorPlatform = EditorPlatform.None;
			platform = Platform.Unknown;
			webplayerPlatform = WebplayerPlatform.None;
			isEditor = false;

			// Regex.IsMatch throws on a null input string, so missing device names become empty
			// strings before CheckDeviceName could see them.
			string deviceName = SystemInfo.deviceName;
			if (deviceName == null) deviceName = string.Empty;
			string deviceModel = SystemInfo.deviceModel;
			if (deviceModel == null) deviceModel = string.Empty;

			// Whatever the device, the reported platform is always Windows.
			platform = Platform.Windows;
		}

		#endregion

		protected override void CheckRecompile()
		{
		}

		protected override IExternalTools GetExternalTools()
		{
			return new Rewired.Utils.ExternalTools();
		}

		#region Device Detection

		/// <summary>
		/// Check if a device name is found in the device's name or model.
		/// </summary>
		/// <param name="searchPattern">regex pattern</param>
		/// <param name="deviceName">Device name</param>
		/// <param name="deviceModel">Device model</param>
		/// <returns>True is a regex match is found in either the device name or model.</returns>
		private bool CheckDeviceName(string searchPattern, string deviceName, string deviceModel)
		{
			// A match in either the name or the model counts, ignoring case.
			return Regex.IsMatch(deviceName, searchPattern, RegexOptions.IgnoreCase) ||
				Regex.IsMatch(deviceModel, searchPattern, RegexOptions.IgnoreCase);
		}
		#endregion
	}
}
