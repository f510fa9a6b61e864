/*
 * Calls Init at Start on the Actor of the same GameObject.
 */
using UnityEngine;

public class ActorSelfInitializer : MonoBehaviour
{

    void Start()
    {
        var actor = GetComponent<Actor>();
        actor.Init();
    }
}
