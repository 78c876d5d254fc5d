/*
 * Fits the shared tk2dCamera to the device screen at start-up and lets other code test whether
 * world points are visible. Awake publishes the component through the static instance and
 * OnDestroy clears it; Start caches the Camera, replaces the resolution override list with one
 * entry sized to the screen, picks its scale from the screen height, then rebuilds the camera
 * matrix.
 */
using UnityEngine;

public class CameraSizeControl : MonoBehaviour 
{

		
		public static CameraSizeControl instance;
		public Transform m_ThisTransform;
		
		private bool m_Update;
		private Camera m_MainCamera;
		
		private enum _ZoomType {None,ZoomIn,ZoomOut};
		private _ZoomType _ZoomStatus;
		private float _CurrentZoomScale = 1;
		private float _DefaultZoomScale = 1;
		private float _MinZoomScale = 2;
		private float m_UpdateDelta = 5;
		
		private float _ZoomXFactor = 0.4f;

		void Awake ()
		{
            instance = this;
        }
        void OnDestroy()
        {
            instance = null;
        }
		// Use this for initialization
		void Start () 
		{
				m_ThisTransform = transform;
				m_MainCamera = this.GetComponent<Camera>();
				
				
				//HACK-TEMP: Not work for all device as Android devices sometime report incorrect height & width
				tk2dCamera.Instance.resolutionOverride = new tk2dCameraResolutionOverride[1];
				tk2dCamera.Instance.resolutionOverride[0] = new tk2dCameraResolutionOverride();
				tk2dCamera.Instance.resolutionOverride[0].width = Screen.width;
				tk2dCamera.Instance.resolutionOverride[0].height = Screen.height;
				
				// Scale is chosen by screen-height band: a 700 px screen falls in 650–999 and gets
				// 1, while a 1100 px screen gets 0.8. Below 320 px no branch sets the scale.
				if(Screen.height >= 320 && Screen.height <480){
					tk2dCamera.Instance.resolutionOverride[0].scale = 0.4f;
				}else if(Screen.height >= 480 && Screen.height <600){
					tk2dCamera.Instance.resolutionOverride[0].scale = 0.6f;
				}else if(Screen.height >= 600 && Screen.height <650){
					tk2dCamera.Instance.resolutionOverride[0].scale = 0.9f;
				}
				else if(Screen.height >= 650 && Screen.height <1000){
					tk2dCamera.Instance.resolutionOverride[0].scale = 1;
				}
				else if(Screen.height >= 1000 && Screen.height <1200){
					tk2dCamera.Instance.resolutionOverride[0].scale = 0.8f;
				}
				else if(Screen.height >= 1200){
					tk2dCamera.Instance.resolutionOverride[0].scale = 2;
				}
				
				
				// Both conditions must hold, so a 1080 px screen at 400 dpi keeps the zoom values
				// of 1 and 2.
				if(Screen.height >768 && Screen.dpi > 440){
					_MinZoomScale = 3;
					_DefaultZoomScale = 1.5f;
					_CurrentZoomScale = 1.5f;
				}
				
				// Called after the override is filled, so the matrix is rebuilt from the new size
				// and scale.
				tk2dCamera.Instance.UpdateCameraMatrix();
				
				_ZoomStatus = _ZoomType.None;
		}
		
		// Update is called once per fram
		void Update () 
		{
				
		}
		
		void StopCamera(GameObject go){
				if(this != null){
						this.GetComponent<CameraSizeControl>().enabled = false;
				}
		}
		void EnableCamera(GameObject go){
				if(this != null){
						this.GetComponent<CameraSizeControl>().enabled = true;
				}
		}
		
		/// <summary>
		/// Returns false until Start has cached the camera. After that it returns true when the
		/// point's viewport x and y both lie in 0..1 inclusive. The viewport z (depth) is not
		/// checked.
		/// </summary>
		public bool IsPointInViewPort(Vector3 point)
		{
			if (m_MainCamera == null) 
			{
					return false;
			}
			
			var viewportPoint = m_MainCamera.WorldToViewportPoint(point);
			if( viewportPoint.x < 0 || viewportPoint.x > 1 || viewportPoint.y < 0 || viewportPoint.y > 1 )
			{
					return false;
			}
			return true;
		}
}
