using System;

/// <summary>
/// httpフレームワークで使用する設定値。
/// </summary>
public class FileConfig
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="tmp"></param>
	public FileConfig( string tmp )
	{
	}

	/// <summary>
	/// Every lookup gives back the given default.
	/// </summary>
	public Type Get<Type>( string name, Type default_value )
	{
		return default_value;
	}
}
