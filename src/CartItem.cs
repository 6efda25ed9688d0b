/// <summary>
/// Holds one cart entry's name, number, description, volume, weight and count as text.
/// </summary>
public class CartItem
{
	public string displayName;
	public string number;
	public string description;
	public string volume;
	public string weight;
	public string count;
}
