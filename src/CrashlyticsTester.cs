/*
 * Throws an unhandled test exception on the first frame and then once every 61 frames, since the
 * counter is reset to 60 before each throw.
 */
using UnityEngine;
using Firebase;

public class CrashlyticsTester : MonoBehaviour
{
    int updatesBeforeException;

    void Start()
    {
        updatesBeforeException = 0;
    }

    void Update()
    {
        throwExceptionEvery60Updates();
    }

    void throwExceptionEvery60Updates()
    {
        if(updatesBeforeException > 0)
        {
            updatesBeforeException--;
            return;
        }

        updatesBeforeException = 60;
        throw new System.Exception("test exception please ignore");
    }
}
