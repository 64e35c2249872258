using UnityEngine;

//--------------------------------------------
/// <summary>
/// 属性タイプ
/// </summary>
public enum ELEMENT_TYPE
{
    BLUE = 0,   //青：水
    GREEN,      //緑：草
    PURPLE,     //紫：毒
    RED,        //赤：火
    YELLOW,     //黄：雷
    SCRAP,      //銀：スクラップ

    /// <summary>
    /// MAX equals the element count, six; keep it last so it stays a count.
    /// </summary>
    MAX,
}

/// <summary>
/// 属性タイプでのビットフラグ
/// </summary>
public enum ELEMENT_TYPE_FLAG
{
    /// <summary>
    /// Each bit shifts by the element's ordinal, e.g. RED = 1 &lt;&lt; 3 = 8, so reordering
    /// ELEMENT_TYPE changes these bits.
    /// </summary>
    BLUE    = 1 << (int)ELEMENT_TYPE.BLUE,
    GREEN   = 1 << (int)ELEMENT_TYPE.GREEN,
    PURPLE  = 1 << (int)ELEMENT_TYPE.PURPLE,
    RED     = 1 << (int)ELEMENT_TYPE.RED,
    YELLOW  = 1 << (int)ELEMENT_TYPE.YELLOW,
    SCRAP   = 1 << (int)ELEMENT_TYPE.SCRAP,
}

//--------------------------------------------
/// <summary>
/// 出現条件
/// </summary>
public enum ENEMY_ADVENT_TYPE
{
    WALK,   //歩く
    FALL,   //落とす
    DASH,   //突撃
    ANIM,   //アニメ用

    MAX
}

//--------------------------------------------
/// <summary>
/// フラグ
/// </summary>
public enum EFFECT_FLAG
{
    FIRE,   //発火
    ICE,    //凍結
    POISON, //毒
    SLOW,   //減速
    BLIND,  //暗闇
}

public enum EFFECT_DAMAGE_FLAG
{
    ANIM_STRONG2,  
    ANIM_STRONG3,  
    MOVE_WEAK,  
    MOVE_PROTECT,  
    COLOR_PURPLE,  
}
