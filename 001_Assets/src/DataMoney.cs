/// <summary>
/// Data item that carries a single Money amount and adds no loading logic of its own.
/// </summary>
public class DataMoney : DataItem
{
	public Money money;
}
