/*
 * Finds the post-processing effect components on the main camera in Start, turns them all off and
 * creates two reusable camera shake effects, so Start must run before any public method is called.
 * ShowDead fades a glow in or out through a LeanTween value tween whose update callback sets the
 * glow intensity. ShowDamage plays the sprint shake and fades the HUD damage overlay's alpha down
 * from the given percent, then hides it. Underwater switches the two water effects together. While
 * enabled, it listens for quality changes and clears every effect at quality level 0.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using Colorful;
using dalreno;

public class FXManager : Singleton<FXManager>
{
    [Header("GAMEPLAY FX")]
    public CameraFilterPack_Glow_Glow_Color fxDead;
    public CameraFilterPack_Blur_Movie fxDead2;
    public ChannelMixer fxWater;
    public CameraFilterPack_Distortion_Dream2 fxWater2;
    public CameraFilterPack_Blur_Radial_Fast fxDamage;

    [Header("DRUG FX")]
    public Colorful.Pixelate fxPixel;
    public Colorful.Wiggle fxWiggle;
    public Colorful.ChromaticAberration fxChromatic;
    public CameraFilterPack_FX_Drunk fxDrunk;
    public CameraFilterPack_FX_Funk fxFunk;
    public CameraFilterPack_FX_Psycho fxPsycho;

    Camera cam;
    RG_GameCamera.Effects.Effect shake;
    RG_GameCamera.Effects.Effect explosion;
    int damageTween;
    int circleTween1;

    private void Start() 
    {
        cam = Camera.main;

        // Each lookup overwrites whatever the Inspector assigned, so these components must sit on
        // the main camera's GameObject.
        fxDead = cam.gameObject.GetComponent<CameraFilterPack_Glow_Glow_Color>();
        fxDead2 = cam.gameObject.GetComponent<CameraFilterPack_Blur_Movie>();
        fxWater = cam.gameObject.GetComponent<ChannelMixer>();
        fxWater2 = cam.gameObject.GetComponent<CameraFilterPack_Distortion_Dream2>();
        fxDamage = cam.gameObject.GetComponent<CameraFilterPack_Blur_Radial_Fast>();

        fxPixel = cam.gameObject.GetComponent<Colorful.Pixelate>();
        fxWiggle = cam.gameObject.GetComponent<Colorful.Wiggle>();
        fxChromatic = cam.gameObject.GetComponent<Colorful.ChromaticAberration>();
        fxDrunk = cam.gameObject.GetComponent<CameraFilterPack_FX_Drunk>();
        fxFunk = cam.gameObject.GetComponent<CameraFilterPack_FX_Funk>();
        fxPsycho = cam.gameObject.GetComponent<CameraFilterPack_FX_Psycho>();
        
        // Every effect and the HUD damage overlay start switched off.
        DisableAllFX();

        // Both effects are created once and reused, and the Playing checks elsewhere keep a
        // running one from restarting.
        shake = RG_GameCamera.Effects.EffectManager.Instance.Create(RG_GameCamera.Effects.Type.SprintShake);
        explosion = RG_GameCamera.Effects.EffectManager.Instance.Create(RG_GameCamera.Effects.Type.Explosion);
    }

    void OnEnable() 
    {
        // Subscribing here and unsubscribing in OnDisable keeps the handler registered only while
        // this component is active.
        QualityManager.Instance.onQualityChanged += QualityChangedFX;
    }

    void OnDisable() 
    {
        QualityManager.Instance.onQualityChanged -= QualityChangedFX;
    }

    private void QualityChangedFX(QualitySetting quality) 
    {
        // Only level 0 acts here: it cancels this object's tweens and switches every effect off.
        if(quality.qualityLevel > 0)
        {
        }
        else
        {
            DisableAllFX();
        }
    }

    void DisableAllFX()
    {
        // Stops tweens on this object, such as the death fade, so their callbacks stop writing
        // intensity once the effects are off.
        LeanTween.cancel(gameObject, true);

        fxDead.enabled = false;
        fxDead2.enabled = false;
        fxWater.enabled = false;
        fxWater2.enabled = false;
        fxDamage.enabled = false;
        
        fxPixel.enabled = false;
        fxWiggle.enabled = false;
        fxChromatic.enabled = false;
        fxDrunk.enabled = false;
        fxFunk.enabled = false;
        fxPsycho.enabled = false;
        
        // The overlay's fade tween runs on the overlay's own GameObject, so hiding it is done
        // separately from the cancel above.
        UI.Instance.hudUI.damageCG.gameObject.SetActive(false);
    }

    public void ShowDead(bool show)
    {
        if (show)
        {
            // Clearing everything first leaves the glow as the only active effect. The tween runs
            // Dead from 0 to 1 over one second, independent of Time.timeScale.
            DisableAllFX();
            fxDead.enabled = true;
            LeanTween.value(gameObject, 0, 1, 1).setOnUpdate(Dead).setUseEstimatedTime(true);       
        }
        else
        {
            // Fades intensity from 3 back to 0 over half a second in scaled time, then DeadDisable
            // switches the effects off.
            LeanTween.value(gameObject, 1, 0, .5f).setOnUpdate(Dead).setOnComplete(DeadDisable);
        }
    }

    public void ShowDamage(float percent)
    {
        // The sprint shake is skipped while the explosion shake plays, so the two don't stack.
        if (shake != null && shake.Playing == false)
        {
            if (explosion == null || explosion.Playing == false)
            {
                shake.Play();
            }
        }

        UI.Instance.hudUI.damageCG.gameObject.SetActive(true);
        // Cancelling first lets a new hit restart the fade from its own percent. For example, 0.8
        // fades alpha from 0.8 to 0 over 0.3 seconds, then hides the overlay.
        LeanTween.cancel(UI.Instance.hudUI.damageCG.gameObject);
        LeanTween.value(UI.Instance.hudUI.damageCG.gameObject, Damage, percent, 0, .3f).setOnComplete(DamageDisable);
    }

    public void ShowCircleVision(bool show)
    {
    }

    public void Underwater(bool isUnder)
    {
        // At quality level 0 the water effects are left as they are.
        if (QualityManager.Instance.CurrentQuality.qualityLevel == 0)
        {
            return;
        }

        // Testing fxWater's current state makes repeated calls with the same value do nothing, and
        // fxWater2 always follows it.
        if (isUnder == true && fxWater.enabled == false)
        {
            fxWater.enabled = true;
            fxWater2.enabled = true;
        }
        else if (isUnder == false && fxWater.enabled == true)
        {
            fxWater.enabled = false;
            fxWater2.enabled = false;
        }
    }

    public void ExplosionShake()
    {
        if (explosion != null && explosion.Playing == false)
        {
            explosion.Play();
        }
    }

    void Dead(float value)
    {
        // Maps the tween's 0–1 range onto glow intensity 0–3.
        fxDead.Intensity = value * 3;
    }

    void DeadDisable()
    {
        fxDead.enabled = false;
        fxDead2.enabled = false;
    }

    void Damaged(float value)
    {
        fxDamage.Intensity = value;
    }

    void DamagedDisable()
    {
        fxDamage.enabled = false;
    }

    void Damage(float value)
    {
        UI.Instance.hudUI.damageCG.alpha = value;
    }

    void DamageDisable()
    {
        UI.Instance.hudUI.damageCG.gameObject.SetActive(false);
    }
}
