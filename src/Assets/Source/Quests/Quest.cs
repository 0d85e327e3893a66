/*
 * Loads a quest from its XML file and tracks its progress. The constructor reads the display name,
 * the variable defaults and the stages, each a list of objectives. It then lays any saved
 * variables and progress over those values. An objective compares one quest variable with its
 * target, either as a bool for equality or as an integer for "at least". SetVar changes a
 * variable, moves past each stage whose objectives are all met, and then hands the quest to
 * Manager.Files to be saved.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

public class Quest
{
    public class Stage
    {
        public List<Objective> Objectives { get; private set; } = new List<Objective>();
    }

    public class Objective
    {
        private Quest quest;
        private string varName;
        private string target;
        private string description;

        /// <summary>
        /// Reads the objective's "var", "target" and "description" attributes. The target is kept
        /// as text and parsed each time IsComplete runs.
        /// </summary>
        public Objective(Quest quest, XmlNode node)
        {
            this.quest = quest;
            varName = node.Attributes["var"].Value;
            target = node.Attributes["target"].Value;
            description = node.Attributes["description"].Value;
        }

        /// <summary>
        /// The stored description is a key, resolved through the owning quest's localization on
        /// every read.
        /// </summary>
        public string Description { get { return Manager.Files.GetLocalizedQuestString(quest, description); } }

        /// <summary>
        /// A value that parses as a bool must equal the target. Otherwise the value must be an
        /// integer at least as large as the target. For example, "true" against "true" is complete,
        /// and "3" against "2" is complete. A value that is neither, such as "abc", is not
        /// complete.
        /// </summary>
        public bool IsComplete
        {
            get
            {
                bool b;
                int n;
                string value = quest.Variables[varName];

                if(bool.TryParse(value, out b))
                    return b == bool.Parse(target);

                return int.TryParse(value, out n) && n >= int.Parse(target);
            }
        }
    }

    private List<Stage> stages = new List<Stage>();
    private string name;

    public Quest(string systemName)
    {
        SystemName = systemName;
        IsTracked = true;

        // Read the quest's name, variables and stages.
        XmlDocument doc = new XmlDocument();
        // The definition lives at QuestsDir/<systemName>.xml. DocumentElement is the root element,
        // whose "name" attribute is the localization key behind Name.
        doc.Load(Manager.Files.QuestsDir + "/" + systemName + ".xml");
        name = doc.DocumentElement.Attributes["name"].Value;
        // Defaults are read before any save, so saved values later replace them by variable name.
        ReadVars(doc);

        // "//stage" matches stage elements at any depth, in document order. That order becomes the
        // stage order StageIndex walks through. Only objective elements directly under a stage are
        // read.
        foreach(XmlNode stageNode in doc.SelectNodes("//stage"))
        {
            Stage stage = new Stage();

            foreach(XmlNode objectiveNode in stageNode.SelectNodes("objective"))
                stage.Objectives.Add(new Objective(this, objectiveNode));

            stages.Add(stage);
        }

        // Load the saved state if there is one, the temp save first.
        string savePath = Manager.Files.SavedQuestsTempDir + "/" + systemName + ".xml";

        // The temp save takes priority. The regular save is used only when no temp file exists.
        if(!File.Exists(savePath))
            savePath = Manager.Files.SavedQuestsDir + "/" + systemName + ".xml";

        if(File.Exists(savePath))
        {
            try
            {
                XmlDocument saved = new XmlDocument();
                // Saved variables overwrite the defaults of the same name. stageIndex, isTracked
                // and isComplete come from the "value" attributes under questData.
                saved.Load(savePath);
                ReadVars(saved);
                StageIndex = int.Parse(saved.SelectSingleNode("//questData/stageIndex").Attributes["value"].Value);
                IsTracked = bool.Parse(saved.SelectSingleNode("//questData/isTracked").Attributes["value"].Value);
                IsComplete = bool.Parse(saved.SelectSingleNode("//questData/isComplete").Attributes["value"].Value);
            }
            catch(System.Exception) { }
        }
    }

    public string SystemName { get; private set; }
    public string Name { get { return Manager.Files.GetLocalizedQuestString(this, name); } }
    public Dictionary<string, string> Variables { get; private set; } = new Dictionary<string, string>();
    public bool IsTracked { get; private set; }
    public int StageIndex { get; private set; }
    public bool IsComplete { get; private set; }
    /// <summary>
    /// Returns null once the quest is complete, so callers must check IsComplete or check for null.
    /// </summary>
    public Stage CurrentStage { get { return IsComplete ? null : stages[StageIndex]; } }
    public string LocalizationPath { get { return Manager.Files.QuestLocalizationDir + "/" + SystemName + ".xml"; } }

    public void Track()
    {
        IsTracked = true;
    }

    public void Untrack()
    {
        IsTracked = false;
    }

    /// <summary>
    /// Example with two stages: StageIndex is 1, and this change meets every objective of stage 1.
    /// StageIndex becomes 2, which equals stages.Count, so IsComplete turns true and the loop stops
    /// before reading stages[2]. One call can clear several stages in a row. The quest is saved on
    /// every call, even when no stage advanced.
    /// </summary>
    public void SetVar(string varName, string value)
    {
        Variables[varName] = value;

        // Complete every stage whose objectives are all complete.
        while(!IsComplete && CurrentStage.Objectives.TrueForAll(x => x.IsComplete))
        {
            StageIndex++;
            IsComplete = StageIndex == stages.Count;
        }

        Manager.Files.SaveQuest(this);
    }

    private void ReadVars(XmlDocument doc)
    {
        // Every child of any vars element counts, keyed by its element name, with its "value"
        // attribute as the text. A later duplicate name overwrites an earlier one.
        foreach(XmlNode node in doc.SelectNodes("//vars/*"))
            Variables[node.Name] = node.Attributes["value"].Value;
    }
}
