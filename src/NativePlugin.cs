/*
 * Wraps a native library and an Android Java helper class behind static methods the game calls
 * directly. Each native wrapper encodes strings as UTF-8 and pins the byte arrays with GCHandle.
 * It then passes each pointer with its byte count and frees the pins after the call. Hash,
 * session-related and device-info finishing calls take the shared s_LockObj_hash lock, so those
 * native routines never run concurrently from managed code. Device-info fields are pushed one by
 * one through the DeviceInfoInitialize_* setters before finish and run read a result back. The
 * Android helpers build a fresh AndroidJavaClass per call and forward arguments by method name.
 */
using System;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using UnityEngine;
public static class NativePlugin
{
	/// <summary>
	/// Native entry points follow; every pointer parameter expects memory that stays fixed for the
	/// whole call, which the public wrappers below guarantee by pinning.
	/// </summary>
	[DllImport("ChronicleNUtils", EntryPoint="saveFile")]
	private static extern int saveFile(string path, IntPtr data, int data_size);

	[DllImport("ChronicleNUtils", EntryPoint="loadFile")]
	private static extern int loadFile(string path, IntPtr data, int data_size);

	[DllImport("ChronicleNUtils", EntryPoint="setLogDelegate")]
	private static extern void setLogDelegate(IntPtr func);

	[DllImport("ChronicleNUtils", EntryPoint="setLogWarnningDelegate")]
	private static extern void setLogWarnningDelegate(IntPtr func);

	[DllImport("ChronicleNUtils", EntryPoint="setLogErrorDelegate")]
	private static extern void setLogErrorDelegate(IntPtr func);

	/// <summary>
	/// The only extern declared public, so callers outside this class must pin and size both
	/// buffers themselves, unlike every other native routine here.
	/// </summary>
	[DllImport("ChronicleNUtils")]
	public static extern int scrambleStringFunc(IntPtr dst, int dst_buf_size, IntPtr src, int src_buf_size);

	[DllImport("ChronicleNUtils", EntryPoint="breakData_")]
	private static extern byte breakData_(IntPtr data, int data_size, int bd);

	[DllImport("ChronicleNUtils", EntryPoint="initializeNative")]
	private static extern void initializeNative(IntPtr data, int data_size);

	/// <summary>
	/// The In/Out attributes make the StringBuilder buffer travel to native code and back, so text
	/// written natively is visible after the call; size tells native code how many characters it
	/// may write.
	/// </summary>
	[DllImport("ChronicleNUtils", EntryPoint="getWebClientString")]
	private static extern void getWebClientString([In()][Out()] System.Text.StringBuilder build, int size);

	[DllImport("ChronicleNUtils", EntryPoint="makeWebClientString")]
	private static extern int makeWebClientString(IntPtr data, int data_size, IntPtr hash_data, int hash_size);

	[DllImport("ChronicleNUtils", EntryPoint="Native_CheckHashM")]
	private static extern int Native_CheckHashM(IntPtr data, int data_size, IntPtr hash_data, int hash_size);

	[DllImport("ChronicleNUtils", EntryPoint="Native_GetHashEn")]
	private static extern void Native_GetHashEn(IntPtr data, int data_size, IntPtr hash_data, int hash_size);

	[DllImport("ChronicleNUtils", EntryPoint="Native_GetHashCh")]
	private static extern void Native_GetHashCh(IntPtr data, int data_size, IntPtr hash_data, int hash_size);

	[DllImport("ChronicleNUtils", EntryPoint="Native_GetHashCd")]
	private static extern void Native_GetHashCd(IntPtr data, int data_size, IntPtr hash_data, int hash_size);

	[DllImport("ChronicleNUtils", EntryPoint="sessionInitialize")]
	private static extern void sessionInitialize([In()] IntPtr sid, [In()] int len, [In()] int uid);

	[DllImport("ChronicleNUtils", EntryPoint="sessionInitializeDelete")]
	private static extern void sessionInitializeDelete();

	[DllImport("ChronicleNUtils", EntryPoint="DeviceInfoInitialize_ver")]
	private static extern void DeviceInfoInitialize_ver(IntPtr data, int len);

	[DllImport("ChronicleNUtils", EntryPoint="DeviceInfoInitialize_rev")]
	private static extern void DeviceInfoInitialize_rev(IntPtr data, int len);

	[DllImport("ChronicleNUtils", EntryPoint="DeviceInfoInitialize_tm")]
	private static extern void DeviceInfoInitialize_tm(IntPtr data, int len);

	[DllImport("ChronicleNUtils", EntryPoint="DeviceInfoInitialize_language")]
	private static extern void DeviceInfoInitialize_language(IntPtr data, int len);

