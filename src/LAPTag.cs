/// <summary>
/// Holds a single readonly string key that other code can use by name.
/// </summary>
public class LAPTag
{
	public static readonly string RAND_INVITE_SLOT = "randInviteSlot";
}
