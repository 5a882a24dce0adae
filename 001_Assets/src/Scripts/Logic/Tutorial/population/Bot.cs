/// <summary>
/// Points the StepMachine base at page 0 of the Bot.xls table.
/// </summary>
public class Bot : StepMachine
{
	public Bot()
	{
	}

	protected override string GetTableName()
	{
		return "Bot.xls";
	}

	protected override int GetPage()
	{
		return 0;
	}

	public static void ScrollToReaction(string test)
	{
	}

	public static void ScrollBackToReaction(string test)
	{
	}

	public static void ReactionIfPlanned(string test)
	{
	}

	public static void ReactionIfPlanned(string test, string param)
	{
	}

	public static Bot instance
	{
		get
		{
			return null;
		}
	}

	public static void DestroyInstance()
	{
	}

	public static void SimpleReaction(string methodName, object value)
	{
	}

	public static void SimpleReaction(string methodName)
	{
	}
}
