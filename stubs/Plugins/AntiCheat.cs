// Stand-in for the Anti-Cheat Toolkit plugin (CodeStage.AntiCheat): the obscured types hold their value with the
// operators and conversions the game uses, and ObscuredPrefs stores through PlayerPrefs. No obfuscation is added.
using System;
using System.Globalization;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>
	{
		readonly int value;
		ObscuredInt(int v) { value = v; }
		public static implicit operator ObscuredInt(int v) => new ObscuredInt(v);
		public static implicit operator int(ObscuredInt v) => v.value;
		public static implicit operator ObscuredLong(ObscuredInt v) => v.value;
		public static ObscuredInt operator ++(ObscuredInt v) => new ObscuredInt(v.value + 1);
		public bool Equals(ObscuredInt o) => value == o.value;
		public int CompareTo(ObscuredInt o) => value.CompareTo(o.value);
		public override bool Equals(object o) => o is ObscuredInt i ? i.value == value : o is int n && n == value;
		public override int GetHashCode() => value.GetHashCode();
		public override string ToString() => value.ToString();
	}

	[Serializable]
	public struct ObscuredLong : IEquatable<ObscuredLong>, IComparable<ObscuredLong>
	{
		readonly long value;
		ObscuredLong(long v) { value = v; }
		public static implicit operator ObscuredLong(long v) => new ObscuredLong(v);
		public static implicit operator long(ObscuredLong v) => v.value;
		public static ObscuredLong operator ++(ObscuredLong v) => new ObscuredLong(v.value + 1);
		public static ObscuredLong operator --(ObscuredLong v) => new ObscuredLong(v.value - 1);
		public bool Equals(ObscuredLong o) => value == o.value;
		public int CompareTo(ObscuredLong o) => value.CompareTo(o.value);
		public override bool Equals(object o) => o is ObscuredLong i ? i.value == value : o is long n && n == value;
		public override int GetHashCode() => value.GetHashCode();
		public override string ToString() => value.ToString();
	}

	[Serializable]
	public struct ObscuredBool : IEquatable<ObscuredBool>
	{
		readonly bool value;
		ObscuredBool(bool v) { value = v; }
		public static implicit operator ObscuredBool(bool v) => new ObscuredBool(v);
		public static implicit operator bool(ObscuredBool v) => v.value;
		public bool Equals(ObscuredBool o) => value == o.value;
		public override bool Equals(object o) => o is ObscuredBool i && i.value == value;
		public override int GetHashCode() => value.GetHashCode();
		public override string ToString() => value.ToString();
	}

	[Serializable]
	public sealed class ObscuredString : IEquatable<ObscuredString>
	{
		readonly string value;
		ObscuredString(string v) { value = v; }
		public string GetDecrypted() => value;
		public static implicit operator ObscuredString(string v) => v == null ? null : new ObscuredString(v);
		public static implicit operator string(ObscuredString v) => v?.value;
		public static bool operator ==(ObscuredString a, ObscuredString b) => a?.value == b?.value;
		public static bool operator !=(ObscuredString a, ObscuredString b) => a?.value != b?.value;
		public bool Equals(ObscuredString o) => o != null && value == o.value;
		public override bool Equals(object o) => o is ObscuredString s ? s.value == value : o is string t && t == value;
		public override int GetHashCode() => value?.GetHashCode() ?? 0;
		public override string ToString() => value;
	}

	public static class ObscuredPrefs
	{
		/// <summary>
		/// Keys and values reach PlayerPrefs unchanged, so PlayerPrefs reads them under the same
		/// key; the plugin encrypts both the key and the value it stores.
		/// </summary>
		public static void SetInt(string key, int value) => PlayerPrefs.SetInt(key, value);
		public static int GetInt(string key, int defaultValue = 0) => PlayerPrefs.GetInt(key, defaultValue);
		public static void SetFloat(string key, float value) => PlayerPrefs.SetFloat(key, value);
		public static float GetFloat(string key, float defaultValue = 0) => PlayerPrefs.GetFloat(key, defaultValue);
		public static void SetString(string key, string value) => PlayerPrefs.SetString(key, value);
		public static string GetString(string key, string defaultValue = "") => PlayerPrefs.GetString(key, defaultValue);
		public static void SetBool(string key, bool value) => PlayerPrefs.SetInt(key, value ? 1 : 0);
		public static bool GetBool(string key, bool defaultValue = false) => PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) == 1 : defaultValue;
		public static void SetLong(string key, long value) => PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
		public static long GetLong(string key, long defaultValue = 0) => long.TryParse(PlayerPrefs.GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
		public static bool HasKey(string key) => PlayerPrefs.HasKey(key);
		public static void Save() => PlayerPrefs.Save();
	}
}
