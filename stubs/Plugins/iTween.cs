// Replacement for the iTween asset-store plugin (not iTween itself): MoveTo and ScaleTo really move
// and scale their object over "time" seconds with the ease named, unscaled with "ignoretimescale",
// then send "oncomplete" to "oncompletetarget".
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad }

    bool scaling, ignoreTimeScale;
    Vector3 from, to;
    float duration, elapsed;
    EaseType ease;
    string onComplete;
    GameObject onCompleteTarget;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.from = target.transform.position;
        // Only a Vector3 is taken here; iTween also accepts a Transform for "position".
        tween.to = (Vector3)args["position"];
        tween.duration = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        // Without an easetype this stub uses easeOutQuad, where iTween's default is easeOutExpo.
        tween.ease = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutQuad;
        tween.ignoreTimeScale = args.ContainsKey("ignoretimescale") && (bool)args["ignoretimescale"];
        tween.onComplete = args["oncomplete"] as string;
        tween.onCompleteTarget = args["oncompletetarget"] as GameObject ?? target;
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.scaling = true;
        tween.from = target.transform.localScale;
        tween.to = scale;
        tween.duration = time;
        tween.ease = EaseType.easeOutQuad;
    }

    void Update()
    {
        elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
        Vector3 value = from + (to - from) * Ease(t);
        if (scaling) transform.localScale = value; else transform.position = value;
        if (t < 1f) return;
        Destroy(this);
        if (onComplete != null && onCompleteTarget) onCompleteTarget.SendMessage(onComplete);
    }

    float Ease(float t)
    {
        switch (ease)
        {
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return t * (2f - t);
            case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            default: return t;
        }
    }
}
