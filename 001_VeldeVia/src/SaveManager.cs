/*
 * Keeps one in-memory list of key/value pairs, writes it to a file encrypted with a
 * caller-supplied key and IV, and reads it back. Initialize must run before any get, set, check,
 * save or load, or those calls throw NotInitializedException. Save serializes the whole list
 * through an encrypting stream and then copies the file to a ".bak" file. Load decrypts the main
 * file and, if that throws, reads the ".bak" copy instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using Encoding = System.Text.Encoding;

namespace VeldeVia
{
	public sealed class SaveManager
	{
		private static SaveManager _instance;
		private List<Container> _values;
		private string _path;
		private byte[] _key;
		private byte[] _iv;

		public bool Initialized { get; private set; }

		/// <summary>
		/// Creates the instance on the first get and returns that same object afterwards.
		/// </summary>
		public static SaveManager Instance
		{
			get
			{
				if (_instance != null)
				{
					return _instance;
				}
				_instance = new SaveManager();
				return _instance;
			}
		}

		private SaveManager() { }

		/// <summary>
		/// Reads go through GetValue&lt;object&gt;, so a missing key throws rather than returning
		/// null.
		/// </summary>
		public object this[string key]
		{
			get => GetValue<object>(key);
			set => AddValue(key, value);
		}

		public void Initialize(string filename, string key, string iv)
		{
			// The strings become ASCII bytes, and their lengths must suit the Rijndael cipher;
			// this is only checked when Save or Load builds the encryptor.
			Initialize(filename, Encoding.ASCII.GetBytes(key), Encoding.ASCII.GetBytes(iv));
		}
		public void Initialize(string filename, byte[] key, byte[] iv)
		{
			Initialized = false;
			// Any values already held are discarded, so Load must be called afterwards to read the
			// file.
			_values = new List<Container>();
			_path = filename;
			_key = key;
			_iv = iv;
			Initialized = true;
		}

		public void Deinitialize()
		{
			Initialized = false;
			_path = "";
			_key = new byte[0];
			_iv = new byte[0];
			_values = null;
		}

		public void Reset()
		{
			// Keeps the path, key and IV but empties the list; the file on disk is unchanged until
			// the next Save.
			Initialize(_path, _key, _iv);
		}

		public void AddValue<T>(string key, T value)
		{
			if (!Initialized)
			{
				throw new NotInitializedException();
			}

			// Keys match by exact, case-sensitive equality, and an existing entry is replaced at
			// its position, so each key appears once.
			int keyPos = _values.FindIndex(container => container.Key == key);

			if (keyPos > -1)
			{
				_values[keyPos] = new Container
				{
					Key = key,
					Value = value
				};
			}
			else
			{
				_values.Add(new Container
				{
					Key = key,
					Value = value
				});
			}
		}

		public T GetValue<T>(string key)
		{
			if (!Initialized)
			{
				throw new NotInitializedException();
			}

			int keyPos = _values.FindIndex(cont => cont.Key == key);

			if (keyPos > -1)
				return (T)_values[keyPos].Value;

			throw new ValueNotFoundException(key);
		}

		public bool HasKey(string key)
		{
			if (!Initialized)
			{
				throw new NotInitializedException();
			}

			return _values.Any(container => container.Key == key);
		}

		public void Save()
		{
			if (!Initialized)
			{
				throw new NotInitializedException();
			}

			BinaryFormatter bf = new BinaryFormatter();
			Rijndael rAlg = Rijndael.Create();

			// FileMode.Create truncates any existing file, and disposing the CryptoStream writes
			// the final padded block before the file closes.
			using (FileStream fs = new FileStream(_path, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				using (var cs = new CryptoStream(fs, rAlg.CreateEncryptor(_key, _iv), CryptoStreamMode.Write))
				{
					bf.Serialize(cs, _values);
				}
			}

			File.Copy(_path, _path + ".bak", true);
		}

		public void Load()
		{
			if (!Initialized)
			{
				throw new NotInitializedException();
			}

			BinaryFormatter bf = new BinaryFormatter();
			Rijndael rAlg = Rijndael.Create();

			try
			{
				using (FileStream fs = new FileStream(_path, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					using (var cs = new CryptoStream(fs, rAlg.CreateDecryptor(_key, _iv), CryptoStreamMode.Read))
					{
						_values = (List<Container>)bf.Deserialize(cs);
					}
				}
			}
			catch (Exception)
			{
				// If the backup also fails, that exception propagates and _values keeps its
				// previous list.
				using (FileStream fs = new FileStream(_path + ".bak", FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					using (var cs = new CryptoStream(fs, rAlg.CreateDecryptor(_key, _iv), CryptoStreamMode.Read))
					{
						_values = (List<Container>)bf.Deserialize(cs);
					}
				}
			}
		}



		public class ValueNotFoundException : Exception
		{
			public ValueNotFoundException(string value) : base(string.Format("Value \"{0}\" was not found", value))
			{
			}
		}

		public class NotInitializedException : Exception
		{
			public NotInitializedException() : base("Save manager is not initialized")
			{
			}
		}

		/// <summary>
		/// The formatter needs this attribute, and every stored Value must itself be serializable
		/// or Save throws.
		/// </summary>
		[Serializable]
		private struct Container
		{
			public string Key;
			public object Value;
		}

	}
}
