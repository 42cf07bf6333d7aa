/// <summary>
/// How a level's pairs match: the same image twice, or two different images of one pair.
/// </summary>
public enum GameType
{
	NormalMatch,
	DifferentImagesMatch
}
