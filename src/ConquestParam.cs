using UnityEngine;
using System;

/// <summary>
/// 探索の情報.
/// </summary>
[Serializable]
public class ConquestParam
{
    public int base_id;         //	ブロック名id
    public int bg;              //	背景ID
    public int level;           //	クエストレベル
    public string name;         //	クエスト名

    public bool formidable_flag;    // フォールミダブル遭遇確率 0％が初期値
    public bool rare;               //レアボスかどうか

    public int status;          //クリアフラグ
    public int subjugation_town_id;
    public int max_wave;        //ウェーブMAX
    public int wave;            //現在のウェーブ数
    public bool turn_end;       //	ターン関係無しに終了

    /// <summary>
    /// Starts at -1 rather than 0, so an unset deck can be told apart from a deck with ID 0.
    /// </summary>
    public int deck_id = -1;  	//	使用デッキ

    public string drama_title;   //ドラマタイトル	
    public string town_name;    // 街の名前

    public int x;               //ｘ座標
    public int y;               //y座標

    public int field_type;      //フィールドの地形種別
    public string info;         //ブロック情報

    public int turn;            //ターン

    /// <summary>
    /// 　探索クリア済みかどうか
    /// </summary>
    public bool isCleared()
    {
        bool ret = false;
        if( status == 1)
        {
            ret = true;
        }
        return ret;
    }
}
