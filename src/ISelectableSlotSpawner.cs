/*
 * Contract to create slots for a list of MonoBehaviours and link their neighbours.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ISelectableSlotSpawner
{
	void SpawnSlots<T>(List<T> slotObjects) where T : MonoBehaviour;
	void AssignNeighbours<T>(List<T> slotObjects) where T : MonoBehaviour;
}
