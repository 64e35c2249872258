/// <summary>
/// Int target selectors laid out as four blocks of sixteen, first unprefixed and then with the p, o
/// and a prefixes, followed by extra entries from 64 to 76 that repeat that same prefix order.
/// </summary>
public enum TARGET_TYPE : int
{
	RANDOM,
	HP_LOW,
	HP_HIGHT,
	HPMAX_LOW,
	HPMAX_HIGHT,
	ATK_LOW,
	ATK_HIGHT,
	LEVEL_LOW,
	LEVEL_HIGHT,
	DISTANCE_LOW,
	DISTANCE_HIGHT,
	APPANAGE_NEAR,
	APPANAGE_FAR,
	APPANAGE_NEAR2,
	APPANAGE_FAR2,
	GROUP_ALL,
	/// <summary>
	/// Each prefixed block mirrors the first at an offset of 16, so ATK_LOW at 5 becomes pATK_LOW
	/// at 21, oATK_LOW at 37 and aATK_LOW at 53.
	/// </summary>
	pRANDOM,
	pHP_LOW,
	pHP_HIGHT,
	pHPMAX_LOW,
	pHPMAX_HIGHT,
	pATK_LOW,
	pATK_HIGHT,
	pLEVEL_LOW,
	pLEVEL_HIGHT,
	pDISTANCE_LOW,
	pDISTANCE_HIGHT,
	pAPPANAGE_NEAR,
	pAPPANAGE_FAR,
	pAPPANAGE_NEAR2,
	pAPPANAGE_FAR2,
	pGROUP_ALL,
	oRANDOM,
	oHP_LOW,
	oHP_HIGHT,
	oHPMAX_LOW,
	oHPMAX_HIGHT,
	oATK_LOW,
	oATK_HIGHT,
	oLEVEL_LOW,
	oLEVEL_HIGHT,
	oDISTANCE_LOW,
	oDISTANCE_HIGHT,
	oAPPANAGE_NEAR,
	oAPPANAGE_FAR,
	oAPPANAGE_NEAR2,
	oAPPANAGE_FAR2,
	oGROUP_ALL,
	aRANDOM,
	aHP_LOW,
	aHP_HIGHT,
	aHPMAX_LOW,
	aHPMAX_HIGHT,
	aATK_LOW,
	aATK_HIGHT,
	aLEVEL_LOW,
	aLEVEL_HIGHT,
	aDISTANCE_LOW,
	aDISTANCE_HIGHT,
	aAPPANAGE_NEAR,
	aAPPANAGE_FAR,
	aAPPANAGE_NEAR2,
	aAPPANAGE_FAR2,
	aGROUP_ALL,
	/// <summary>
	/// From MYSELF at 64 the prefixes step by one, for example HP_LOWRATE at 69 and pHP_LOWRATE at
	/// 70.
	/// </summary>
	MYSELF,
	GROUP_ALL_NOMYSELF,
	pGROUP_ALL_NOMYSELF,
	oGROUP_ALL_NOMYSELF,
	aGROUP_ALL_NOMYSELF,
	HP_LOWRATE,
	pHP_LOWRATE,
	oHP_LOWRATE,
	aHP_LOWRATE,
	HP_HIGHTRATE,
	pHP_HIGHTRATE,
	oHP_HIGHTRATE,
	aHP_HIGHTRATE
}
