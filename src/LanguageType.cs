/// <summary>
/// The two languages that the saved options can hold.
/// </summary>
public enum LanguageType
{
	_ENGLISH,
	_ARABIC
}
