/*
 * Sizes an orthographic input camera to a fixed virtual height and places the output camera's
 * viewport as a centred rectangle of width*scale by height*scale pixels. UpdateCamera does both.
 * It runs at Start and whenever Width, Height or Scale is set. Changes to UnitScale and
 * OutputCamera take effect only on the next of those calls.
 */
using UnityEngine;

namespace Assets.PixelatedCamera.Scripts
{
    [RequireComponent(typeof(Camera))]
    [ExecuteInEditMode]
    public class PixelateExtension : MonoBehaviour
    {
        [SerializeField]
        private int _width;
        [SerializeField]
        private int _height;
        [SerializeField]
        private int _scale;
        [SerializeField]
        private Camera _outputCamera;
        [SerializeField]
        private bool _showDebugInfo;
        [SerializeField]
        private float _unitScale = 1f;

        public float UnitScale
        {
            get { return _unitScale; }
            set { _unitScale = value; }
        }

        public int Width
        {
            get { return _width; }
            set
            {
                _width = value;
                UpdateCamera();
            }
        }

        public int Height
        {
            get { return _height; }
            set
            {
                _height = value;
                UpdateCamera();
            }
        }

        public int Scale
        {
            get { return _scale; }
            set
            {
                _scale = value;
                UpdateCamera();
            }
        }

        public Camera OutputCamera
        {
            get { return _outputCamera; }
            set { _outputCamera = value; }
        }

        void Start()
        {
            UpdateCamera();
        }

        /// <summary>
        /// Returns false without changing anything when either camera is missing; callers here
        /// ignore the result.
        /// </summary>
        private bool UpdateCamera()
        {
            var currentWidth = (float)Screen.width;
            var currentHeight = (float)Screen.height;

            var inputCamera = gameObject.GetComponent<Camera>();

            if (inputCamera == null || _outputCamera == null)
            {
                return false;
            }

            // Clamping caps only the virtual size at the screen size; the orthographic size below
            // still uses the unclamped height.
            var width = Mathf.Clamp(_width, 0, currentWidth);
            var height = Mathf.Clamp(_height, 0, currentHeight);

            inputCamera.orthographicSize = (_height / 2f) * _unitScale;
            // Centres the rect. For a 1920x1080 screen, width 320, height 180 and scale 4, the
            // rect is 1280x720 pixels. That gives x = 640/3840 ≈ 0.167, y = 360/2160 ≈ 0.167, and
            // both sizes are about 0.667 of the screen.
            var x = (currentWidth - (width * _scale)) / (currentWidth * 2.0f);
            var y = (currentHeight - (height * _scale)) / (currentHeight * 2.0f);
            _outputCamera.rect = new Rect(x, y, width * _scale / currentWidth, height * _scale / currentHeight);
            return true;
        }
    }
}
