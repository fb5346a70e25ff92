/// <summary>
/// Result grade of a training, best first; the numeric value is what the server receives.
/// </summary>
public enum TrainingRank
{
	S,
	A,
	B,
	C,
	D,
	E,
}
