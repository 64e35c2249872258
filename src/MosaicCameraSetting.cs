/*
 * Applies a dot-mosaic post effect to the camera image through a material built from a named
 * shader. changeMosaicParam builds the material with dot width, height and color values and the
 * MOSAIC_ON keyword. OnRenderImage then blits every frame through that material, so the material
 * must be built first.
 */
using System.Collections.Generic;
using UnityEngine;

public class MosaicCameraSetting : MonoBehaviour
{
	private Material _MosaicMaterial;

	public void Awake()
	{
	}

	public void changeMosaicParam(float width, float height, float color)
	{
		_MosaicMaterial = new Material(Shader.Find("Chronicle/HalfDotMosaic"));
		_MosaicMaterial.SetFloat("_DotX", width);
		_MosaicMaterial.SetFloat("_DotY", height);
		_MosaicMaterial.SetFloat("_ColorValue", color);
		List<string> list = new List<string>();
		list.Add("MOSAIC_ON");
		// Replaces the keyword list with only MOSAIC_ON.
		_MosaicMaterial.shaderKeywords = list.ToArray();
	}

	public void OnRenderImage(RenderTexture src, RenderTexture dest)
	{
		// Unity calls this on a camera's component with the rendered frame, and the material
		// writes the processed image into dest.
		Graphics.Blit(src, dest, _MosaicMaterial);
	}
}
