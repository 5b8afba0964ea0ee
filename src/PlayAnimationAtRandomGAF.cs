/*
 * Plays a GAF movie clip's idle sequence at random times. A repeating invoke checks whether the
 * object is active and the clip idle. If so, a coroutine waits a random time between _minSeconds
 * and _maxSeconds, then restarts a sequence from its first frame. Direction-sensitive pieces use
 * an idle named from their P1ItemBehavior type, variation and facing, while the others replay the
 * sequence the clip had at Start. Puzzle1 stops and restarts this cycle around moves and discards.
 */
using UnityEngine;
using System.Collections;

public class PlayAnimationAtRandomGAF : MonoBehaviour {

    public float _minSeconds = 0.0f;
    public float _maxSeconds = 5.0f;
    private string prefix;
    public bool directionSensitive;

    private GAFMovieClip animator;
    private GAFSequenceData originalClip;
    
    private const int UP = 1;
    private const int RIGHT = 2;
    private const int DOWN = 3;
    private const int LEFT = 4;

    // Use this for initialization
    void Start()
    {
        animator = GetComponent<GAFMovieClip>();
        if (animator != null)
        {
            originalClip = animator.currentSequence;
            // The first check comes after 1 second and then every 5; _minSeconds and _maxSeconds
            // only set the coroutine's wait.
            InvokeRepeating("AnimationCaller", 1, 5);
        }
        else
        {
            CustomLogger.Log("[PlayAnimationAtRandomGAF.cs] Warning: " + gameObject + " has no GAFMovieClip attached to play animation randomly.");
        }
        // Type 3, variation 2 gives "T3V2_Idle", to which CallAnimation appends a facing suffix.
        prefix = "T" + GetComponent<P1ItemBehavior>().GetItemType() + "V" + GetComponent<P1ItemBehavior>().GetVariation() + "_Idle";
    }

    private void AnimationCaller()
    {
        if (gameObject.activeInHierarchy && !animator.isPlaying())
        {
            StartCoroutine(PlayAnimationRandomly());
        }
    }

    private IEnumerator PlayAnimationRandomly()
    {
        yield return new WaitForSeconds(Random.Range(_minSeconds, _maxSeconds));
        // If the clip is still playing after the wait, this waits only one frame and then calls
        // the animation anyway.
        if (animator.isPlaying())
        {
            yield return null;
        }
        CallAnimation();
    }

    private void CallAnimation()
    {
        if (directionSensitive)
        {
            string direction = string.Empty;
            // A facing of UP or DOWN leaves direction empty, so the bare prefix is used as the
            // sequence name.
            if (GetComponent<P1ItemBehavior>().facingDirection == RIGHT)
            {
                direction = "_FRight";
            }
            else if (GetComponent<P1ItemBehavior>().facingDirection == LEFT)
            {
                direction = "_FLeft";
            }
            animator.setSequence(prefix + direction, true);
        }
        else
        {
            animator.setSequence(originalClip.name, true);
        }
        animator.gotoAndPlay(animator.currentSequence.startFrame);
        animator.play();
    }

    public void StopAllRandomAnimations()
    {
        StopAllCoroutines();
        CancelInvoke();
        animator.stop();
    }

    public void RestartRandomAnimations()
    {
        CustomLogger.Log("[PlayAnimationAtRandomGAF.cs] Info: Restarting random animations...");
        // Delay and repeat interval are each drawn once here, so the interval stays fixed until
        // the next restart.
        InvokeRepeating("AnimationCaller", Random.Range(_minSeconds, _maxSeconds), Random.Range(_minSeconds, _maxSeconds));
    }

    public void RestartRandomAnimations(bool startImmediate)
    {
        // Cancelling first keeps repeated restarts from stacking several AnimationCaller
        // schedules.
        if (IsInvoking("AnimationCaller"))
        {
            CancelInvoke("AnimationCaller");
        }
        if (startImmediate)
        {
            CallAnimation();
        }
        InvokeRepeating("AnimationCaller", Random.Range(_minSeconds, _maxSeconds), Random.Range(_minSeconds, _maxSeconds));
    }
}
