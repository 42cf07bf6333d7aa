/*
 * Builds and refreshes a list of card-game level settings read from a JSON text asset under
 * Resources/GameLevels. LoadLevelList decodes the file with MiniJSON and turns each "LevelInfo"
 * record into a Level object. On the first load it fills the whole list. On later loads it only
 * appends entries beyond the current count. After either kind of change it sets isNewContent and
 * raises E_EventNewDataLoaded. ReloadList clears the list first, so it always rebuilds the list
 * from scratch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadLevels {

	//Object with properties of a level
	[System.Serializable]
	public class Level
	{
		public bool isLocked;
		public int number;
		public int typeOfLevel;
		/// <summary>
		/// starsCompleted, scoreLevel and levelAlreadyPlayed are never read from the file, so they
		/// keep their defaults until other code sets them.
		/// </summary>
		public int starsCompleted;
		public int numberOfCards;
		public int cardsPerLine;
		public int scorePerMatch;
		public int timeperLevel = 60; // Value of 0 means no time counter for the level
		public int numberOfMisses;
		public float secondsToShowCards;
		public int scoreLevel;
		public string textureName1=string.Empty;
		public string textureName2=string.Empty;
		public string musicName=string.Empty;
		public bool levelAlreadyPlayed;
		public bool isGameOverOnMiss;
	}

	//Set when new level data has been loaded
	public bool isNewContent;

	// declare the delegate type
	public delegate void EventNewDataLoaded();

	// declare the event                                  
	public event EventNewDataLoaded E_EventNewDataLoaded;

	//Full list of levels
	public List<Level> listLevels= new List<Level>();

	//Function to Reload the list of levels
	public void ReloadList(string filename)
	{
		// Clearing first forces LoadLevelList into its full-load branch, so every Level is
		// recreated and any values held by the old objects are lost.
		listLevels.Clear();
		LoadLevelList(filename);
	}

	public void LoadLevelList(string filename)
	{
		//Loading Text file from Resources directory
		TextAsset inputFile = Resources.Load("GameLevels/"+filename,typeof(TextAsset)) as TextAsset;

		// A missing asset logs and returns with the list unchanged and no event raised.
		if (inputFile==null) {
			Debug.LogError("Could not find file in Resources GameAssets/ folder: "+filename);
			return;
		}

		string txt = inputFile.text;

		// The casts expect a root object with a "LevelList" object whose values each hold a
		// "LevelInfo" object. A missing key yields null, and the ToString calls below then throw.
		Hashtable recordsTable = (Hashtable)MiniJSON.jsonDecode(txt);
		Hashtable levelsTable=(Hashtable)recordsTable["LevelList"];

		if (listLevels.Count==0)  /// Never been loaded 
		{
			// If any field is missing or fails to parse, the exception leaves the levels added so
			// far in the list, unsorted, with no event.
			foreach(DictionaryEntry levelEntry in levelsTable)
			{
				//Go through all levels
				Level newLevel=new Level();

				Hashtable levelInfo = (Hashtable)((Hashtable)levelEntry.Value)["LevelInfo"];
				
				newLevel.isLocked=bool.Parse(levelInfo["Locked"].ToString());
				newLevel.number=int.Parse(levelInfo["Number"].ToString());
				newLevel.typeOfLevel=int.Parse(levelInfo["TypeOfLevel"].ToString());
				newLevel.numberOfCards=int.Parse(levelInfo["NumberOfCards"].ToString());
				newLevel.cardsPerLine=int.Parse(levelInfo["CardsPerLine"].ToString());
				newLevel.scorePerMatch=int.Parse(levelInfo["ScoreMatch"].ToString());
				newLevel.timeperLevel=int.Parse(levelInfo["TimeperLevel"].ToString());
				newLevel.numberOfMisses=int.Parse(levelInfo["NumberOfMisses"].ToString());
				newLevel.isGameOverOnMiss=bool.Parse(levelInfo["IsGameOverOnMiss"].ToString());
				newLevel.secondsToShowCards=float.Parse(levelInfo["SecondsToShowCards"].ToString());
				newLevel.textureName1=levelInfo["TextureName1"].ToString();
				newLevel.textureName2=levelInfo["TextureName2"].ToString();
				newLevel.musicName=levelInfo["MusicName"].ToString();

				listLevels.Add(newLevel);
			}

			// Hashtable enumeration order is not defined, so sorting by number is what makes list
			// index order follow level numbers.
			listLevels.Sort((Level l1, Level l2) => l1.number.CompareTo(l2.number));

			isNewContent=true;
			// The event fires only after the list is sorted, so handlers see the final order.
			if (E_EventNewDataLoaded!=null) 
				E_EventNewDataLoaded();
		} 
		//no need to get all values one by one, looks for the count in the list that has been inserted.
		else if (listLevels.Count<levelsTable.Count) //New level Added.
		{ 
			// Loop through levels
			List<Level> listTemp=new List<Level>();

			foreach(DictionaryEntry levelEntry in levelsTable)
			{
				//Go through all levels
				Level newLevel=new Level();

				Hashtable levelInfo = (Hashtable)((Hashtable)levelEntry.Value)["LevelInfo"];
				
				newLevel.isLocked=bool.Parse(levelInfo["Locked"].ToString());
				newLevel.number=int.Parse(levelInfo["Number"].ToString());
				newLevel.typeOfLevel=int.Parse(levelInfo["TypeOfLevel"].ToString());
				newLevel.numberOfCards=int.Parse(levelInfo["NumberOfCards"].ToString());
				newLevel.cardsPerLine=int.Parse(levelInfo["CardsPerLine"].ToString());
				newLevel.scorePerMatch=int.Parse(levelInfo["ScoreMatch"].ToString());
				newLevel.timeperLevel=int.Parse(levelInfo["TimeperLevel"].ToString());
				newLevel.numberOfMisses=int.Parse(levelInfo["NumberOfMisses"].ToString());
				newLevel.isGameOverOnMiss=bool.Parse(levelInfo["IsGameOverOnMiss"].ToString());
				newLevel.secondsToShowCards=float.Parse(levelInfo["SecondsToShowCards"].ToString());
				newLevel.textureName1=levelInfo["TextureName1"].ToString();
				newLevel.textureName2=levelInfo["TextureName2"].ToString();
				newLevel.musicName=levelInfo["MusicName"].ToString();

				listTemp.Add(newLevel);
			}

			listTemp.Sort((Level l1, Level l2) => l1.number.CompareTo(l2.number));

			// For example, with 10 levels loaded and 12 in the file, the sorted indices 10 and 11
			// are appended and the first ten objects are kept. If the file has the same number of
			// entries or fewer, neither branch runs and no event fires.
			for (int i=listLevels.Count;i<listTemp.Count;i++)
			{
				listLevels.Add(listTemp[i]);
			}

			isNewContent=true;
			if (E_EventNewDataLoaded!=null) 
				E_EventNewDataLoaded();
		}
	}
}
