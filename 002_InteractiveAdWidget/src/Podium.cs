/*
 * Each time the object is enabled, moves the four placed transforms onto their matching anchors,
 * First onto Anchor1 through Fourth onto Anchor4.
 */
using UnityEngine;

public class Podium : MonoBehaviour
{
    public Transform Anchor1;
    public Transform Anchor2;
    public Transform Anchor3;
    public Transform Anchor4;

    public Transform First;
    public Transform Second;
    public Transform Third;
    public Transform Fourth;

    public void OnEnable()
    {
        First.transform.position = Anchor1.position;
        Second.transform.position = Anchor2.position;
        Third.transform.position = Anchor3.position;
        Fourth.transform.position = Anchor4.position;
    }
}
