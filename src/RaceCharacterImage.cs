/*
 * Pairs a camera with the render texture it draws into.
 */
using UnityEngine;

public class RaceCharacterImage
{
	public Camera				 _camera;
	public RenderTexture  _tex;
}
