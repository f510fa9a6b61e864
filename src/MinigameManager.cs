/*
 * Collects every Minigame in the scene into a dictionary keyed by object name, logging and
 * skipping later duplicates, then sets each one's active state from its visibleBeforeStart flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class MinigameManager : MonoBehaviour {
	public Dictionary<string, Minigame> minigames = new Dictionary<string, Minigame>();

	public void Init() {
		minigames.Clear();

		Minigame[] minigames_ = FindObjectsOfType<Minigame>();
		foreach (Minigame m in minigames_) {
			if (!minigames.ContainsKey(m.name)) {
				minigames.Add(m.name, m);
			}
			else {
                M.DM.Log("Duplicated minigame in the scene: " + m.name);
			}
		}
		HideMinigames();
    }

	void HideMinigames() {
		foreach (Minigame item in minigames.Values) {
            item.gameObject.SetActive(item.visibleBeforeStart);
		}
	}
}
