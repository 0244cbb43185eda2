/*
 * Image effect that passes Amount to its material and blits the source through it.
 */
using UnityEngine;

namespace Colorful
{
    /// <summary>
    /// Bleach Bypass Effect
    /// </summary>
    [ExecuteInEditMode]
    [AddComponentMenu("Colorful FX/Color Correction/Bleach Bypass")]
    [HelpURL("http://docs.example/colorful/doc/color-correction/bleach-bypass.html")]
    public class BleachBypass : BaseEffect
    {
        /// <summary>
        /// Blending factor.
        /// </summary>
        [Range(0f, 1f), Tooltip("Blending factor.")]
        public float Amount = 1f;

        protected override void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            // At zero or below, the source is copied straight through and the material is not
            // used.
            if (Amount <= 0f)
            {
                Graphics.Blit(source, destination);
                return;
            }

            Material.SetFloat("_Amount", Amount);
            Graphics.Blit(source, destination, Material);
        }
    }
}
