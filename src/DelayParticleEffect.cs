/*
 * Holds back every ParticleSystem in this object's hierarchy for `delayTime` seconds: it stops
 * them in Awake and starts them when the Update countdown runs out.
 */
using UnityEngine;

public class DelayParticleEffect : MonoBehaviour {
    
    [Tooltip("特效整体播放延迟时间")]
    public float delayTime;		//特效整体播放延迟时间
    private float timeLeft;

    void Awake()
    {
        if (delayTime > 0)
        {
            SetPlayState(this.transform,false);
        }
        timeLeft = delayTime;
    }

    void Update()
    {
        // Counting stops once `timeLeft` goes negative, so Play normally fires once; a zero delay
        // skips both stop and play.
        if (delayTime > 0 && timeLeft >= 0)
        {
            timeLeft -= Time.deltaTime;
            if (timeLeft <= 0)
            {
                SetPlayState(this.transform, true) ;
            }
        }
    }

    private void SetPlayState(Transform objNode,bool play)
    {
        ParticleSystem ps = objNode.GetComponent<ParticleSystem>();
        if (ps != null)
        {
            // False limits the call to this node's own system; the recursion below handles the
            // children.
            if (play)
                ps.Play(false);
            else
                ps.Stop(false);
        }
        int childCount = objNode.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Transform trans_child = objNode.GetChild(i);
            SetPlayState(trans_child, play);
        }
    }
}
