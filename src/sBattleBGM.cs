using System;

/// <summary>
/// 戦闘BGMの組. _bgmID ごとに通常・ボス・レイド・タイムアタック・怒りレイドの前奏とループの曲名
/// （null は曲なし）. BGMTable の "table" の要素とフィールド名が同じ.
/// </summary>
[Serializable]
public class sBattleBGM
{
	public int _bgmID;
	public string _mainIntro;
	public string _mainLoop;
	public string _bossIntro;
	public string _bossLoop;
	public string _raidIntro;
	public string _raidLoop;
	public string _TAIntro;
	public string _TALoop;
	public string _angerRaidIntro;
	public string _angerRaidLoop;
}
