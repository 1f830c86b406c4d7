using EZObjectPools;
using UnityEngine;

/// <summary>
/// Scene 1, "DemoScene": a pool whose active objects carry TimedDisable or ParticleSystemDisable, a
/// TestCaller, and a GoTo back to "Title", asynchronous, after a few seconds.
/// </summary>
public static class DemoScene
{
    public static void Build()
    {
        EZObjectPool pool = SceneKit.Object("Pool").AddComponent<EZObjectPool>();
        for (int i = 0; i < 2; i++)
        {
            GameObject timed = SceneKit.Object("Timed" + i).At(-2 + 4 * i, 0);
            timed.AddComponent<SpriteRenderer>().sprite = SceneKit.Art("timed");
            timed.AddComponent<TimedDisable>().DisableTime = 1 + i;
            pool.ObjectList.Add(timed);
        }
        GameObject sparks = SceneKit.Object("Sparks").At(0, 2);
        sparks.AddComponent<SpriteRenderer>().sprite = SceneKit.Art("sparks");
        sparks.AddComponent<ParticleSystem>().duration = 3;
        sparks.AddComponent<ParticleSystemDisable>();
        pool.ObjectList.Add(sparks);

        SceneKit.Object("TestCaller").AddComponent<TestCaller>();

        GoTo goTo = SceneKit.Object("GoTo").AddComponent<GoTo>();
        goTo.targetScene = "Title";
        goTo.isAsync = true;
        goTo.loadSec = 5;
    }
}
