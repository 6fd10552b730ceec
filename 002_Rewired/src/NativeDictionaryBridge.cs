/// <summary>
/// Reads values out of a Core Foundation dictionary by CFString key and converts them to managed
/// uint, long, bool, string or raw pointer values. The Add methods test key presence with
/// CFDictionaryContainsKey, then call the matching Get method and store its result in a managed
/// Dictionary under a separate managed key; for an absent key they either skip it or store a typed
/// default. The Get methods fetch a value and throw when it is absent unless errorIfNotFound is
/// false. The To methods take an already fetched reference, check its Core Foundation type ID, and
/// return zero, false or an empty string on a mismatch.
/// </summary>
internal static class NativeDictionaryBridge
{
	/// <summary>
	/// Like every Add method, throws ArgumentNullException for a null dict, null or empty key, null
	/// cfString, or a zero native reference; dict.Add also throws if the managed key is already
	/// present, so each key can be filled only once per dictionary.
	/// </summary>
	public static void AddUInt32(System.Collections.Generic.Dictionary<string, object> dict, nint dictRef, string key, CfStringKey cfString, bool allowMissingKeys = false)
	{
		if (dict == null || key == null || key == string.Empty || dictRef == System.IntPtr.Zero || cfString == null || cfString == System.IntPtr.Zero)
		{
			throw new System.ArgumentNullException();
		}
		// Checking presence first means the Get call below finds a value, so its not-found
		// exception cannot fire from here; with allowMissingKeys false an absent key leaves dict
		// unchanged.
		if (!CoreFoundationNative.CFDictionaryContainsKey(dictRef, cfString))
		{
			if (allowMissingKeys)
			{
				// Boxed as uint so that a later (uint) unbox of the stored object succeeds; a
				// plain int 0 would fail that cast.
				dict.Add(key, (uint)0);
			}
			return;
		}
		dict.Add(key, GetUInt32(dictRef, cfString));
	}
	public static void AddInt64(System.Collections.Generic.Dictionary<string, object> dict, nint dictRef, string key, CfStringKey cfString, bool allowMissingKeys = false)
	{
		if (dict == null || key == null || key == string.Empty || dictRef == System.IntPtr.Zero || cfString == null || cfString == System.IntPtr.Zero)
		{
			throw new System.ArgumentNullException();
		}
		if (!CoreFoundationNative.CFDictionaryContainsKey(dictRef, cfString))
		{
			if (allowMissingKeys)
			{
				// Boxed as long to match the type GetInt64 stores for present keys.
				dict.Add(key, (long)0);
			}
			return;
		}
		dict.Add(key, GetInt64(dictRef, cfString));
	}
	public static void AddBool(System.Collections.Generic.Dictionary<string, object> dict, nint dictRef, string key, CfStringKey cfString, bool allowMissingKeys = false)
	{
		if (dict == null || key == null || key == string.Empty || dictRef == System.IntPtr.Zero || cfString == null || cfString == System.IntPtr.Zero)
		{
			throw new System.ArgumentNullException();
		}
		if (!CoreFoundationNative.CFDictionaryContainsKey(dictRef, cfString))
		{
			if (allowMissingKeys)
			{
				dict.Add(key, false);
			}
			return;
		}
		dict.Add(key, GetBool(dictRef, cfString));
	}
	public static void AddPointer(System.Collections.Generic.Dictionary<string, object> dict, nint dictRef, string key, CfStringKey cfString, bool allowMissingKeys = false)
	{
		if (dict == null || key == null || key == string.Empty || dictRef == System.IntPtr.Zero || cfString == null || cfString == System.IntPtr.Zero)
		{
			throw new System.ArgumentNullException();
		}
		if (!CoreFoundationNative.CFDictionaryContainsKey(dictRef, cfString))
		{
			if (allowMissingKeys)
			{
				// A missing pointer is stored as IntPtr.Zero, the same boxed type GetPointer
				// returns.
				dict.Add(key, System.IntPtr.Zero);
			}
			return;
		}
		dict.Add(key, GetPointer(dictRef, cfString));
	}
	public static void AddString(System.Collections.Generic.Dictionary<string, object> dict, nint dictRef, string key, CfStringKey cfString, bool allowMissingKeys = false)
	{
		if (dict == null || key == null || key == string.Empty || dictRef == System.IntPtr.Zero || cfString == null || cfString == System.IntPtr.Zero)
		{
			throw new System.ArgumentNullException();
		}
		if (!CoreFoundationNative.CFDictionaryContainsKey(dictRef, cfString))
		{
			if (allowMissingKeys)
			{
				// A missing string is stored as the empty string, not null.
				dict.Add(key, string.Empty);
			}
			return;
		}
		dict.Add(key, GetString(dictRef, cfString));
	}
	public static uint GetUInt32(nint dictRef, CfStringKey key, bool errorIfNotFound = true)
	{
		if (dictRef == System.IntPtr.Zero || key == null || key == System.IntPtr.Zero)
		{
			throw new System.ArgumentNullException();
		}
		nint val = CoreFoundationNative.CFDictionaryGetValue(dictRef, key);
		if (val == System.IntPtr.Zero && errorIfNotFound)
		{
			throw new System.Exception("Dictionary key \"" + key.Value + "\" not found!");
		}
		return CoreFoundationNative.CFNumberGetUInt32(val);
	}
	public static long GetInt64(nint dictRef, CfStringKey key, bool errorIfNotFound = true)
	{
		if (dictRef == System.IntPtr.Zero || key == null || key == System.IntPtr.Zero)
		{
			throw new System.ArgumentNullException();
		}
		nint val = CoreFoundationNative.CFDictionaryGetValue(dictRef, key);
		// Unlike GetUInt32, an absent key with errorIfNotFound false returns 0 here without
		// reading a number.
		if (val == System.IntPtr.Zero)
		{
			if (errorIfNotFound)
			{
				throw new System.Exception("Dictionary key \"" + key.Value + "\" not found!");
			}
			return 0L;
		}
		// The byte size picks the reader: 8 bytes is read as 64-bit, 4 bytes as 32-bit and
		// widened, so a 4-byte -1 returns -1L; any other size, such as 2, throws.
		long bytes = (long)CoreFoundationNative.CFNumberGetByteSize(val);
		if (bytes == 8)
		{
			return CoreFoundationNative.CFNumberGetInt64(val);
		}
		if (bytes == 4)
		{
			return CoreFoundationNative.CFNumberGetInt32(val);
		}
		throw new System.Exception("Unexpected number of bytes in CFNumber: " + bytes);
	}
	public static bool GetBool(nint dictRef, CfStringKey key, bool errorIfNotFound = true)
	{
		if (dictRef == System.IntPtr.Zero || key == null || key == System.IntPtr.Zero)
		{
			throw new System.ArgumentNullException();
		}
		nint val = CoreFoundationNative.CFDictionaryGetValue(dictRef, key);
		if (val == System.IntPtr.Zero)
		{
			if (errorIfNotFound)
			{
				throw new System.Exception("Dictionary key \"" + key.Value + "\" not found!");
			}
			return false;
		}
		// No type-ID check is made here, unlike ToBool.
		if (CoreFoundationNative.CFBooleanGetValue(val))
		{
			return true;
		}
		return false;
	}
	public static string GetString(nint dictRef, CfStringKey key, bool errorIfNotFound = true)
	{
		if (dictRef == System.IntPtr.Zero || key == null || key == System.IntPtr.Zero)
		{
			throw new System.ArgumentNullException();
		}
		nint val = CoreFoundationNative.CFDictionaryGetValue(dictRef, key);
		if (val == System.IntPtr.Zero && errorIfNotFound)
		{
			throw new System.Exception("Dictionary key \"" + key.Value + "\" not found!");
		}
		return CfStringKey.ToManagedString(val);
	}
	public static nint GetPointer(nint dictRef, CfStringKey key, bool errorIfNotFound = true)
	{
		if (dictRef == System.IntPtr.Zero || key == null || key == System.IntPtr.Zero)
		{
			throw new System.ArgumentNullException();
		}
		nint val = CoreFoundationNative.CFDictionaryGetValue(dictRef, key);
		if (val == System.IntPtr.Zero && errorIfNotFound)
		{
			throw new System.Exception("Dictionary key \"" + key.Value + "\" not found!");
		}
		// Returns the raw reference; with errorIfNotFound false a missing key yields IntPtr.Zero.
		return val;
	}
	public static uint ToUInt32(nint cfTypeRef)
	{
		// A zero reference or any non-CFNumber, such as a CFString, returns 0u instead of being
		// read as a number.
		if (cfTypeRef == System.IntPtr.Zero || CoreFoundationNative.CFGetTypeID(cfTypeRef) != CoreFoundationNative.CFNumberGetTypeID())
		{
			return 0u;
		}
		return CoreFoundationNative.CFNumberGetUInt32(cfTypeRef);
	}
	public static long ToInt64(nint cfTypeRef)
	{
		if (cfTypeRef == System.IntPtr.Zero || CoreFoundationNative.CFGetTypeID(cfTypeRef) != CoreFoundationNative.CFNumberGetTypeID())
		{
			return 0L;
		}
		// Always reads 64 bits, without the byte-size dispatch used by GetInt64.
		return CoreFoundationNative.CFNumberGetInt64(cfTypeRef);
	}
	public static bool ToBool(nint cfTypeRef)
	{
		if (cfTypeRef == System.IntPtr.Zero || CoreFoundationNative.CFGetTypeID(cfTypeRef) != CoreFoundationNative.CFBooleanGetTypeID())
		{
			return false;
		}
		if (CoreFoundationNative.CFBooleanGetValue(cfTypeRef))
		{
			return true;
		}
		return false;
	}
	public static string ToManagedString(nint cfTypeRef)
	{
		// The CFString type ID comes from CfStringKey; non-strings return an empty string.
		if (cfTypeRef == System.IntPtr.Zero || CoreFoundationNative.CFGetTypeID(cfTypeRef) != CfStringKey.CFStringGetTypeID())
		{
			return string.Empty;
		}
		return CfStringKey.ToManagedString(cfTypeRef);
	}
	public static nint[] ToPointerArray(nint arrayRef)
	{
		if (arrayRef == System.IntPtr.Zero)
		{
			// Returns null rather than an empty array, so a missing CFArray differs from an empty
			// one.
			return null;
		}
		// The count sets the managed array length; each element pointer is then copied by index in
		// order.
		nint[] retVal = new nint[(int)CoreFoundationNative.CFArrayGetCount(arrayRef)];
		for (int i = 0; i < retVal.Length; i++)
		{
			retVal[i] = CoreFoundationNative.CFArrayGetValueAtIndex(arrayRef, (CoreFoundationIndex)i);
		}
		return retVal;
	}
}
