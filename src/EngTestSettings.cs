/// <summary>
/// Playback options of the English tests and players, kept in Settings.
/// </summary>
public class EngTestSettings
{
	public EngTest.PlayType play_type = EngTest.PlayType.JP_ENG;
	public float play_rate = 1.0f;
	public int loop_count = 1;
}
