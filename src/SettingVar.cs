/*
 * Holds game-wide tuning values as mutable static fields read by other code; ballCount sizes the
 * saved ball collection and position list, and M_GameManager applies timeScale at start.
 */
using NorvelixLibrary;
using UnityEngine;

public static class SettingVar
{
    public static float strokePower = 300.0f;
    public static float rangePower = 300.0f;
    public static float powerHelp = 4.3f;

    public static int ballCount = 7;
    public static int adsCount = 5;
    public static int rateCount = 5;
    public static int tutorialCount = 10;

    public static float ballDistance = 1.0f;

    public static float firstGuideLine = 5.0f;
    public static float reduceGuideLine = 0.5f;

    public static float renewDegree = 0.0f;
    public static float ballObjectSize = 1.0f;
    public static float allObjectSize = 0.9f;
    public static float timeScale = 1.0f;
    public static float gainBallScale = 2.0f;

    /// <summary>
    /// Computed once, when the class is first used; with a screen height of 1920 pixels it is 20 /
    /// 1920, about 0.0104.
    /// </summary>
    public static float touchLengthFix = 20.0f / Screen.height;
    public static float touchRange = 0.9057971f;

    public static int allBallScore = 20;
}
