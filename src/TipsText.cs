/// <summary>
/// The built-in loading tips, used while the server's tip table is absent and when no server tip
/// fits the battle.
/// </summary>
public static class TipsText
{
	public static sTipsInfo[] _data = new sTipsInfo[]
	{
		new sTipsInfo { index = 0, text = "パーティを編成して、クエストに挑戦しよう！" },
		new sTipsInfo { index = 1, text = "スタミナは時間が経つと回復します。" },
		new sTipsInfo { index = 2, text = "武器を強化すると、キャラクターがもっと強くなります。" },
	};
}
