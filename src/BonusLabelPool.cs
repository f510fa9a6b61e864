/*
 * Pools BonusLabel objects with a ClearObject override that does nothing.
 */
using UnityEngine;

public class BonusLabelPool : ObjectPool<BonusLabel>
{
    protected override void ClearObject(BonusLabel objectToClear)
    {
    }
}
