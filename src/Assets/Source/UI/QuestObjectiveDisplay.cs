/*
 * Mirrors one quest objective's description and completion state every frame once Initialize has
 * given it the objective.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestObjectiveDisplay : MonoBehaviour
{
	public Text objectiveDescription;
	public Toggle isCompletedToggle;
	private Quest.Objective objectiveRef;

	public void Initialize(Quest.Objective o)
	{
		objectiveRef = o;
	}

	public void Update()
	{
		this.objectiveDescription.text = objectiveRef.Description;
		this.isCompletedToggle.isOn = objectiveRef.IsComplete;
	}
}
