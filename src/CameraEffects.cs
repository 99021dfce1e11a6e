/*
 * Blurs and dims the camera by playing named clips on its Animation component, and picks the
 * simpler "sblur" clips when the static simplifedBlur switch is set. Awake finds the black_overlay
 * child and hides it. Start caches the Blur component used by fadeOutBlurInTime, which lowers
 * blurSize linearly from 4 to 0 over t seconds and then disables the blur.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening.Core;
using DG.Tweening;

public class CameraEffects : MonoBehaviour
{
	private const float EFFECT_BLUR_SIZE = 4.0f;

    /// <summary>
    /// Static, so one switch chooses the clip set for every CameraEffects instance.
    /// </summary>
    public static bool simplifedBlur = false;

	private Blur            cameraBlur;
    private GameObject      blackOverlay;

    private string          blurFadeInAnim      = "blur_fade_in";
    private string          blurFadeOutAnim     = "blur_fade_out";
    private string          simpleFadeInAnim    = "sblur_fade_in";
    private string          simpleFadeOutAnim   = "sblur_fade_out";

    // Use this for initialization
    void Awake( )
    {
        blackOverlay = transform.Find("black_overlay").gameObject;
        blackOverlay.SetActive( false );
    }

    void Start()
    {
        cameraBlur = GetComponent(typeof(Blur)) as Blur;
    }
    
    public void enableBlur( )
    {
        StartCoroutine( AnimationExtensions.Play( GetComponent<Animation>(), simplifedBlur ? simpleFadeInAnim : blurFadeInAnim, false, null ) );
    }
    
    public void disableBlurSmooth(float time)
    {
        GetComponent<Animation>().Play( simplifedBlur ? simpleFadeOutAnim : blurFadeOutAnim );
    }

    IEnumerator fadeOutBlurInTime(float t)
    {
        // A zero or negative duration leaves the blur untouched, which also avoids dividing by
        // zero below.
        if (t <= 0)
        {
            yield break;
        }

        float ct = t;

        while (ct > 0.0f)
        {
            ct -= Time.deltaTime;
            // The result scales linearly with the time left. For example, with t = 0.5 and 0.25 s
            // elapsed, blurSize = 4 * 0.25 / 0.5 = 2. The last frame can make ct negative, which
            // is why the values are forced to zero after the loop.
            cameraBlur.blurSize = EFFECT_BLUR_SIZE * ct / t;
            yield return GlobalActions._waitForEndOfFrame;
        }

        cameraBlur.blurSize     = 0.0f;
        cameraBlur.enabled      = false;
    }
}
