using System.Collections;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Holds real time info for the given quest it has been initialized to.
/// </summary>
public class QuestDisplay : MonoBehaviour
{
	#region Public Fields
	/// <summary>
	/// The prefab that represents a Quest.Objective.
	/// </summary>
	public GameObject questObjectivePrefab;
	/// <summary>
	/// Where the name of the quest is stored in this display.
	/// </summary>
	public Text questName;
	/// <summary>
	/// The game object that holds the list of its objectives.
	/// </summary>
	public GameObject objectiveList;
	#endregion
	#region Private Fields
	private Quest quest;
	private Quest.Stage stage;
	private Coroutine populate;
	#endregion

	/// <summary>
	/// Sets up this display to the quest that is supplied through the parameters.
	/// </summary>
	/// <param name="q">The quest to track.</param>
	public void Initialize(Quest q)
	{
		quest = q;
		// The stage is cached so Update can detect a stage change and rebuild the list.
		stage = quest.CurrentStage;

		questName.text = q.Name;

		// An unfinished fill is stopped so two coroutines never add objectives to the same list.
		if (populate != null)
		{
			StopCoroutine(populate);
		}

		populate = StartCoroutine(PopulateDisplay());
	}

	#region EMB

	private void Update()
	{
		if (!quest.IsTracked)
		{
			// Destroy is deferred to the end of the frame, so the rest of Update still runs. The
			// IsTracked check below stops a dying display from rebuilding.
			Destroy(this.gameObject);
		}

		if (quest.CurrentStage != stage)
		{
			if (quest.IsTracked)
			{
				Initialize(quest);
			}
		}
	}

	#endregion

	private IEnumerator PopulateDisplay()
	{
		// For a completed quest the objectives already shown are kept as they are.
		if (!quest.IsComplete)
		{
			foreach (Transform t in this.objectiveList.transform)
			{
				Destroy(t.gameObject);
			}

			foreach (var o in stage.Objectives)
			{
				QuestObjectiveDisplay qod = Instantiate(questObjectivePrefab, objectiveList.transform).GetComponent<QuestObjectiveDisplay>();
				qod.Initialize(o);

				// One objective is added per frame.
				yield return null;
			}
		}
	}
}
