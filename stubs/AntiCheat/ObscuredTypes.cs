// Stand-in for the anti-cheat toolkit's obscured types (CodeStage.AntiCheat.ObscuredTypes):
// ObscuredInt / ObscuredString keep their value encrypted in memory with a random key plus a plain
// decoy copy; a read that finds the decoy changed (a memory editor) is reported to the running
// ObscuredCheatingDetector. ObscuredPrefs stores values through PlayerPrefs under hashed keys,
// encrypted and each with its own check, so a value edited outside the game is noticed on read.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using CodeStage.AntiCheat.Detectors;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		private int m_key, m_hidden, m_decoy;

		private ObscuredInt(int value)
		{
			m_key = System.Random.Shared.Next(1, int.MaxValue);
			m_hidden = value ^ m_key;
			m_decoy = value;
		}

		private int Value
		{
			get {
				int v = m_hidden ^ m_key;
				if (v != m_decoy) ObscuredCheatingDetector.Detected();
				return v;
			}
		}

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt o) { return o.Value; }
		public static ObscuredInt operator ++(ObscuredInt o) { return o.Value + 1; }
	}

	public sealed class ObscuredString
	{
		private readonly char[] m_hidden;
		private readonly char m_key;
		private readonly string m_decoy;

		private ObscuredString(string value)
		{
			m_key = (char)System.Random.Shared.Next(1, char.MaxValue);
			m_hidden = value.ToCharArray();
			for (int i = 0; i < m_hidden.Length; i++) m_hidden[i] ^= m_key;
			m_decoy = value;
		}

		private string Value
		{
			get {
				char[] c = (char[])m_hidden.Clone();
				for (int i = 0; i < c.Length; i++) c[i] ^= m_key;
				string v = new string(c);
				if (v != m_decoy) ObscuredCheatingDetector.Detected();
				return v;
			}
		}

		public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }
		public static implicit operator string(ObscuredString o) { return o == null ? null : o.Value; }
	}

	public static class ObscuredPrefs
	{
		// Device-independent, so a save stays readable wherever the data folder is moved.
		private static readonly byte[] s_secret = Encoding.UTF8.GetBytes("obscured-prefs stand-in secret 7f3a9c");

		/// <summary>Raised when a stored value fails its check (edited outside the game).</summary>
		public static event Action onAlterationDetected;

		static ObscuredPrefs() { EngineHost.Resetting += () => onAlterationDetected = null; }

		private static byte[] Mac(string text) { return HMACSHA256.HashData(s_secret, Encoding.UTF8.GetBytes(text)); }

		private static string StoredKey(string key) { return Convert.ToHexString(Mac("key\0" + key), 0, 12); }

		/// <summary>Stored form: base64 of an 8-byte check over key and value, then the value XORed with a key-derived pad.</summary>
		private static void Write(string key, string value)
		{
			byte[] plain = Encoding.UTF8.GetBytes(value), pad = Mac("pad\0" + key), data = new byte[8 + plain.Length];
			Array.Copy(Mac("chk\0" + key + "\0" + value), data, 8);
			for (int i = 0; i < plain.Length; i++) data[8 + i] = (byte)(plain[i] ^ pad[i % pad.Length]);
			PlayerPrefs.SetString(StoredKey(key), Convert.ToBase64String(data));
		}

		/// <summary>The stored value, or null when missing or altered (then onAlterationDetected fires).</summary>
		private static string Read(string key)
		{
			string k = StoredKey(key);
			if (!PlayerPrefs.HasKey(k)) return null;
			try {
				byte[] data = Convert.FromBase64String(PlayerPrefs.GetString(k, "")), pad = Mac("pad\0" + key);
				if (data.Length >= 8) {
					byte[] plain = new byte[data.Length - 8];
					for (int i = 0; i < plain.Length; i++) plain[i] = (byte)(data[8 + i] ^ pad[i % pad.Length]);
					string value = new UTF8Encoding(false, true).GetString(plain);
					if (CryptographicOperations.FixedTimeEquals(new ReadOnlySpan<byte>(Mac("chk\0" + key + "\0" + value), 0, 8), new ReadOnlySpan<byte>(data, 0, 8))) return value;
				}
			} catch (FormatException) { } catch (ArgumentException) { }
			Debug.LogWarning("Saved data altered: " + key);
			if (onAlterationDetected != null) onAlterationDetected();
			return null;
		}

		public static void SetInt(string key, int value) { Write(key, value.ToString(CultureInfo.InvariantCulture)); }

		public static int GetInt(string key, int defaultValue)
		{
			int v;
			return int.TryParse(Read(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}

		public static void SetString(string key, string value) { Write(key, value ?? ""); }

		public static string GetString(string key, string defaultValue) { return Read(key) ?? defaultValue; }

		public static void SetBool(string key, bool value) { SetInt(key, value ? 1 : 0); }

		public static bool GetBool(string key, bool defaultValue) { return GetInt(key, defaultValue ? 1 : 0) != 0; }

		public static bool HasKey(string key) { return PlayerPrefs.HasKey(StoredKey(key)); }

		public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(StoredKey(key)); }

		public static void Save() { PlayerPrefs.Save(); }
	}
}
