// Plain stand-in for the iTween tween library: MoveBy and ShakePosition really move the object
// over the given time (scaled time) with the given ease, as a component on the moved object that
// removes itself when done. Hash builds the argument table.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only five of the library's ease types exist in this stub; the library has many more, such as
    /// spring and bounce.
    /// </summary>
    public enum EaseType { linear, easeInSine, easeOutSine, easeInExpo, easeOutExpo }

    bool shake, isLocal;
    Vector3 amount, applied, origin;
    float duration, elapsed;
    EaseType ease = EaseType.easeOutExpo;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, false); }
    public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, true); }

    static void Launch(GameObject target, Hashtable args, bool shake)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.shake = shake;
        // Only amount, time, islocal and easetype are read; keys the library also honours, such as
        // delay, oncomplete or separate x, y and z values, are ignored here.
        tween.amount = args.ContainsKey("amount") ? (Vector3)args["amount"] : Vector3.zero;
        tween.duration = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
        tween.isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
        if (args.ContainsKey("easetype")) tween.ease = (EaseType)args["easetype"];
        tween.origin = tween.isLocal ? target.transform.localPosition : target.transform.position;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
        if (shake) {
            Vector3 range = amount * (1f - t);
            Vector3 offset = t >= 1f ? Vector3.zero : new Vector3(Random.Range(-range.x, range.x), Random.Range(-range.y, range.y), Random.Range(-range.z, range.z));
            if (isLocal) transform.localPosition = origin + offset; else transform.position = origin + offset;
        } else {
            Vector3 target = amount * Ease(t);
            transform.Translate(target - applied, Space.Self);
            applied = target;
        }
        if (t >= 1f) Destroy(this);
    }

    float Ease(float t)
    {
        switch (ease) {
            case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case EaseType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            default: return t;
        }
    }
}
