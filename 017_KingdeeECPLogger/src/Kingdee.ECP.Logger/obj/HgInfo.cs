/// <summary>
/// Holds Id and Revision as compile-time string constants that other code can embed.
/// </summary>
class HgId
{
	public const string Id = "";
	public const string Revision = "";
}
