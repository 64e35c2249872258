/*
 * Abstract base for casino game managers, which are initialized with quest and payout data and
 * then polled for loading and finishing.
 */
using UnityEngine;

/**
 * @class	CasinoManager
 * @brief	カジノ基底クラス
 */
public abstract class CasinoManager : MonoBehaviour
{
	public abstract bool isCasinoFinish();
	public abstract bool isLoadDone();
	public abstract void Init(QuestDigest quest, int casino, int type, int hit, int[] pay_out, int val_up, int[] val_up_list, int[] table_rate, int[] limited_num);
}
