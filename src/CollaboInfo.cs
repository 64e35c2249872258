/*
 * Serializable plain data: an area and place, start and end values, background ID and BGM names.
 */
using System;



/// <summary>
/// コラボ情報
/// </summary>
[Serializable]
public class CollaboInfo
{
    public int area_id;
    public int place_id;
    public int start;
    public int end;
    public int bg;
    public string[] bgm;
}
