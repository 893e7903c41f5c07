// Stand-in for the Unity engine: the device and platform services. Social is the platform's sign-in and
// achievements service: never authenticated here. The Android bridge answers java.util.Locale from this
// machine's culture, and fails for every other class, as it does off an Android device.
// Written for this project from how the game's scripts call it.
using System;
using System.Globalization;

namespace UnityEngine
{
	namespace SocialPlatforms
	{
		public interface ILocalUser
		{
			bool authenticated { get; }
		}
	}

	public static class Social
	{
		class LocalUser : SocialPlatforms.ILocalUser
		{
			public bool authenticated { get { return false; } }
		}

		public static readonly SocialPlatforms.ILocalUser localUser = new LocalUser();

		/// How often the achievements view was asked for; nothing shows without a signed-in user.
		public static int AchievementsUIRequests { get; private set; }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }

		public static void ShowAchievementsUI() { AchievementsUIRequests++; }
	}

	public struct jvalue { }

	public class AndroidJavaObject : IDisposable
	{
		readonly string _className;

		public AndroidJavaObject(string className, params object[] args)
		{
			if (className != "java.util.Locale") throw new Exception("AndroidJavaObject " + className + ": no Java VM off an Android device");
			_className = className;
		}

		protected AndroidJavaObject() { }

		public T Call<T>(string methodName, params object[] args)
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			if (_className == "java.util.Locale" && typeof(T) == typeof(string))
			{
				if (methodName == "getCountry") return (T)(object)(culture.Name.Contains("-") ? new RegionInfo(culture.Name).TwoLetterISORegionName : "US");
				if (methodName == "getLanguage") return (T)(object)(culture.TwoLetterISOLanguageName == "iv" ? "en" : culture.TwoLetterISOLanguageName);
			}
			throw new Exception("AndroidJavaObject." + methodName + ": no Java VM off an Android device");
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			if (_className == "java.util.Locale" && methodName == "getDefault" && typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject("java.util.Locale");
			throw new Exception("AndroidJavaClass." + methodName + ": no Java VM off an Android device");
		}

		public T GetStatic<T>(string fieldName) { throw new Exception("AndroidJavaClass." + fieldName + ": no Java VM off an Android device"); }

		public IntPtr GetRawObject() { return IntPtr.Zero; }

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class AndroidJNI
	{
		public static IntPtr FindClass(string name) { throw new Exception("AndroidJNI: no Java VM off an Android device"); }
		public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { throw new Exception("AndroidJNI: no Java VM off an Android device"); }
		public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { throw new Exception("AndroidJNI: no Java VM off an Android device"); }
	}

	public static class AndroidJNIHelper
	{
		public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature) { throw new Exception("AndroidJNI: no Java VM off an Android device"); }
	}

	namespace Assertions
	{
		public static class Assert { }
	}
}
