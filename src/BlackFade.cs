/*
 * Forwards the fade-finished callback to GameManager, which loads the pending scene.
 */
using UnityEngine;

public class BlackFade : MonoBehaviour
{
    public void OnFadeComplete()
    {
        GameManager.instance.OnCompleteFade();
    }
}
