// Stand-ins for plugin components that only hold their fields: TextMesh Pro (TMPro), SVG Importer (SVGImporter),
// Low Poly Water (LPWAsset) and the Standard Assets image effects (UnityStandardAssets.ImageEffects).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Text : MaskableGraphic
	{
		public string text = "";
	}
	public class TextMeshProUGUI : TMP_Text { }
}

namespace SVGImporter
{
	public class SVGAsset : Object { }
	public class SVGImage : MaskableGraphic
	{
		public SVGAsset vectorGraphics;
	}
	public class SVGRenderer : Behaviour
	{
		public SVGAsset vectorGraphics;
	}
}

namespace LPWAsset
{
	public class LowPolyWaterScript : MonoBehaviour
	{
		public Material material;
		/// <summary>Rebuilds the water from its material; nothing is drawn.</summary>
		public void OnEnable() { }
	}
}

namespace UnityStandardAssets.ImageEffects
{
	public class Blur : Behaviour { }
	public class VignetteAndChromaticAberration : Behaviour { }
}
