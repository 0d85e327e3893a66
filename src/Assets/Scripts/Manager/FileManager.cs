using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;

//due to how app paths are set up, we can't make constants of these, so we'll make them data, and be relatively constant.
public class FileManager : Manager {

	#region INSPECTOR_OBJECTS

	[Tooltip ("The text file that has all the boss name data in it.")]
	public TextAsset bossNames;

	#endregion INSPECTOR_OBJECTS

	#region FILE_SUBINFO

	public string DataDir {
		// Saves and settings go under persistentDataPath; shipped scripts and localization are
		// read from streamingAssetsPath.
		get { return Application.persistentDataPath + "/data"; }
	}
	public string StreamingDataDir {
		get { return Application.streamingAssetsPath + "/Data"; }
	}
	public string SaveDir {
		get { return DataDir + "/save"; }
	}
	public string SavedDialoguesDir {
		get { return SaveDir + "/dialogues"; }
	}
	public string SavedDialoguesTempDir {
		get { return SavedDialoguesDir + "/temp"; }
	}
	public string SavedQuestsDir {
		get { return SaveDir + "/quests"; }
	}
	public string SavedQuestsTempDir {
		get { return SavedQuestsDir + "/temp"; }
	}
	public string LocalizationDir {
		get { return Application.streamingAssetsPath + "/Localization"; }
	}
	public string DialoguesDir {
		get { return Application.streamingAssetsPath + "/Data/Dialogues"; }
	}
	public string QuestsDir {
		get { return Application.streamingAssetsPath + "/Data/Quests"; }
	}
	public string DialogueLocalizationDir {
		// The language is lowercased for folder names, so localization folders and files must be
		// lowercase.
		get { return Application.streamingAssetsPath + "/Localization/Dialogues" + "/" + Manager.Game.Language.ToLower(); }
	}
	public string QuestLocalizationDir {
		get { return Application.streamingAssetsPath + "/Localization/Quests" + "/" + Manager.Game.Language.ToLower(); }
	}
	public string SettingsFilePath {
		get { return DataDir + "/settings.xml"; }
	}
	public string DefaultInputFilePath {
		get { return StreamingDataDir + "/Settings/input_default.xml"; }
	}
	public string LanguageFilePath {
		get { return LocalizationDir + "/" + Manager.Game.Language.ToLower() + ".xml"; }
	}

	public string[] LanguageFilePaths {
		// Every *.xml in the localization folder counts as a language; see IsLanguageSupported.
		get { return Directory.GetFiles(LocalizationDir, "*.xml"); }
	}
	public string[] BossNamePrefixes { get; private set; }
	public string[] BossNameSuffixes { get; private set; }

	#endregion FILE_SUBINFO

	#region INITIALIZATION

	void Awake() {
		// Folders are created first, so later Directory.GetFiles calls on the save and temp
		// folders find them.
		CreateDirectories();
		//parse the boss name file.
		string[] parsedData = bossNames.text.Split (new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
		bool atPrefixes = false;
		bool atSuffixes = false;
		System.Collections.Generic.List<string> pfxs = new System.Collections.Generic.List<string>();
		System.Collections.Generic.List<string> sfxs = new System.Collections.Generic.List<string>();

		foreach (string raw in parsedData) {
			// Example: "PREFIXES", "Iron", "SUFFIXES", "the Vast" gives prefixes ["Iron"] and
			// suffixes ["the Vast"]. A repeated header keeps appending to its list.
			if (raw.Trim() == "PREFIXES") {
				atPrefixes = true;
				atSuffixes = false;
			} else if (raw.Trim() == "SUFFIXES") {
				atSuffixes = true;
				atPrefixes = false;
			} else if (atPrefixes) {
				pfxs.Add (raw);
			} else if (atSuffixes) {
				sfxs.Add (raw);
			}
		}

		BossNamePrefixes = pfxs.ToArray();
		BossNameSuffixes = sfxs.ToArray();
	}

	void Start() {
		// In Start, every Awake has already run, so the other managers exist when settings are
		// applied.
		LoadSettings();
	}

	protected override void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode) {
		// Only the registered instance reloads; other copies skip it.
		if (Manager.Files == this) LoadGame();
	}

