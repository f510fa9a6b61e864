/*
 * Builds a working order target from an item key. The key's index in keys picks the prefab at the
 * same index in orderTargetPrefabs. SetKey clones that prefab and copies the slot's spawn,
 * despawn, queue and node settings onto the clone. It gives the clone its own ServicePoint
 * configured like the slot's, places it under a new container under the slot, and registers it.
 * The clone is revealed either through the slot's Animator or by flying the key's sprite from the
 * setter position to the slot. GetSlot supplies the first enabled slot to place it in.
 */
using UnityEngine;
using System;

[System.Serializable]
public class OrderTargetVariantSwitch : MonoBehaviour 
{
    /// <summary>
    /// keys and orderTargetPrefabs are parallel arrays: the key at index i selects the prefab at
    /// index i, so both must be filled in the same order.
    /// </summary>
    public Item[] keys;
    public GameObject[] orderTargetPrefabs;
    public OrderTargetSlot[] orderTargetSlots;

    public void SetKey(Vector3 setterPosition, Item key, OrderTargetSlot slot)
    {
        // Linear search for the key's position; e.g. keys = [A, B] and key B gives index 1 and so
        // orderTargetPrefabs[1]. An unknown key leaves -1 and SetKey returns with nothing created.
        int index = -1;

        for (int i = 0; i < keys.Length; i++)
        {
            if (keys[i] == key)
            {
                index = i;
                break;
            }
        }

        if (index < 0) 
        {
            return;
        }

        // instantiate OT
        GameObject otGameObject = Instantiate(orderTargetPrefabs[index]);
        // The clone stays inactive until revealed; in the fly-in path it is activated only when
        // the flight ends.
        otGameObject.SetActive(false);
        // Empty container that becomes the slot's child and the clone's parent, and carries the
        // Movement component added below.
        GameObject OTContextGameObject = new GameObject();        
        OrderTarget ot = otGameObject.GetComponent<OrderTarget>();
        ot.spawnPoint = slot.spawnPoint;
        ot.despawnPoint = slot.despawnPoint;
        ot.queueTargets = slot.queueTargets;
        ot.node = slot.node;

        // assign guides
        FollowerTarget[] newOtExitTargets = ot.GetComponents<FollowerTarget>();
        FollowerTarget[] slotExitTargets = slot.GetComponents<FollowerTarget>();

        // Pairs FollowerTarget components by position: the i-th one on the clone takes the node of
        // the i-th one on the slot, so the slot needs at least as many, in matching order.
        for (int i = 0; i < newOtExitTargets.Length; i++)
        {
            newOtExitTargets[i].node = slotExitTargets[i].node;
            // The NodeGraph that receives SetGuides is looked up on the parent of the node's
            // transform.
            newOtExitTargets[i].node.transform.parent.GetComponent<NodeGraph>().SetGuides(newOtExitTargets[i]);           
        }

        // setup parents
        OTContextGameObject.transform.parent = slot.transform;
        OTContextGameObject.transform.localPosition = Vector3.zero;

        OTContextGameObject.AddComponent<Movement>();

        ot.transform.parent = OTContextGameObject.transform;
        ot.transform.localPosition = Vector3.zero;


        // instantiate and setup new service point
        ServicePoint newServicePoint = ot.gameObject.AddComponent<ServicePoint>();
        ot.servicePoint = newServicePoint;

        ServicePoint servicePoint = slot.GetComponent<ServicePoint>();
        newServicePoint.node = servicePoint.node;
        newServicePoint.workDirection = servicePoint.workDirection;
        newServicePoint.operativeRole = servicePoint.operativeRole;
        newServicePoint.autoBill = servicePoint.autoBill;
        newServicePoint.cleaner = servicePoint.cleaner;

        // Both the new service point and the clone register guides with the graph that owns their
        // own node.
        newServicePoint.node.transform.parent.GetComponent<NodeGraph>().SetGuides(newServicePoint);
        ot.node.transform.parent.GetComponent<NodeGraph>().SetGuides(ot);
        
        ot.key = key;

        // checkcleanableitems
        foreach(Item ci in GetComponent<OrderTarget>().cleaningItems)
        {
            if (M.LM.availableItems.ContainsKey(ci.name))
            {
                ot.cleaningItems.Add(ci);
            }
        }

        // The animator branch below reads the clone's sprite through this reference, so it must be
        // set first.
        slot.orderTarget =  ot;

        // spawn OT
        Animator slotAnimator = slot.GetComponent<Animator>();
        // With an Animator, the slot's first child's SpriteRenderer, if present, takes the clone's
        // sprite and the spawn trigger fires. Without one, the key's sprite flies to the slot.
        if (slotAnimator != null)
        {
            Transform otTransform = slot.transform.GetChild(0);
            if (otTransform != null)
            {
                SpriteRenderer sr = otTransform.GetComponent<SpriteRenderer>();
                if (sr != null)
                {
                   sr.sprite = slot.orderTarget.GetComponent<SpriteRenderer>().sprite; 
                }
            }

            slotAnimator.SetTrigger("on_spawn_trigger");
        }
        else
        {
            M.UI.flyingCanvas.FlyItem(M.UI.flyingCanvas._prefab, FlyingCanvas.FlyingObjectType.Item, setterPosition, slot.transform.position, key.GetComponent<SpriteRenderer>().sprite, () =>
            {
                otGameObject.SetActive(true);
                ot.CallCustomerFromQueue();
            }, FlyingObject.FadeType.None, false);
        }

        // Registration runs right after the reveal starts, so the clone is already in orderPoints
        // while the fly-in is still under way.
        M.GM.CheckSeriesBonus(OperativeTarget.InteractionType.Service);

        // register OT with om
        M.OM.orderPoints.Add(ot);

        M.EM.OnOrderTargetSpawned(this, ot);
    }

    /// <summary>
    /// Returns the first slot whose Enabled is true, in array order, or null when none is enabled
    /// or the array is empty.
    /// </summary>
    public OrderTargetSlot GetSlot()
    {
        foreach (OrderTargetSlot slot in orderTargetSlots)
        {
            if (slot.Enabled)
            {
                return slot;
            }
        }

        return null;
    }
}