	[DllImport("ChronicleNUtils", EntryPoint="DeviceInfoInitialize_devicemodel")]
	private static extern void DeviceInfoInitialize_devicemodel(IntPtr data, int len);

	[DllImport("ChronicleNUtils", EntryPoint="DeviceInfoInitialize_devicename")]
	private static extern void DeviceInfoInitialize_devicename(IntPtr data, int len);

	[DllImport("ChronicleNUtils", EntryPoint="DeviceInfoInitialize_processor")]
	private static extern void DeviceInfoInitialize_processor(IntPtr data, int len);

	[DllImport("ChronicleNUtils", EntryPoint="DeviceInfoInitialize_graphics")]
	private static extern void DeviceInfoInitialize_graphics(IntPtr data, int len);

	[DllImport("ChronicleNUtils", EntryPoint="DeviceInfoInitialize_osver")]
	private static extern void DeviceInfoInitialize_osver(IntPtr data, int len);

	[DllImport("ChronicleNUtils", EntryPoint="DeviceInfoInitialize_uuid")]
	private static extern void DeviceInfoInitialize_uuid(IntPtr data, int len);

	[DllImport("ChronicleNUtils", EntryPoint="DeviceInfoInitialize_ram")]
	private static extern void DeviceInfoInitialize_ram(IntPtr data, int len);

	[DllImport("ChronicleNUtils", EntryPoint="DeviceInfoInitialize_vram")]
	private static extern void DeviceInfoInitialize_vram(IntPtr data, int len);

	[DllImport("ChronicleNUtils", EntryPoint="DeviceInfoInitialize_uuid_err")]
	private static extern void DeviceInfoInitialize_uuid_err(IntPtr data, int len);

	[DllImport("ChronicleNUtils", EntryPoint="DeviceInfoInitialize_os")]
	private static extern void DeviceInfoInitialize_os(IntPtr data, int len);

	[DllImport("ChronicleNUtils", EntryPoint="DeviceInfoInitialize_generation")]
	private static extern void DeviceInfoInitialize_generation(IntPtr data, int len);

	[DllImport("ChronicleNUtils", EntryPoint="DeviceInfoInitialize_token")]
	private static extern void DeviceInfoInitialize_token(IntPtr data, int len);

	[DllImport("ChronicleNUtils", EntryPoint="DeviceInfoInitialize_finish")]
	private static extern void DeviceInfoInitialize_finish(IntPtr data, int len);

	/// <summary>
	/// The int returned is used by the wrapper as the number of valid bytes written into data.
	/// </summary>
	[DllImport("ChronicleNUtils", EntryPoint="DeviceInfoInitialize_run")]
	private static extern int DeviceInfoInitialize_run([In()][Out()] IntPtr data, int len);

	[DllImport("ChronicleNUtils", EntryPoint="InitializeEnesetDataNative")]
	private static extern void InitializeEnesetDataNative(IntPtr data, int len);

	[DllImport("ChronicleNUtils", EntryPoint="DisposeEnesetDataNative")]
	private static extern void DisposeEnesetDataNative();

	[DllImport("ChronicleNUtils", EntryPoint="InitializeRandomSeedNative")]
	private static extern void InitializeRandomSeedNative(IntPtr data, long time);

	[DllImport("ChronicleNUtils", EntryPoint="PlayLoggingNative_CreateEnemy")]
	private static extern void PlayLoggingNative_CreateEnemy(IntPtr data, long time);

	/// <summary>
	/// In/Out lets the native routine rewrite the pinned buffer, which normalizeEnesetHash then
	/// re-encodes.
	/// </summary>
	[DllImport("ChronicleNUtils", EntryPoint="normalizeEnesetHashNative")]
	private static extern void normalizeEnesetHashNative([In()][Out()] IntPtr data, int len, long time);

	/// <summary>
	/// Both parameters are outputs: native code fills in a pointer to its own buffer and that
	/// buffer's length.
	/// </summary>
	[DllImport("ChronicleNUtils", EntryPoint="getExDataNative")]
	private static extern void getExDataNative(ref IntPtr data, ref int len);

	/// <summary>
	/// Shared lock for the hash routines, breakData, getWebClientString and the finish/run
	/// device-info calls.
	/// </summary>
	private static object s_LockObj_hash;

	/// <summary>
	/// Returned as-is by GetSVNResivison; starts as an empty string from the static constructor.
	/// </summary>
	public static string svnRevision;

	private static byte[] sessionCode;

	/// <summary>
	/// Compiled once and reused by CheckHashM to strip "res" fields from response text before
	/// hashing.
	/// </summary>
	private static Regex s_regex;

