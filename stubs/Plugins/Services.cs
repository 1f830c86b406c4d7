// Stand-in for the Stan's Assets plug-ins (SA.Common.Pattern.Singleton, Ultimate Mobile game services
// UM_GameServiceManager and billing UM_InAppPurchaseManager), the UniShare share plug-in, the
// Unity.Lang.Utils link helper and the PreciseLocale plug-in. Game services keep scores and
// achievements and print them; billing answers every purchase unpaid on a later frame, and a restore
// brings back only what a test marked as owned.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace SA.Common.Pattern
{
    /// <summary>
    /// The live component of type T, or a new kept object holding one. Stand-in state lives on such
    /// instances, so destroying every object (a new world) clears it.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        GameObject go = new GameObject(typeof(T).Name);
                        DontDestroyOnLoad(go);
                        instance = go.AddComponent<T>();
                    }
                }
                return instance;
            }
        }
    }
}

public sealed class UM_GameServiceManager : SA.Common.Pattern.Singleton<UM_GameServiceManager>
{
    private readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();
    private readonly List<string> achievements = new List<string>();

    internal IDictionary<string, long> BestScores { get { return bestScores; } }

    internal IList<string> UnlockedAchievements { get { return achievements; } }

    public void Connect()
    {
        Debug.Log("UM_GameServiceManager: connected to the game service");
    }

    public void SubmitScore(string leaderboardId, long score)
    {
        long best;
        if (!bestScores.TryGetValue(leaderboardId, out best) || score > best) bestScores[leaderboardId] = score;
        Debug.Log("UM_GameServiceManager: score " + score + " submitted to " + leaderboardId);
    }

    public void UnlockAchievement(string id)
    {
        if (achievements.Contains(id)) return;
        achievements.Add(id);
        Debug.Log("UM_GameServiceManager: achievement " + id + " unlocked");
    }

    public void ShowLeaderBoardsUI()
    {
        Debug.Log("UM_GameServiceManager: leaderboards (" + bestScores.Count + ")");
        foreach (KeyValuePair<string, long> board in bestScores) Debug.Log("  " + board.Key + ": " + board.Value);
    }

    public void ShowAchievementsUI()
    {
        Debug.Log("UM_GameServiceManager: achievements (" + achievements.Count + ")");
        foreach (string id in achievements) Debug.Log("  " + id);
    }
}

public class UM_BaseResult
{
    public bool IsSucceeded;
}

public class UM_InAppProduct
{
    public string id;
}

public class UM_PurchaseResult
{
    public bool isSuccess;
    public UM_InAppProduct product;
}

/// <summary>The billing client. No payment can be made here: only a test's MarkPurchased makes a product owned.</summary>
public sealed class UM_InAppPurchaseManager : SA.Common.Pattern.Singleton<UM_InAppPurchaseManager>
{
    private readonly HashSet<string> owned = new HashSet<string>();
    private readonly HashSet<string> purchased = new HashSet<string>();
    private Action<UM_BaseResult> restoreFinished;
    private Action<UM_PurchaseResult> purchaseFinished;

    public static UM_InAppPurchaseManager Client { get { return Instance; } }

    public event Action<UM_BaseResult> OnRestoreFinished
    {
        add { restoreFinished += value; }
        remove { restoreFinished -= value; }
    }

    public event Action<UM_PurchaseResult> OnPurchaseFinished
    {
        add { purchaseFinished += value; }
        remove { purchaseFinished -= value; }
    }

    public void Connect()
    {
        Debug.Log("UM_InAppPurchaseManager: connected to the store");
    }

    /// <summary>Starts a purchase; it is answered on a later frame, unpaid.</summary>
    public void Purchase(string id)
    {
        Debug.Log("UM_InAppPurchaseManager: purchase of " + id + " started");
        StartCoroutine(AnswerPurchase(id));
    }

    public bool IsProductPurchased(string id)
    {
        return purchased.Contains(id);
    }

    /// <summary>Asks the store for the account's purchases; the client holds them when it answers, on a later frame.</summary>
    public void RestorePurchases()
    {
        Debug.Log("UM_InAppPurchaseManager: restoring purchases");
        StartCoroutine(AnswerRestore());
    }

    /// <summary>For tests only: the store account owns the product, as after a purchase on another device; the client learns it by a restore.</summary>
    internal void MarkPurchased(string productId)
    {
        owned.Add(productId);
    }

    private IEnumerator AnswerRestore()
    {
        yield return null;
        purchased.UnionWith(owned);
        Debug.Log("UM_InAppPurchaseManager: restore finished, " + purchased.Count + " owned");
        Action<UM_BaseResult> handler = restoreFinished;
        if (handler != null) handler(new UM_BaseResult { IsSucceeded = true });
    }

    /// <summary>The store's dialog stays up about a second before it turns the player back unpaid.</summary>
    private IEnumerator AnswerPurchase(string id)
    {
        yield return new WaitForSeconds(1f);
        Debug.Log("UM_InAppPurchaseManager: purchase of " + id + " failed: no payment was made");
        Action<UM_PurchaseResult> handler = purchaseFinished;
        if (handler != null) handler(new UM_PurchaseResult { isSuccess = false, product = new UM_InAppProduct { id = id } });
    }
}

public class UniShare : MonoBehaviour
{
    internal int ShareCount { get; private set; }

    public void TakeScreenshotAndShare()
    {
        ShareCount++;
        Debug.Log("UniShare: sharing a screenshot");
    }
}

public static class PreciseLocale
{
    /// <summary>The machine's two-letter region code.</summary>
    public static string GetRegion()
    {
        return RegionInfo.CurrentRegion.TwoLetterISORegionName;
    }
}

namespace Unity.Lang
{
    public static class Utils
    {
        /// <summary>Opens the link.</summary>
        public static void isC4NOP(string url)
        {
            Application.OpenURL(url);
        }

        /// <summary>Whether the build is a modified one: never here.</summary>
        public static bool isC4Mod()
        {
            return false;
        }
    }
}
