using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Manages interaction between the player and npc's through text. Handles text boxes, dialogue loading from files, and dialogue state.
/// We use a dialogue "system" approach that allows us to use XML files to represent dialogues and control them through code using the 
/// Dialogue class (which represents the current state of the dialogue).
/// </summary>
public class DialogueManager : Manager {

	/// <summary>
	/// State of one conversation with an NPC. StartDialogue builds a new instance each time, so its
	/// position is read back from the save files at every start.
	/// </summary>
	public class Dialogue {

		/// <summary>
		/// One line of dialogue, with its placeholders already filled in.
		/// </summary>
		public class Message {

			public Message(Actor speaker, string words) {
				Stack<char> braces = new Stack<char>();

				words = words.Trim();

				//check for a directive if the message is a simple one-liner.
				if (words != null &&
					words != string.Empty &&
					words.IsLocalizedString()) {
					// Localization runs before placeholder substitution, so localized text may
					// itself contain {name}, {playerName} or {otherName}. The lookup reads
					// Manager.Dialogue.ActiveDialogue, so a Message is only built while a dialogue
					// is active.
					words = Manager.Files.GetLocalizedDialogueString(Manager.Dialogue.ActiveDialogue, words);
				}

				//THIS mess parses curly-brace-enclosed attributes from the dialogue nodes.
				bool inAttribute = false;
				string currentAttrName = string.Empty;
				Dictionary<string, string> values = new Dictionary<string, string>();
				for (int i = 0; i < words.Length; i++) {
					char letter = words[i];
					// Example: speaker "Guard", player "Pilot", "{name}: stop, {playerName}!"
					// becomes "Guard: stop, Pilot!". Unknown names such as "{mood}" stay in the
					// text unchanged.
					if (letter == '{') {
						braces.Push(letter);
						inAttribute = true;
					} else if (letter == '}') {
						if (braces.Count > 0) braces.Pop();
						inAttribute = false;
						switch (currentAttrName) {

							case "name":
								// A placeholder used twice is added once; the Replace below covers
								// every occurrence.
								if (!values.ContainsKey("{" + currentAttrName + "}")) {
									values.Add("{" + currentAttrName + "}", speaker.ActorName);
								}
								break;

							case "playerName":
								if (!values.ContainsKey("{" + currentAttrName + "}")) {
									values.Add("{" + currentAttrName + "}", Manager.Game.Player.ActorName);
								}
								break;

							case "otherName":
								if (!values.ContainsKey("{" + currentAttrName + "}")) {
									// {otherName} always resolves to the active dialogue's NPC,
									// even on player lines.
									values.Add("{" + currentAttrName + "}", Manager.Dialogue.ActiveDialogue.npc.ActorName);
								}
								break;

						}
						currentAttrName = string.Empty;
					} else if (inAttribute) {
						//we are inside an attribute.
						currentAttrName += letter;
					}
				}
				// Substitution waits until the scan is done, so the text being walked never
				// changes length mid-loop.
				foreach (KeyValuePair<string, string> pair in values) {
					words = words.Replace(pair.Key, pair.Value);
				}

				this.Speaker = speaker;
				this.Words = words;
			}

			public Actor Speaker { get; private set; }
			public string Words { get; private set; }

		}

		#region BKGD_DIALOGUE

		public XmlDocument DialogueXml { get; private set; } = new XmlDocument();

		private XmlNode currentSectionNode;
		private XmlNodeList sectionNodes;
		private XmlNode currentNode;

		private NPC npc;

		private string systemName;
		private Stack<string> sections = new Stack<string>();
		private string sectionName = "entry";
		private bool isOver = false;
		private int exchangeIndex = 0;

		#endregion BKGD_DIALOGUE

		public Dialogue(NPC npc) {
			this.npc = npc;
			systemName = npc.dialogueFileName;
			DialogueXml.Load(FilePath);
			
			//load saved data if it exists.
			//If there is a temp dialogue, take that for use in loading instead of the real one, because that one only has data as a result of quests.
			if (System.IO.File.Exists(SavedDialogue) || System.IO.File.Exists(SavedTempDialogue)) {
				XmlDocument savedDataXml = new XmlDocument();
				try {
					// The temp save holds progress written since the last SaveGame, so it is newer
					// than the committed save.
					if (System.IO.File.Exists(SavedTempDialogue)) {
						savedDataXml.Load(SavedTempDialogue);
					} else {
						savedDataXml.Load(SavedDialogue);
					}
					
					//sectionName
					XmlNode node = savedDataXml.SelectSingleNode("//dialogueData/sectionName");
					// Values read before a failure are kept; anything after it stays at its
					// default ("entry", 0).
					sectionName = node.Attributes["value"].Value;
					
					//exchangeIndex
					node = savedDataXml.SelectSingleNode("//dialogueData/exchangeIndex");
					exchangeIndex = int.Parse(node.Attributes["value"].Value);
					
				} catch (System.Exception) { //even though this file is in the Unity domain, don't trust the player can't exploit it.

				}
			}
		}

		public Message CurrentMessage { get; private set; }

		public string SystemName {
			get { return systemName; }
		}

		public bool IsOver {
			get { return isOver; }
			private set {
				isOver = value;
				// Finishing moves on to the next exchange in the section, so the next conversation
				// continues there. The last exchange is never passed and replays on every later
				// talk.
				if (currentSectionNode != null && exchangeIndex + 1 < currentSectionNode.ChildNodes.Count) {
					exchangeIndex++;
				}

				//save state of dialogue if it has just finished.
				if (isOver) {
					// The save records the index after it has been advanced.
					Manager.Files.SaveDialogue(this);
				}
			}
		}

