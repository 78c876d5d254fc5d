/// <summary>
/// The answer of an in-app purchase.
/// </summary>
public enum PurchaseStatus
{
	Success,
	Failure,
	Cancelled
}
