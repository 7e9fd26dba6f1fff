// Stand-in for the Supersonic ad SDK's event data types (the game only receives them; no ad is ever served).
public class SupersonicError
{
	private readonly int code;
	private readonly string description;

	public SupersonicError(int code, string description)
	{
		this.code = code;
		this.description = description;
	}

	public int getErrorCode()
	{
		return code;
	}

	public string getDescription()
	{
		return description;
	}
}

public class SupersonicPlacement
{
}
