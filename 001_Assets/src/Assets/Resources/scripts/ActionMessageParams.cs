/// <summary>
/// Holds the amount and colour sent with an action message. The amount is either a fixed number or
/// a delegate that computes it for each victim. Every Set overload returns the same instance so
/// calls can be chained, and the Gangster overloads copy that gangster's colour.
/// </summary>
public class ActionMessageParams {
	public	delegate float	GetAmountDelegate( Gangster victim );
	public GangsterColor	color;
	private	float	_amount;
	private GetAmountDelegate	_getAmountDelegate;
	
	public	ActionMessageParams	()	{
	}
	
	/// <summary>
	/// The delegate is used when one is set and the victim tests true. With no victim, the last
	/// fixed amount is returned, because the delegate overloads leave _amount untouched.
	/// </summary>
	public	float GetAmountForGangster( Gangster victim ) {
		if ( _getAmountDelegate!=null && victim ) {
			return _getAmountDelegate( victim );
		}
		return _amount;
	}
	
	public ActionMessageParams Set	( float amount )	{
		_getAmountDelegate	= null;
		_amount		= amount;
		color		= null;
		return this;
	}
	
	public ActionMessageParams Set	( float amount, GangsterColor color )	{
		_getAmountDelegate	= null;
		_amount		= amount;
		this.color	= color;
		return this;
	}

	public ActionMessageParams Set ( GetAmountDelegate getAmountDelegate )	{
		_getAmountDelegate	= getAmountDelegate;
		color				= null;
		return this;
	}
	
	public ActionMessageParams Set( GetAmountDelegate getAmountDelegate, GangsterColor color ) {
		_getAmountDelegate	= getAmountDelegate;
		this.color			= color;
		return this;
	}

	public ActionMessageParams Set( float amount, Gangster g ) {
		Set( amount, g.color );
		return this;
	}

	public ActionMessageParams Set(GetAmountDelegate getAmountDelegate, Gangster g) {
		Set( getAmountDelegate, g.color );
		return this;
	}
}
