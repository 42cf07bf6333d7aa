/// <summary>
/// Options and totals saved to OptionsPreferences.data. A new instance holds the defaults.
/// </summary>
[System.Serializable]
public class DataPreferencesStorage
{
	public bool soundEnabled = true;
	public bool musicEnabled = true;
	public LanguageType globalLanguage;
	public long totalScore;
	// Nothing is bought until a purchase succeeds.
	public bool isPurchased = false;
	public bool gamecenterEnabled;
}
