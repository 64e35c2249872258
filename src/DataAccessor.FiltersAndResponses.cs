/*
 * Server responses come in as string-keyed dictionaries and are turned into a DP_RESULT that is
 * passed to the caller's callback. Along the way their data is dispatched and extra fields are
 * copied into shared DataManager state. Three helpers remove a dictionary entry when its value
 * equals a given default of type float, string or bool. They compare values stored as int, long,
 * float, string or bool, and leave entries of any other type untouched.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;

public partial class DataAccessor : MonoBehaviour {
	/// <summary>
	/// A null value counts as 0f. Ints and longs are cast to float, and a string matches when it is
	/// empty or equals the default's formatted text. For example, a default of 0 removes a stored
	/// 0L or an empty string.
	/// </summary>
	private static void deleteDefaultData_sub_float( Dictionary<string, object> dic, string strKey, float defaultValue ) {
		if (dic == null || !dic.ContainsKey (strKey)) {
			return;
		}

		object obj = dic [strKey];
		if (obj == null) {
			obj = 0f;
		}

		System.Type t = obj.GetType();
		if (t == typeof(int)) {
			int val = (int)obj;
			if (defaultValue.CompareTo((float) val)==0) {
				dic.Remove(strKey);
			}
		} else if (t == typeof(string)) {
			string val = (string)obj;
			if ( string.IsNullOrEmpty(val) || val==string.Format("{0}",defaultValue)) {
				dic.Remove(strKey);
			}
		} else if (t == typeof(long)) {
			long val = (long)obj;
			if (defaultValue.CompareTo((float) val)==0) {
				dic.Remove(strKey);
			}
		} else if (t == typeof(float)) {
			float val = (float)obj;
			if (defaultValue.CompareTo(val)==0) {
				dic.Remove(strKey);
			}
		} else if (t == typeof(bool)) {
			bool val = (bool)obj;
			// Any nonzero default counts as true, so a default of 2 removes a stored true.
			bool defVal = (defaultValue==0f)?false:true;
			if (defVal.CompareTo(val) == 0) {
				dic.Remove(strKey);
			}
		}
	}
	/// <summary>
	/// Matching is by text: a null value and a null default both become empty, and other values are
	/// formatted first. So a default of "5" removes a stored int 5. A stored true formats as
	/// "True", so a default of "true" keeps it.
	/// </summary>
	private static void deleteDefaultData_sub_string( Dictionary<string, object> dic, string strKey, string defaultValue ) {
		if (dic == null || !dic.ContainsKey (strKey)) {
			return;
		}

		object obj = dic [strKey];
		if (obj == null) {
			obj = string.Empty;
		}
		if (defaultValue==null) {
			defaultValue = string.Empty;
		}

		System.Type t = obj.GetType();
		if (t == typeof(int)) {
			int val = (int)obj;
			if (defaultValue.Equals(string.Format("{0}",val))) {
				dic.Remove(strKey);
			}
		} else if (t == typeof(string)) {
			string val = (string)obj;
			if ( defaultValue.Equals(val)) {
				dic.Remove(strKey);
			}
		} else if (t == typeof(long)) {
			long val = (long)obj;
			if (defaultValue.Equals(string.Format("{0}",val))) {
				dic.Remove(strKey);
			}
		} else if (t == typeof(float)) {
			float val = (float)obj;
			if (defaultValue.Equals(string.Format("{0}",val))) {
				dic.Remove(strKey);
			}
		} else if (t == typeof(bool)) {
			bool val = (bool)obj;
			if (defaultValue.Equals(string.Format("{0}",val))) {
				dic.Remove(strKey);
			}
		}
	}

	/// <summary>
	/// Numbers, and a null value read as 0, count as false only when they are zero, so a default of
	/// false removes a stored 0, 0L or 0f. A string is removed when it is empty or equals
	/// "True"/"False" for the default.
	/// </summary>
	private static void deleteDefaultData_sub_bool( Dictionary<string, object> dic, string strKey, bool defaultValue ) {
		if (dic == null || !dic.ContainsKey (strKey)) {
			return;
		}

		object obj = dic [strKey];
		if (obj == null) {
			obj = 0;
		}
		
		System.Type t = obj.GetType();
		if (t == typeof(int)) {
			int val = (int)obj;
			bool val2 = (val==0)?false:true;
			if (defaultValue.CompareTo(val2)==0) {
				dic.Remove(strKey);
			}
		} else if (t == typeof(string)) {
			string val = (string)obj;
			if ( string.IsNullOrEmpty(val) || val==string.Format("{0}",defaultValue)) {
				dic.Remove(strKey);
			}
		} else if (t == typeof(long)) {
			long val = (long)obj;
			bool val2 = (val==0)?false:true;
			if (defaultValue.CompareTo(val2)==0) {
				dic.Remove(strKey);
			}
		} else if (t == typeof(float)) {
			float val = (float)obj;
			bool val2 = (val==0f)?false:true;
			if (defaultValue.CompareTo(val2)==0) {
				dic.Remove(strKey);
			}
		} else if (t == typeof(bool)) {
			bool val = (bool)obj;
			if (val==defaultValue) {
				dic.Remove(strKey);
			}
		}
	}

	private static void avb(object data)
    {
    }

	/// <summary>
	/// Dispatch runs whatever the API result is. If no friend list comes back, the result becomes
	/// ERR_NOT_FOUND even when the API reported OK. The callback always runs.
	/// </summary>
	public void getResponse_friendConfirm(object data, System.Action<DP_RESULT> resultCallBack)
	{
		Dictionary<string, object> dic = data as Dictionary<string, object>;

		DP_RESULT ret = this.getAPIResult(dic);

		List<RES_TYPE> retTypeList = this.dispatchServerData(dic);
		if ( retTypeList != null && retTypeList.Contains(RES_TYPE.FRIEND_LIST) ) {
			DataManager.search.updateFriendList();
		} else {
			ret = DP_RESULT.ERR_NOT_FOUND;
		}
		
		resultCallBack(ret);
	}

	public void getResponse_battleInfo(object data, System.Action<DP_RESULT> resultCallBack)
	{
		Dictionary<string, object> dic = data as Dictionary<string, object>;

		DP_RESULT ret = this.getAPIResult(dic);
		// Extra fields are read only on OK, but the callback gets ret either way.
		if (ret == DP_RESULT.OK) {
			this.dispatchServerData(dic);
			if(dic.ContainsKey("offer_err_type")) {
				if(	(DataManager.teacher != null) && (DataManager.teacher.clientData != null)) {
					// int.Parse throws FormatException if the value's text is not an integer.
					DataManager.teacher.clientData.offer_err_type = int.Parse(dic["offer_err_type"].ToString());
				}
			}
			if(dic.ContainsKey("graduate_thanks_reward")) {
				//卒業時の生徒からのお祝い報酬を取得
				if(	(DataManager.teacher != null) && (DataManager.teacher.clientData != null)) {
					// The reward object is created on first use and reused after that, so the fill
					// below always has a non-null target.
					if (DataManager.teacher.clientData.cheer_reward == null) {
						DataManager.teacher.clientData.cheer_reward = new ItemDetail();
					}
					MiniJSON.Json.ToObject(DataManager.teacher.clientData.cheer_reward, dic["graduate_thanks_reward"]);
				}
			}
		}
		
		resultCallBack(ret);
	}
}
