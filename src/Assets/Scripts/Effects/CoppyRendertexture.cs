/*
 * Replaces the camera's rendered image with a stored render texture drawn through a material, both
 * in play mode and in the editor; the camera's own source image is ignored.
 */
using UnityEngine;

namespace Assets.PixelatedCamera.Scripts
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    public class CoppyRendertexture : MonoBehaviour
    {
        /// <summary>
        /// Serialized so the assignment persists but hidden in the inspector; assign it through the
        /// RenderTexture property.
        /// </summary>
        [SerializeField][HideInInspector]
        private RenderTexture _renderTexture;
        [SerializeField][HideInInspector]
        private Material _material;
                
        public RenderTexture RenderTexture
        {
            get { return _renderTexture; }
            set { _renderTexture = value; }
        }

        public Material Material
        {
            get { return _material; }
            set { _material = value; }
        }

        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            // If either field is missing, nothing is blitted to the destination.
            if (_material == null || _renderTexture == null) return;

            Graphics.Blit(_renderTexture, destination, _material);
        }
    }
}