	/// <summary>
	/// The three log callbacks start as null; ReadBinary checks debugLogFuncError for null before
	/// invoking it, so logging is optional.
	/// </summary>
	private static NativePlugin.ManageLogDelegate debugLogFunc;

	private static NativePlugin.ManageLogDelegate debugLogFuncWarnning;

	private static NativePlugin.ManageLogDelegate debugLogFuncError;

	static NativePlugin()
	{
		NativePlugin.s_LockObj_hash = new object();
		NativePlugin.svnRevision = string.Empty;
		// Removes a "res":<integer> pair together with its commas on one side. Example:
		// {"a":1,"res":-2} becomes {"a":1} via the first branch, and {"res":0,"a":1} becomes
		// {"a":1} via the second.
		NativePlugin.s_regex = new Regex(",+\"res\":-?\\d+|\"res\":-?\\d+,+", RegexOptions.Compiled);
		NativePlugin.debugLogFunc = null;
		NativePlugin.debugLogFuncWarnning = null;
		NativePlugin.debugLogFuncError = null;
	}

	public static int GetUsedMemorySize()
	{
		// Forwards to the Android helper; see GetUsedMemorySize_ for the Java method actually
		// invoked.
		return NativePlugin.GetUsedMemorySize_();
	}

	public static int GetSystemMemorySize()
	{
		return NativePlugin.GetSystemMemorySize_();
	}

	public static int GetStorageFreeKB()
	{
		return NativePlugin.GetStorageFreeKB_();
	}

	public static string GetSVNResivison()
	{
		return NativePlugin.GetSVNRevision_();
	}

	public static void ShowAlert(string title, string message, string button, string objectName, string methodName)
	{
		NativePlugin.ShowAlert_(title, message, button, objectName, methodName);
	}

	public static void ShowAlert2(string title, string message, string buttonYes, string buttonNo, string objectName, string methodName)
	{
		NativePlugin.ShowAlert2_(title, message, buttonYes, buttonNo, objectName, methodName);
	}

	public static bool IsConnectNetwork()
	{
		return NativePlugin.IsConnectNetwork_();
	}

	public static string CreateUUID()
	{
		return NativePlugin.CreateUUID_();
	}

	public static string GetMacAddress()
	{
		return NativePlugin.GetMacAddress_();
	}

	/// <summary>
	/// The result arrives through callback rather than a return value, so callers must not assume
	/// it is ready when this returns.
	/// </summary>
	public static void GetUUID(bool forceNew, Action<bool, string> callback)
	{
		NativePlugin.GetUUID_(forceNew, callback);
	}

	public static string HMACSHA1(string key, string data)
	{
		return NativePlugin.HMACSHA1_(key, data);
	}

	/// <summary>
	/// Returns false only when the native check returns -1; any other native result, including
	/// other negatives, counts as a match.
	/// </summary>
	public static bool CheckHashM(string serverHash, string data)
	{
		bool result;
		lock (NativePlugin.s_LockObj_hash)
		{
			// Hashing runs over the stripped text, so the server hash must have been computed over
			// the response without its "res" fields.
			string stripped = NativePlugin.s_regex.Replace(data, string.Empty);
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(stripped);
			// Convert.FromBase64String throws FormatException on malformed input; this happens
			// before any handle is allocated, so no pin is left behind.
			byte[] serverHashBytes = Convert.FromBase64String(serverHash);
			// Pinning stops the garbage collector from moving the arrays while native code reads
			// them through raw pointers.
			GCHandle dataHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
			GCHandle hashHandle = GCHandle.Alloc(serverHashBytes, GCHandleType.Pinned);
			IntPtr dataPtr = dataHandle.AddrOfPinnedObject();
			IntPtr hash_data = hashHandle.AddrOfPinnedObject();
			int nativeResult = NativePlugin.Native_CheckHashM(dataPtr, bytes.Length, hash_data, serverHashBytes.Length);
			dataHandle.Free();
			hashHandle.Free();
			// -1 is the only native value treated as a failed check.
			result = ((nativeResult != -1) ? true : false);
		}
		return result;
	}

