// Stand-ins for plugin components that only hold their fields: TextMesh Pro (TMPro), SVG Importer (SVGImporter),
// Low Poly Water (LPWAsset) and the Standard Assets image effects (UnityStandardAssets.ImageEffects).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Text : MaskableGraphic
	{
		public string text = "";
		public float fontSize = 36;
	}
	public class TextMeshProUGUI : TMP_Text { }
	public class TextMeshPro : TMP_Text { }
}

namespace SVGImporter
{
	public class SVGAsset : Object { }
	public class SVGImage : MaskableGraphic
	{
		public SVGAsset vectorGraphics;
		public bool preserveAspect;
	}
	public class SVGRenderer : Behaviour
	{
		public SVGAsset vectorGraphics;
		public Color color = Color.white;
		public int sortingOrder;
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
	public class Blur : Behaviour { public int iterations = 3; public float blurSpread = 0.6f; }
	public class VignetteAndChromaticAberration : Behaviour { public float intensity = 0.036f; public float blur; public float chromaticAberration = 0.2f; }
}
