// Stand-in for the billing SDK's PurchasePlugin: the store's error state and its paid,
// unfinished transactions. No store is here: no purchase is paid, so there is no transaction,
// receipt or store error.
public static class PurchasePlugin
{
	public static bool isIAPError()
	{
		return false;
	}

	public static string getIAPErrorMessage()
	{
		return string.Empty;
	}

	public static int getIAPErrorCode()
	{
		return 0;
	}

	public static int getIAPErrorCodeResponse()
	{
		return 0;
	}

	public static int getIAPErrorTotal()
	{
		return 0;
	}

	public static void clearIAPError()
	{
	}

	public static int GetPurchaseItemNum()
	{
		return 0;
	}

	public static void FinishTransaction(string transactionId)
	{
	}

	public static string GetReceipt(string transactionId)
	{
		return null;
	}

	public static string GetSignature(string transactionId)
	{
		return null;
	}
}
