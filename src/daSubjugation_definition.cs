/*
 * Serializable data shapes for expedition conquest. ConquestData holds progress counters and an
 * optional rare-encounter record. ConquestExpenditionData holds a subjugation's blocks and
 * first-clear rewards. Each block nests map coordinates, per-stage text and an integer level list.
 */
using UnityEngine;
using System;

// クエスト探索  情報
[Serializable]
public class ConquestData
{
    public int subjugation_id; //　探索ID
    public int expedition_cnt; // 探索済み数
    public int reached_expedition_cnt;
    public int cmdRefillTime;
    public int bravely_time;
    public bool trying; // 遠征中かどうか
    public ConquestRareInfo rare_expedition;
}

[Serializable]
public class ConquestStageInfo
{
    public string name; // 街の名前
    public string info; // 文章
}

[Serializable]
public class ConquestMapInfo
{
    public int id; // ID
    public int x; // x座標
    public int y; // y座標
}

[Serializable]
public class ConquestBlockData
{
    public  int start_expedition_cnt; // スタートターン
    public  int end_expedition_cnt; // エンドターン
    public  int occurrence_cnt; // 生起率
    public  int stage_img_id; // ステージ画像ID
    public  ConquestMapInfo map; // マップ座標

    public  string title; // タイトル

    // ステージ街情報
    public  ConquestStageInfo[] base_info;
    // ボスID リスト
    public int[] level_list;
}

[Serializable]
public class ConquestRareInfo
{
    public int expedition_cnt; // 生起時ターン数
    public int escape_at;   // 逃げられるターン数
}

[Serializable]
public class FirstClearReward
{
    public int num;// 報酬リストID
    public int id;
    public TreasureKind type;// 宝箱の種類
    public int val;
    public int treasure;// 宝箱登場落とし物ID（デフォルト値=０＝ドロップなし）
}

[Serializable]
public class ConquestExpenditionData
{
    public int subjugation_id; // ID

    public  ConquestBlockData[] blocks;//各ブロック情報
    public  FirstClearReward[] first_clear_reward ; // 報酬情報

    /// <summary>
    /// Returns the block at idx without copying. A null blocks array logs an error and yields null,
    /// and an idx outside 0 to Length-1 throws IndexOutOfRangeException.
    /// </summary>
    public ConquestBlockData findStageData(int idx)
    {
        if( blocks == null )
        {
            DebugUtils.LogError("subjugation master == null");
            return null;
        }
        return blocks[idx]; 
    }

    public FirstClearReward findClearReward(int idx)
    {
        if (blocks == null)
        {
            DebugUtils.LogError("subjugation master == null");
        }
        return null;
    }
}


[Serializable]
public class InforceData
{
    public string   category;
    public int[]    val;
}
