/// <summary>
/// The user's training records on this device.
/// </summary>
public class TrRecords
{
	static readonly string[] ENG_TEST_COLS = { "level", "rank", "correct_cnt", "total_cnt", "repeat_cnt", "play_rate" };
	static readonly string[] SPEED_COLS = { "clear_eye", "clear_fix", "clear_speed", "clear_viewex" };

	public BrainDocTrRecord brainDoc_record = new BrainDocTrRecord();
	public TodayTrRecord todayTr_record = new TodayTrRecord();
	public TrRecord englishTr_record = new TrRecord("english", ENG_TEST_COLS);
	public TrRecord engRepeatTr_record = new TrRecord("english_repeat", ENG_TEST_COLS);
	public TrRecord speed_3min_record = new TrRecord("speed_3min", SPEED_COLS);
	public TrRecord speed_5min_record = new TrRecord("speed_5min", SPEED_COLS);
	public UserRecord user_record = new UserRecord();
	public PatternRecord pattern_record = new PatternRecord("pattern");
	public PatternRecord pattern_adv_record = new PatternRecord("pattern_adv");
	// Right answers summed over the five tests of a rank-up exam.
	public int rankup_test_corrects;
}
