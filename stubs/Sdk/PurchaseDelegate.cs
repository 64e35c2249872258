// Stand-in for the billing SDK's PurchaseDelegate: the store's product list and the state of the
// purchase under way. No store is here: a product list comes back with the ids asked for (the id
// as its title, no price), and every purchase ends cancelled, unpaid.
using System;

public static class PurchaseDelegate
{
	/// <summary>
	/// PurchaseSuccess and PurchaseFailed, which the game sets once the server has taken a receipt,
	/// are the states COMPLETE and ERROR that the shop reads.
	/// </summary>
	public enum ePurchaseStatus
	{
		NONE,
		PROCESSING,
		PURCHASE,
		COMPLETE,
		ERROR,
		CANCEL,
		PurchaseSuccess = COMPLETE,
		PurchaseFailed = ERROR
	}

	static ePurchaseStatus status;
	static string[] products;

	public static void DownloadProducts(string[] ids)
	{
		products = ids;
	}

	public static bool IsDownloadComplete()
	{
		return products != null;
	}

	public static string GetTitle(string id)
	{
		return (products != null && Array.IndexOf(products, id) >= 0) ? id : null;
	}

	public static string GetPrice(string id)
	{
		return (products != null && Array.IndexOf(products, id) >= 0) ? string.Empty : null;
	}

	public static void Buy(string id)
	{
		status = ePurchaseStatus.CANCEL;
	}

	public static ePurchaseStatus GetPurchaseStatus()
	{
		return status;
	}

	public static void SetPurchaseStatus(ePurchaseStatus purchaseStatus)
	{
		status = purchaseStatus;
	}

	/// <summary>
	/// No purchase is ever paid here, so no transaction waits for its commit.
	/// </summary>
	public static void ExecTransactionCommit()
	{
	}

	public static int GetCommitingNum()
	{
		return PurchasePlugin.GetPurchaseItemNum();
	}
}
