/*
 * Reads and writes typed values in Android shared preferences for four types (bool, long, int and
 * string), picking the matching preference accessor from T; any other type throws. Each write is
 * committed immediately with Commit.
 */
using System;
using Android.Content;

namespace Dalnovo.Droid.Services
{
	public interface ISettingsService
	{
		/// <summary>
		/// A missing key returns defaultValue, which is default(T) when omitted, e.g. 0 for int or
		/// null for string.
		/// </summary>
		T GetSetting<T> (string key, T defaultValue = default(T));
		void SetSetting<T> (string key, T value);
	}



	public class SettingsService : ISettingsService
	{
		readonly ISharedPreferences _preferences;

		public SettingsService (ISharedPreferences preferences)
		{
			_preferences = preferences;
		}

		public T GetSetting<T> (string key, T defaultValue = default(T))
		{
			if (typeof(T) == typeof(Boolean))
			{
				// The value is read through the typed getter and converted back to T with
				// ChangeType, since the compiler allows no direct cast from bool to a type
				// parameter.
				return (T)Convert.ChangeType(_preferences.GetBoolean (key, Convert.ToBoolean (defaultValue)), typeof(T));
			}
			else if (typeof(T) == typeof(Int64))
			{
				return (T)Convert.ChangeType(_preferences.GetLong (key, Convert.ToInt64 (defaultValue)), typeof(T));
			}
			else if (typeof(T) == typeof(Int32))
			{
				return (T)Convert.ChangeType(_preferences.GetInt (key, Convert.ToInt32 (defaultValue)), typeof(T));
			}
			else if (typeof(T) == typeof(String))
			{
				return (T)Convert.ChangeType(_preferences.GetString (key, Convert.ToString (defaultValue)), typeof(T));
			}
			else
			{
				throw new Exception ($"Unexpected type of setting. SettingKey={key}, Type={typeof(T).Name}.");
			}
		}

		public void SetSetting<T> (string key, T value)
		{
			// Each branch opens its own editor and commits synchronously, so the value is written
			// to storage by the time the call returns.
			if (typeof(T) == typeof(Boolean))
			{
				var editSettings = _preferences.Edit ();
				editSettings.PutBoolean (key, Convert.ToBoolean (value));
				editSettings.Commit ();
			}
			else if (typeof(T) == typeof(Int64))
			{
				var editSettings = _preferences.Edit ();
				editSettings.PutLong (key, Convert.ToInt64 (value));
				editSettings.Commit ();
			}
			else if (typeof(T) == typeof(Int32))
			{
				var editSettings = _preferences.Edit ();
				editSettings.PutInt (key, Convert.ToInt32 (value));
				editSettings.Commit ();
			}
			else if (typeof(T) == typeof(String))
			{
				var editSettings = _preferences.Edit ();
				editSettings.PutString (key, Convert.ToString (value));
				editSettings.Commit ();
			}
			else
			{
				throw new Exception ($"Unexpected type of setting. SettingKey={key}, Type={typeof(T).Name}.");
			}
		}
	}
}
