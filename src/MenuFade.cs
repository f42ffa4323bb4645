/*
 * Hands the menu's fade-finished callback to Main_Menu so the chosen scene loads.
 */
using UnityEngine;

public class MenuFade : MonoBehaviour
{
    void OnFadeComplete()
    {
        Main_Menu.instance.FadeComplete();
    }
}
