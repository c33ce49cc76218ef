/// <summary>
/// A wallet item as told to the wallet's listeners; name is the item id, e.g. "coin".
/// </summary>
public class InventoryItem
{
	public string name;
}