		public string SectionName {
			get { return sectionName; }
		}

		public int ExchangeIndex {
			get { return exchangeIndex; }
		}

		#region FILE_PATHS

		public string FilePath {
			get { return Manager.Files.DialoguesDir + string.Format("/{0}.xml", npc.dialogueFileName); }
		}
		public string SavedDialogue {
			get { return Manager.Files.SavedDialoguesDir + string.Format("/{0}.xml", npc.dialogueFileName); }
		}
		public string SavedTempDialogue {
			get { return Manager.Files.SavedDialoguesTempDir + string.Format("/{0}.xml", npc.dialogueFileName); }
		}
		public string LocalizationPath {
			get { return Manager.Files.DialogueLocalizationDir + string.Format("/{0}.xml", npc.dialogueFileName); }
		}

		#endregion FILE_PATHS

		/// <summary>
		/// Set the info needed to find the current node of the dialogue exchange.
		/// </summary>
		private void SetToCurrentExchange() {

			//are there any requests from the other dialogues to have this one start a certain section?
			for (int i = 0; i < Manager.Dialogue.requestedSectionChanges.Count; i++) {
				// Only the first request for this dialogue is taken per call; requests for other
				// dialogues stay queued. Breaking right after RemoveAt means the index shift never
				// skips an entry.
				DialogueManager.SectionChange request = Manager.Dialogue.requestedSectionChanges[i];
				if (request.TargetDialogueSystemName == systemName) {
					sectionName = request.TargetSectionName;
					// A requested section always starts at its first exchange.
					exchangeIndex = 0;
					Manager.Dialogue.requestedSectionChanges.RemoveAt(i);
					break;
				}
			}

			// Sections are child elements of <dialogue> named after the section. Each of their
			// children is one exchange, and the walk starts at that exchange's first node.
			currentSectionNode = DialogueXml.SelectSingleNode("//dialogue/" + sectionName);
			sectionNodes = currentSectionNode.ChildNodes;
			currentNode = sectionNodes[exchangeIndex].FirstChild;
		}

		public Message GetNextMessage() {
			if (currentSectionNode == null) {
				// This runs once per Dialogue instance, so a section change requested
				// mid-conversation applies the next time this NPC is talked to.
				SetToCurrentExchange();
			}

			Message msg = null;

			// Command nodes run in document order, and the walk continues until a speaker node
			// yields a message.
			while (currentNode != null) {
				if (currentNode.Name == "other") {
					// InnerXml keeps any markup inside the node as raw text in the message.
					msg = new Message(npc, currentNode.InnerXml);
				} else if (currentNode.Name == "player") {
					msg = new Message(Manager.Game.Player, currentNode.InnerXml);
				} else {
					//there is no message to return, just do what the node is asking us to do.
					Manager.Files.ProcessXMLCommand(currentNode);
				}
				// Advanced before returning, so the next call resumes after this message.
				currentNode = currentNode.NextSibling;

				if (msg != null) {
					CurrentMessage = msg;
					return msg;
				}
			}

			// Running out of nodes ends the dialogue; the IsOver setter advances and saves its
			// state.
			IsOver = true;
			return null;
		}
	}

	public class SectionChange {
		private string targetDialogueSystemName;
		private string targetSectionName;

		public SectionChange(string targetDialogueSystemName, string targetSectionName) {
			this.targetDialogueSystemName = targetDialogueSystemName;
			this.targetSectionName = targetSectionName;
		}

		public string TargetDialogueSystemName {
			get { return targetDialogueSystemName; }
		}

		public string TargetSectionName {
			get { return targetSectionName; }
		}

	}
	
	private Dialogue activeDialogue;
	private List<SectionChange> requestedSectionChanges = new List<SectionChange>();

	public Dialogue ActiveDialogue {
		get { return activeDialogue; }
		set { activeDialogue = value; }
	}

	//returns true when a dialogue has been closed immediately on this frame.
	public bool DialogueJustClosed { get; private set; }

	private void Awake() {}

	// Requests not yet taken up go with the level, as its unsaved dialogue places do.
	protected override void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode) {
		requestedSectionChanges.Clear();
	}

	void Start() {}

	// Update is called once per frame
	void Update() {
		// Cleared at the start of every Update, so the flag is true only from EndDialogue until
		// this manager's next Update.
		DialogueJustClosed = false;
		// Submit does nothing here while text is still typing.
		if (Manager.InputInfo.GetButtonDown("Submit") &&
			Manager.UI.DialoguePanel != null &&
			!Manager.UI.DialoguePanel.typeText.IsTyping &&
			ActiveDialogue != null) {
			
			//our input is useful for dialogue -- we are progressing it or skipping text.
			Manager.UI.DialoguePanel.typeText.PreventSkippingForThisFrame();

			ActiveDialogue.GetNextMessage();
			if (ActiveDialogue.IsOver) {
				EndDialogue();
			}
		}
	}

	//called while prompting from an NPC has not failed.
	public void StartDialogue(NPC npc) {
		Manager.Game.Player.AllowMovement(false);
		// ActiveDialogue must be set before GetNextMessage, because building a Message reads it
		// for localization and {otherName}.
		ActiveDialogue = new Dialogue(npc);
		Manager.UI.MakeDialoguePanel(npc);

		ActiveDialogue.GetNextMessage();
	}

	public void EndDialogue() {
		Manager.Game.Player.AllowMovement(true);
		DialogueJustClosed = true;
		ActiveDialogue = null;

		Manager.UI.RemovePanel("DialoguePanel");
	}

	public void AddSectionChange(string dialogueSystemName, string sectionName) {
		requestedSectionChanges.Add(new SectionChange(dialogueSystemName, sectionName));
	}
}
