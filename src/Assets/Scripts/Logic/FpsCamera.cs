/*
 * Turns and zooms the attached camera from mouse input in the Windows editor and player and the
 * macOS editor, and from touch input on every other platform. Dragging changes pitch and yaw, and
 * the wheel or a pinch sets fieldOfView between Maxzoom and 60. _xRot holds the last yaw step, so
 * after a rightward drag ends the camera keeps turning and slows down.
 */
using UnityEngine;

public class FpsCamera : MonoBehaviour {
    public float SensitivityX = 15f;
    public float SensitivityY = 15f;
    public float MinimumX = -360F;
    public float MaximumX = 360F;
    public float MinimumY = -60F;
    public float MaximumY = 60F;
    public float Maxzoom = 40f;
    public float Damping = .06f;
    private float _lastZoomValue = 60f;
    private Camera _mainCamera = null;
    private float _xRot;

    void Start () {
        _mainCamera = GetComponent<Camera>();
    }

    void FixedUpdate () {
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXEditor) {
            if (Input.GetMouseButton(0)) {
                // The yaw step is kept in _xRot so the turn can keep going after the button is
                // released.
                _xRot = Input.GetAxis("Mouse X") * SensitivityX;
                var destinationX = transform.localEulerAngles.y + _xRot;
                var destinationY = Input.GetAxis("Mouse Y") * SensitivityY;
                // Mouse Y is subtracted from the x angle, so moving the mouse up tilts the view
                // up.
                var destinationZ = transform.localEulerAngles.x - destinationY;
                transform.localEulerAngles = new Vector3(destinationZ, destinationX, 0);

            } else {
                if (_xRot > 0)
                {
                    transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y + _xRot, 0);
                    // This equals _xRot - 1, so the turn loses one degree each fixed step: 5, 4,
                    // 3, 2, 1, then 0 ends it. Only a positive carry-over keeps turning.
                    _xRot = _xRot * (1 - (1 / _xRot));
                }
                _lastZoomValue -= Input.GetAxis("Mouse ScrollWheel") * 6;
                // Scrolling one notch changes the angle by 6, for example from 60 to 54. The clamp
                // keeps it between Maxzoom and 60.
                _lastZoomValue = Mathf.Clamp(_lastZoomValue, Maxzoom, 60);
                _mainCamera.fieldOfView = _lastZoomValue;
            }
        } else {
            if (Input.touches.Length == 1) {
                // Get movement of the finger since last frame
                var touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Moved) {
                    // Finger movement is scaled by .05, so a 100-pixel swipe turns the camera 5
                    // degrees.
                    _xRot = touch.deltaPosition.x * .05f;
                    transform.localEulerAngles = new Vector3(transform.localEulerAngles.x - (touch.deltaPosition.y * .05f), transform.localEulerAngles.y + _xRot, 0);
                }
            } else if (Input.touches.Length == 2) {
                var touchZero = Input.GetTouch(0);
                var touchOne = Input.GetTouch(1);
                if (touchZero.phase == TouchPhase.Moved || touchOne.phase == TouchPhase.Moved) {
                    var touchZeroLastPos = touchZero.position - touchZero.deltaPosition;
                    var touchOneLastPos = touchOne.position - touchOne.deltaPosition;

                    var prevTouchDeltaMag = (touchZeroLastPos - touchOneLastPos).magnitude;
                    var touchDeltaMag =  (touchZero.position - touchOne.position).magnitude;

                    // This is positive when the fingers move closer. A spread that shrinks from
                    // 300 to 200 pixels lowers fieldOfView by 1.
                    var deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

                    _lastZoomValue -= deltaMagnitudeDiff * 0.01f;
                    _lastZoomValue = Mathf.Clamp(_lastZoomValue, Maxzoom, 60);
                    _mainCamera.fieldOfView = _lastZoomValue;
                }
            } else {
                // With no finger on the screen, the same one-degree-per-step slowdown continues
                // any positive turn.
                if (_xRot > 0)
                {
                    transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y + _xRot, 0);
                    _xRot = _xRot * (1 - (1 / _xRot));
                }
            }
        }
    }
}
