/// Coins given inside a package; its store item is a SoftCurrencyStoreItem.
public class InventoryCoinsPackData : InventoryItemData
{
}
