// Stands in for the Rewired core: the utilities, attributes and logger that platform plug-ins use.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Rewired.Data.Mapping;
using Rewired.Platforms;
using UnityEngine;

namespace Rewired
{
	public static class Logger
	{
		public static void Log(string message)
		{
			Debug.Log("Rewired: " + message);
		}

		public static void LogWarning(string message)
		{
			Debug.LogWarning("Rewired: " + message);
		}

		public static void LogError(string message)
		{
			Debug.LogError("Rewired: " + message);
		}
	}

	// Obfuscator directives: they change nothing at run time.
	[AttributeUsage(AttributeTargets.All)]
	public sealed class CustomObfuscationAttribute : Attribute
	{
		public bool rename;
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public sealed class CustomClassObfuscationAttribute : Attribute
	{
		public bool renamePrivateMembers;
		public bool renamePubIntMembers;
	}
}

namespace Rewired.Utils
{
	public static class ArrayTools
	{
		public static void Fill<T>(T[] array, T value)
		{
			for (int i = 0; i < array.Length; i++) array[i] = value;
		}
	}

	public static class MathTools
	{
		public static float Abs(float value) { return Math.Abs(value); }
		public static int Sign(int value) { return Math.Sign(value); }
		public static int Min(int a, int b) { return Math.Min(a, b); }
		public static int Clamp(int value, int min, int max) { return Math.Clamp(value, min, max); }
		public static float Clamp(float value, float min, float max) { return Math.Clamp(value, min, max); }
		public static float Clamp01(float value) { return Math.Clamp(value, 0f, 1f); }

		public static bool Approximately(float a, float b)
		{
			return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);
		}
	}

	public static class InputTools
	{
		/// <summary>
		/// An unknown controller's hat is read as a 4-way hat: its diagonals give no button, each
		/// straight direction takes the neighbouring diagonals in.
		/// </summary>
		public static bool HandleForced4WayHatsOnUnknownControllers(int direction, ref HatType hatType)
		{
			if (direction % 2 != 0) return false;
			hatType = HatType.Hat4Way;
			return true;
		}
	}

	public static class CollectionTools
	{
		// The value under the key if there is one of type T, else T's default.
		public static T GetDictionaryValueSafe<T>(Dictionary<string, object> dictionary, string key)
		{
			object value;
			if (dictionary == null || !dictionary.TryGetValue(key, out value) || !(value is T)) return default(T);
			return (T)value;
		}

		public static TValue GetDictionaryValueSafe<TKey, TValue>(Dictionary<TKey, TValue> dictionary, TKey key)
		{
			TValue value;
			if (dictionary == null || !dictionary.TryGetValue(key, out value)) return default(TValue);
			return value;
		}
	}

	public static class StringTools
	{
		// A device string without NUL characters or surrounding white space.
		public static string SanitizeDeviceString(string text)
		{
			if (text == null) return null;
			return text.Replace("\0", string.Empty).Trim();
		}
	}

	public static class MiscTools
	{
		// One id for every device of a model: its vendor and product ids.
		public static Guid CreateHIDProductGuid(int vendorId, int productId)
		{
			return new Guid(vendorId, (short)productId, 0, new byte[8]);
		}

		// An id made of the first 16 bytes of the text's SHA-1 hash.
		public static Guid CreateGuidHashSHA1(string text)
		{
			byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(text));
			Array.Resize(ref hash, 16);
			return new Guid(hash);
		}
	}

	public static class UnityTools
	{
		public static Platform platform
		{
			get
			{
				RuntimePlatform unityPlatform = Application.platform;
				if (unityPlatform == RuntimePlatform.OSXPlayer || unityPlatform == RuntimePlatform.OSXEditor) return Platform.OSX;
				return Platform.Unknown;
			}
		}
	}
}

namespace Rewired.Utils.Attributes
{
	// Marks a static method that native code calls back (needed under Mono's AOT).
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type delegateType)
		{
		}
	}
}

namespace Rewired.Utils.Classes.Utility
{
	public sealed class ObjectPool<T> where T : class
	{
		private readonly Stack<T> free;
		private readonly Func<T> create;

		// The plug-in's one pool passes no onReturn.
		public ObjectPool(int capacity, Func<T> create, Action<T> onReturn)
		{
			free = new Stack<T>(capacity);
			this.create = create;
		}

		public T Get()
		{
			lock (free)
			{
				if (free.Count > 0) return free.Pop();
			}
			return create();
		}

		public void Return(T item)
		{
			lock (free)
			{
				free.Push(item);
			}
		}
	}

	/// <summary>
	/// Gives objects numeric ids that native callbacks carry as their context, and finds the
	/// objects again by id.
	/// </summary>
	public sealed class ObjectInstanceTracker
	{
		public static readonly ObjectInstanceTracker Default = new ObjectInstanceTracker();

		private readonly Dictionary<uint, object> instances = new Dictionary<uint, object>();
		private uint lastId;

		public uint Register(object instance)
		{
			lock (instances)
			{
				lastId++;
				instances[lastId] = instance;
				return lastId;
			}
		}

		public void Unregister(uint id)
		{
			lock (instances)
			{
				instances.Remove(id);
			}
		}

		public bool TryGetInstance<T>(uint id, out T instance) where T : class
		{
			lock (instances)
			{
				object found;
				instances.TryGetValue(id, out found);
				instance = found as T;
				return instance != null;
			}
		}
	}

	// The stopwatch that runs from the game's start, on the core's real-time clock.
	public sealed class Stopwatch
	{
		public static readonly Stopwatch Global = new Stopwatch();

		public double elapsedSeconds { get { return ReInput.realTime; } }
	}

	/// <summary>
	/// Hands messages to a handler. The stand-ins run no threads, so this one has no worker: each
	/// message reaches the handler at once, on the caller's thread, until the queue is disposed.
	/// </summary>
	public sealed class ThreadedMessageQueue<T> : IDisposable
	{
		private Action<T> handler;

		public ThreadedMessageQueue(int capacity, int updatesPerSecond, int startDelay, bool useThread, Action<T> handler)
		{
			this.handler = handler;
		}

		public void Enqueue(T message)
		{
			if (handler != null) handler(message);
		}

		public void Dispose()
		{
			handler = null;
		}
	}
}

namespace Rewired.Utils.Classes.Data
{
	// A zeroed block of native memory.
	public sealed class NativeBuffer : IDisposable
	{
		private IntPtr pointer;
		private readonly int length;

		public NativeBuffer(int length)
		{
			this.length = length;
			pointer = Marshal.AllocHGlobal(length);
			Marshal.Copy(new byte[length], 0, pointer, length);
		}

		public IntPtr Pointer { get { return pointer; } }

		public int Length { get { return length; } }

		public byte this[int index] { set { Write(value, index); } }

		public void Write(byte value, int offset)
		{
			Marshal.WriteByte(pointer, offset, value);
		}

		public static explicit operator IntPtr(NativeBuffer buffer)
		{
			return buffer.pointer;
		}

		public void Dispose()
		{
			if (pointer == IntPtr.Zero) return;
			Marshal.FreeHGlobal(pointer);
			pointer = IntPtr.Zero;
		}
	}
}

namespace Rewired.Internal
{
	// A text the core shows on screen.
	public sealed class GUIText
	{
		public string text;
	}
}
