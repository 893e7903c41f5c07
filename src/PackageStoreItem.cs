/*
 * Grants the items of a package: each item the inventory can take is added, a coin pack also
 * applies its own store item once, any airplane becomes the selected airplane, and the method
 * returns true.
 */
using UnityEngine;

public class PackageStoreItem : StoreItem
{
    public override bool Apply(int quantity)
    {
        foreach (ItemPackData.PackItem item in (Item as PackageData).Items)
        {
            if (App.User.Inventory.CanAdd(item.Item))
            {
                App.User.Inventory.Add(item.Item);

                if (item.Item is InventoryCoinsPackData)
                {
                    item.Item.StoreItem.Apply (1);
                }
            }
            
            if(item.Item is AirplaneData)
            {
                App.User.SelectedAirplane = item.Item as AirplaneData;
            }
        }

        return true;
    }
}
