/*
 * Holds one visual theme: light, fog, ambient and rock colours, plus track, rim and skybox
 * textures.
 */
using UnityEngine;

public class Style : MonoBehaviour 
{
    public Color    lightColor;
    public Color    fogColor;
    public Color    ambientLight;
    public Color    rockColor;
    public Texture  trackTexture;
    public Texture  trackTextureRim;
    public Texture  skyboxTexture;
}