	public static string GetHashEn(string str, string tm)
	{
		string result;
		lock (NativePlugin.s_LockObj_hash)
		{
			// The timestamp is appended as "&timestamp=" plus tm before hashing. Example: str
			// "a=1" and tm "100" give "a=1&timestamp=100".
			string s = str + "&timestamp=" + tm;
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(s);
			// The native routine writes a 20-byte digest here; 20 bytes encode to a 28-character
			// Base64 string.
			byte[] hash = new byte[20];
			GCHandle dataHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
			GCHandle hashHandle = GCHandle.Alloc(hash, GCHandleType.Pinned);
			IntPtr data = dataHandle.AddrOfPinnedObject();
			IntPtr hash_data = hashHandle.AddrOfPinnedObject();
			// Native code receives hash.Length so it never writes past the 20-byte buffer.
			NativePlugin.Native_GetHashEn(data, bytes.Length, hash_data, hash.Length);
			dataHandle.Free();
			hashHandle.Free();
			result = Convert.ToBase64String(hash);
		}
		return result;
	}

	public static string GetHashRace(string str)
	{
		string result;
		lock (NativePlugin.s_LockObj_hash)
		{
			// Unlike GetHashCh, no timestamp is appended, so the caller controls the exact input
			// text.
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
			byte[] hash = new byte[20];
			GCHandle dataHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
			GCHandle hashHandle = GCHandle.Alloc(hash, GCHandleType.Pinned);
			IntPtr data = dataHandle.AddrOfPinnedObject();
			IntPtr hash_data = hashHandle.AddrOfPinnedObject();
			// This is the same native routine GetHashCh calls, so GetHashRace(s + "&timestamp=" +
			// tm) gives the same result as GetHashCh(s, tm).
			NativePlugin.Native_GetHashCh(data, bytes.Length, hash_data, hash.Length);
			dataHandle.Free();
			hashHandle.Free();
			result = Convert.ToBase64String(hash);
		}
		return result;
	}

	/// <summary>
	/// Same shape as GetHashEn but uses a different native hash routine, so the two give different
	/// results for the same input.
	/// </summary>
	public static string GetHashCh(string str, string tm)
	{
		string result;
		lock (NativePlugin.s_LockObj_hash)
		{
			string s = str + "&timestamp=" + tm;
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(s);
			byte[] hash = new byte[20];
			GCHandle dataHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
			GCHandle hashHandle = GCHandle.Alloc(hash, GCHandleType.Pinned);
			IntPtr data = dataHandle.AddrOfPinnedObject();
			IntPtr hash_data = hashHandle.AddrOfPinnedObject();
			NativePlugin.Native_GetHashCh(data, bytes.Length, hash_data, hash.Length);
			dataHandle.Free();
			hashHandle.Free();
			result = Convert.ToBase64String(hash);
		}
		return result;
	}

	/// <summary>
	/// Third variant of the timestamped hash, using its own native routine and the same 20-byte
	/// output size.
	/// </summary>
	public static string GetHashCd(string str, string tm)
	{
		string result;
		lock (NativePlugin.s_LockObj_hash)
		{
			string s = str + "&timestamp=" + tm;
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(s);
			byte[] hash = new byte[20];
			GCHandle dataHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
			GCHandle hashHandle = GCHandle.Alloc(hash, GCHandleType.Pinned);
			IntPtr data = dataHandle.AddrOfPinnedObject();
			IntPtr hash_data = hashHandle.AddrOfPinnedObject();
			NativePlugin.Native_GetHashCd(data, bytes.Length, hash_data, hash.Length);
			dataHandle.Free();
			hashHandle.Free();
			result = Convert.ToBase64String(hash);
		}
		return result;
	}

	public static string GetClipBoard()
	{
		return NativePlugin.GetClipBoard_();
	}

	public static void SetClipBoard(string text)
	{
		NativePlugin.SetClipBoard_(text);
	}

	public static void InitBreakKey()
	{
	}

	public static void TerminateBreakKey()
	{
	}

	/// <summary>
	/// A non-null sid hands the session bytes and uid to native code; passing null instead clears
	/// the native session state.
	/// </summary>
	public static void updateSID(byte[] sid, int uid)
	{
		if (sid != null)
		{
			GCHandle gCHandle = GCHandle.Alloc(sid, GCHandleType.Pinned);
			IntPtr sidPtr = gCHandle.AddrOfPinnedObject();
			// The pin must outlive this call; freeing it only afterwards keeps the pointer valid
			// while native code copies the bytes.
			NativePlugin.sessionInitialize(sidPtr, sid.Length, uid);
			gCHandle.Free();
		}
		else
		{
			NativePlugin.sessionInitializeDelete();
		}
	}

	/// <summary>
	/// Runs under the hash lock; isData selects which of two constants goes as the third native
	/// argument, and the byte the native routine returns is discarded.
	/// </summary>
	public static void breakData(byte[] data, bool isData)
	{
		lock (NativePlugin.s_LockObj_hash)
		{
			GCHandle gCHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
			IntPtr data2 = gCHandle.AddrOfPinnedObject();
			NativePlugin.breakData_(data2, data.Length, (!isData) ? 0x3c : 0xdd);
			gCHandle.Free();
		}
	}

