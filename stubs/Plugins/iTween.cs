// Stand-in for the iTween animation plugin (not available here): MoveTo, MoveBy and ScaleTo tween a GameObject's position or scale over game time.
using System;
using System.Collections;
using UnityEngine;

public partial class iTween : MonoBehaviour
{
    /// <summary>
    /// Only four of iTween's ease types are here.
    /// </summary>
    public enum EaseType
    {
        easeInQuad,
        easeOutQuad,
        easeOutExpo,
        easeInOutCirc
    }

    /// <summary>
    /// There is no pingPong, which iTween has.
    /// </summary>
    public enum LoopType
    {
        none,
        loop
    }

    string mType;       // "move" or "scale"
    string mMethod;     // "to" or "by"
    Vector3 mTo;
    Vector3 mAmount;
    Vector3 mFrom;
    Vector3 mTarget;
    float mTime = 1f;
    float mDelay;
    float mRunningTime;
    EaseType mEaseType = EaseType.easeOutExpo;
    LoopType mLoopType = LoopType.none;
    bool mRunning;
    bool mDisposed;

    /// <summary>Turns "name", value, "name", value ... into a Hashtable.</summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        // An odd trailing key is dropped without a word, whereas iTween's Hash logs an error and
        // returns null for an odd count.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "move", "to", "position");
    }

    public static void MoveBy(GameObject target, Hashtable args)
    {
        Launch(target, args, "move", "by", "amount");
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        Launch(target, Hash("scale", scale, "time", time), "scale", "to", "scale");
    }

    static void Launch(GameObject target, Hashtable args, string type, string method, string valueKey)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.mType = type;
        tween.mMethod = method;
        Vector3 value = args.Contains(valueKey) ? (Vector3)args[valueKey] : Vector3.zero;
        tween.mTo = value;
        tween.mAmount = value;
        // Besides the value, only time, delay, easetype and looptype are read; iTween also acts on
        // keys such as oncomplete, speed and islocal, which are ignored here.
        if (args.Contains("time"))
        {
            tween.mTime = Convert.ToSingle(args["time"]);
        }
        if (args.Contains("delay"))
        {
            tween.mDelay = Convert.ToSingle(args["delay"]);
        }
        if (args.Contains("easetype"))
        {
            // Only an EaseType value casts; iTween also accepts the ease type's name as a string,
            // which this cast rejects.
            tween.mEaseType = (EaseType)args["easetype"];
        }
        if (args.Contains("looptype"))
        {
            tween.mLoopType = (LoopType)args["looptype"];
        }
    }

    void Update()
    {
        if (mDisposed)
        {
            return;
        }
        if (!mRunning)
        {
            mDelay -= Time.deltaTime;
            if (mDelay > 0)
            {
                return;
            }
            TweenStart();
        }
        mRunningTime += Time.deltaTime;
        float percentage = mTime > 0 ? Mathf.Clamp01(mRunningTime / mTime) : 1f;
        Apply(percentage >= 1f ? mTarget : Ease(mFrom, mTarget, percentage));
        if (percentage >= 1f)
        {
            if (mLoopType == LoopType.loop)
            {
                mRunningTime = 0;
                Apply(mFrom);
            }
            else
            {
                Dispose();
            }
        }
    }

    /// <summary>Takes the start value; a new tween of the same kind replaces a running one on the object.</summary>
    void TweenStart()
    {
        foreach (iTween other in GetComponents<iTween>())
        {
            if (other != this && other.mRunning && other.mType == mType && other.mMethod == mMethod)
            {
                other.Dispose();
            }
        }
        mFrom = mType == "scale" ? transform.localScale : transform.position;
        mTarget = mMethod == "by" ? mFrom + mAmount : mTo;
        mRunning = true;
    }

    void Dispose()
    {
        mDisposed = true;
        Destroy(this);
    }

    void Apply(Vector3 value)
    {
        if (mType == "scale")
        {
            transform.localScale = value;
        }
        else
        {
            transform.position = value;
        }
    }

    Vector3 Ease(Vector3 from, Vector3 to, float t)
    {
        return new Vector3(Ease(from.x, to.x, t), Ease(from.y, to.y, t), Ease(from.z, to.z, t));
    }

    // The easing curves of iTween.
    float Ease(float start, float end, float v)
    {
        end -= start;
        switch (mEaseType)
        {
            case EaseType.easeInQuad:
                return end * v * v + start;
            case EaseType.easeOutQuad:
                return -end * v * (v - 2) + start;
            case EaseType.easeInOutCirc:
                v /= 0.5f;
                if (v < 1)
                {
                    return -end * 0.5f * ((float)Math.Sqrt(1 - v * v) - 1) + start;
                }
                v -= 2;
                return end * 0.5f * ((float)Math.Sqrt(1 - v * v) + 1) + start;
            default:
                return end * (-(float)Math.Pow(2, -10 * v) + 1) + start;
        }
    }
}
