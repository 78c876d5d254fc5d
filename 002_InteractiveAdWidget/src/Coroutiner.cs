/*
 * Lets code without a MonoBehaviour run a coroutine. Each call creates a new "Coroutiner"
 * GameObject with a CoroutinerInstance, which runs the enumerator as a nested coroutine and
 * destroys its own GameObject once that finishes.
 */
using UnityEngine;
using System.Collections;

public class Coroutiner
{
    public static CoroutinerInstance StartCoroutine(IEnumerator iterationResult)
    {
        GameObject coroutinerGameObject = new GameObject("Coroutiner");
        CoroutinerInstance coroutinerInstance =
               coroutinerGameObject.AddComponent(typeof(CoroutinerInstance)) as CoroutinerInstance;

        coroutinerInstance.ProcessWork(iterationResult);

        return coroutinerInstance;
    }
}

public class CoroutinerInstance : MonoBehaviour
{
    public Coroutine ProcessWork(IEnumerator iterationResult)
    {
        return StartCoroutine(DestroyWhenComplete(iterationResult));
    }

    public IEnumerator DestroyWhenComplete(IEnumerator iterationResult)
    {
        // Destruction waits for the nested coroutine to end, so the host object lives exactly as
        // long as the work.
        yield return StartCoroutine(iterationResult);

        Destroy(gameObject);
    }
}