	public static void AvoidIdleTimer(bool flag)
	{
		NativePlugin.AvoidIdleTimer_(flag);
	}

	/// <summary>
	/// A null array is silently ignored and nothing is written; otherwise the full array and its
	/// length go to the native save routine, whose int result is not checked here.
	/// </summary>
	public static void WriteBinary(string path, byte[] data)
	{
		if (data != null)
		{
			GCHandle gCHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
			IntPtr dataPtr = gCHandle.AddrOfPinnedObject();
			NativePlugin.saveFile(path, dataPtr, data.Length);
			gCHandle.Free();
		}
	}

	/// <summary>
	/// The buffer is sized from the file's length on disk, and FileInfo.Length throws
	/// FileNotFoundException when the file does not exist.
	/// </summary>
	public static byte[] ReadBinary(string path)
	{
		System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);
		int length = (int)fileInfo.Length;
		byte[] array = new byte[length];
		GCHandle gCHandle = GCHandle.Alloc(array, GCHandleType.Pinned);
		IntPtr data = gCHandle.AddrOfPinnedObject();
		// Native code returns the number of bytes read, or a negative code on failure.
		int readLength = NativePlugin.loadFile(path, data, length);
		gCHandle.Free();
		byte[] result;
		// A negative read count is logged through the error callback (when set) and the method
		// returns null rather than throwing.
		if (readLength < 0)
		{
			if (NativePlugin.debugLogFuncError != null)
			{
				NativePlugin.debugLogFuncError("ReadBinary() file load error. code:" + readLength + "  path:" + path);
			}
			result = null;
		}
		else if (array == null)
		{
			if (NativePlugin.debugLogFuncError != null)
			{
				NativePlugin.debugLogFuncError("ReadBinary() dst_buf null. code:" + readLength + "  path:" + path);
			}
			result = null;
		}
		else
		{
			// Trims the buffer to the bytes actually read. Example: a 100-byte file from which
			// native reads 60 yields a 60-byte array.
			Array.Resize<byte>(ref array, readLength);
			if (array == null)
			{
				if (NativePlugin.debugLogFuncError != null)
				{
					NativePlugin.debugLogFuncError("ReadBinary() dst_buf null............... code:" + readLength + "  path:" + path);
				}
				result = null;
			}
			else
			{
				result = array;
			}
		}
		return result;
	}

	/// <summary>
	/// Appends data to the end of path, creating the file if it does not exist, since
	/// FileMode.Append opens or creates and positions at the end.
	/// </summary>
	public static ulong WritePackBinary(string path, byte[] data)
	{
		ulong result = 0UL;
		uint high = 0U;
		uint low = 0U;
		using (System.IO.FileStream fileStream = new System.IO.FileStream(path, System.IO.FileMode.Append, System.IO.FileAccess.Write))
		{
			using (System.IO.BinaryWriter binaryWriter = new System.IO.BinaryWriter(fileStream))
			{
				binaryWriter.Seek(0, System.IO.SeekOrigin.End);
				binaryWriter.Write(data);
				binaryWriter.Flush();
			}
		}
		// Combines high into the upper 32 bits and low into the lower 32 bits; high 1 and low 2
		// would give 4294967298.
		result = ((ulong)high << 32 | (ulong)low);
		return result;
	}

	public static byte[] ReadPackBinary(string path, ulong loadID)
	{
		return null;
	}

	public static void initializeNative(string s)
	{
	}

	/// <summary>
	/// The native side writes into a 64-character StringBuilder, so the returned string is bounded
	/// by that capacity.
	/// </summary>
	public static string getWebClientString()
	{
		string result;
		lock (NativePlugin.s_LockObj_hash)
		{
			string text = string.Empty;
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(64);
			NativePlugin.getWebClientString(stringBuilder, stringBuilder.Capacity);
			text = stringBuilder.ToString();
			result = text;
		}
		return result;
	}

	/// <summary>
	/// Native code writes its output into a 1024-byte buffer and returns how many bytes are valid;
	/// the array is then resized to that count before UTF-8 decoding.
	/// </summary>
	public static string makeWebClientString(string str)
	{
		byte[] array = new byte[1024];
		GCHandle gCHandle = GCHandle.Alloc(array, GCHandleType.Pinned);
		IntPtr data = gCHandle.AddrOfPinnedObject();
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
		GCHandle gCHandle2 = GCHandle.Alloc(bytes, GCHandleType.Pinned);
		IntPtr hash_data = gCHandle2.AddrOfPinnedObject();
		int num = NativePlugin.makeWebClientString(data, array.Length, hash_data, bytes.Length);
		gCHandle.Free();
		gCHandle2.Free();
		// Array.Resize throws on a negative size, so a negative native return surfaces here as an
		// exception.
		Array.Resize<byte>(ref array, num);
		string @string = System.Text.Encoding.UTF8.GetString(array);
		return @string;
	}

	/// <summary>
	/// Passes the caller's pointer straight through; the caller owns that memory and must keep it
	/// valid as long as native code needs it.
	/// </summary>
	public static void InitializeEnesetData(IntPtr ptr, int size)
	{
		NativePlugin.InitializeEnesetDataNative(ptr, size);
	}

	public static void DisposeEnesetData()
	{
		NativePlugin.DisposeEnesetDataNative();
	}

	public static void InitializeRandomSeed(IntPtr ptr, long time)
	{
		NativePlugin.InitializeRandomSeedNative(ptr, time);
	}

	public static void PlayLogging_CreateEnemy(IntPtr ptr, long time)
	{
		NativePlugin.PlayLoggingNative_CreateEnemy(ptr, time);
	}

	/// <summary>
	/// Decodes the Base64 input, lets native code rewrite the bytes in place, and re-encodes them.
	/// Example: a 28-character input decodes to 20 bytes, and the output stays 28 characters
	/// because the length is unchanged.
	/// </summary>
	public static string normalizeEnesetHash(string str, long time)
	{
		string text = str;
		// Throws FormatException if str is not valid Base64, before any native call.
		byte[] array = Convert.FromBase64String(str);
		GCHandle gCHandle = GCHandle.Alloc(array, GCHandleType.Pinned);
		IntPtr data = gCHandle.AddrOfPinnedObject();
		NativePlugin.normalizeEnesetHashNative(data, array.Length, time);
		gCHandle.Free();
		text = Convert.ToBase64String(array);
		return text;
	}

	/// <summary>
	/// Native code reports a pointer and length; the bytes are copied into a managed array and
	/// returned as Base64. The native buffer is not released here.
	/// </summary>
	public static string getBatleExData()
	{
		string text = string.Empty;
		IntPtr data = IntPtr.Zero;
		int num = 0;
		NativePlugin.getExDataNative(ref data, ref num);
		// A reported length of 0 produces an empty array and so an empty string.
		byte[] array = new byte[num];
		Marshal.Copy(data, array, 0, num);
		text = Convert.ToBase64String(array);
		return text;
	}

	/// <summary>
	/// Each DeviceInfoInitialize_* setter sends UTF-8 bytes with an explicit byte count and no
	/// terminator, so native code relies on len. Example: "é" is sent as 2 bytes, not 1.
	/// </summary>
	public static void DeviceInfoInitialize_ver(string data)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
		GCHandle gCHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
		IntPtr dataPtr = gCHandle.AddrOfPinnedObject();
		NativePlugin.DeviceInfoInitialize_ver(dataPtr, bytes.Length);
		gCHandle.Free();
	}

	public static void DeviceInfoInitialize_rev(string data)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
		GCHandle gCHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
		IntPtr rev = gCHandle.AddrOfPinnedObject();
		NativePlugin.DeviceInfoInitialize_rev(rev, bytes.Length);
		gCHandle.Free();
	}

	public static void DeviceInfoInitialize_tm(string data)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
		GCHandle gCHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
		IntPtr tm = gCHandle.AddrOfPinnedObject();
		NativePlugin.DeviceInfoInitialize_tm(tm, bytes.Length);
		gCHandle.Free();
	}

	public static void DeviceInfoInitialize_language(string data)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
		GCHandle gCHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
		IntPtr language = gCHandle.AddrOfPinnedObject();
		NativePlugin.DeviceInfoInitialize_language(language, bytes.Length);
		gCHandle.Free();
	}

	public static void DeviceInfoInitialize_devicemodel(string data)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
		GCHandle gCHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
		IntPtr devicemodel = gCHandle.AddrOfPinnedObject();
		NativePlugin.DeviceInfoInitialize_devicemodel(devicemodel, bytes.Length);
		gCHandle.Free();
	}

	public static void DeviceInfoInitialize_devicename(string data)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
		GCHandle gCHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
		IntPtr devicename = gCHandle.AddrOfPinnedObject();
		NativePlugin.DeviceInfoInitialize_devicename(devicename, bytes.Length);
		gCHandle.Free();
	}

	public static void DeviceInfoInitialize_processor(string data)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
		GCHandle gCHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
		IntPtr processor = gCHandle.AddrOfPinnedObject();
		NativePlugin.DeviceInfoInitialize_processor(processor, bytes.Length);
		gCHandle.Free();
	}

	public static void DeviceInfoInitialize_graphics(string data)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
		GCHandle gCHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
		IntPtr graphics = gCHandle.AddrOfPinnedObject();
		NativePlugin.DeviceInfoInitialize_graphics(graphics, bytes.Length);
		gCHandle.Free();
	}

	public static void DeviceInfoInitialize_osver(string data)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
		GCHandle gCHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
		IntPtr osver = gCHandle.AddrOfPinnedObject();
		NativePlugin.DeviceInfoInitialize_osver(osver, bytes.Length);
		gCHandle.Free();
	}

	/// <summary>
	/// Takes no lock, like the other plain setters; only finish and run synchronize on
	/// s_LockObj_hash.
	/// </summary>
	public static void DeviceInfoInitialize_uuid(string data)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
		GCHandle gCHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
		IntPtr uuid = gCHandle.AddrOfPinnedObject();
		NativePlugin.DeviceInfoInitialize_uuid(uuid, bytes.Length);
		gCHandle.Free();
	}

	public static void DeviceInfoInitialize_ram(string data)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
		GCHandle gCHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
		IntPtr ram = gCHandle.AddrOfPinnedObject();
		NativePlugin.DeviceInfoInitialize_ram(ram, bytes.Length);
		gCHandle.Free();
	}

	public static void DeviceInfoInitialize_vram(string data)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
		GCHandle gCHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
		IntPtr vram = gCHandle.AddrOfPinnedObject();
		NativePlugin.DeviceInfoInitialize_vram(vram, bytes.Length);
		gCHandle.Free();
	}

	public static void DeviceInfoInitialize_uuid_err(string data)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
		GCHandle gCHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
		IntPtr uuid_err = gCHandle.AddrOfPinnedObject();
		NativePlugin.DeviceInfoInitialize_uuid_err(uuid_err, bytes.Length);
		gCHandle.Free();
	}

	public static void DeviceInfoInitialize_os(string data)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
		GCHandle gCHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
		IntPtr os = gCHandle.AddrOfPinnedObject();
		NativePlugin.DeviceInfoInitialize_os(os, bytes.Length);
		gCHandle.Free();
	}

	public static void DeviceInfoInitialize_generation(string data)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
		GCHandle gCHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
		IntPtr generation = gCHandle.AddrOfPinnedObject();
		NativePlugin.DeviceInfoInitialize_generation(generation, bytes.Length);
		gCHandle.Free();
	}

	public static void DeviceInfoInitialize_token(string data)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
		GCHandle gCHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
		IntPtr token = gCHandle.AddrOfPinnedObject();
		NativePlugin.DeviceInfoInitialize_token(token, bytes.Length);
		gCHandle.Free();
	}

	/// <summary>
	/// Takes the shared lock, so it cannot overlap a hash call or DeviceInfoInitialize_run.
	/// </summary>
	public static void DeviceInfoInitialize_finish(string data)
	{
		lock (NativePlugin.s_LockObj_hash)
		{
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
			GCHandle gCHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
			IntPtr dataPtr = gCHandle.AddrOfPinnedObject();
			NativePlugin.DeviceInfoInitialize_finish(dataPtr, bytes.Length);
			gCHandle.Free();
		}
	}

	/// <summary>
	/// The data argument is not passed to native code; the native routine fills a 2048-byte buffer
	/// and returns the valid length, which trims the array before UTF-8 decoding.
	/// </summary>
	public static string DeviceInfoInitialize_run(string data)
	{
		string result;
		lock (NativePlugin.s_LockObj_hash)
		{
			byte[] array = new byte[2048];
			GCHandle gCHandle = GCHandle.Alloc(array, GCHandleType.Pinned);
			IntPtr bufferPtr = gCHandle.AddrOfPinnedObject();
			int length = NativePlugin.DeviceInfoInitialize_run(bufferPtr, array.Length);
			gCHandle.Free();
			// A returned length under 2048 shortens the array; a larger one grows it with zero
			// bytes.
			Array.Resize<byte>(ref array, length);
			result = System.Text.Encoding.UTF8.GetString(array);
		}
		return result;
	}

	private static string GetSVNRevision_()
	{
		return NativePlugin.svnRevision;
	}

	private static int GetUsedMemorySize_()
	{
		// Calls the static Java method named GetSystemMemorySize on the helper class, which is the
		// value GetUsedMemorySize returns.
		AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.dorbetor.ChronicleUtils.Utils");
		return androidJavaClass.CallStatic<int>("GetSystemMemorySize", new object[0]);
	}

	private static int GetSystemMemorySize_()
	{
		return 0;
	}

	private static int GetStorageFreeKB_()
	{
		AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.dorbetor.ChronicleUtils.Utils");
		// Passes a fixed storage path as the single argument to the Java method and returns its
		// int result.
		return androidJavaClass.CallStatic<int>("GetStorageFreeKB_", new object[]
		{
			"/mnt/sdcard"
		});
	}

	/// <summary>
	/// objectName and methodName are forwarded to Java along with the texts, so Java can report the
	/// button press back to a named Unity object and method.
	/// </summary>
	private static void ShowAlert_(string title, string message, string button, string objectName, string methodName)
	{
		AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.dorbetor.ChronicleUtils.Utils");
		androidJavaClass.CallStatic("ShowAlert", new object[]
		{
			title,
			message,
			button,
			objectName,
			methodName
		});
	}

	private static void ShowAlert2_(string title, string message, string buttonYes, string buttonNo, string objectName, string methodName)
	{
		AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.dorbetor.ChronicleUtils.Utils");
		androidJavaClass.CallStatic("ShowAlert2", new object[]
		{
			title,
			message,
			buttonYes,
			buttonNo,
			objectName,
			methodName
		});
	}

	private static bool IsConnectNetwork_()
	{
		AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.dorbetor.ChronicleUtils.Utils");
		return androidJavaClass.CallStatic<bool>("IsConnectNetwork", new object[0]);
	}

	private static string CreateUUID_()
	{
		// Guid.ToString() gives the 36-character hyphenated form, and ToUpper turns its hex
		// letters into capitals.
		return Guid.NewGuid().ToString().ToUpper();
	}

	private static string GetMacAddress_()
	{
		// Returns a fixed all-zero address string instead of querying the device.
		return "00:00:00:00:00:00";
	}

	private static void GetUUID_(bool forceNew, Action<bool, string> callback)
	{
		UUIDPlugin.GetUUID(forceNew, callback);
	}

	private static string HMACSHA1_(string key, string data)
	{
		AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.dorbetor.ChronicleUtils.Utils");
		// The Java method returns raw bytes, which are Base64-encoded before being returned.
		byte[] hash = androidJavaClass.CallStatic<byte[]>("HMACSHA1", new object[]
		{
			key,
			data
		});
		return Convert.ToBase64String(hash);
	}

	private static string GetClipBoard_()
	{
		AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.dorbetor.ChronicleUtils.Utils");
		return androidJavaClass.CallStatic<string>("GetClipBoard", new object[0]);
	}

	private static void SetClipBoard_(string text)
	{
		AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.dorbetor.ChronicleUtils.Utils");
		androidJavaClass.CallStatic("SetClipBoard", new object[]
		{
			text
		});
	}

	public static string GetGCMRegistrationId()
	{
		// Reads the static field "instance" of the activity class and calls an instance method on
		// it, so the activity must have set that field first.
		AndroidJavaObject androidJavaObject = new AndroidJavaClass("com.dorbetor.chainchronicle.MainActivity").GetStatic<AndroidJavaObject>("instance");
		return androidJavaObject.Call<string>("GetGCMRegistrationId", new object[0]);
	}

	public static void SetUuid(string uuid)
	{
		AndroidJavaObject androidJavaObject = new AndroidJavaClass("com.dorbetor.chainchronicle.MainActivity").GetStatic<AndroidJavaObject>("instance");
		androidJavaObject.Call("SetUuid", new object[]
		{
			uuid
		});
	}

	public static void SendMessageCounter()
	{
		AndroidJavaObject androidJavaObject = new AndroidJavaClass("com.dorbetor.chainchronicle.MainActivity").GetStatic<AndroidJavaObject>("instance");
		androidJavaObject.Call("SendMessageCounter", new object[0]);
	}

	/// <summary>
	/// This overload does nothing; only the parameterless overload reaches the activity.
	/// </summary>
	public static void SendMessageCounter(string uuid, string mid)
	{
	}

	public static bool IsMannerMode()
	{
		AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.dorbetor.ChronicleUtils.Utils");
		// Returns the boolean result of the helper's IsMannerMode method unchanged.
		return androidJavaClass.CallStatic<bool>("IsMannerMode", new object[0]);
	}

	private static void AvoidIdleTimer_(bool flag)
	{
		AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.dorbetor.ChronicleUtils.Utils");
		androidJavaClass.CallStatic("AvoidIdleTimer", new object[]
		{
			flag
		});
	}

	/// <summary>
	/// Signature for the log callbacks held in the three debugLogFunc fields: one string per
	/// message.
	/// </summary>
	public delegate void ManageLogDelegate(string log);
}
