/*
 * Each frame, after the normal updates, copies this object's local scale onto the camera found on
 * it or its children. Scale x becomes the near clip plane, y the far clip plane, and z the field
 * of view.
 */
using UnityEngine;

// EffectEditorカメラ正規化クラス
public class MayaCameraConverter : MonoBehaviour
{
	//----------------------------------------------------------------
	private Camera _camera;

	//----------------------------------------------------------------
	private void Awake()
    {
		_camera = GetComponentInChildren<Camera>();
    }	
	
	//----------------------------------------------------------------
	private void LateUpdate()
    {
		_camera.nearClipPlane = this.transform.localScale.x;
		_camera.farClipPlane = this.transform.localScale.y;
		_camera.fieldOfView = this.transform.localScale.z;		
    }	
	
}
