using System.IO;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// SHA1計算クラス
/// </summary>
public class CalcSHA1
{

	/// <summary>
	/// ファイルを読んでSHA1作ってテキストにして返す
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	public static string CheckFile(string path)
	{
		if( File.Exists( path ) )
		{
			// バイナリモードで、ファイルを読む
			byte[] dta = File.ReadAllBytes(path);
		
			// A missing file gives null rather than an exception; read errors are not caught.
			return CheckData( dta );
		}

		return null;

	}

	/// <summary>
	/// データからSHA1作ってテキストにして返す
	/// </summary>
	/// <param name="data"></param>
	/// <returns></returns>
	public static string CheckData(byte[] data)
	{
		string rets = string.Empty;
		// SHA1計算処理

		SHA1 sha1 = new SHA1Managed();
		// ハッシュ値を計算して、バイト配列を返す
		byte[] sha = sha1.ComputeHash( data );
		// The result is the 20-byte digest turned into text by StringUtil.ToHex.
		rets = StringUtil.ToHex(sha);
		return rets;
	}
}