	#endregion INITIALIZATION

	#region SAVE_LOAD_FUNCS

	public void SaveSettings() {
		XmlWriter writer = null;
		try {
			
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			// XmlWriter.Create replaces any existing file.
			writer = XmlWriter.Create(SettingsFilePath, settings);

			writer.WriteStartDocument();
			writer.WriteStartElement("settings");

			//Save audio settings.
			writer.WriteStartElement("audio");
			
			writer.WriteStartElement("master");
			writer.WriteAttributeString("volume", Manager.Audio.MasterVolume.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("music");
			writer.WriteAttributeString("volume", Manager.Audio.MusicVolume.ToString());
			writer.WriteAttributeString("toggle", Manager.Audio.MusicOn.ToString());
			writer.WriteEndElement();
			
			writer.WriteStartElement("sound");
			writer.WriteAttributeString("volume", Manager.Audio.SoundVolume.ToString());
			writer.WriteAttributeString("toggle", Manager.Audio.SoundOn.ToString());
			writer.WriteEndElement();

			writer.WriteEndElement();

			//Save game settings.
			writer.WriteStartElement("game");
			
			writer.WriteStartElement("language");
			writer.WriteAttributeString("value", Manager.Game.Language);
			writer.WriteEndElement();

			writer.WriteStartElement("showAimLine");
			writer.WriteAttributeString("value", Manager.Game.ShowAimLine.ToString());
			writer.WriteEndElement();

			writer.WriteEndElement();

			//Save UI settings.
			writer.WriteStartElement("ui");

			writer.WriteStartElement("typeSpeed");
			writer.WriteAttributeString("value", Manager.UI.typeSpeed.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("fontSize");
			writer.WriteAttributeString("xs", Manager.UI.fontSizes.xs.ToString());
			writer.WriteAttributeString("sm", Manager.UI.fontSizes.sm.ToString());
			writer.WriteAttributeString("md", Manager.UI.fontSizes.md.ToString());
			writer.WriteAttributeString("lg", Manager.UI.fontSizes.lg.ToString());
			writer.WriteAttributeString("xl", Manager.UI.fontSizes.xl.ToString());
			writer.WriteAttributeString("en", Manager.UI.fontSizes.en.ToString());
			writer.WriteEndElement();

			writer.WriteEndElement();

			//finish doc info
			writer.WriteEndDocument();
		} catch (IOException) { //couldn't save, but don't interfere with the player.

		} finally {
			// Only IOException is absorbed; other exceptions still leave the method after the
			// writer is disposed.
			if (writer != null) {
				writer.Dispose();
			}
		}
	}

	public void LoadSettings() {
		XmlDocument doc = new XmlDocument();
		try {
			if (File.Exists(SettingsFilePath)) {
				doc.Load(SettingsFilePath);
				
				//audio settings
				XmlNode node = doc.SelectSingleNode("//settings/audio/master");
				// A missing node throws NullReferenceException and a bad value throws
				// FormatException; both fall through to the reset below.
				Manager.Audio.MasterVolume = float.Parse(node.Attributes["volume"].Value);

				node = doc.SelectSingleNode("//settings/audio/music");
				Manager.Audio.MusicVolume = float.Parse(node.Attributes["volume"].Value);
				Manager.Audio.MusicOn = bool.Parse(node.Attributes["toggle"].Value);
				
				node = doc.SelectSingleNode("//settings/audio/sound");
				Manager.Audio.SoundVolume = float.Parse(node.Attributes["volume"].Value);
				Manager.Audio.SoundOn = bool.Parse(node.Attributes["toggle"].Value);

				//ui settings
				//typeSpeed
				node = doc.SelectSingleNode("//settings/ui/typeSpeed");
				Manager.UI.typeSpeed = int.Parse(node.Attributes["value"].Value);
				
				node = doc.SelectSingleNode("//settings/ui/fontSize");
				Manager.UI.fontSizes.xs = int.Parse(node.Attributes["xs"].Value);
				Manager.UI.fontSizes.sm = int.Parse(node.Attributes["sm"].Value);
				Manager.UI.fontSizes.md = int.Parse(node.Attributes["md"].Value);
				Manager.UI.fontSizes.lg = int.Parse(node.Attributes["lg"].Value);
				Manager.UI.fontSizes.xl = int.Parse(node.Attributes["xl"].Value);
				Manager.UI.fontSizes.en = int.Parse(node.Attributes["en"].Value);

				//game settings
				//showAimLine
				node = doc.SelectSingleNode("//settings/game/showAimLine");
				Manager.Game.ShowAimLine = bool.Parse(node.Attributes["value"].Value);
				
				//language
				node = doc.SelectSingleNode("//settings/game/language");
				// Language is read last, and a rejected name forces the reset path after the
				// values above were already applied.
				if (!Manager.Game.ChangeLanguage(node.Attributes["value"].Value)) {
					throw new System.Exception();
				}
			} else {
				//create the file and assign all settings to a set of defaults.
				SaveSettings();
			}

		} catch (System.Exception) { //could not load the save file, let's just reset its data.
			// The rewrite saves whatever the managers hold now, including values applied before
			// the failure.
			if (File.Exists(SettingsFilePath)) {
				File.Delete(SettingsFilePath);
			}
			SaveSettings();
		}
	}

	public void SaveGame() {
		//move any temp files to be active saves.
		string[] filePaths = Directory.GetFiles(SavedDialoguesTempDir);
		for (int i = 0; i < filePaths.Length; i++) {
			string filePath = filePaths[i];
			// Backslashes are normalized so the name is cut at the last separator. Example:
			// "C:\data\save\dialogues\temp\guard.xml" gives "guard.xml".
			filePath = filePath.Replace('\\', '/');
			string fileName = filePath.Substring(filePath.LastIndexOf('/') + 1);
			File.Copy(filePath, SavedDialoguesDir + "/" + fileName, true);
		}

		filePaths = Directory.GetFiles(SavedQuestsTempDir);
		for (int i = 0; i < filePaths.Length; i++) {
			string filePath = filePaths[i];
			filePath = filePath.Replace('\\', '/');
			string fileName = filePath.Substring(filePath.LastIndexOf('/') + 1);
			File.Copy(filePath, SavedQuestsDir + "/" + fileName, true);
		}
	}

	public void LoadGame() {
		//clear all temp files from last save.
		string[] filePaths = Directory.GetFiles(SavedDialoguesTempDir);
		foreach (string filePath in filePaths) {
			File.Delete(filePath);
		}

		filePaths = Directory.GetFiles(SavedQuestsTempDir);
		foreach (string filePath in filePaths) {
			File.Delete(filePath);
		}

		//if we are in story mode load any quests who's saves have stuff in.
		if (Manager.Game.StoryMode && Manager.Game.Player != null) {
			// GetFiles is not recursive, so the temp subfolder is not listed here.
			filePaths = Directory.GetFiles(SavedQuestsDir);
			for (int i = 0; i < filePaths.Length; i++) {
				string filePath = filePaths[i];
				filePath = filePath.Replace('\\', '/');
				string fileName = filePath.Substring(filePath.LastIndexOf('/') + 1);
				// Every ".xml" is removed; "patrol.xml" becomes "patrol", which is used as the
				// quest's system name.
				fileName = fileName.Replace(".xml", string.Empty);
				Manager.Game.Player.QuestLog.AddQuest(new Quest(fileName));
			}
		}
	}

	public void SaveDialogue(DialogueManager.Dialogue dialogue) {
		XmlWriter writer = null;
		try {
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			// Written to temp only; it reaches the permanent folder on the next SaveGame.
			string path = SavedDialoguesTempDir + "/" + dialogue.SystemName + ".xml";
			writer = XmlWriter.Create(path, settings);

			//onto writing
			writer.WriteStartDocument();
			writer.WriteStartElement("dialogueData");

			//save section name and exchange index.
			writer.WriteStartElement("sectionName");
			writer.WriteAttributeString("value", dialogue.SectionName);
			writer.WriteEndElement();

			writer.WriteStartElement("exchangeIndex");
			writer.WriteAttributeString("value", dialogue.ExchangeIndex.ToString());
			writer.WriteEndElement();

			writer.WriteEndElement();
			writer.WriteEndDocument();
		} catch (IOException) { //couldn't save, but don't interfere with the player.

		} finally {
			if (writer != null) {
				writer.Dispose();
			}
		}
	}

	public void SaveQuest(Quest quest) {
		XmlWriter writer = null;
		try {
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			// Quest state also goes to temp and is committed only by SaveGame.
			string path = SavedQuestsTempDir + "/" + quest.SystemName + ".xml";
			writer = XmlWriter.Create(path, settings);

			//onto writing the data
			writer.WriteStartDocument();
			writer.WriteStartElement("questData");

			//save variables
			writer.WriteStartElement("vars");
			foreach (var pair in quest.Variables) {
				// Variable names become element names, so they must be valid XML names; the value
				// goes in an attribute.
				writer.WriteStartElement(pair.Key);
				writer.WriteAttributeString("value", pair.Value);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();

			//save stage index and quest state.
			writer.WriteStartElement("stageIndex");
			writer.WriteAttributeString("value", quest.StageIndex.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("isTracked");
			writer.WriteAttributeString("value", quest.IsTracked.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("isComplete");
			writer.WriteAttributeString("value", quest.IsComplete.ToString());
			writer.WriteEndElement();

			writer.WriteEndElement();
			writer.WriteEndDocument();
		} catch (IOException) { //couldn't save, but don't interfere with the player.
		
		} finally {
			if (writer != null) {
				writer.Dispose();
			}
		}
	}
	#endregion SAVE_LOAD_FUNCS

	#region LOCALIZATION

	public string GetLocalizedString(string target) {
		if (target == null) { return null; } 

		// Strings not marked as localized pass through unchanged.
		if (!target.IsLocalizedString()) {
			return target;
		}

		//remove the dollar sign.
		target = target.Replace("$", string.Empty);

		//parse the XML tree in search of a matching localized string
		XmlDocument doc = new XmlDocument();
		string path = string.Empty;

		//This is the approach we use when looking for a localized string. If that string should be in the perumatiate general section,
		//we will leave it out of the target string. Use this to append the general part if needed.
		bool isGeneral = false;
		try {
			// Every "$" is removed first. With Language "English", "$quit" looks up
			// "//English/general/quit" and "$menu/quit" looks up "//English/menu/quit". The root
			// element uses Language as stored, while the file name is lowercased.
			isGeneral = !target.Contains("/"); path = "//" + Manager.Game.Language + (isGeneral ? "/general" : string.Empty) + "/" + target;
			
			doc.Load(LanguageFilePath);
			// A missing node or attribute gives null, which is turned into an exception so it
			// shares the English fallback.
			string result = doc.SelectSingleNode(path)?.Attributes["string"]?.Value;
			if (result == null) { throw new System.Exception(); }
			return result;
		} catch (System.Exception) { //the main path failed, let's try in English.
			try {
				// If the language is already English, a missing key fails again here and the
				// failure text is returned.
				doc.Load(LocalizationDir + "/english.xml");
				path = "//english" + (isGeneral ? "/general" : string.Empty) + "/" + target;
				return doc.SelectSingleNode(path).Attributes["string"].Value;
			} catch (System.Exception) { //if english also fails, there is nothing we can do in this case.
				return "LOCALIZATION FAILURE, REPAIR LOCALIZATION FILES.";
			}
		}
	}
	public string GetLocalizedDialogueString(DialogueManager.Dialogue d, string target) {
		if (target == null) { return null; }
		
		if (!target.IsLocalizedString()) {
			return target;
		}

		//remove the dollar sign.
		target = target.Replace("$", string.Empty);

		//parse the XML tree in search of a matching localized string
		XmlDocument doc = new XmlDocument();
		string path = string.Empty;
		try {
			// The root element here is the lowercased language, with no general section. Each
			// dialogue has its own file, named after its system name.
			path = "//" + (Manager.Game.Language.ToLower()) + "/" + target;
			doc.Load(d.LocalizationPath);
			string result = doc.SelectSingleNode(path)?.Attributes["string"]?.Value;
			if (result == null) { throw new System.Exception(); }
			return result;
		} catch (System.Exception) { //the main path failed, let's try in English.
			try {
				// The fallback is the English file for the same dialogue.
				doc.Load(Application.streamingAssetsPath + "/Localization/Dialogues/english/" + d.SystemName + ".xml");
				path = "//english" + "/" + target;
				return doc.SelectSingleNode(path).Attributes["string"].Value;
			} catch (System.Exception) { //if english also fails, there is nothing we can do in this case.
				return "LOCALIZATION FAILURE, REPAIR LOCALIZATION FILES.";
			}
		}
	}

	public string GetLocalizedQuestString(Quest q, string target) {
		if (target == null) { return null; }

		if (!target.IsLocalizedString()) {
			return target;
		}

		//remove the dollar sign.
		target = target.Replace("$", string.Empty);

		//parse the XML tree in search of a matching localized string
		XmlDocument doc = new XmlDocument();
		string path = string.Empty;
		try {
			// Same scheme as dialogues: one file per quest, lowercase root element, no general
			// section.
			path = "//" + (Manager.Game.Language.ToLower()) + "/" + target;
			doc.Load(q.LocalizationPath);
			string result = doc.SelectSingleNode(path)?.Attributes["string"]?.Value;
			if (result == null) { throw new System.Exception(); }
			return result;
		} catch (System.Exception) { //the main path failed, let's try in English.
			try {
				doc.Load(Application.streamingAssetsPath + "/Localization/Quests/english/" + q.SystemName + ".xml");
				path = "//english" + "/" + target;
				return doc.SelectSingleNode(path).Attributes["string"].Value;
			} catch (System.Exception) { //if english also fails, there is nothing we can do in this case.
				return "LOCALIZATION FAILURE, REPAIR LOCALIZATION FILES.";
			}
		}
	}

	#endregion LOCALIZATION

	/// <summary>
	/// Processes XML commands for running game systems, particularly giving a player a quest and giving a player an item.
	/// </summary>
	public void ProcessXMLCommand(XmlNode node) {
		// Unknown command names and unknown item kinds do nothing. Each command needs the
		// attributes it reads; a missing one or a non-numeric amount throws to the caller.
		switch (node.Name) {
			case "giveQuest":
				Manager.Game.Player.GiveQuest(new Quest(node.Attributes["name"].Value));
				break;
			case "giveItem":
				int amount = int.Parse(node.Attributes["amount"].Value);
				switch (node.Attributes["item"].Value) {
					case "metal":
						Manager.Game.Player.GiveMetal(amount);
						break;
					case "credits":
						Manager.Game.Player.GiveCredits(amount);
						break;
				}
				break;
			case "setDialogueSection":
				// The change is only queued. It applies when the named dialogue next picks its
				// exchange, and is dropped on level load.
				Manager.Dialogue.AddSectionChange(node.Attributes["dialogue"].Value, node.Attributes["section"].Value);
				break;
			case "setQuestVar":
				Manager.Game.Player.QuestLog.SetQuestVar(node.Attributes["quest"].Value, node.Attributes["var"].Value, node.Attributes["value"].Value);
				break;
		}
	}

	public bool IsLanguageSupported (string langName) {
		// Example: "English" matches english.xml, so language file names must be lowercase.
		string target = langName.ToLower();
		foreach (string filePath in LanguageFilePaths) {
			string fileName = filePath.Replace('\\', '/');
			if (fileName.Substring(fileName.LastIndexOf('/') + 1).Replace(".xml", string.Empty) == target) {
				return true;
			}
		}
		return false;
	}

	#region INTERNAL

	private void CreateDirectories() {
		//create all hard-set local directories.
		if (!Directory.Exists(DataDir)) {
			Directory.CreateDirectory(DataDir);
		}

		if (!Directory.Exists(SaveDir)) {
			Directory.CreateDirectory(SaveDir);
		}

		if (!Directory.Exists(SavedDialoguesDir)) {
			Directory.CreateDirectory(SavedDialoguesDir);
		}

		if (!Directory.Exists(SavedDialoguesTempDir)) {
			Directory.CreateDirectory(SavedDialoguesTempDir);
		}

		if (!Directory.Exists(SavedQuestsDir)) {
			Directory.CreateDirectory(SavedQuestsDir);
		}

		if (!Directory.Exists(SavedQuestsTempDir)) {
			Directory.CreateDirectory(SavedQuestsTempDir);
		}
	}

	#endregion INTERNAL

}
