/// Sells an airplane: its normal price or a discounted one.
public class AirplaneStoreItem : StoreItem
{
	public new AirplaneData Item { get { return base.Item as AirplaneData; } }
}
