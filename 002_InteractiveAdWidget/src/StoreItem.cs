/// <summary>
/// An in-app store item, read from the "Store" resource.
/// </summary>
public class StoreItem
{
	public string ProductId;
}
