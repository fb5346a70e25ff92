/// <summary>
/// Trial-build state kept in Settings.
/// </summary>
public class TrialData
{
	public bool unlock_pronun;
}
