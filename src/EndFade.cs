/*
 * Passes the end screen's fade-finished callback on to ScoreDisplay to load the next scene.
 */
using UnityEngine;

public class EndFade : MonoBehaviour
{
    private void OnFadeComplete()
    {
        ScoreDisplay.instance.FadeComplete();
    }
}
