/*
 * Drives the "_EmptyIntensity" float on this object's Renderer material between 0 and 1 over a
 * given time. Fade stores the direction and duration, writes the starting value (1 for fade-in, 0
 * for fade-out) and enables the component. Update then moves the value linearly to the other end.
 * mRenderer is assigned only in Fade, so Fade has to run before the component updates.
 */
using System;
using System.Linq;
using UnityEngine;


public class MapFadeEffect : MonoBehaviour
{
    #region Public Member Variables

    public bool FadeIn = true;
    public float FadeTime = 3f;

    #endregion

    #region Properties
    #endregion

    #region Private Member Variables

    float mEmptyIntensity = 0f;
    float mElapsedTime = 0f;
    Renderer mRenderer;


    #endregion


    #region Public Methods

    public void Fade( bool fadeIn, float fadeTime )
    {
        FadeIn = fadeIn;
        FadeTime = fadeTime;

        if( FadeIn )
            mEmptyIntensity = 1f;
        else
            mEmptyIntensity = 0f;

        mElapsedTime = 0f;

        mRenderer = gameObject.GetComponent<Renderer>();
        mRenderer.material.SetFloat( "_EmptyIntensity", mEmptyIntensity );

        this.enabled = true;
    }

    #endregion


    // Update is called once per frame
    void Update()
    {
        float dt = Time.deltaTime;
        mElapsedTime += dt;
        float ratio = Math.Min( mElapsedTime / FadeTime, 1f );

        if( FadeIn )
            mEmptyIntensity = 1f - ratio;
        else
            mEmptyIntensity = ratio;

        mRenderer.material.SetFloat( "_EmptyIntensity", mEmptyIntensity );

        // The component is disabled rather than destroyed, so a later Fade call can start another
        // fade with it.
        if( ratio >= 1f )
        {
            this.enabled = false;
        }
    }
}
