/*
 * Fades every child skinned mesh, and optionally every child particle system, in or out over
 * FadeTime seconds. Start saves each renderer's material and shader, swaps in the "OBRABEX/fadein"
 * shader and applies the starting alpha. Each Update then moves the "_fadein" value, and particle
 * start alpha when FadeParticle is set, linearly between 0 and 1. When the time is up, a fade-in
 * restores the saved shaders, the callback is invoked and the component removes itself.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;


public class FadeEffect : MonoBehaviour
{
    #region Public Member Variables

    public bool FadeIn = true;
    public bool FadeParticle = false;
    public float FadeTime = 4f;
    /// <summary>
    /// The handler receives the FadeIn value at completion, so one handler can serve both
    /// directions.
    /// </summary>
    public delegate void CompleteCallback( bool fade_in );
    public CompleteCallback Callback = null;

    #endregion

    #region Properties
    
    #endregion

    #region Private Member Variables

    float mCurrAlpha = 0f;
    float mElapsedTime = 0f;
    Renderer mRenderer;

    /// <summary>
    /// The renderer, material and old-shader lists are filled in the same loop, so index i refers
    /// to the same renderer in each; the shader restore in Update depends on that.
    /// </summary>
    List<SkinnedMeshRenderer> mRendererList;
    List<Material> mMaterialList;
    List<Shader> mOldShaderList;
    List<ParticleSystem> mParticleList;




    #endregion


    #region Public Methods



    #endregion

    #region Private Methods
    #endregion


    void Start()
    {
        mRendererList = new List<SkinnedMeshRenderer>();
        gameObject.GetComponentsInChildren<SkinnedMeshRenderer>( mRendererList );
        mOldShaderList = new List<Shader>();
        mMaterialList = new List<Material>();
        mParticleList = new List<ParticleSystem>();
        Shader shader = Shader.Find( "OBRABEX/fadein" );
        gameObject.GetComponentsInChildren<ParticleSystem>( mParticleList );
        for( int i = 0; i < mRendererList.Count; i++ )
        {
            mMaterialList.Add( mRendererList [ i ].material );
            mOldShaderList.Add( mRendererList [ i ].material.shader );
            mRendererList [ i ].material.shader = shader;
        }

        // The starting alpha is applied right away so the first rendered frame already shows the
        // faded state.
        if( FadeIn )
            mCurrAlpha = 0f;
        else
            mCurrAlpha = 1f;

        mElapsedTime = 0f;

        ProcessFade();
    }

    void ProcessFade()
    {
        foreach( SkinnedMeshRenderer rend in mRendererList )
        {
            // Renderers destroyed during the fade are skipped here.
            if( rend != null && rend.material != null )
                rend.material.SetFloat( "_fadein", mCurrAlpha );
        }

        if( FadeParticle )
        {
            foreach( ParticleSystem par in mParticleList )
            {
                Color col = par.startColor;
                col.a = mCurrAlpha;
                par.startColor = col;
            }
        }
    }


    // Update is called once per frame
    void Update()
    {
        float dt = Time.deltaTime;
        mElapsedTime += dt;
        // The ratio is clamped at 1; with FadeTime 4 and 1 second elapsed it is 0.25, so a
        // fade-out writes alpha 0.75.
        float ratio = Math.Min( mElapsedTime / FadeTime, 1f );

        if( FadeIn )
            mCurrAlpha = ratio;
        else
            mCurrAlpha = 1f - ratio;

        ProcessFade();

        if( mElapsedTime >= FadeTime )
        {
            // Only a fade-in puts the original shaders back; a fade-out leaves the fade shader at
            // alpha 0.
            if( FadeIn )
            {
                for( int i = 0; i < mOldShaderList.Count; i++ )
                {
                    if( mRendererList [ i ] != null )
                        mRendererList [ i ].material.shader = mOldShaderList [ i ];
                }
            }

            if( Callback != null )
                Callback( FadeIn );

            // Destroy(this) removes only this component, not the GameObject.
            Destroy( this );
        }
    }
}
