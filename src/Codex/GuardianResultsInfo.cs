namespace Codex
{
    /// <summary>
    /// Has no members.
    /// </summary>
    public class GuardianResultsInfo
    {
    }
}
