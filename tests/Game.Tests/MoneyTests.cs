using Xunit;

public class MoneyTests
{
	[Fact]
	public void ParsesSignedAmountsAndSkipsJunk()
	{
		Money money = new Money("120s 7h 3p xs 5");
		Assert.Equal(120, money.soft);
		Assert.Equal(7, money.hard);
		Assert.Equal(3, money.points);
		Assert.True(Money.SuccessMatch("15h"));
		Assert.False(Money.SuccessMatch("h15"));
		Assert.Equal(7, money.GetCurrency(Money.HC));
	}

	[Fact]
	public void SumsSpendsAndCountsHowManyTimesAPriceFits()
	{
		Money wallet = new Money(100, 5);
		wallet.Spend(new Money(30, 5));
		Assert.Equal(new[] { 70, 0 }, new[] { wallet.soft, wallet.hard });
		Assert.Equal(3, wallet / new Money(20, 0));
		Money deficit = new Money(10, 0) - new Money(25, 2);
		deficit.Naturalize();
		Assert.True(deficit.Empty());
		Assert.Equal("70", wallet.ToString());
		Assert.Equal(7, (wallet * 0.1f).soft);
	}
}
