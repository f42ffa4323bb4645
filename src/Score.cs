/*
 * Holds static results and settings shared across scenes: GameManager writes run results,
 * ScoreDisplay reads them, and the menu keeps volume slider positions here.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Score
{
    public static int finalScore;

    public static int amountOfPerfectNotesHit;
    public static int amountOfGoodNotesHit;
    public static int amountOfMisses;

    public static int longestStreak;

    public static int lastPosOfMusicVol;
    public static int lastPosOfSFXVol;

    public static string lastLevel;

    /// <summary>
    /// Volume positions and lastLevel are kept, so Retry still knows the level.
    /// </summary>
    public static void SetZero()
    {
        finalScore = 0;

        amountOfPerfectNotesHit = 0;
        amountOfGoodNotesHit = 0;
        amountOfMisses = 0;

        longestStreak = 0;

    }
}
