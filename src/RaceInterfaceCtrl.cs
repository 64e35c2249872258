/*
 * Shows the how-to-play panel only on the first visit, deciding by whether a PlayerPrefs key
 * exists, not by its value.
 */
using UnityEngine;

//! カジノレース画面の操作部分。初めて来た時だけ遊び方を出す
public class RaceInterfaceCtrl : MonoBehaviour
{
	//! 初めて来たかを覚える PlayerPrefs のキー(タイトルでのデータ消去で消す)
	public const string casinoRaceFirstInString = "CasinoRaceFirstIn";

	public GameObject _firstHelp;		//!< 遊び方

	void Start()
	{
		bool first = !PlayerPrefs.HasKey(casinoRaceFirstInString);
		if (_firstHelp != null) {
			_firstHelp.SetActive(first);
		}
		if (first) {
			// Saving at once keeps the help from showing on the next visit.
			PlayerPrefs.SetInt(casinoRaceFirstInString, 1);
			PlayerPrefs.Save();
		}
	}
}
