// Stand-in for the Unity engine: Screen, ScreenOrientation, SleepTimeout, Handheld, SystemInfo and JsonUtility.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1, SystemSetting = -2;
	}

	/// <summary>Size and orientation are set by Host.SetScreen / Host.SetOrientation (default 1024x768, 160 dpi, landscape).</summary>
	public static class Screen
	{
		public static int width { get; internal set; } = 1024;
		public static int height { get; internal set; } = 768;
		public static float dpi { get; internal set; } = 160;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		internal static ScreenOrientation current = ScreenOrientation.LandscapeLeft;

		/// <summary>Setting an orientation turns the screen to it; AutoRotation leaves it to the device (Host.SetOrientation).</summary>
		public static ScreenOrientation orientation
		{
			get => current;
			set { if (value != ScreenOrientation.AutoRotation && value != ScreenOrientation.Unknown) Rotate(value); }
		}

		internal static void Rotate(ScreenOrientation o)
		{
			bool landscape = o == ScreenOrientation.LandscapeLeft || o == ScreenOrientation.LandscapeRight;
			if (landscape != width >= height && width != height) { int w = width; width = height; height = w; }
			current = o;
		}
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	/// <summary>Movies are not shown; each path is recorded in Host.Movies.</summary>
	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Host.Movies.Add(path);
			return true;
		}
	}

	public static class SystemInfo
	{
		/// <summary>Stable per machine and user: SHA-1 hex of both names.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				using (var sha = SHA1.Create())
					return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName)).Select(b => b.ToString("x2")));
			}
		}
	}

	/// <summary>As Unity's: public and [SerializeField] fields only, no properties.</summary>
	public static class JsonUtility
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly() };

		public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default(T) : JsonConvert.DeserializeObject<T>(json, settings);

		class FieldsOnly : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type t) =>
				t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly)
					.Cast<MemberInfo>().ToList();

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
			{
				JsonProperty p = base.CreateProperty(member, ms);
				p.Readable = p.Writable = true;
				return p;
			}
		}
	}
}
