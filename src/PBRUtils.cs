/*
 * Switches a Standard-shader material between four blend modes by setting its blend factors, depth
 * writing, alpha keywords and render queue together, since the shader reads all of them to choose
 * how it draws.
 */
using UnityEngine;

public static class PBRUtils
{
	/// <summary>
	/// Only these four values are handled; any other value cast to this enum leaves the material
	/// unchanged.
	/// </summary>
	public enum BlendMode
	{
		Opaque,
		Cutout,
		Fade,
		Transparent
	}

	public static void ChangeRenderMode(Material standardShaderMaterial, PBRUtils.BlendMode blendMode)
	{
		switch (blendMode)
		{
		case PBRUtils.BlendMode.Opaque:
			standardShaderMaterial.SetInt ("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
			standardShaderMaterial.SetInt ("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
			standardShaderMaterial.SetInt ("_ZWrite", 1);
			standardShaderMaterial.DisableKeyword ("_ALPHATEST_ON");
			standardShaderMaterial.DisableKeyword ("_ALPHABLEND_ON");
			standardShaderMaterial.DisableKeyword ("_ALPHAPREMULTIPLY_ON");
			// A queue of -1 makes the material use its shader's own render queue.
			standardShaderMaterial.renderQueue = -1;

			break;

		case PBRUtils.BlendMode.Cutout:
			standardShaderMaterial.SetInt ("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
			standardShaderMaterial.SetInt ("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
			standardShaderMaterial.SetInt ("_ZWrite", 1);
			// Cutout keeps opaque blending and depth writes but turns on the alpha test, and draws
			// in queue 2450, after solid geometry.
			standardShaderMaterial.EnableKeyword ("_ALPHATEST_ON");
			standardShaderMaterial.DisableKeyword ("_ALPHABLEND_ON");
			standardShaderMaterial.DisableKeyword ("_ALPHAPREMULTIPLY_ON");
			standardShaderMaterial.renderQueue = 2450;

			break;

		case PBRUtils.BlendMode.Fade:
			standardShaderMaterial.SetInt ("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
			standardShaderMaterial.SetInt ("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
			// The blended modes stop writing depth so objects behind them still draw, and they go
			// to queue 3000 with other transparent geometry.
			standardShaderMaterial.SetInt ("_ZWrite", 0);
			standardShaderMaterial.DisableKeyword ("_ALPHATEST_ON");
			standardShaderMaterial.EnableKeyword ("_ALPHABLEND_ON");
			standardShaderMaterial.DisableKeyword ("_ALPHAPREMULTIPLY_ON");
			standardShaderMaterial.renderQueue = 3000;

			break;

		case PBRUtils.BlendMode.Transparent:
			// The source colour is not scaled by alpha in the blend here, because the premultiply
			// keyword makes the shader multiply colour by alpha itself.
			standardShaderMaterial.SetInt ("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
			standardShaderMaterial.SetInt ("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
			standardShaderMaterial.SetInt ("_ZWrite", 0);
			standardShaderMaterial.DisableKeyword ("_ALPHATEST_ON");
			standardShaderMaterial.DisableKeyword ("_ALPHABLEND_ON");
			standardShaderMaterial.EnableKeyword ("_ALPHAPREMULTIPLY_ON");
			standardShaderMaterial.renderQueue = 3000;

			break;
		}
	}
}
