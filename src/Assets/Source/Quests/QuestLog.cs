using System.Collections.Generic;
using UnityEngine;

public class QuestLog
{
    public delegate void LogChangeAction();

    private List<Quest> quests = new List<Quest>();
    private Quest[] trackedQuests;

    public QuestLog()
    {
        trackedQuests = new Quest[MaxTrackedQuests];
    }

    public event LogChangeAction OnTrackQuest;

    public Quest[] Quests { get { return quests.ToArray(); } }
    public Quest[] TrackedQuests { get { return trackedQuests; } }
    public Quest LastQuestSetToTracked { get; private set; }
    public static int MaxTrackedQuests { get; private set; } = 5;

    public void AddQuest(Quest q)
    {
        quests.Add(q);

        if(q.IsTracked)
            TrackQuest(q, true);
    }

    public Quest GetQuest(string systemName)
    {
        return quests.Find(x => x.SystemName == systemName);
    }

    /// <summary>
    /// Sets a tracked quest.
    /// </summary>
    /// <param name="questSystemName">The system name of the quest to track.</param>
    public void TrackQuest(string questSystemName)
    {
        Quest quest = quests.Find(x => x.SystemName == questSystemName);

        // If quest can't be found...(this shouldn't happen)
        if(quest == null)
            return;

        TrackQuest(quest, false);
    }
    /// <summary>
    /// Sets a tracked quest.
    /// </summary>
    /// <param name="q">The quest to track.</param>
    private void TrackQuest(Quest q, bool ignoreAlreadyTracked)
    {
        // Don't track the quest if it's already being tracked if it's not specified to ignore this.
        if(!ignoreAlreadyTracked && q.IsTracked)
            return;

        // Find an empty place in the tracked quests list and put it there.
        for(int i = 0; i < trackedQuests.Length; i++)
        {
            if(trackedQuests[i] == null)
            {
                trackedQuests[i] = q;
                q.Track();

                LastQuestSetToTracked = q;

                if(OnTrackQuest != null)
                    OnTrackQuest();

                return;
            }
        }

        // If execution arrives here, then the list of tracked quests are full. Replace the element at the last place in the list with the quest.
        trackedQuests[trackedQuests.Length - 1].Untrack();
        trackedQuests[trackedQuests.Length - 1] = q;
        q.Track();

        LastQuestSetToTracked = q;

        if(OnTrackQuest != null)
            OnTrackQuest();
    }

    /// <summary>
    /// Sets a quest to be untracked.
    /// </summary>
    /// <param name="q">The quest to untrack.</param>
    private void UntrackQuest(Quest q)
    {
        for(int i = 0; i < trackedQuests.Length; i++)
        {
            if(q == trackedQuests[i])
            {
                q.Untrack();
                trackedQuests[i] = null;
            }
        }
    }

    /// <summary>
    /// Sets a quest to be untracked.
    /// </summary>
    /// <param name="questSystemName">The system name of the quest to untrack.</param>
    public void UntrackQuest(string questSystemName)
    {
        Quest quest = quests.Find(x => x.SystemName == questSystemName);

        if(quest == null)
            return;

        UntrackQuest(quest);
    }

    public void SetQuestVar(string questSystemName, string varName, string value)
    {
        Quest quest = quests.Find(x => x.SystemName == questSystemName);

        if(quest == null)
            return;

        SetQuestVar(quest, varName, value);
    }
    private void SetQuestVar(Quest q, string varName, string value)
    {
        q.SetVar(varName, value);
    }
}
