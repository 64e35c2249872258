/// <summary>
/// コンプリートボーナスの情報
/// </summary>
public class CompleteBonus
{
    public CompleteBonus () {
	}
}


public class TotalStampBonus
{
    public TotalStampBonus () {
    }
}



public class EventLoginBonus
{
    public int      start_time;
    public int      end_time;
    public string   text;
    public int      chara_img;
    public ItemDetail[] crnt_bonus;
    public ItemDetail[] next_bonus;
    
    /// <summary>
    /// The constructor sets chara_img to 1 rather than 0. It leaves crnt_bonus and next_bonus null,
    /// so readers must check both arrays before use.
    /// </summary>
    public EventLoginBonus()
    {
        start_time = 0;
        end_time = 0;
        text = string.Empty;
        chara_img = 1;
    }
}

public class ReturnLoginBonus
{
    public int      index;
    public int      total_day;
    public int      end_time;
    public string   text;
    public int      chara_img;
    public ItemDetail[] crnt_bonus;
    public ItemDetail[] next_bonus;
    
    /// <summary>
    /// As with EventLoginBonus, both bonus arrays stay null after construction. index and total_day
    /// start at zero.
    /// </summary>
    public ReturnLoginBonus()
    {
        index = 0;
        total_day = 0;
        end_time = 0;
        text = string.Empty;
        chara_img = 1;
    }
}
