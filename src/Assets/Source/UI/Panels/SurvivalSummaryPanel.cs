/*
 * Shows the wave reached, spawners destroyed and enemies killed, read from Manager.Game.Survival.
 */
using UnityEngine;
using UnityEngine.UI;

public class SurvivalSummaryPanel : Panel
{
	public Text waveCounter;
	public Text spawnersDestroyedCounter;
	public Text enemiesKilledCounter;

	protected override void Awake()
	{
		// The counters are read once in Awake, so they stay fixed after the panel is created.
		base.Awake();

		waveCounter.text = Manager.Game.Survival.Wave.ToString();
		spawnersDestroyedCounter.text = Manager.Game.Survival.TotalNumSpawnersDestroyed.ToString();
		enemiesKilledCounter.text = Manager.Game.Survival.TotalNumEnemiesKilled.ToString();
	}
}
