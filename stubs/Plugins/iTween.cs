// Stand-in for the iTween tweening library: a tween is an iTween component on the target, moved on by
// Update over (unscaled with "ignoretimescale") frame time; it calls "onstart"/"onupdate"/"oncomplete" back
// by name with SendMessage and destroys itself when done.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeOutExpo, easeInOutQuad }

    string type;
    Hashtable args;
    bool running;
    float delay, time, elapsed;
    Vector3 from, to, moved;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        // An odd trailing argument is dropped here, while iTween logs an error and returns null
        // for an odd count.
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void ValueTo(GameObject target, Hashtable args) => Launch(target, "value", args);
    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, "move", args);
    public static void MoveBy(GameObject target, Hashtable args) => Launch(target, "moveby", args);
    public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, "scale", args);
    public static void ScaleTo(GameObject target, Vector3 scale, float time) => ScaleTo(target, Hash("scale", scale, "time", time));
    public static void ShakeScale(GameObject target, Hashtable args) => Launch(target, "shake", args);

    static void Launch(GameObject target, string type, Hashtable args)
    {
        var t = target.AddComponent<iTween>();
        t.type = type;
        t.args = args;
        t.delay = t.F("delay", 0f);
        t.time = t.F("time", 1f);
    }

    float F(string key, float def) => args[key] != null ? Convert.ToSingle(args[key]) : def;
    bool B(string key) => args[key] != null && Convert.ToBoolean(args[key]);
    Vector3 Over(Vector3 v) => new Vector3(F("x", v.x), F("y", v.y), F("z", v.z));

    void Begin()
    {
        switch (type)
        {
            case "value": from = new Vector3(F("from", 0f), 0f, 0f); to = new Vector3(F("to", 0f), 0f, 0f); break;
            case "move": from = B("islocal") ? transform.localPosition : transform.position; to = Over(from); break;
            case "moveby":
                to = Over(Vector3.zero);
                if (args["speed"] != null) time = to.magnitude / F("speed", 1f);
                break;
            case "scale": from = transform.localScale; to = args["scale"] is Vector3 s ? s : Over(from); break;
            case "shake": from = transform.localScale; to = Over(Vector3.zero); break;
        }
    }

    void Apply(float p)
    {
        // Only the enum value easeInOutQuad changes the curve here; any other value, an absent one
        // or an ease name given as a string runs easeOutExpo, which is also iTween's default.
        // iTween itself has many more curves and accepts names.
        float e = p >= 1f ? 1f : args["easetype"] is EaseType.easeInOutQuad
            ? (p < 0.5f ? 2f * p * p : 1f - (2f - 2f * p) * (2f - 2f * p) / 2f)
            : 1f - (float)Math.Pow(2, -10 * p);
        Vector3 v = from + (to - from) * e;
        switch (type)
        {
            case "value": Call("onupdate", v.x); return;
            case "move": if (B("islocal")) transform.localPosition = v; else transform.position = v; break;
            case "moveby": transform.Translate(v - moved); moved = v; break;
            case "scale": transform.localScale = v; break;
            case "shake":
                transform.localScale = p >= 1f ? from : from + new Vector3(UnityEngine.Random.Range(-to.x, to.x),
                    UnityEngine.Random.Range(-to.y, to.y), UnityEngine.Random.Range(-to.z, to.z)) * (1f - p);
                break;
        }
        Call("onupdate", null);
    }

    void Call(string kind, object value)
    {
        if (!(args[kind] is string method)) return;
        GameObject target = args[kind + "target"] as GameObject ?? gameObject;
        target.SendMessage(method, value ?? args[kind + "params"], SendMessageOptions.DontRequireReceiver);
    }

    void Update()
    {
        // An iTween without arguments is a blank placeholder's answer to GetComponent<iTween>() (ShowMsgPop
        // looks one up to destroy it), not a tween.
        if (args == null) return;
        float dt = B("ignoretimescale") ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!running)
        {
            if ((delay -= dt) > 0f) return;
            running = true;
            Begin();
            Call("onstart", null);
            dt = 0f;
        }
        elapsed += dt;
        float p = time > 0f ? Math.Min(1f, elapsed / time) : 1f;
        Apply(p);
        if (p < 1f) return;
        // A looptype argument is ignored, so every tween ends after one pass, while iTween repeats
        // "loop" and "pingPong" tweens.
        Destroy(this);
        Call("oncomplete", null);
    }
}
