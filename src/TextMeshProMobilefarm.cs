/*
 * A world-space TextMeshPro that lets LocalizationService swap its font in Awake. Once the font is
 * swapped, every shared material goes through a replacement lookup keyed by the current font asset
 * name.
 */
using TMPro;

namespace PELSALIA.AoK
{
    public class TextMeshProMobilefarm : TextMeshPro
    {
    	private bool isFontReplaced;

    	protected override void Awake()
    	{
            // During base.Awake the flag is still false, so materials set there pass through
            // unchanged.
            base.Awake();
            isFontReplaced = LocalizationService.DoFontReplacement(this);
    	}

    	protected override void SetSharedMaterial(UnityEngine.Material mat)
    	{
    		base.SetSharedMaterial((!isFontReplaced) ? mat : LocalizationService.GetMaterialReplacement(m_fontAsset.name, mat));
    	}
    }
}
